/*
 * Registers the Android effect that ControlTooltipEffect resolves to. Attaching hooks a click
 * handler on the native control, or on its container when there is none. Each click builds a new
 * padded TextView from the element's Text and BackgroundColor, measures it, and opens it in a
 * focusable popup placed by Position.
 */
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("ru.velvarex.termostatGPRS")]
[assembly: ExportEffect(typeof(LorvaVik.Droid.TooltipEffect), "TooltipEffect")]

namespace LorvaVik.Droid
{
  /// <summary>
  /// Android side of App2.Effects.TooltipEffect: a tap on the view shows its Text in a popup in
  /// its BackgroundColor, above or below the view as Position says.
  /// </summary>
  public class TooltipEffect : PlatformEffect
  {
    Android.Views.View View => Control ?? Container;

    protected override void OnAttached()
    {
      View.Click += OnClick;
    }

    protected override void OnDetached()
    {
      View.Click -= OnClick;
    }

    void OnClick(object sender, System.EventArgs e)
    {
      var text = App2.Effects.TooltipEffect.GetText(Element);
      // A null or empty Text makes the tap show nothing.
      if (string.IsNullOrEmpty(text)) return;
      var label = new TextView(View.Context) { Text = text };
      label.SetPadding(16, 8, 16, 8);
      label.SetBackgroundColor(App2.Effects.TooltipEffect.GetBackgroundColor(Element).ToAndroid());
      var popup = new PopupWindow(label, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, true);
      label.Measure(0, 0);
      switch (App2.Effects.TooltipEffect.GetPosition(Element))
      {
        case App2.Effects.TooltipPosition.Top:
          // Drop-down offsets start at the view's lower-left corner, so Top lifts the popup by
          // both heights. For a 40-pixel view and a 30-pixel label, y is -70.
          popup.ShowAsDropDown(View, 0, -(View.Height + label.MeasuredHeight));
          break;
        case App2.Effects.TooltipPosition.Left:
          popup.ShowAsDropDown(View, -label.MeasuredWidth, -View.Height);
          break;
        case App2.Effects.TooltipPosition.Right:
          popup.ShowAsDropDown(View, View.Width, -View.Height);
          break;
        default:
          popup.ShowAsDropDown(View);
          break;
      }
    }
  }
}
