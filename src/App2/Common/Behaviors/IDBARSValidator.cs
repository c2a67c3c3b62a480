/*
 * Validates an Entry's text by passing each edit to the IDBARSContent object set as the entry's
 * BindingContext and mirroring that object's verdict. On every TextChanged the handler writes the
 * new text into StrValue and calls isValid(). It stores the result in IsValid and, negated, in the
 * content's HasError, copies the content's error into Error, and paints the text red when invalid.
 * The handler is subscribed in OnAttachedTo and removed in OnDetachingFrom, so validation runs
 * only while the behavior is attached.
 */
using System;
using Xamarin.Forms;

namespace App2.Common.Behaviors
{
    public class IDBARSValidator : Behavior<Entry>
    {
        /// <summary>
        /// Only the private setter can change this value, through the key; OneWayToSource pushes
        /// each new value out to whatever the property is bound to.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(Termostat.ContentClasess.IDBARSContent), default(bool), BindingMode.OneWayToSource);
        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create("MaxValue", typeof(int), typeof(Termostat.ContentClasess.IDBARSContent), 0, BindingMode.TwoWay);
        public static readonly BindableProperty MinValueProperty = BindableProperty.Create("MinValue", typeof(int), typeof(Termostat.ContentClasess.IDBARSContent), 0, BindingMode.TwoWay);
        public static readonly BindableProperty ErrorProperty = BindableProperty.Create("Error", typeof(string), typeof(Termostat.ContentClasess.IDBARSContent), "", BindingMode.TwoWay);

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
            // StrValue is assigned before isValid() and error are read, so both are taken after
            // the content has received the new text. If the BindingContext is null or not an
            // IDBARSContent, the first cast throws and nothing else in the try runs.
            try
            {
                ((Termostat.ContentClasess.IDBARSContent)((Xamarin.Forms.Entry)sender).BindingContext).StrValue = e.NewTextValue;
                IsValid = ((Termostat.ContentClasess.IDBARSContent)((Xamarin.Forms.Entry)sender).BindingContext).isValid();
                ((Termostat.ContentClasess.IDBARSContent)((Xamarin.Forms.Entry)sender).BindingContext).HasError = !IsValid;
                Error = ((Termostat.ContentClasess.IDBARSContent)((Xamarin.Forms.Entry)sender).BindingContext).error;
                ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
            }
            catch (Exception)
            {
                ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
                // The color comes from the IsValid left by the last pass that reached the
                // assignment, and HasError is set only when the context really is an
                // IDBARSContent.
                if (((Entry)sender).BindingContext is Termostat.ContentClasess.IDBARSContent content) content.HasError = !IsValid;
            }
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= bindable_TextChanged;
        }
    }
}
