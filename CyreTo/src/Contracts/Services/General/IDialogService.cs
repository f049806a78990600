/*
 * Offers an awaitable message dialog, a toast that returns nothing to await, and a confirm prompt
 * with an awaited bool result.
 */
using CyreTo.ViewModels.Base;
using System.Threading.Tasks;

namespace CyreTo.Contracts.Services.General
{
    public interface IDialogService
    {
        Task ShowDialog(string message, string title, string buttonLabel);
        void ShowToast(string message);
        Task<bool> ShowConfirm(string message, string title, string okText, string cancelText);
    }
}
