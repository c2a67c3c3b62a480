/*
 * Marks an Entry valid when its new text parses as an Int32, exposing the result as IsValid and
 * coloring invalid text red.
 */
namespace App2.Common.Behaviors
{
    using Xamarin.Forms;

    public class NumberValidatorBehavior : Behavior<Entry>
    {
        private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(NumberValidatorBehavior), default(bool), BindingMode.OneWayToSource);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += bindable_TextChanged;
        }

        void bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value;
            // TryParse fails on null or empty text, decimals such as "1.5" and values beyond Int32
            // such as "3000000000", so each of these turns the text red; a leading sign such as
            // "-5" passes.
            IsValid = int.TryParse(e.NewTextValue, out value);
            ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= bindable_TextChanged;
        }
    }
}
