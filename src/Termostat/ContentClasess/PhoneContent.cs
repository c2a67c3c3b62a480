/*
 * Holds a phone number as an editable string item and reports validation messages through
 * IDataErrorInfo. The validator strips spaces, hyphens and parentheses and requires the rest to
 * parse as a long. It then matches the result against a pattern of an optional plus, a 7 and ten
 * digits. An empty number counts as valid here. Constructors set the base delegates, fresh undo
 * and redo stacks and the value, and derive _StrValue last.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace Termostat.ContentClasess
{
    public class PhoneContent : EXTContent<string>, IDataErrorInfo
    {
        /// <summary>
        /// Holds the last message written by ValidateStr; StrSetVal can also clear it.
        /// </summary>
        public string error;
        /// <summary>
        /// The indexer's default branch answers the empty name, so Error is always the empty
        /// string.
        /// </summary>
        public string Error { get { return this[string.Empty]; } }
        /// <summary>
        /// Returns null as the empty string and any other text unchanged. Empty text and text
        /// matching the pattern also clear error; other text returns before that point.
        /// </summary>
        public override string StrSetVal(string value)

        {
            if (value == null) { return string.Empty; }
            try
            {
                if (string.IsNullOrEmpty(value)) { error = ""; }
                // The pattern takes an optional plus, one 7, three digits optionally in
                // parentheses, then three, two and two digits with optional hyphens. For example,
                // "+7(912)345-67-89" matches, and "89123456789" does not.
                if (!Regex.Match(value, "^\\+?[7]{1}\\(?\\d{3}\\)?\\d{3}\\-?\\d{2}\\-?\\d{2}$").Success)
                { return value; }
            }
            catch
            {
            }
            error = "";
            return value;
        }

        public override string Converter()
        {
            return _StrValue;
        }

        /// <summary>
        /// Stores the validator's message in error and reports valid only when that message is
        /// empty.
        /// </summary>
        public override bool isValid()
        {
            error = ValidateStr(_StrValue, "StrValue");
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Returns the empty string for empty input. Otherwise the separators are removed first, so
        /// "+7 (912) 345-67-89" becomes "+79123456789". That parses as a long, since a leading plus
        /// is allowed, and it matches the pattern.
        /// </summary>
        private string ValidateStr(string iValue, string fieldName)
        {
            string Prep;
            try
            {
                Prep = iValue;
                if (string.IsNullOrEmpty(Prep)) { error = ""; return error; }

                var TempValue = Prep.Trim().Replace(" ", string.Empty).Replace("-", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty);
                // The long parse rejects letters and other symbols before the pattern runs, so
                // text such as "7abc" gets the enter-number message.
                var isnum = long.TryParse(TempValue, out long d);
                if (!isnum) { return (" Введите номер."); }
                var ZeroCount = TempValue.Length;
                if (ZeroCount == 0) { return (" Введите номер."); }
                if (!Regex.Match(TempValue, "^\\+?[7]{1}\\(?\\d{3}\\)?\\d{3}\\-?\\d{2}\\-?\\d{2}$").Success) 
                { return  ("Не корректный формат."); }

            }
            catch
            {
                return "Не корректный формат.";
            }
            error = "";
            return error;
        }
        /// <summary>
        /// Behaves exactly like StrSetVal, including clearing error for matching or empty text.
        /// </summary>
        public string SetNotMasketValue(string value)
        {
            return StrSetVal(value);
        }
        /// <summary>
        /// Strips spaces, hyphens and parentheses from Value, so "+7 (912) 345-67-89" gives
        /// "+79123456789".
        /// </summary>
        public string GetNotMasketValue()
        {
            return Value.Trim().Replace(" ", string.Empty).Replace("-", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty);
        }

        public void Validate()
        {
            // если есть подписчики у события
            eNeedValidate?.Invoke(this, new UEventPools.UEPElementEventArgs(true));
        }

        // объявление делегата
        public delegate void ContentValidHandler(object sender, UEventPools.UEPElementEventArgs eventArgs);
        public event ContentValidHandler eNeedValidate;

        /// <summary>
        /// Only the StrValue name is validated; any other name yields no error.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "StrValue":
                        return ValidateStr(_StrValue, "StrValue");

                    default: return "";
                }
            }
        }

        /// <summary>
        /// The current value is the top of the redo stack, or the empty string when that stack is
        /// empty.
        /// </summary>
        public override string GetValue()
        {
            try
            {
                return RedoValue.Peek();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// The previous value is the top of the undo stack, or the empty string when that stack is
        /// empty.
        /// </summary>
        public override string GetPreValue()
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




        /// <summary>
        /// Starts with empty current and previous values, which validate as correct, and the name
        /// "string".
        /// </summary>
        public PhoneContent() :
            base()
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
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
        /// After the base copy, this restores single-step mode and recomputes _StrValue.
        /// </summary>
        public PhoneContent(PhoneContent Copy) : base(Copy)
        {
            OnlyOneStep = true;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Val is both the basic and the current value, and Prev is assigned as the previous value
        /// on its own.
        /// </summary>
        public PhoneContent(string Val, string Prev, string name, int __indexarray)
        {


            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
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


        /// <summary>
        /// Each of the basic, current and previous values goes through SetNotMasketValue, so a null
        /// Val is stored as the empty string.
        /// </summary>
        public PhoneContent(string Val, string name, int __indexarray)
        {


            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;

            UndoValue = new Stack<string>();
            RedoValue = new Stack<string>();
            _Name = name;
            indexarray = __indexarray;
            _BasicValue = SetNotMasketValue(Val);
            SetValue(SetNotMasketValue(Val));
            PrevValue = SetNotMasketValue(Val);
            _StrValue = StrGetVal();
        }





    }
}
