/*
 * Validates an Entry by forwarding each edit to the IPContent in its BindingContext. The content's
 * isValid() result becomes IsValid and the negated HasError, the content's error text is copied to
 * Error, and an invalid entry is shown in red. The TextChanged subscription lives between
 * OnAttachedTo and OnDetachingFrom.
 */
using System;
using Xamarin.Forms;

namespace App2.Common.Behaviors
{
    public class IPValidator : Behavior<Entry>
    {
        /// <summary>
        /// Written only through this private key; OneWayToSource sends the value to a bound source,
        /// so bindings can read the verdict but not set it.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(Termostat.ContentClasess.IPContent), default(bool), BindingMode.OneWayToSource);
        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;
        public static readonly BindableProperty ErrorProperty = BindableProperty.Create("Error", typeof(string), typeof(Termostat.ContentClasess.IPContent), "", BindingMode.TwoWay);

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        public string Error
        {
            get { return (string)GetValue(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += bindable_TextChanged;
        }

        void bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The order matters: the new text goes into StrValue first, then isValid() and error
            // are read from the same content object.
            try
            {
                ((Termostat.ContentClasess.IPContent)((Xamarin.Forms.Entry)sender).BindingContext).StrValue = e.NewTextValue;
                IsValid = ((Termostat.ContentClasess.IPContent)((Xamarin.Forms.Entry)sender).BindingContext).isValid();
                ((Termostat.ContentClasess.IPContent)((Xamarin.Forms.Entry)sender).BindingContext).HasError = !IsValid;
                Error = ((Termostat.ContentClasess.IPContent)((Xamarin.Forms.Entry)sender).BindingContext).error;
                ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
            }
            catch (Exception)
            {
                ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
                // When a cast or call in the try throws, IsValid keeps its previous value, so the
                // color reflects the last completed check; HasError is touched only if the context
                // is an IPContent.
                if (((Entry)sender).BindingContext is Termostat.ContentClasess.IPContent content) content.HasError = !IsValid;
            }
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= bindable_TextChanged;
        }
    }
}
