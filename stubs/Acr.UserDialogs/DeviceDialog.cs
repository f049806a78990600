// Stand-in for a dialog shown by Acr.UserDialogs: what the device screen shows and how the user
// answers it (Press a button, or Dismiss, which answers no button).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public sealed class DeviceDialog
    {
        private readonly TaskCompletionSource<int> _answer = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal DeviceDialog(string title, string message, IReadOnlyList<string> buttons)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
        }

        public string Title { get; }

        public string Message { get; }

        /// <summary>
        /// The buttons in order (a confirm's ok first); empty for a toast.
        /// </summary>
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>
        /// A toast has no button; an alert or a confirm always has one.
        /// </summary>
        public bool IsToast => Buttons.Count == 0;

        internal Task<int> Answer => _answer.Task;

        public void Press(int buttonIndex)
        {
            if (buttonIndex < 0 || buttonIndex >= Buttons.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(buttonIndex));
            }

            Close(buttonIndex);
        }

        public void Dismiss()
        {
            Close(-1);
        }

        private void Close(int buttonIndex)
        {
            if (UserDialogs.Remove(this))
            {
                _answer.TrySetResult(buttonIndex);
            }
        }
    }
}
