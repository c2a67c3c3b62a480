/*
 * Shows themed Material dialogs for alerts and action sheets and turns their outcome into tasks
 * that callers can await. Every method queues its dialog with Device.BeginInvokeOnMainThread, so
 * it can be called from any thread. The returned task is completed from a TaskCompletionSource
 * once the dialog returns. The constructor builds the two style configurations that every dialog
 * shares, and they are reused for each call.
 */
using Acr.UserDialogs;
using Xamarin.Essentials;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs;
using XF.Material.Forms.UI.Dialogs.Configurations;

namespace App2
{
    public class MessageBoxService : IMessageBoxService
    {
        /// <summary>
        /// Styling shared by every confirm dialog; built once in the constructor.
        /// </summary>
        private MaterialAlertDialogConfiguration alertDialogConfiguration;
        /// <summary>
        /// Styling for the action-sheet list dialog.
        /// </summary>
        private MaterialSimpleDialogConfiguration simpleDialogConfiguration;


        public Task ShowAlert(string title, string message, string Buttonname, Action onClosed = null)
        {
            // The task is created here and completed later from the dialog's continuation, because
            // the dialog starts only when the queued main-thread action runs.
            var tcs = new TaskCompletionSource<bool?>();

            Device.BeginInvokeOnMainThread(() =>
            {
                MaterialDialog.Instance.ConfirmAsync(message: message,
                    title: title,
                    acceptButtonText: Buttonname,
                    configuration: alertDialogConfiguration).ContinueWith(sender =>
                    {
                        // The caller's task resolves to the dialog's answer.
                        tcs.SetResult(sender.Result);
                    });
            });

            return tcs.Task;
        }

        public Task<bool?> ShowAlert(string title, string message, string accept, string cancel)
        {
            var tcs = new TaskCompletionSource<bool?>();

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var result = await MaterialDialog.Instance.ConfirmAsync(message: message,
                        title: title,
                        acceptButtonText: accept,
                        cancelButtonText: cancel,
                        configuration: alertDialogConfiguration);
                    // TrySet completes the task with either the result or the exception and does
                    // not throw if the task is already completed.
                    tcs.TrySetResult(result);
                }
                catch (Exception e)
                {
                    // A dialog failure reaches the awaiting caller instead of being lost inside
                    // the main-thread action.
                    tcs.TrySetException(e);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// onClosed runs once the dialog has been closed.
        /// </summary>
        public void ShowAlert(string title, string message, Action onClosed = null)
        {
            // Returns nothing to await, and the callback is skipped when it is null.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await MaterialDialog.Instance.ConfirmAsync(message: message,
                    title: title,
                    acceptButtonText: "Принять",
                    configuration: alertDialogConfiguration);
                onClosed?.Invoke();
            });
        }
        public Task<int> ShowActionSheet(string title, string cancel, string destruction = null, string[] buttons = null)
        {
            var tcs = new TaskCompletionSource<int>();

            Device.BeginInvokeOnMainThread(() =>
            {
                // A null button list becomes an empty array, so the dialog always gets a list.
                var bt = buttons ?? new string[0];
                MaterialDialog.Instance.SelectActionAsync(title: title,
                    actions: bt,
                    configuration: simpleDialogConfiguration).ContinueWith((sender) =>
                    {
                        // The task resolves to the index the dialog returns for the chosen action.
                        tcs.SetResult(sender.Result);
                    });
            });

            return tcs.Task;
        }

        public MessageBoxService()
        {
            // Every colour comes from one hex value; the scrim uses it at 32% alpha to tint the
            // dimmed area behind the dialog.
            alertDialogConfiguration = new MaterialAlertDialogConfiguration
            {
                BackgroundColor = Color.White,
               TitleTextColor = Color.FromHex("#16316F"),
                MessageTextColor = Color.FromHex("#16316F"),
                TintColor = Color.FromHex("#16316F"),
                CornerRadius = 8,
               ScrimColor = Color.FromHex("#16316F").MultiplyAlpha(0.32),
               ButtonAllCaps = true
            };
            simpleDialogConfiguration = new MaterialSimpleDialogConfiguration
            {
                BackgroundColor = Color.White,
                TitleTextColor = Color.FromHex("#16316F"),
                TextColor = Color.FromHex("#16316F"),
                TintColor = Color.FromHex("#16316F"),
                CornerRadius = 8,
                ScrimColor = Color.FromHex("#16316F").MultiplyAlpha(0.32)
            };

        }
    }
}
