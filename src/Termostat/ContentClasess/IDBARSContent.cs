/*
 * Wraps a string ID as an editable content item that reports validation messages through
 * IDataErrorInfo. Each non-copy constructor wires the base delegates to this instance's message
 * and string getters. It then creates fresh undo and redo stacks, sets the value, and derives
 * _StrValue last, so SetValue and StrGetVal run only after the stacks exist. Validation of
 * _StrValue runs through isValid, which also stores the message in error, or through the indexer
 * when a binding asks about StrValue. GetValue and GetPreValue read the tops of the redo and undo
 * stacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Termostat.ContentClasess
{
    public class IDBARSContent : EXTContent<string>, IDataErrorInfo
    {
        /// <summary>
        /// Holds the last message written by ValidateStr, whether it ran through isValid or through
        /// the indexer.
        /// </summary>
        public string error;
        /// <summary>
        /// The indexer gets an empty name, which falls to its default branch, so Error is always
        /// the empty string.
        /// </summary>
        public string Error { get { return this[string.Empty]; } }
        /// <summary>
        /// Maps null to the empty string and passes anything else through unchanged, with no
        /// trimming or format check.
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
        /// Runs the same check as the indexer, keeps its message in error, and reports valid only
        /// when that message is empty.
        /// </summary>
        public override bool isValid()
        {
            error = ValidateStr(_StrValue, "StrValue");
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Returns a message or the empty string, and fieldName is not read. Null or empty text is
        /// rejected, and so is text longer than 127 characters: a 127-character ID passes and a
        /// 128-character one fails.
        /// </summary>
        private string ValidateStr(string iValue, string fieldName)
        {
            try
            {
                var TempValue = iValue;
                if (string.IsNullOrEmpty(TempValue))
                {
                    error = "ID не может быть пустым.";
                    return error;
                }

                var ZeroCount = TempValue.Length;
                if (ZeroCount == 0)
                    return ("ID не может быть пустым");

                if (TempValue.Length > 127)
                {
                    return "Не корректный формат.";
                }

            }
            catch
            {
                return "Не корректный формат.";
            }
            error = "";
            return error;
        }

        /// <summary>
        /// Strips spaces, hyphens and parentheses from Value. For example, " 12-(34) 5" becomes
        /// "12-(34)5", then "12(34)5", then "12345".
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
        /// Only the StrValue name is validated. Every other name, including the empty one that
        /// Error passes, yields no error.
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
        /// The current value is the top of the redo stack. When that stack is empty, Peek throws
        /// and the empty string is returned instead.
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
        /// Starts from an empty ID: the current and previous values are both empty strings, and the
        /// name is "string".
        /// </summary>
        public IDBARSContent() :
            base()
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;

            _HasError = false;
            _HasChanged = false;
            OnlyOneStep = true;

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
        /// After the base copy, this sets single-step mode again and recomputes _StrValue from the
        /// copied state.
        /// </summary>
        public IDBARSContent(IDBARSContent Copy) : base(Copy)
        {
            OnlyOneStep = true;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Val becomes both the basic and the current value, while Prev sets the previous value on
        /// its own, so the item can start out already differing from its previous value.
        /// </summary>
        public IDBARSContent(string Val, string Prev, string name, int __indexarray)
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
        /// Val serves as the basic, current and previous value, so a new item starts with old and
        /// new equal.
        /// </summary>
        public IDBARSContent(string Val, string name, int __indexarray)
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
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _StrValue = StrGetVal();
        }





    }
}
