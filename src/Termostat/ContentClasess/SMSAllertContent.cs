/*
 * Holds a free-text value as an editable string item and reports validation messages through
 * IDataErrorInfo. The check allows only Latin letters, digits, comma, space, dot, underscore,
 * plus, at sign and hyphen, and empty text is valid. Constructors set the base delegates, fresh
 * undo and redo stacks and the value, and compute _StrValue last. The three-argument constructor
 * passes its input through SetNotMasketValue.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace Termostat.ContentClasess
{
    public class SMSAllertContent : EXTContent<string>, IDataErrorInfo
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
        /// Returns null as the empty string and other text unchanged. Text with no forbidden
        /// character clears error, and so does empty text; text with a forbidden character returns
        /// before that point.
        /// </summary>
        public override string StrSetVal(string value)

        {
            if (value == null) { return string.Empty; }
            try
            {
                if (string.IsNullOrEmpty(value)) { error = ""; }
               
                if (Regex.Match(value, "[^a-zA-Z0-9, ._+@-]+").Success)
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

        private string ValidateStr(string iValue, string fieldName)
        {
            string Prep;
            try
            {
                Prep = iValue;
                if (string.IsNullOrEmpty(Prep)) { error = ""; return error; }                

                if (Regex.Match(Prep, "[^a-zA-Z0-9, ._+@-]+").Success)
                { return ("Не корректный формат."); }

            }
            catch
            {
                return "Не корректный формат.";
            }
            error = "";
            return error;
        }
        /// <summary>
        /// Behaves exactly like StrSetVal, including the way it clears error.
        /// </summary>
        public string SetNotMasketValue(string value)
        {
            return StrSetVal(value);
        }
        /// <summary>
        /// Removes spaces, hyphens and parentheses even though the validator allows spaces and
        /// hyphens, so "a-b c" gives "abc".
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
        public SMSAllertContent() :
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
        public SMSAllertContent(SMSAllertContent Copy) : base(Copy)
        {
            OnlyOneStep = true;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Val is both the basic and the current value, and Prev is assigned as the previous value
        /// on its own.
        /// </summary>
        public SMSAllertContent(string Val, string Prev, string name, int __indexarray)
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
        public SMSAllertContent(string Val, string name, int __indexarray)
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
