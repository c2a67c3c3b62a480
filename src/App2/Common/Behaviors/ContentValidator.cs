/*
 * Ties an Entry's text to a content object in its BindingContext. Each text change is copied into
 * the content's StrValue, and then its isValid() is asked. The answer goes to IsValid, to the
 * content's HasError, to the Error text and to the Entry's colour, which turns red when the text
 * is invalid. Each subclass only picks the content type and passes a function that reads that
 * content's message. The handler is hooked in OnAttachedTo and unhooked in OnDetachingFrom.
 */
using System;
using Termostat.ContentClasess;
using Xamarin.Forms;

namespace App2.Common.Behaviors
{
    /// <summary>
    /// The validators of the text content classes: like RangeValidator, the check itself lives in
    /// the BindingContext's isValid(), and its message in that class's error field.
    /// </summary>
    public abstract class ContentValidator<TContent, T> : Behavior<Entry> where TContent : EXTContent<T>
    {
        /// <summary>
        /// Outside code can only read IsValid, because setting it needs this private key. With
        /// OneWayToSource, a binding on it carries each result out to its source, not the other
        /// way.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(ContentValidator<TContent, T>), default(bool), BindingMode.OneWayToSource);
        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;
        public static readonly BindableProperty ErrorProperty = BindableProperty.Create("Error", typeof(string), typeof(ContentValidator<TContent, T>), "", BindingMode.TwoWay);

        readonly Func<TContent, string> errorOf;

        protected ContentValidator(Func<TContent, string> errorOf)
        {
            this.errorOf = errorOf;
        }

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

        /// <summary>
        /// StrValue goes first so isValid() checks the text just typed.
        /// </summary>
        void bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            var content = ((Entry)sender).BindingContext as TContent;
            // An Entry whose context is null or of another type is left as it is: no flag, message
            // or colour changes.
            if (content == null) return;
            content.StrValue = e.NewTextValue;
            IsValid = content.isValid();
            content.HasError = !IsValid;
            // This runs only after isValid() has checked the new StrValue, so the message belongs
            // to the same text.
            Error = errorOf(content);
            ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= bindable_TextChanged;
        }
    }

    public class CGAValidator : ContentValidator<CGAContent, string>
    {
        public CGAValidator() : base(content => content.error) { }
    }

    public class CGPValidator : ContentValidator<CGPContent, string>
    {
        public CGPValidator() : base(content => content.error) { }
    }

    public class BARS_DescValidator : ContentValidator<BARS_DescContent, string>
    {
        public BARS_DescValidator() : base(content => content.error) { }
    }

    public class FloatRangeValidator : ContentValidator<FloatContent, float>
    {
        public FloatRangeValidator() : base(content => content.error) { }
    }
}
