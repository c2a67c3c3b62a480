// Stand-in for the XF.Material package (not served by any registry here): the members the app
// calls. Nothing is drawn; a dialog is kept open in MaterialDialog.Instance.Question until the
// headless host's screen or a test answers it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs.Configurations;

namespace XF.Material.Forms
{
    public static class Material
    {
        public static Application Application { get; private set; }

        public static void Init(Application app) => Application = app;
    }
}

namespace XF.Material.Forms.UI
{
    public enum MaterialButtonType { Elevated, Flat, Outlined, Text }

    public class MaterialButton : Button
    {
        public static readonly BindableProperty ButtonTypeProperty =
            BindableProperty.Create(nameof(ButtonType), typeof(MaterialButtonType), typeof(MaterialButton), MaterialButtonType.Elevated);
        public static readonly BindableProperty ElevationProperty =
            BindableProperty.Create(nameof(Elevation), typeof(double), typeof(MaterialButton), 0d);

        public MaterialButtonType ButtonType { get => (MaterialButtonType)GetValue(ButtonTypeProperty); set => SetValue(ButtonTypeProperty, value); }
        public double Elevation { get => (double)GetValue(ElevationProperty); set => SetValue(ElevationProperty, value); }
    }
}

namespace XF.Material.Forms.UI.Dialogs.Configurations
{
    public class MaterialAlertDialogConfiguration
    {
        public Color BackgroundColor { get; set; }
        public Color TitleTextColor { get; set; }
        public Color MessageTextColor { get; set; }
        public Color TintColor { get; set; }
        public float CornerRadius { get; set; }
        public Color ScrimColor { get; set; }
        public bool ButtonAllCaps { get; set; }
    }

    public class MaterialSimpleDialogConfiguration
    {
        public Color BackgroundColor { get; set; }
        public Color TitleTextColor { get; set; }
        public Color TextColor { get; set; }
        public Color TintColor { get; set; }
        public float CornerRadius { get; set; }
        public Color ScrimColor { get; set; }
    }
}

namespace XF.Material.Forms.UI.Dialogs
{
    /// <summary>An open dialog: its texts and the buttons to answer it with, by index.</summary>
    public class DialogQuestion
    {
        readonly TaskCompletionSource<int> answer = new TaskCompletionSource<int>();
        internal DialogQuestion(string title, string message, IList<string> buttons)
        {
            Title = title; Message = message; Buttons = buttons;
        }
        public string Title { get; }
        public string Message { get; }
        public IList<string> Buttons { get; }
        internal Task<int> Answered => answer.Task;

        /// <summary>Presses button <paramref name="index"/>; -1 dismisses the dialog.</summary>
        public void Answer(int index)
        {
            MaterialDialog.Instance.Close(this);
            answer.TrySetResult(index);
        }
    }

    public class MaterialDialog
    {
        public static MaterialDialog Instance { get; } = new MaterialDialog();

        readonly List<DialogQuestion> open = new List<DialogQuestion>();

        /// <summary>The dialog on top, or null.</summary>
        public DialogQuestion Question { get { lock (open) return open.Count == 0 ? null : open[open.Count - 1]; } }

        internal void Close(DialogQuestion q) { lock (open) open.Remove(q); }

        Task<int> Ask(string title, string message, IList<string> buttons)
        {
            var q = new DialogQuestion(title, message, buttons);
            lock (open) open.Add(q);
            return q.Answered;
        }

        /// <summary>True for the accept button, false for the cancel button, null when dismissed.</summary>
        public async Task<bool?> ConfirmAsync(string message, string title = null, string acceptButtonText = "Ok", string cancelButtonText = null, MaterialAlertDialogConfiguration configuration = null)
        {
            // The configuration argument is not used here and nothing is drawn, while the package
            // styles the alert with its colors, corner radius and scrim.
            var buttons = new List<string> { acceptButtonText };
            if (cancelButtonText != null) buttons.Add(cancelButtonText);
            int index = await Ask(title, message, buttons);
            if (index < 0) return null;
            return index == 0;
        }

        /// <summary>
        /// As in ConfirmAsync, the configuration is ignored; the package applies it to the look of
        /// the list dialog.
        /// </summary>
        public Task<int> SelectActionAsync(string title, IList<string> actions, MaterialSimpleDialogConfiguration configuration = null)
            => Ask(title, null, actions);
    }
}
