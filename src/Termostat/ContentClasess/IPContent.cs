/*
 * Holds an IPv4 address as an editable string item and reports validation messages through
 * IDataErrorInfo. The validator first turns commas into dots and rejects any character other than
 * digits and dots. It then matches the whole text against a dotted-quad pattern. Constructors set
 * the base delegates, fresh undo and redo stacks and the value, and compute _StrValue last. The
 * three-argument constructor passes its input through SetNotMasketValue, which here only turns
 * null into the empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace Termostat.ContentClasess
{
    public class IPContent : EXTContent<string>, IDataErrorInfo
    {
        /// <summary>
        /// Holds the last message written by ValidateStr.
        /// </summary>
        public string error;
        /// <summary>
        /// The indexer's default branch answers the empty name, so Error is always the empty
        /// string.
        /// </summary>
        public string Error { get { return this[string.Empty]; } }
        /// <summary>
        /// Maps null to the empty string and returns other text unchanged; the address is not
        /// reformatted.
        /// </summary>
        public override string StrSetVal(string value)

        {
            if (value == null) { return string.Empty; }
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
            string prep = "";
            try
            {
                var Prep = iValue;
                if (string.IsNullOrEmpty(Prep))
                {
                    prep = error = "Пожалуйста введите IP."; return prep;
                }

                // Commas are accepted as separators because they become dots before the filter and
                // the pattern see the text.
                Prep = Prep.Replace(",", ".");
                // Keeps only digits and dots. If anything was dropped, the input held some other
                // character, such as a space.
                var clean = new string((from c in Prep
                                        where char.IsDigit(c) || c == '.'
                                        select c).ToArray());

                if (Prep != clean)
                { prep = error = "Есть запрещенные символы"; return prep; }
                // The pattern checks each octet against 0 to 255 and is anchored, so the whole text
                // must be the address: "1.2.3.4.5" fails.
                Regex check = new Regex("^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$");
                if (!check.IsMatch(Prep))
                { prep = error = "Не верный IP адрес."; return prep; }

                prep = error = "";


            }
            catch
            {
                prep = error = "";
            }

            error = "";
            return prep;
        }
        /// <summary>
        /// Applies the same null-to-empty mapping as StrSetVal; no mask characters are removed from
        /// IP text.
        /// </summary>
        public string SetNotMasketValue(string value)
        {
            return StrSetVal(value);
        }
        /// <summary>
        /// Returns Value as is, unlike the phone and ID items, which strip separators.
        /// </summary>
        public string GetNotMasketValue()
        {
            return Value;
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
        /// Starts with empty current and previous values and the name "string".
        /// </summary>
        public IPContent() :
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
        /// Copies from a PhoneContent through the base constructor, then restores single-step mode
        /// and recomputes _StrValue.
        /// </summary>
        public IPContent(PhoneContent Copy) : base(Copy)
        {
            OnlyOneStep = true;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Val is both the basic and the current value, and Prev is assigned as the previous value
        /// on its own.
        /// </summary>
        public IPContent(string Val, string Prev, string name, int __indexarray)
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
        /// Val is stored as the empty string in all three.
        /// </summary>
        public IPContent(string Val, string name, int __indexarray)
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
