/*
 * A string content item whose text is limited to ASCII letters, digits, space, comma, period,
 * underscore, plus, at sign and hyphen, checked through IDataErrorInfo for data binding.
 * ValidateStr is the single rule, and isValid and the StrValue indexer both use it. StrSetVal
 * never rejects text; it only maps null to an empty string and clears error for acceptable input.
 * The current and previous values are the tops of RedoValue and UndoValue, with an empty string
 * when a stack is empty. GetNotMasketValue strips formatting characters from Value to give a
 * compact form.
 */
using System.ComponentModel;
using System.Collections.Generic;  
using System;
using System.Text.RegularExpressions;

using UEventPools;

namespace Termostat.ContentClasess
{
    public class CGAContent : EXTContent<string>, IDataErrorInfo
    {
        public string error;

        public delegate void ContentValidHandler(object sender, UEPElementEventArgs eventArgs);
        public event ContentValidHandler eNeedValidate;

        public string Error
        {
            get { return this[string.Empty]; }
        }
        /// <summary>
        /// Returns any non-null input unchanged and turns null into an empty string. error is
        /// cleared except when the text contains a character outside the allowed set.
        /// </summary>
        public override string StrSetVal(string value)
        {
            if (value == null)
                return string.Empty;
            try
            {
                if (String.IsNullOrEmpty(value))
                    error = "";
                if (Regex.Match(value, "[^a-zA-Z0-9, ._+@-]+").Success)
                    return value;
            }
            catch
            { }
            error = "";
            return value;
        }

        public override string Converter()
        {
            return _StrValue;
        }
        public override bool isValid()
        {
            error = ValidateStr(_StrValue, "StrValue");
            return (String.IsNullOrEmpty(error));
        }
        /// <summary>
        /// Empty or null text counts as valid. "a.b@c-d" passes, while "a/b" or any Cyrillic letter
        /// fails, because the pattern searches for one or more characters outside the allowed set.
        /// </summary>
        private string ValidateStr(string iValue, string fieldName)
        {
            try
            {
                string v = iValue;
                if (String.IsNullOrEmpty(v))
                {
                    error = "";
                    return error;
                }
                // Only the failure message is returned here; isValid sets error from it, not this
                // method.
                if (Regex.Match(v, "[^a-zA-Z0-9, ._+@-]+").Success)
                    return "Не корректный формат.";
            }
            catch
            {
                return "Не корректный формат.";
            }
            error = "";
            return error;
        }
        public string SetNotMasketValue(string value)
        {
            return StrSetVal(value);
        }
        /// <summary>
        /// Value must be non-null. Trims it and removes spaces, hyphens and parentheses, so " (123)
        /// 45-67 " becomes "1234567".
        /// </summary>
        public string GetNotMasketValue()
        {
            return Value.Trim().Replace(" ", string.Empty).
                            Replace("-", string.Empty).
                            Replace("(", string.Empty).
                            Replace(")", string.Empty);
        }
        public void Validate()
        {
            if(eNeedValidate != null)
                eNeedValidate(this, new UEPElementEventArgs(true));
        }
        public string this[string propertyName]
        {
            get
            {
                // Only StrValue is validated. Any other name, including the empty one that Error
                // uses, yields no error.
                if (propertyName == "StrValue")
                {
                    return ValidateStr(_StrValue, "StrValue");
                }
                return "";
            }
        }
        public override String GetValue()
        {
            try
            {
                // Peek on an empty or unset stack throws, and the catch turns that into an empty
                // string.
                return RedoValue.Peek();
            }
            catch
            {
                return ("");
            }
        }
        public override String GetPreValue()
        {
            try
            {
                return UndoValue.Peek();
            }
            catch
            {
                return "";
            }
        }
        #region Конструкторы
        public CGAContent()
            : base()
        {
            base.FunctionOnchengedmsg = this.Onchengedmsg;
            base.FunctionStrGetPreVal = this.StrGetPreVal;
            base.FunctionStrGetVal = this.StrGetVal;
            OnlyOneStep = true;
            _HasError = false;
            _HasChanged = false;
            UndoValue = new Stack<string>();
            RedoValue = new Stack<string>();
            _Value = "";
            SetValue("");
            SetPrevValue("");
            _NeedShowLamp = true;
            _Name = "string";
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Only OnlyOneStep and _StrValue are set here; all other state comes from the base copy
        /// constructor.
        /// </summary>
        public CGAContent(CGAContent Copy)
            : base(Copy)
        {
            OnlyOneStep = true;
            _StrValue = StrGetVal();
        }

        public CGAContent(string Val, string Prev, string name, int __indexarray)
        {
            base.FunctionOnchengedmsg = this.Onchengedmsg;
            base.FunctionStrGetPreVal = this.StrGetPreVal;
            base.FunctionStrGetVal = this.StrGetVal;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<string>();
            RedoValue = new Stack<string>();
            _BasicValue = Val;
            _Name = name;
            indexarray = __indexarray;
            SetValue(Val);
            PrevValue = Prev;
            _StrValue = StrGetVal();
        }
        public CGAContent(string Val, string name, int __indexarray)
        {
            base.FunctionOnchengedmsg = this.Onchengedmsg;
            base.FunctionStrGetPreVal = this.StrGetPreVal;
            base.FunctionStrGetVal = this.StrGetVal;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<string>();
            RedoValue = new Stack<string>();
            _Name = name;
            indexarray = __indexarray;
            // Val passes through StrSetVal for the starting, current and previous values, so a
            // null Val becomes an empty string in all three.
            _BasicValue = SetNotMasketValue(Val);
            SetValue(SetNotMasketValue(Val));
            PrevValue = SetNotMasketValue(Val);
            _StrValue = StrGetVal();
        }
        #endregion

    }

}
