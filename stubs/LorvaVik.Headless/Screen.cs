// Stand-in for the phone's screen (the renderers and the touch screen): prints the page on top
// as text, numbering what can be touched, and carries out typed commands on the UI thread.
// Generic over the Forms element tree: nothing here knows this app's pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Acr.UserDialogs;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs;

namespace LorvaVik.Headless
{
    public class Screen
    {
        public const string Help = "commands: tap N | set N text | pick N i | tab N | back | yes | no | wait S | show | quit";

        static readonly Dictionary<Color, string> ColorNames = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.FieldType == typeof(Color)).GroupBy(f => (Color)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);

        readonly UiThread ui;
        readonly Application app;
        readonly List<object> touchable = new List<object>();

        public Screen(UiThread ui, Application app)
        {
            this.ui = ui;
            this.app = app;
        }

        /// <summary>The page on top of the current tab's navigation stack.</summary>
        static Page Top(Page page)
        {
            if (page.Navigation.ModalStack.Count > 0) return Top(page.Navigation.ModalStack.Last());
            if (page is NavigationPage nav) return Top(nav.CurrentPage);
            if (page is TabbedPage tabs) return Top(tabs.CurrentPage);
            return page;
        }

        /// <summary>Waits until the UI thread has had nothing to do for a moment.</summary>
        public void Settle(int quietMs = 300)
        {
            int quiet = 0;
            while (quiet < quietMs)
            {
                Thread.Sleep(50);
                quiet = ui.IsIdle ? quiet + 50 : 0;
            }
        }

