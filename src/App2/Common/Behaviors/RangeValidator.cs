/*
 * Validates an Entry through the IntContent object bound as its BindingContext. On each
 * TextChanged the new text is written to StrValue and the content's isValid() decides IsValid. The
 * negated result goes to the content's HasError, the content's error string is copied to Error,
 * and the text turns red when invalid. The handler is registered in OnAttachedTo and unregistered
 * in OnDetachingFrom.
 */
using System;
using Xamarin.Forms;

namespace App2.Common.Behaviors
{
    public class RangeValidator : Behavior<Entry>
    {
        /// <summary>
        /// Settable only via this private key; OneWayToSource lets bindings receive IsValid without
        /// writing it.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(RangeValidator), default(bool), BindingMode.OneWayToSource);
        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create("MaxValue", typeof(int), typeof(RangeValidator), 0, BindingMode.TwoWay);
        public static readonly BindableProperty MinValueProperty = BindableProperty.Create("MinValue", typeof(int), typeof(RangeValidator), 0, BindingMode.TwoWay);
        public static readonly BindableProperty ErrorProperty = BindableProperty.Create("Error", typeof(string), typeof(RangeValidator), "", BindingMode.TwoWay);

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
            // StrValue is set before isValid() and error are read, so both reflect the new text.
            // The casts expect an IntContent context; with a null or other context the first line
            // throws and the catch takes over.
            try
            {
                ((Termostat.ContentClasess.IntContent)((Xamarin.Forms.Entry)sender).BindingContext).StrValue = e.NewTextValue;
                IsValid = ((Termostat.ContentClasess.IntContent)((Xamarin.Forms.Entry)sender).BindingContext).isValid();
                ((Termostat.ContentClasess.IntContent)((Xamarin.Forms.Entry)sender).BindingContext).HasError = !IsValid;
                Error = ((Termostat.ContentClasess.IntContent)((Xamarin.Forms.Entry)sender).BindingContext).error;
                ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
            }
            catch (Exception)
            {
                ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
                // The catch reuses the IsValid from the last pass that got that far, and HasError
                // is changed only when the context pattern-matches IntContent.
                if (((Entry)sender).BindingContext is Termostat.ContentClasess.IntContent content) content.HasError = !IsValid;
            }
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= bindable_TextChanged;
        }
    }
}
