/*
 * Validates an Entry by routing each edit through the PhoneContent held in its BindingContext. The
 * handler assigns the new text to StrValue and calls isValid(). It publishes the result as
 * IsValid, mirrors it into the content's HasError and copies the content's error message into
 * Error, and colors invalid text red. The TextChanged handler is added when the behavior attaches
 * and removed when it detaches.
 */
using System;
using Xamarin.Forms;

namespace App2.Common.Behaviors
{
    public class PhoneValidator : Behavior<Entry>
    {
        /// <summary>
        /// The read-only key means only this class sets IsValid; OneWayToSource pushes it out to a
        /// bound source.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(Termostat.ContentClasess.PhoneContent), default(bool), BindingMode.OneWayToSource);
        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create("MaxValue", typeof(int), typeof(Termostat.ContentClasess.PhoneContent), 0, BindingMode.TwoWay);
        public static readonly BindableProperty MinValueProperty = BindableProperty.Create("MinValue", typeof(int), typeof(Termostat.ContentClasess.PhoneContent), 0, BindingMode.TwoWay);
        public static readonly BindableProperty ErrorProperty = BindableProperty.Create("Error", typeof(string), typeof(Termostat.ContentClasess.PhoneContent), "", BindingMode.TwoWay);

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
            // The content must receive StrValue before isValid() and error are read, so the
            // verdict and message belong to the text just typed. A null or non-PhoneContent
            // BindingContext makes the first cast throw and skips the remaining steps.
            try
            {
                ((Termostat.ContentClasess.PhoneContent)((Entry)sender).BindingContext).StrValue = e.NewTextValue;
                IsValid = ((Termostat.ContentClasess.PhoneContent)((Entry)sender).BindingContext).isValid();
                ((Termostat.ContentClasess.PhoneContent)((Entry)sender).BindingContext).HasError = !IsValid;
                Error = ((Termostat.ContentClasess.PhoneContent)((Entry)sender).BindingContext).error;
                ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
            }
            catch (Exception)
            {
                ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
                // In the fallback, IsValid still holds the result of the last check that reached
                // its assignment, so the color may lag the text; HasError is written only for a
                // real PhoneContent context.
                if (((Entry)sender).BindingContext is Termostat.ContentClasess.PhoneContent content) content.HasError = !IsValid;
            }
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= bindable_TextChanged;
        }
    }
}
