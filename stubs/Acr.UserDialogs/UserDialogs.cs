// Stand-in for the Acr.UserDialogs package (not served by any registry here): the members the app
// calls. Nothing is drawn; the open loading dialog and the last toast are kept where the headless
// host's screen and the tests read them.
using System;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Clear, Gradient, None }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }
        public string Message { get; }
        public string Icon { get; set; }
        public TimeSpan Duration { get; private set; }
        public System.Drawing.Color? BackgroundColor { get; private set; }

        public ToastConfig SetDuration(int millis) { Duration = TimeSpan.FromMilliseconds(millis); return this; }
        public ToastConfig SetBackgroundColor(System.Drawing.Color color) { BackgroundColor = color; return this; }
    }

    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>The loading dialog on screen, or null.</summary>
        public IProgressDialog CurrentLoading { get; private set; }
        public ToastConfig LastToast { get; private set; }

        class ProgressDialog : IProgressDialog
        {
            readonly UserDialogs owner;
            public ProgressDialog(UserDialogs owner, string title) { this.owner = owner; Title = title; }
            public string Title { get; set; }
            public bool IsShowing => owner.CurrentLoading == this;
            public void Show() => owner.CurrentLoading = this;
            public void Hide() { if (IsShowing) owner.CurrentLoading = null; }
            public void Dispose() => Hide();
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog(this, title);
            if (show) dialog.Show();
            return dialog;
        }

        public void ShowLoading(string title = null, MaskType? maskType = null) => Loading(title, null, null, true, maskType);

        public void HideLoading() => CurrentLoading?.Hide();

        public void Toast(ToastConfig config) => LastToast = config;
    }
}