        /// <summary>Carries out one command and returns what it printed, then the screen.</summary>
        public string Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            string said;
            try
            {
                said = Do(words);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                said = "? " + Help;
            }
            if (said == null) return null;
            Settle();
            return (said.Length > 0 ? said + "\n" : "") + Render();
        }

        string Do(string[] w)
        {
            switch (w[0])
            {
                case "quit": return null;
                case "show": return "";
                case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture))); return "";
                case "yes": return Answer(0);
                case "no": return Answer(1);
            }
            if (MaterialDialog.Instance.Question != null) return "(answer the question: yes or no)";
            if (UserDialogs.Instance.CurrentLoading != null) return "(wait: " + UserDialogs.Instance.CurrentLoading.Title + ")";
            switch (w[0])
            {
                case "tab":
                    return ui.Invoke(() =>
                    {
                        var tabs = (TabbedPage)app.MainPage;
                        tabs.CurrentPage = tabs.Children[int.Parse(w[1])];
                        return "";
                    });
                case "back":
                    return ui.Invoke(() =>
                    {
                        var nav = Navigation(app.MainPage);
                        // If the page does not handle back and only the root page is left, nothing
                        // happens here, whereas Android's back press then leaves the activity.
                        if (nav != null && !Top(nav).SendBackButtonPressed() && nav.StackDepth > 1) nav.PopAsync();
                        return "";
                    });
                case "tap": return ui.Invoke(() => Tap(Touchable(w[1])));
                case "set":
                    // The whole text is set at once, giving one TextChanged and no Completed; on a
                    // phone, typing changes the text key by key and the keyboard's return key
                    // raises Completed.
                    return ui.Invoke(() =>
                    {
                        ((Entry)Touchable(w[1])).Text = w.Length > 2 ? w[2] : "";
                        return "";
                    });
                case "pick":
                    return ui.Invoke(() =>
                    {
                        ((Picker)Touchable(w[1])).SelectedIndex = int.Parse(w[2]);
                        return "";
                    });
            }
            return "? " + Help;
        }

        static NavigationPage Navigation(Page page) =>
            page is TabbedPage tabs ? Navigation(tabs.CurrentPage) : page as NavigationPage;

        static string Answer(int button)
        {
            var q = MaterialDialog.Instance.Question;
            if (q == null) return "(no question is open)";
            q.Answer(button < q.Buttons.Count ? button : -1);
            return "";
        }

        object Touchable(string number)
        {
            int n = int.Parse(number);
            if (n < 1 || n > touchable.Count) throw new ArgumentException(number);
            return touchable[n - 1];
        }

        static string Tap(object target)
        {
            if (target is VisualElement v && !v.IsEnabled) return "(not enabled)";
            switch (target)
            {
                // Only Clicked and the command fire; a touch on Android also raises Pressed and
                // Released around the click.
                case Button b: b.SendClicked(); break;
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case CheckBox c: c.IsChecked = !c.IsChecked; break;
                case ToolbarItem t: ((IMenuItemController)t).Activate(); break;
                case (ListView list, int row): list.NotifyRowTapped(row, null); break;
                case View view:
                    // Every tap recognizer fires once whatever its NumberOfTapsRequired, whereas a
                    // phone needs that many taps before it fires.
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped(view);
                    break;
                default: return "(that cannot be tapped)";
            }
            return "";
        }

        /// <summary>The screen as text; what can be touched is numbered for the commands.</summary>
        public string Render() => ui.Invoke(() =>
        {
            touchable.Clear();
            var sb = new StringBuilder();
            sb.AppendLine(new string('=', 60));
            if (app.MainPage is TabbedPage tabs)
                sb.AppendLine("Tabs: " + string.Join("  ", tabs.Children.Select((p, i) => $"({i}) {p.Title}{(p == tabs.CurrentPage ? "*" : "")}")));
            var page = Top(app.MainPage);
            sb.AppendLine("Title: " + page.Title);
            var titleView = NavigationPage.GetTitleView(page);
            if (titleView != null) Walk(titleView, sb, "  ");
            foreach (var item in page.ToolbarItems)
                sb.AppendLine($"  [{Number(item)}] menu \"{item.Text}\"");
            if (UserDialogs.Instance.CurrentLoading is IProgressDialog loading)
                sb.AppendLine($"Loading: {loading.Title}");
            if (MaterialDialog.Instance.Question is DialogQuestion q)
                sb.AppendLine($"Question: {q.Title} {q.Message} [yes: {q.Buttons.ElementAtOrDefault(0)}]" + (q.Buttons.Count > 1 ? $" [no: {q.Buttons[1]}]" : ""));
            if (UserDialogs.Instance.LastToast is ToastConfig toast)
                sb.AppendLine($"Toast: {toast.Message}");
            sb.AppendLine(new string('-', 60));
            if (page is ContentPage content && content.Content != null) Walk(content.Content, sb, "");
            return sb.ToString();
        });

        int Number(object target)
        {
            touchable.Add(target);
            return touchable.Count;
        }

        static string ColorName(Color c)
        {
            if (c == Color.Default || c == Color.Black || c == Color.White || c == Color.Gray) return "";
            return " {" + (ColorNames.TryGetValue(c, out var name) ? name : c.ToHex()) + "}";
        }

        void Walk(Element element, StringBuilder sb, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            bool tappable = element is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            string tapMark = tappable ? $"[{Number(element)}] " : "";
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrEmpty(text) || tappable) sb.AppendLine($"{indent}{tapMark}{text}{ColorName(label.TextColor)}");
                    return;
                case Image image:
                    sb.AppendLine($"{indent}{tapMark}<{(image.Source as FileImageSource)?.File}>");
                    return;
                case Entry entry:
                    sb.AppendLine($"{indent}[{Number(entry)}] entry \"{entry.Text}\"{ColorName(entry.TextColor)}{(entry.IsEnabled ? "" : " (not enabled)")}");
                    return;
                case Picker picker:
                    var items = picker.Items.ToList();
                    var choices = items.Count <= 12 ? string.Join(" | ", items.Select((s, i) => $"{i} {s}")) : $"0..{items.Count - 1}: {items.First()} .. {items.Last()}";
                    sb.AppendLine($"{indent}[{Number(picker)}] picker {picker.Title}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "-")}  ({choices})");
                    return;
                case Switch sw:
                    sb.AppendLine($"{indent}[{Number(sw)}] switch {(sw.IsToggled ? "on" : "off")}");
                    return;
                case CheckBox check:
                    sb.AppendLine($"{indent}[{Number(check)}] checkbox {(check.IsChecked ? "on" : "off")}");
                    return;
                case Button button:
                    sb.AppendLine($"{indent}[{Number(button)}] button \"{button.Text}\"{(button.IsEnabled ? "" : " (not enabled)")}");
                    return;
                case ListView list:
                    var rows = list.TemplatedItems;
                    for (int i = 0; i < rows.Count; i++)
                    {
                        var cell = rows[i] as ViewCell;
                        sb.AppendLine($"{indent}[{Number((list, i))}] row{(cell?.View != null ? ColorName(cell.View.BackgroundColor) : "")}:");
                        if (cell?.View != null) Walk(cell.View, sb, indent + "    ");
                    }
                    return;
            }
            if (tappable) sb.AppendLine($"{indent}{tapMark}(tap)");
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, sb, indent);
        }
    }
}
