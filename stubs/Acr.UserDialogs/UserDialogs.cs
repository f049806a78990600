// Stand-in for Acr.UserDialogs' UserDialogs: Instance hands every dialog to a queue that the device
// screen (stubs/Android) reads through Open and Changed and answers through DeviceDialog.Press or
// Dismiss. Thread-safe.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        private static readonly object _lock = new object();
        private static readonly List<DeviceDialog> _open = new List<DeviceDialog>();

        public static IUserDialogs Instance { get; set; } = new DialogQueue();

        /// <summary>
        /// The dialogs waiting for the user, oldest first.
        /// </summary>
        public static IReadOnlyList<DeviceDialog> Open
        {
            get { lock (_lock) { return _open.ToArray(); } }
        }

        public static event Action Changed;

        internal static void Add(DeviceDialog dialog)
        {
            lock (_lock)
            {
                _open.Add(dialog);
            }

            Changed?.Invoke();
        }

        internal static bool Remove(DeviceDialog dialog)
        {
            bool removed;

            lock (_lock)
            {
                removed = _open.Remove(dialog);
            }

            if (removed)
            {
                Changed?.Invoke();
            }

            return removed;
        }

        private sealed class DialogQueue : IUserDialogs
        {
            public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
            {
                return Show(message, title, cancelToken, okText ?? "OK");
            }

            public void Toast(string title, TimeSpan? dismissTimer = null)
            {
                // dismissTimer is ignored here, and the toast stays in Open until Dismiss is
                // called. The library's toast, by contrast, closes by itself when its timer runs
                // out.
                Add(new DeviceDialog(title, null, new string[0]));
            }

            public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
            {
                return await Show(message, title, cancelToken, okText ?? "OK", cancelText ?? "Cancel").ConfigureAwait(false) == 0;
            }

            private static Task<int> Show(string message, string title, CancellationToken? cancelToken, params string[] buttons)
            {
                var dialog = new DeviceDialog(title, message, buttons);
                Add(dialog);
                cancelToken?.Register(dialog.Dismiss);
                return dialog.Answer;
            }
        }
    }
}
