/*
 * Declares attached properties that give any view a tooltip. Only HasTooltip acts when it changes:
 * it puts a routing effect on the view or takes it off. Text, BackgroundColor and Position just
 * hold values that the platform effect reads when the tooltip is shown. The view's effect list is
 * searched first, so setting HasTooltip on again adds no second effect, and setting it off removes
 * the one found.
 */
using System.Linq;
using Xamarin.Forms;

namespace App2.Effects
{
    /// <summary>
    /// Attached properties for a tooltip on any view. Setting HasTooltip adds the routing effect
    /// that the platform resolves; clearing it removes the effect.
    /// </summary>
    public static class TooltipEffect
    {
        public static readonly BindableProperty HasTooltipProperty =
            BindableProperty.CreateAttached("HasTooltip", typeof(bool), typeof(TooltipEffect), false, propertyChanged: OnHasTooltipChanged);
        /// <summary>
        /// Text is empty by default, and the Android effect shows nothing for an empty text. So a
        /// view with HasTooltip but no Text reacts to nothing.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.CreateAttached("Text", typeof(string), typeof(TooltipEffect), string.Empty);
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(TooltipEffect), Color.Default);
        /// <summary>
        /// Bottom is the default. The Android effect's fallback case places the popup below the
        /// view, which covers Bottom and any position it has no case for.
        /// </summary>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.CreateAttached("Position", typeof(TooltipPosition), typeof(TooltipEffect), TooltipPosition.Bottom);

        public static bool GetHasTooltip(BindableObject view) => (bool)view.GetValue(HasTooltipProperty);
        public static void SetHasTooltip(BindableObject view, bool value) => view.SetValue(HasTooltipProperty, value);
        public static string GetText(BindableObject view) => (string)view.GetValue(TextProperty);
        public static void SetText(BindableObject view, string value) => view.SetValue(TextProperty, value);
        public static Color GetBackgroundColor(BindableObject view) => (Color)view.GetValue(BackgroundColorProperty);
        public static void SetBackgroundColor(BindableObject view, Color value) => view.SetValue(BackgroundColorProperty, value);
        public static TooltipPosition GetPosition(BindableObject view) => (TooltipPosition)view.GetValue(PositionProperty);
        public static void SetPosition(BindableObject view, TooltipPosition value) => view.SetValue(PositionProperty, value);

        static void OnHasTooltipChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // An object that is not a View has no Effects list. For it the value is stored but no
            // effect is added or removed.
            if (!(bindable is View view)) return;
            var effect = view.Effects.FirstOrDefault(e => e is ControlTooltipEffect);
            if ((bool)newValue && effect == null)
                view.Effects.Add(new ControlTooltipEffect());
            else if (!(bool)newValue && effect != null)
                view.Effects.Remove(effect);
        }

        /// <summary>
        /// Resolved against the effect registered as group.name on each platform.
        /// </summary>
        class ControlTooltipEffect : RoutingEffect
        {
            /// <summary>
            /// The string is the ResolutionGroupName followed by the name given in ExportEffect.
            /// The Android TooltipEffect registers exactly that pair, so both must change together.
            /// </summary>
            public ControlTooltipEffect() : base("ru.velvarex.termostatGPRS.TooltipEffect")
            {
            }
        }
    }
}
