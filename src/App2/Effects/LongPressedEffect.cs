/*
 * Declares a routing effect that carries a command and its parameter as attached properties on any
 * view. The ID string given to the base constructor is what Xamarin.Forms uses to pick the
 * platform effect. The command and parameter are stored on the view itself and are read and
 * written through the static Get and Set pairs.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace App2.Effects
{
    public class LongPressedEffect : RoutingEffect
    {
        public LongPressedEffect() : base("ru.velvarex.termostatGPRS.LongPressedEffect")
        {
        }

        /// <summary>
        /// The property is attached to any BindableObject, not to the effect, and defaults to null,
        /// so a view with no command set gets null from GetCommand.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
           BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressedEffect), 
               null);

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Defaults to null and is held apart from Command, so either one can be set or bound
        /// alone.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(LongPressedEffect),
                null);

        public static object GetCommandParameter(BindableObject view)
        {
            return view.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(BindableObject view, object value)
        {
            view.SetValue(CommandParameterProperty, value);
        }
    }

}
