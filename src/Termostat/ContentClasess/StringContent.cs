/*
 * Holds a string value with undo and redo stacks and checks it as text of at most 11 characters
 * made of letters, digits, whitespace, underscores and hyphens. Validation runs two ways: through
 * IDataErrorInfo, where the indexer for StrValue returns the message shown by binding, and through
 * isValid, which stores the message in error. The current and previous values are read from the
 * tops of the redo and undo stacks, and fall back to an empty string when a stack is empty. The
 * non-copy constructors wire the base function hooks to this class's methods before any value is
 * set, and every constructor fills _StrValue last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Termostat.ContentClasess
{
    public class StringContent : EXTContent<string>, IDataErrorInfo
    {
        private string error;

        /// <summary>
        /// Reads the indexer with an empty name, which matches no case and returns an empty string.
        /// </summary>
        public string Error
        {
            get { return this[string.Empty]; }
        }
        public delegate void ContentValidHandler(object sender, UEventPools.UEPElementEventArgs eventArgs);

        public event ContentValidHandler eNeedValidate;

        /// <summary>
        /// Only StrValue is checked; any other property name returns an empty string, meaning no
        /// error.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "StrValue":
                        {
                            return ValidateStr(_StrValue, "StrValue");
                        }
                }
                return "";
            }
        }

        public override string StrSetVal(string value)
        {
            return value;
        }

        public override string Converter()
        {
            return _StrValue;
        }

        /// <summary>
        /// The value is valid when ValidateStr returns an empty message, and that message is kept
        /// in error.
        /// </summary>
        public override bool isValid()
        {
            error = ValidateStr(_StrValue, "StrValue");
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Checks run in order: null or empty, then longer than 11 characters, then any character
        /// outside letters, digits, whitespace, _ and -. The first failing check returns its
        /// message, and success returns an empty string. Example: AB-12_3 passes, AB#1 fails the
        /// character check, and a 12-character value fails the length check.
        /// </summary>
        private string ValidateStr(string iValue, string fieldName)
        {
            try
            {
                var val = iValue;
                if (string.IsNullOrEmpty(val))
                {
                    error = "Необходимо задать заводской номер.";
                    return error;
                }
                if (val.Length == 0) return " Необходимо задать заводской номер.";
                if (val.Length > 11) return " Слишком большая длинна заводского номера.  ";
                // Keeps only the allowed characters; if the result differs from the original, at
                // least one character was removed.
                var newString = new string(val.Where(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || c.Equals('_') || c.Equals('-')).ToArray());
                if (val != newString) return " содержит не допустимые символы.";
            }
            catch
            {
                return " не корректный формат.";
            }
            error = "";
            return error;
        }

        public void Validate()
        {
            // Raises eNeedValidate with an argument of true, and does nothing when no handler is
            // attached.
            eNeedValidate?.Invoke(this, new UEventPools.UEPElementEventArgs(true));
        }

        public override string GetValue()
        {
            try
            {
                // The current value is the top of RedoValue. Peek on an empty stack throws, and
                // the catch turns that into an empty string.
                return RedoValue.Peek();
            }
            catch
            {
                return "";
            }
        }

        public override string GetPreValue()
        {
            try
            {
                // The previous value is the top of UndoValue, with the same empty-string fallback.
                return UndoValue.Peek();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Starts with an empty value and an empty previous value. The stacks are created before
        /// SetValue and SetPrevValue are called, and _StrValue is read only after both.
        /// </summary>
        public StringContent()
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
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
        /// The base class copies the state, and then _StrValue is recomputed through StrGetVal.
        /// </summary>
        public StringContent(StringContent Copy)
            : base(Copy)
        {
            _StrValue = StrGetVal();
        }
        /// <summary>
        /// Stores Val as both the current and the basic value, and Prev as the previous value.
        /// </summary>
        public StringContent(string Val, string Prev, string name, int __indexarray)
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<string>();
            RedoValue = new Stack<string>();
            _BasicValue = Val;
            _Name = name;
            indexarray = __indexarray;
            SetValue(Val);
            PrevValue = Prev;
            _StrValue = StrGetVal();
        }
        /// <summary>
        /// Works like the four-argument form with Prev equal to Val, so the current and previous
        /// values start out equal.
        /// </summary>
        public StringContent(string Val, string name, int __indexarray)
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<string>();
            RedoValue = new Stack<string>();
            _Name = name;
            indexarray = __indexarray;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _StrValue = StrGetVal();
        }
    }
}
