/*
 * Specializes the editable value for float fields typed as text, adding Min and Max limits and
 * validation through IDataErrorInfo. Typed text is normalized by StrSetVal, checked by ValidateStr
 * through isValid, parsed by Converter under the ru-RU culture and assigned to Value, where
 * SetValue rounds it to Format. GetValue and GetPreValue return fallbacks instead of throwing on
 * empty stacks, and the change message spans two lines. Each constructor other than the copy one
 * seeds both stacks with one value, so a new instance starts with CanUndo and CanRedo false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using UEventPools;

namespace Termostat.ContentClasess
{
    public class FloatContent : EXTContent<float>, IDataErrorInfo
    {

        public delegate void ContentValidHandler(object sender, UEPElementEventArgs eventArgs);
        /// <summary>
        /// Raised only by Validate, with true.
        /// </summary>
        public event ContentValidHandler eNeedValidate;


        /// <summary>
        /// The indexer has no case for an empty name, so this object-level error is always empty.
        /// </summary>
        public string Error => this[string.Empty];

        /// <summary>
        /// Message from the last ValidateStr call, empty when that call passed.
        /// </summary>
        public string error;

        protected float _Max;
        protected float _Min;

        /// <summary>
        /// Bounds for ValidateStr and ValidateMinMax; changing them does not revalidate the current
        /// text.
        /// </summary>
        public float Max
        {
            get => _Max;
            set { _Max = value; OnPropertyChanged(() => Max); }
        }
        public float Min
        {
            get => _Min;
            set { _Min = value; OnPropertyChanged(() => Min); }
        }



        /// <summary>
        /// Value is checked against Min and Max, StrValue is re-parsed by ValidateStr, which also
        /// overwrites the error field, and any other name reports no error.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "Value":
                        return ValidateMinMax(Value, "Value");
                    case "StrValue":
                        return ValidateStr(StrValue, "StrValue");
                }
                return "";
            }
        }
        /// <summary>
        /// An empty RedoValue gives 0 instead of an exception.
        /// </summary>
        public override float GetValue()
        {
            try
            {
                return (RedoValue.Peek());
            }
            catch
            { return 0f; }
        }
        /// <summary>
        /// With no previous value yet the current value is used, and 0 when both stacks are empty.
        /// </summary>
        public override float GetPreValue()
        {
            try
            {
                return (UndoValue.Peek());
            }
            catch
            {
                if (UndoValue.Count == 0)
                {
                    if (RedoValue.Count > 0)
                    {
                        return (RedoValue.Peek());
                    }
                    else return 0f;
                }
                else return 0f;
            }

        }
        /// <summary>
        /// Rounds through the display format so the stored value matches the text: with Format
        /// "{0:#0.##}", 3.14159 is stored as 3.14. float.MinValue and float.MaxValue skip the round
        /// trip and are stored as given. Format must produce text float.Parse accepts with
        /// _provider, or the parse throws.
        /// </summary>
        public override void SetValue(float value)
        {
            if (value != float.MinValue && value != float.MaxValue)
            {
                float valueF = float.Parse(string.Format(_provider, Format, value), _provider); ;
                _Value = valueF;
            }
            else
                _Value = value;
            RedoValue.Clear();
            RedoValue.Push(_Value);
            OnPropertyChanged(() => CanRedo);
            // Also raises Value's notification, which the base SetValue does not.
            OnPropertyChanged(() => Value);
        }

        public override string Onchengedmsg()
        {
            if (_HasChanged)
            {
                string m1 = FunctionStrGetPreVal();
                string m2 = FunctionStrGetVal();

                // The doubled braces build a pattern whose widths are each text's length plus
                // four: previous text "21,5" makes the third field {2,-8}. The \n puts the new
                // value on its own line.
                return string.Format(string.Format("{{0,-{0}}}{{1,-{1}}}= {{2,-{2}}}\n{{3,-{3}}}= {{4,-{4}}}", 0, Prev.Length + 4, m1.Length + 4, NewValue.Length + 4, m2.Length + 4), "", Prev, m1, NewValue, m2);
            }
            return "";
        }


        /// <summary>
        /// The base parameterless constructor runs first, creating the commands and setting Format
        /// to "{0}"; the stacks it made are replaced here.
        /// </summary>
        public FloatContent()
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            UndoValue = new Stack<float>();
            RedoValue = new Stack<float>();
            _Value = 0F;
            // Seeds RedoValue and then UndoValue with 0, so the current and previous values start
            // equal.
            SetValue(0F);
            SetPrevValue(0F);
            _Min = float.MinValue;
            _Max = float.MaxValue;
            _NeedShowLamp = true;
            _Name = "float";
            _Format = "{0:#0.##}";
            _StrValue = StrGetVal();
        }


        /// <summary>
        /// The base copy constructor copies history, flags and Format, and creates no CMD_Undo or
        /// CMD_Redo; only the limits are added before the text is rebuilt.
        /// </summary>
        public FloatContent(FloatContent Copy) : base(Copy)
        {
            _Min = Copy.Min;
            _Max = Copy.Max;
            _StrValue = StrGetVal();
        }
        public FloatContent(float Val, float Prev, string name, ref bool[] __HASError, ref bool[] __HASChanged, int __indexarray)
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<float>();
            RedoValue = new Stack<float>();
            _Value = Val;
            _BasicValue = Val;
            // SetValue runs while Format still holds the base default "{0}", so Val is not rounded
            // to the format assigned below.
            SetValue(Val);
            // Goes through the PrevValue setter, so HasChanged is raised when Prev differs from
            // Val.
            PrevValue = Prev;
            _Name = name;
            _Min = float.MinValue;
            _Max = float.MaxValue;
            Format = "{0:#0.##}";
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }
        public FloatContent(float Val, string name, int __indexarray)
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<float>();
            RedoValue = new Stack<float>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            // Seeds UndoValue with Val through the PrevValue setter, which also sets HasChanged by
            // comparing it with _Value.
            PrevValue = Val;
            _Name = name;
            _Min = float.MinValue;
            _Max = float.MaxValue;
            Format = "{0:#0.##}";
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }
        /// <summary>
        /// A caller-supplied Format is applied after SetValue, so it shapes the initial text and
        /// later roundings but not the seeded value.
        /// </summary>
        public FloatContent(float Val, string name, string __Format, int __indexarray)
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<float>();
            RedoValue = new Stack<float>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            _Min = float.MinValue;
            _Max = float.MaxValue;
            Format = __Format;
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }
        /// <summary>
        /// As the previous constructor, with a description as well.
        /// </summary>
        public FloatContent(float Val, string name, string __Format, string desc, int __indexarray)
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = desc;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<float>();
            RedoValue = new Stack<float>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            _Min = float.MinValue;
            _Max = float.MaxValue;
            Format = __Format;
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }
        /// <summary>
        /// Min and Max are stored but Val is not checked against them, so HasError starts false
        /// even for an out-of-range value.
        /// </summary>
        public FloatContent(float Val, string name, float __Min, float __Max, int __indexarray)
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<float>();
            RedoValue = new Stack<float>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            _Min = __Min;
            _Max = __Max;
            Format = "{0:#0.##}";
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }
        public FloatContent(float Val, string name, string desc, float __Min, float __Max, int __indexarray)
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = desc;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<float>();
            RedoValue = new Stack<float>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            _Min = __Min;
            _Max = __Max;
            Format = "{0:#0.##}";
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }
        /// <summary>
        /// Combines caller-supplied limits and Format; the Format is applied after SetValue, as in
        /// the other constructors.
        /// </summary>
        public FloatContent(float Val, string name, float __Min, float __Max, string __Format, int __indexarray)
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = "";
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<float>();
            RedoValue = new Stack<float>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            _Min = __Min;
            _Max = __Max;
            Format = __Format;
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }
        public FloatContent(float Val, string name, float __Min, float __Max, string __Format, string desc, int __indexarray)
        {
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            _description = desc;
            _HasError = false;
            _HasChanged = false;
            _NeedShowLamp = true;
            UndoValue = new Stack<float>();
            RedoValue = new Stack<float>();
            _Value = Val;
            _BasicValue = Val;
            SetValue(Val);
            PrevValue = Val;
            _Name = name;
            _Min = __Min;
            _Max = __Max;
            Format = __Format;
            indexarray = __indexarray;
            _StrValue = StrGetVal();
        }
        /// <summary>
        /// Lifted comparison: against a null value both tests are false, so no message results. The
        /// limits are shown with one decimal.
        /// </summary>
        private string ValidateMinMax(double? floatValue, string fieldName)
        {
            if (floatValue < _Min || floatValue > _Max)
                return string.Format("Мин {0,0:#0.0}, Макс {1,0:#0.0}.", _Min, _Max);

            return "";
        }
        /// <summary>
        /// Reformats text that parses: "3.14159" becomes "3,14159", parses as 3.14159 under ru-RU
        /// and returns "3,14" with the default Format. Text that does not parse, or ends in a
        /// non-digit such as "5.", comes back as typed.
        /// </summary>
        public override string StrSetVal(string value)
        {
            // value must not be null, since Contains and Last are called on it.
            string fstring= value;
            float fValue = 0.0f;
            // A dot is accepted as the decimal separator by turning it into the ru-RU comma.
            if (fstring.Contains("."))
            {
                fstring = fstring.Replace(".", ",");
            }
            CultureInfo provider = new CultureInfo("ru-RU", false);
            // Currency style also admits group separators, a sign and the culture's currency
            // symbol.
            NumberStyles style = NumberStyles.Currency;
            if (!float.TryParse(fstring, style, provider, out fValue))
                return value;
            string outstring = string.Format(provider, _Format, fValue);
            if (!Char.IsDigit(fstring.Last()))
                return value;
            return outstring;
        }
        /// <summary>
        /// Parses the stored normalized text under ru-RU; a failed parse yields 0. The StrValue
        /// setter calls it only after isValid passes.
        /// </summary>
        public override float Converter()
        {
            float fValue = 0.0f;
            CultureInfo provider = new CultureInfo("ru-RU", false);
            NumberStyles style = NumberStyles.Currency;
            float.TryParse(_StrValue, style, provider, out fValue);
            return fValue;
        }
        /// <summary>
        /// Validates the stored normalized text, not an argument, and leaves the message in error.
        /// </summary>
        public override bool isValid()
        {
            error = ValidateStr(_StrValue, "StrValue");
            return string.IsNullOrEmpty(error);
        }
        /// <summary>
        /// Checks in order: empty text, a non-digit last character, a failed ru-RU parse after
        /// turning dots into commas, then the limits; the first failure sets error and returns it,
        /// and success empties it. Example: with Min 0 and Max 40, "45" parses but fails the range
        /// check.
        /// </summary>
        public string ValidateStr(string fValue, string fieldName)
        {
            string fString = fValue;
            float value = 0.0f;
            if (string.IsNullOrEmpty(fString))
            {
                error = "Введите число.";
                return error;
            }
            if (!Char.IsDigit(fString.Last()))
            {
                error = "Введите число.";
                return error;
            }
            if (fString.Contains("."))
            {
                fString = fString.Replace(".", ",");
            }
            CultureInfo provider = new CultureInfo("ru-RU", false);
            NumberStyles style = NumberStyles.Currency;
            if (!float.TryParse(fString, style, provider, out value))
            {
                error = "Введите число.";
                return error;
            }
            if (value < _Min || value > _Max)
            {
                error = string.Format("Мин {0,0:#0.0}; Макс {1,0:#0.0}.", _Min, _Max);
                return error;
            }
            error = "";
            return error;
        }
        /// <summary>
        /// Lets subscribers run their own validation; ValidateStr is not called here.
        /// </summary>
        public void Validate()
        {
            eNeedValidate?.Invoke(this, new UEPElementEventArgs(true));
        }

    }
}
