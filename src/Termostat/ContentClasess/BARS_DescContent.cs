/*
 * A free-text string content item for the shared content base class, with length validation
 * exposed through IDataErrorInfo for data binding. The current value is the top of RedoValue and
 * the previous one is the top of UndoValue, and each falls back to an empty string. All
 * constructors but the copy one point the base's message and text delegates at this instance and
 * create both stacks before any value is set. Every constructor caches _StrValue last. isValid and
 * the StrValue indexer share ValidateStr, so both report the same message.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;  

using System;
using UEventPools;

namespace Termostat.ContentClasess
{
    public class BARS_DescContent : EXTContent<string>, IDataErrorInfo
    {
        public string error;
        
        public delegate void ContentValidHandler(object sender, UEPElementEventArgs eventArgs);
        public event ContentValidHandler eNeedValidate;

        /// <summary>
        /// The indexer answers only for StrValue, so the object-level error asked for with an empty
        /// name is always an empty string.
        /// </summary>
        public string Error
        {
            get { return this[string.Empty]; }
        }
        public override string StrSetVal(string value)
        {
            if (value == null)
                return string.Empty;
            return value;
        }
        
        public override string Converter()
        {
            return _StrValue;
        }
        /// <summary>
        /// Also stores the message in error, so callers can read why the value was rejected.
        /// </summary>
        public override bool isValid()
        {
            error = ValidateStr(_StrValue, "StrValue");
            return (String.IsNullOrEmpty(error));
        }
        private string ValidateStr(string iValue, string fieldName)
        {
            try
            {
                // Up to 127 characters pass and 128 fail. A null value throws here and is reported
                // as a format error instead.
                if(iValue.Length > 127)
                    return "Должно быть меньше 127 символов.";
            }
            catch
            {
                return "Не корректный формат.";
            }
            error = "";
            return error;
        }
        public void Validate()
        {
            // Raised only when there are subscribers, and the argument carries true as its
            // parameter.
            if(eNeedValidate != null)
                eNeedValidate(this, new UEPElementEventArgs(true));
        }
        public string this[string propertyName]
        {
            get
            {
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
        #region Defalut constructor
        public BARS_DescContent() 
            :base()
        {
            base.FunctionOnchengedmsg = this.Onchengedmsg;
            base.FunctionStrGetPreVal = this.StrGetPreVal;
            base.FunctionStrGetVal = this.StrGetVal;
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
        /// The cast throws if the argument is not an EXTContent&lt;string&gt;. Only OnlyOneStep and
        /// _StrValue are set here; the rest comes from the base copy constructor.
        /// </summary>
        public BARS_DescContent(IDBARSContent Copy) : base((EXTContent<string>)Copy)
        {
            OnlyOneStep = true;
            _StrValue = StrGetVal();
        }

        public BARS_DescContent(string Val, string Prev, string name, int __indexarray)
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
            // Unlike the three-argument constructor, the previous value may differ from the
            // current one.
            PrevValue = Prev;
            _StrValue = StrGetVal();
        }
        public BARS_DescContent(string Val, string name, int __indexarray)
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
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _StrValue = StrGetVal();
        }
        #endregion
    }

}
