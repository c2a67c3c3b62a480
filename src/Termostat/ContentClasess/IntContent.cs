/*
 * Holds an integer setting with text input, bounds and one exempt value, and reports range errors
 * through IDataErrorInfo. Text is read with the ru-RU culture and currency number style, where a
 * comma is the decimal mark, so dots the user types are turned into commas before parsing. Min and
 * Max bound the value, but a value below Min is still accepted when it equals Default1.
 * Constructors that take no Default1 set it to Min. SetValue formats and reparses the number and
 * leaves it as the only entry on the redo stack. Onchengedmsg builds a two-line report of the old
 * and new values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace Termostat.ContentClasess
{
    public class IntContent : EXTContent<int>, IDataErrorInfo
    {
        /// <summary>
        /// Holds the last message written by ValidateStr.
        /// </summary>
        public string error;
        /// <summary>
        /// The indexer answers the empty name from its default branch, so Error is always the empty
        /// string.
        /// </summary>
        public string Error { get { return this[string.Empty]; } }
        /// <summary>
        /// Inclusive upper bound checked by ValidateStr.
        /// </summary>
        protected int _Max;
        /// <summary>
        /// Inclusive lower bound, except that Default1 is accepted even below it.
        /// </summary>
        protected int _Min;
        /// <summary>
        /// Value accepted even when below _Min. Setting it equal to _Min, as most constructors do,
        /// exempts nothing.
        /// </summary>
        protected int _Default1;


        /// <summary>
        /// Reformats text that parses as an integer with _Format, and returns other text unchanged
        /// so the validator can still reject it. For example, "12.0" becomes "12,0", which parses
        /// as 12 because zero fractional digits are allowed. "12.5" fails to parse and comes back
        /// as typed.
        /// </summary>
        public override string StrSetVal(string value)

        {
            string Temp = value;
            // Dots are rewritten as commas because the ru-RU culture uses a comma as its decimal
            // separator.
            if (Temp.Contains(".")) { Temp = Temp.Replace(".", ","); }
            System.Globalization.CultureInfo provider;
            provider = new System.Globalization.CultureInfo("ru-RU", false);
            // Currency style allows surrounding spaces, leading or trailing signs, parentheses,
            // group and decimal separators and a currency symbol.
            System.Globalization.NumberStyles ns = System.Globalization.NumberStyles.Currency;
            if (!int.TryParse(Temp, ns, provider, out int zero)) { return value; }
            return string.Format(_Format, zero);
        }

        /// <summary>
        /// Parses _StrValue with the same culture and style. TryParse leaves Val at 0 on failure,
        /// so unparseable text converts to 0.
        /// </summary>
        public override int Converter()
        {
            int Val = 0;
            System.Globalization.CultureInfo provider;
            provider = new System.Globalization.CultureInfo("ru-RU", false);
            System.Globalization.NumberStyles ns = System.Globalization.NumberStyles.Currency;
            int.TryParse(_StrValue, ns, provider, out Val);

            return Val;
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
        /// Checks in order that the text is non-empty, ends with a digit, parses as an int and lies
        /// in range. The last-character test rejects text such as "5-" or "5," even though currency
        /// style would parse it. For example, with Min 10, Max 50 and Default1 0: "0" passes as
        /// exempt, "5" and "51" get the range message, and "50" passes.
        /// </summary>
        private string ValidateStr(string iValue, string fieldName)
        {
            var Prep = iValue;

            if (string.IsNullOrEmpty(Prep)) { error = "Введите число."; return error; };
            if (!char.IsDigit(Prep.Last())) { error = "Введите число."; return error; };
            System.Globalization.CultureInfo provider;
            provider = new System.Globalization.CultureInfo("ru-RU", false);
            System.Globalization.NumberStyles ns = System.Globalization.NumberStyles.Currency;
            if (!int.TryParse(Prep, ns, provider, out int zero)) { error = "Введите число."; return error; };

            // The range message quotes _Min and _Max but does not mention the exempt Default1.
            if ((zero < _Min && zero != _Default1) || zero > _Max)
            { error = string.Format("Мин {0}; Макс {1}.", _Min, _Max); return error; }
            error = "";
            return error;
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
        /// The bound setters only store the new value and raise a notification. ValidateStr reads
        /// the new bound the next time it runs.
        /// </summary>
        public int Max
        {
            get => _Max; set
            {
                _Max = value;
                OnPropertyChanged(() => Max);
            }
        }
        public int Min
        {
            get => _Min; set
            {
                _Min = value;
                OnPropertyChanged(() => Min);
            }
        }


        /// <summary>
        /// Changing Default1 changes which below-minimum value ValidateStr lets through.
        /// </summary>
        public int Default1
        {
            get => _Default1; set
            {
                _Default1 = value;
                OnPropertyChanged(() => Default1);
            }
        }

        /// <summary>
        /// The current value is the top of the redo stack, or 0 when that stack is empty.
        /// </summary>
        public override int GetValue()
        {
            try
            {
                return RedoValue.Peek();
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// The previous value is the top of the undo stack, or 0 when that stack is empty.
        /// </summary>
        public override int GetPreValue()
        {
            try
            {
                return UndoValue.Peek();
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the empty string unless _HasChanged. Otherwise the first line reads label Prev,
        /// "= ", old text, and the second reads label NewValue, "= ", new text. The local NewValue
        /// hides the inherited label of the same name, which is why the label is reached through
        /// EXTContent&lt;int&gt;.
        /// </summary>
        public override string Onchengedmsg()
        {
            if (_HasChanged)
            {
                var OldValue = FunctionStrGetPreVal.Invoke();
                var NewValue = FunctionStrGetVal.Invoke();


                // The doubled braces survive the first Format as placeholders whose widths are
                // each text's length plus four. For example, a 4-character Prev label and old text
                // "10" give "{0,-0}{1,-8}= {2,-6}".
                var templ = string.Format("{{0,-{0}}}{{1,-{1}}}= {{2,-{2}}}\n" + "{{3,-{3}}}= {{4,-{4}}}", 0, Prev.Length + 4,
                    OldValue.Length + 4, EXTContent<int>.NewValue.Length + 4, NewValue.Length + 4);
                return string.Format(templ, "", Prev, OldValue, EXTContent<int>.NewValue, NewValue);
            }
            return "";
        }

        /// <summary>
        /// Sends the value through Format and _provider to text and parses it back before storing
        /// it. int.MinValue and int.MaxValue skip that round trip and are stored as they are.
        /// </summary>
        public override void SetValue(int value)
        {
            if ((value != int.MinValue) && (value != int.MaxValue))
            {
                int result = int.Parse(string.Format(_provider, Format, value), _provider);
                _Value = result;
            }
            else { _Value = value; }
            // After clearing, the redo stack holds only the current value, which is what GetValue
            // reads with Peek.
            RedoValue.Clear();
            RedoValue.Push(_Value);
            // CanRedo is raised along with Value so that anything bound to it refreshes too.
            OnPropertyChanged(() => CanRedo);
            OnPropertyChanged(() => Value);
        }

        /// <summary>
        /// Starts at 0 with the full int range. Default1 equals Min, so no value is exempted.
        /// </summary>
        public IntContent() :
            base()
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = "";
            _HasError = false;
            _HasChanged = false;

            UndoValue = new Stack<int>();
            RedoValue = new Stack<int>();

            _Value = 0;

            SetValue(0);
            SetPrevValue(0);
            _Min = int.MinValue;
            _Default1 = _Min;
            _Max = int.MaxValue;
            _NeedShowLamp = true;
            _Name = "int";
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// After the base copy, this takes the bounds and the exempt value from the source and then
        /// recomputes _StrValue.
        /// </summary>
        public IntContent(IntContent Copy) : base(Copy)
        {
            _Min = Copy.Min;
            _Default1 = Copy._Default1;
            _Max = Copy.Max;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Prev sets the previous value on its own, with the full int range and no exempt value.
        /// The bounds are assigned before SetValue runs.
        /// </summary>
        public IntContent(int Val, int Prev, string name, int __indexarray)
        {

            _description = "";

            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;

            UndoValue = new Stack<int>();
            RedoValue = new Stack<int>();
            _BasicValue = Val;
            _Name = name;
            _Min = int.MinValue;
            _Default1 = _Min;
            _Max = int.MaxValue;
            indexarray = __indexarray;
            SetValue(Val);
            PrevValue = Prev;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Same as the four-argument constructor, but also stores a description.
        /// </summary>
        public IntContent(int Val, int Prev, string name, string desc, int __indexarray)
        {


            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = desc;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;

            UndoValue = new Stack<int>();
            RedoValue = new Stack<int>();
            _BasicValue = Val;
            _Name = name;
            _Min = int.MinValue;
            _Default1 = _Min;
            _Max = int.MaxValue;
            indexarray = __indexarray;
            SetValue(Val);
            PrevValue = Prev;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Val serves as the basic, current and previous value, with the full int range.
        /// </summary>
        public IntContent(int Val, string name, int __indexarray)
        {

            _description = "";
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;

            UndoValue = new Stack<int>();
            RedoValue = new Stack<int>();
            _Name = name;
            _Min = int.MinValue;
            _Default1 = _Min;
            _Max = int.MaxValue;
            indexarray = __indexarray;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Same as the three-argument constructor, but also stores a description.
        /// </summary>
        public IntContent(int Val, string name, string desc, int __indexarray)
        {


            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = desc;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;

            UndoValue = new Stack<int>();
            RedoValue = new Stack<int>();
            _Name = name;
            _Min = int.MinValue;
            _Default1 = _Min;
            _Max = int.MaxValue;
            indexarray = __indexarray;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// The bounds come from __Min and __Max, and Default1 copies __Min, so only values inside
        /// the range pass.
        /// </summary>
        public IntContent(int Val, string name, int __Min, int __Max, int __indexarray)
        {


            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;

            UndoValue = new Stack<int>();
            RedoValue = new Stack<int>();
            _Name = name;
            _Min = __Min;
            _Default1 = _Min;
            _Max = __Max;
            indexarray = __indexarray;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Same as the bounded constructor above, but also stores a description.
        /// </summary>
        public IntContent(int Val, string name, int __Min, int __Max, string desc, int __indexarray)
        {

            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = desc;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;

            UndoValue = new Stack<int>();
            RedoValue = new Stack<int>();
            _Name = name;
            _Min = __Min;
            _Default1 = _Min;
            _Max = __Max;
            indexarray = __indexarray;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _StrValue = StrGetVal();
        }

        /// <summary>
        /// Only this constructor takes Default1 separately. For example, Default1 0 with Min 5 and
        /// Max 30 accepts 0 as well as 5 through 30.
        /// </summary>
        public IntContent(int Val, string name, int __Default1, int __Min, int __Max, string desc, int __indexarray)
        {

            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = desc;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;

            UndoValue = new Stack<int>();
            RedoValue = new Stack<int>();
            _Name = name;
            _Min = __Min;
            _Default1 = __Default1;
            _Max = __Max;
            indexarray = __indexarray;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _StrValue = StrGetVal();
        }





    }
}
