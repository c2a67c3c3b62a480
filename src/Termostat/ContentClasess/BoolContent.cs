/*
 * A boolean content item that a view can flip by tapping, and that describes itself with the words
 * "вкл." (on) and "выкл." (off). The current value is read from the top of RedoValue and the
 * previous one from the top of UndoValue, and both fall back to false. When the item has changed,
 * Onchengedmsg lays out the old and new states as two aligned lines. Every constructor builds its
 * own tap command, so a copy never shares one with its source. All but the copy constructor also
 * wire the base delegates to this instance's methods and create fresh stacks before setting the
 * value.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Windows.Input;
using Termostat.ContentClasess;

namespace Termostat.ContentClasess
{
    public class BoolContent : EXTContent<bool>
    {
        private string error;
        /// <summary>
        /// Hides a base member of the same name, so code holding a base-typed reference reaches the
        /// base member, not this command.
        /// </summary>
        private new ICommand tapCommand;
        protected string _Content2;
        protected string _Content;

        /// <summary>
        /// Text is passed through unchanged, and no parsing into a bool happens here.
        /// </summary>
        public override string StrSetVal(string value)
        {
            return value;
        }

        public override bool Converter()
        {
            return true;
        }

        public override bool isValid()
        {
            return true;
        }

        public new ICommand TapCommand
        {
            get
            {
                return tapCommand;
            }
        }

        /// <summary>
        /// The command parameter is ignored. Each tap sets Value to the opposite of its current
        /// state through the Value setter.
        /// </summary>
        private void OnTapped(object s)
        {            
            Value = !Value;
        }

        public string Content2
        {
            get { return _Content2; }
            set
            {
                _Content2 = value;
                // Passes the property to the base notification method as an expression rather than
                // as a string name.
                OnPropertyChanged(() => Content2);
            }
        }

        public string Content
        {
            get { return _Content; }
            set 
            {
                _Content = value;
                OnPropertyChanged(() => Content);
            }
        }
        public override Boolean GetValue()
        {
            try
            {
                // An empty or unset stack makes Peek throw, and that is caught and reported as
                // false, the same as a stored false.
                return RedoValue.Peek();
            }
            catch
            {
                return false;
            }
        }
        public override Boolean GetPreValue()
        {
            try
            {
                return UndoValue.Peek();
            }
            catch
            {
                return false;
            }
        }
        public override string Onchengedmsg()
        {
           if (this._HasChanged)
            {
                // Goes through the base delegates, which the value constructors point at
                // StrGetPreVal and StrGetVal.
                string strGetPreVal = FunctionStrGetPreVal();
                string strGetVal = FunctionStrGetVal();
                // Builds a composite format whose widths come from each text's own length plus
                // four, so every field gets four trailing spaces. For a three-character Prev and
                // NewValue, going from off to on, the format becomes {0,-0}{1,-7}= {2,-9}\n{3,-7}=
                // {4,-8}. That gives the old label and "= выкл.", then a line break, the new label
                // and "= вкл.".
                string format = string.Format("{{0,-{0}}}{{1,-{1}}}= {{2,-{2}}}\n{{3,-{3}}}= {{4,-{4}}}",
                 0, Prev.Length + 4, strGetPreVal.Length + 4, NewValue.Length + 4, strGetVal.Length + 4);
                return string.Format(format, "", Prev, strGetPreVal, NewValue, strGetVal);

            }
            // Unchanged items contribute an empty string.
            return "";
        }

        public override String StrGetPreVal()
        {
            // GetPreValue gives false for an empty stack, so a missing history reads as off.
            if (!GetPreValue()) return "выкл.";
            return "вкл."; 
        }
        public override String StrGetVal()
        {
            if (!GetValue()) return "выкл.";
            return "вкл.";
        }
        #region Конструкторы
        public BoolContent()
            : base()
        {
            base.FunctionOnchengedmsg = this.Onchengedmsg;
            base.FunctionStrGetPreVal = this.StrGetPreVal;
            base.FunctionStrGetVal = this.StrGetVal;
            _HasError = false;
            _HasChanged = false;
            // The stacks are created before SetValue and SetPrevValue run, because GetValue and
            // GetPreValue read the tops of these stacks.
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            _Value = false;
            SetValue(false);
            SetPrevValue(false);
            Content = "";
            Content2 = "";
            _NeedShowLamp = true;
            _Name = "BOOL";
            _description = "";
            OnlyOneStep = true;

            // Xamarin.Forms.Command wraps OnTapped, which receives the command parameter as an
            // object.
            tapCommand = new Xamarin.Forms.Command(this.OnTapped);            
        }

        /// <summary>
        /// Copies the two captions and the lamp flag over the base copy. The command is new and
        /// bound to this copy, so tapping it toggles the copy, not the source.
        /// </summary>
        public BoolContent(BoolContent Copy)
            : base(Copy)
        {
            Content = Copy.Content;
            Content2 = Copy.Content2;
            NeedShowLamp = Copy.NeedShowLamp;
            OnlyOneStep = true;
            tapCommand = new Xamarin.Forms.Command(this.OnTapped);
        }

        public BoolContent(bool Val, bool Prev, string name, int __indexarray)       
        {
            base.FunctionOnchengedmsg = this.Onchengedmsg;
            base.FunctionStrGetPreVal = this.StrGetPreVal;
            base.FunctionStrGetVal = this.StrGetVal;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            // _Value, _BasicValue and SetValue all receive Val, while PrevValue gets the separate
            // Prev argument.
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Prev;           
            _Name = name;
            indexarray = __indexarray;
            tapCommand = new Xamarin.Forms.Command(this.OnTapped);
        }

        public BoolContent(bool Val, bool Prev, string name, string Descript, int __indexarray)
        {
            base.FunctionOnchengedmsg = this.Onchengedmsg;
            base.FunctionStrGetPreVal = this.StrGetPreVal;
            base.FunctionStrGetVal = this.StrGetVal;
            _description = Descript;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Prev;
            _Name = name;
            indexarray = __indexarray;
            tapCommand = new Xamarin.Forms.Command(this.OnTapped);
        }

        public BoolContent(bool Val, string name, int __indexarray)
        {
            base.FunctionOnchengedmsg = this.Onchengedmsg;
            base.FunctionStrGetPreVal = this.StrGetPreVal;
            base.FunctionStrGetVal = this.StrGetVal;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            // With no previous value given, the previous state starts equal to the current one.
            PrevValue = Val;
            _Name = name;
            indexarray = __indexarray;
            tapCommand = new Xamarin.Forms.Command(this.OnTapped);
        }

        public BoolContent(bool Val, string name, string Descript, int __indexarray)
        {
            base.FunctionOnchengedmsg = this.Onchengedmsg;
            base.FunctionStrGetPreVal = this.StrGetPreVal;
            base.FunctionStrGetVal = this.StrGetVal;
            _description = Descript;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            indexarray = __indexarray;
            tapCommand = new Xamarin.Forms.Command(this.OnTapped);
        }        

        public BoolContent(bool Val, string name, string __Content, string __Content2, int __indexarray)
        {
            base.FunctionOnchengedmsg = this.Onchengedmsg;
            base.FunctionStrGetPreVal = this.StrGetPreVal;
            base.FunctionStrGetVal = this.StrGetVal;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            // Captions are set through the properties, so change notification is raised during
            // construction.
            Content = __Content;
            Content2 = __Content2;
            indexarray = __indexarray;
            tapCommand = new Xamarin.Forms.Command(this.OnTapped);
        }
        public BoolContent(bool Val, string name, string __Content, string __Content2, string Descript, int __indexarray)
        {
            base.FunctionOnchengedmsg = this.Onchengedmsg;
            base.FunctionStrGetPreVal = this.StrGetPreVal;
            base.FunctionStrGetVal = this.StrGetVal;
            _description = Descript;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            OnlyOneStep = true;
            UndoValue = new Stack<bool>();
            RedoValue = new Stack<bool>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            Content = __Content;
            Content2 = __Content2;
            indexarray = __indexarray;
            tapCommand = new Xamarin.Forms.Command(this.OnTapped);
        }        
        #endregion
    }
}
