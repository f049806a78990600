/*
 * Passes alerts, confirmations and toasts to the user-dialogs library's shared instance. The alert
 * and the confirmation return the library's tasks, so callers can await the user's tap.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using CyreTo.Contracts.Services.General;

namespace CyreTo.Services.General
{
    public class DialogService : IDialogService
    {
        public Task ShowDialog(string message, string title, string buttonLabel)
        {
            return UserDialogs.Instance.AlertAsync(message, title, buttonLabel);
        }

        public void ShowToast(string message)
        {
            // A toast is not awaited, so this returns without waiting for the toast to go away.
            UserDialogs.Instance.Toast(message);
        }

        public Task<bool> ShowConfirm(string message, string title, string okText, string cancelText)
        {
            return UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText);
        }
    }
}
