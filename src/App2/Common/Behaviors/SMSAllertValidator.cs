/*
 * Validates an Entry by delegating to the SMSAllertContent in its BindingContext. Each TextChanged
 * hands the new text to the content's StrValue and asks its isValid(). The answer is stored in
 * IsValid and as the content's HasError, the content's error message is copied into Error, and the
 * entry's text color switches to red when invalid. The handler is attached and detached together
 * with the behavior, so validation stops when the behavior is removed.
 */
using System;
using Xamarin.Forms;

namespace App2.Common.Behaviors
{
    public class SMSAllertValidator : Behavior<Entry>
    {
        /// <summary>
        /// Changed only through this private key; OneWayToSource pushes each value out to a bound
        /// source.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(Termostat.ContentClasess.SMSAllertContent), default(bool), BindingMode.OneWayToSource);
        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create("MaxValue", typeof(int), typeof(Termostat.ContentClasess.SMSAllertContent), 0, BindingMode.TwoWay);
        public static readonly BindableProperty MinValueProperty = BindableProperty.Create("MinValue", typeof(int), typeof(Termostat.ContentClasess.SMSAllertContent), 0, BindingMode.TwoWay);
        public static readonly BindableProperty ErrorProperty = BindableProperty.Create("Error", typeof(string), typeof(Termostat.ContentClasess.SMSAllertContent), "", BindingMode.TwoWay);

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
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
            // The new text reaches the content before isValid() and error are queried, so both
            // answer for that text. If the BindingContext is null or another type, the first cast
            // throws and the try stops there.
            try
            {
                ((Termostat.ContentClasess.SMSAllertContent)((Xamarin.Forms.Entry)sender).BindingContext).StrValue = e.NewTextValue;
                IsValid = ((Termostat.ContentClasess.SMSAllertContent)((Xamarin.Forms.Entry)sender).BindingContext).isValid();
                ((Termostat.ContentClasess.SMSAllertContent)((Xamarin.Forms.Entry)sender).BindingContext).HasError = !IsValid;
                Error = ((Termostat.ContentClasess.SMSAllertContent)((Xamarin.Forms.Entry)sender).BindingContext).error;
                ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
            }
            catch (Exception)
            {
                ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
                // IsValid is whatever the last successful assignment left, so the color may
                // describe earlier text; HasError is updated only when the context is an
                // SMSAllertContent.
                if (((Entry)sender).BindingContext is Termostat.ContentClasess.SMSAllertContent content) content.HasError = !IsValid;
            }
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= bindable_TextChanged;
        }
    }
}
