/*
 * Keeps one editable value of type T together with the value it replaced, with undo and redo
 * history and flags for binding a form field. The top of RedoValue is the current value and the
 * top of UndoValue the previous one. Value and PrevValue read and write those tops, while StrValue
 * passes typed text through StrSetVal, isValid and Converter before assigning Value. Each change
 * recomputes HasChanged by comparing the two tops, and HasChanged rebuilds msgonCH and posts
 * eHAS_Changed to the main thread. ResetTo, Clear, Unchanged and TruncateHistory collapse both
 * stacks to one item each when they succeed, after which neither CanUndo nor CanRedo is true.
 */
using App2.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Termostat.Common;
using UEventPools;
using Xamarin.Forms;

namespace Termostat.ContentClasess
{
    public class EXTContent<T> : BaseModel, IEXTContent
    {
        /// <summary>
        /// Position of this item in a caller's array; ArrayIndex reads and writes the same field,
        /// and the copy constructor carries it over.
        /// </summary>
        public int indexarray;

        public delegate void ContentChangedHandler(object sender, UEPElementEventArgs eventArgs);
        /// <summary>
        /// Raised from the HasChanged setter each time the flag is assigned, even when it keeps its
        /// value.
        /// </summary>
        public event ContentChangedHandler eHAS_Changed;
        public delegate void ContentErrorHandler(object sender, UEPElementEventArgs eventArgs);
        /// <summary>
        /// Raised synchronously by the HasError and IsitValid setters with the new error state.
        /// </summary>
        public event ContentErrorHandler eHAS_Error;

        public int ArrayIndex
        {
            get
            {
                return indexarray;
            }

            set
            {
                indexarray = value;
            }
        }

        protected string _description;
        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }
        private bool _OnlyOneStep;
        /// <summary>
        /// When true, SetPrevValue only pushes into an empty UndoValue and Undo does not feed
        /// RedoValue, so the undo stack keeps the first previous value instead of a history.
        /// </summary>
        public bool OnlyOneStep
        {
            get => _OnlyOneStep;
            set => SetProperty(ref _OnlyOneStep, value);
        }

        /// <summary>
        /// Column labels used by Onchengedmsg.
        /// </summary>
        protected const string Prev = "cтарое значение";
        protected const string NewValue = "новое значение";

        /// <summary>
        /// Top is the value PrevValue reports; depth above one means an undo step is available
        /// (CanUndo).
        /// </summary>
        public Stack<T> UndoValue;
        /// <summary>
        /// Top is the current value that Value and GetValue report; items below it are values Redo
        /// can restore, so depth above one means CanRedo.
        /// </summary>
        public Stack<T> RedoValue;

        /// <summary>
        /// Starts with empty stacks, so the base GetValue and GetPreValue throw until a value is
        /// pushed.
        /// </summary>
        public EXTContent()
        {
            // Method groups of virtual methods dispatch virtually, so an override of Onchengedmsg,
            // StrGetPreVal or StrGetVal in a derived type is what these delegates call.
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            OnlyOneStep = false;
            Format = "{0}";
            _description = "";
            UndoValue = new Stack<T>();
            RedoValue = new Stack<T>();
            // Both commands always report they can execute, so Undo and Redo guard themselves with
            // CanUndo and CanRedo.
            CMD_Redo = new CommandSample.DelegateCommand(OnCMD_Redo, CanExecute);
            CMD_Undo = new CommandSample.DelegateCommand(OnCMD_Undo, CanExecute);
        }

        private bool CanExecute(object obj)
        {
            return true;
        }

        private void OnCMD_Redo()
        {
            Redo();
        }

        private void OnCMD_Undo()
        {
            Undo();
        }

        /// <summary>
        /// The delegates point at the copy's own methods, so its change message and formatted
        /// strings are built from its own values, not the source's.
        /// </summary>
        public EXTContent(EXTContent<T> Copy)
        {
            // Assigned first because the HasChanged setter below builds msgonCH through these
            // delegates. Unlike the parameterless constructor, this one creates no CMD_Undo or
            // CMD_Redo.
            FunctionOnchengedmsg = Onchengedmsg;
            FunctionStrGetPreVal = StrGetPreVal;
            FunctionStrGetVal = StrGetVal;
            UndoValue = Copy.UndoValue.Clone();
            RedoValue = Copy.RedoValue.Clone();
            // _Value is set through the field, bypassing the Value setter, so no history is pushed
            // and no change is compared.
            _Value = Copy.Value;
            BasicValue = Copy.BasicValue;
            BasicPValue = Copy.BasicPValue;
            Name = Copy.Name;
            indexarray = Copy.indexarray;
            NeedShowLamp = Copy.NeedShowLamp;
            OnlyOneStep = Copy.OnlyOneStep;
            Format = Copy.Format;
            Description = Copy.Description;
            // HasError and HasChanged go through their setters, so eHAS_Error fires and a
            // HasChanged notification is posted to the main thread.
            HasError = Copy.HasError;
            HasChanged = Copy.HasChanged;
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => PrevValue);
            _StrValue = StrGetVal();
        }
        public Func<string> FunctionOnchengedmsg;
        /// <summary>
        /// Onchengedmsg calls these two rather than StrGetPreVal and StrGetVal directly, so
        /// replacing them changes the value text in the change message.
        /// </summary>
        public Func<string> FunctionStrGetPreVal;
        public Func<string> FunctionStrGetVal;

        protected string _Format;

        /// <summary>
        /// Composite format with placeholder {0}, used by StrGetVal and StrGetPreVal; the
        /// parameterless constructor sets it to "{0}".
        /// </summary>
        public string Format
        {
            get => _Format;
            set { _Format = value; OnPropertyChanged(() => Format); }
        }
        protected bool _NeedShowLamp;
        public bool NeedShowLamp
        {
            get => _NeedShowLamp;
            set { _NeedShowLamp = value; OnPropertyChanged(() => NeedShowLamp); }
        }
        protected bool _HasError = false;
        /// <summary>
        /// Negation of HasError for bindings that need the opposite flag; the HasError setter
        /// raises its notification.
        /// </summary>
        public virtual bool InversHasError { get { return !_HasError; } }
        public virtual bool HasError
        {
            get => _HasError;
            set
            {
                _HasError = value;
                OnPropertyChanged(() => HasError);
                OnPropertyChanged(() => InversHasError);
                eHAS_Error?.Invoke(this, new UEPElementEventArgs(_HasError));
            }
        }
        /// <summary>
        /// Same flag as HasError seen the other way: setting true clears the error. Its setter
        /// raises HasError's notification and eHAS_Error.
        /// </summary>
        public virtual bool IsitValid
        {
            get => !_HasError;
            set
            {
                _HasError = !value;
                OnPropertyChanged(() => HasError);
                eHAS_Error?.Invoke(this, new UEPElementEventArgs(_HasError));
            }
        }

        /// <summary>
        /// Makes the current stack tops the new baseline: they become BasicPValue and BasicValue,
        /// each stack shrinks to one item and HasChanged is cleared. An empty stack makes Pop
        /// throw; the catch swallows it and HasChanged is still reset.
        /// </summary>
        public void Unchanged()
        {
            try
            {
                T tmp1 = UndoValue.Pop();
                T tmp2 = RedoValue.Pop();
                UndoValue.Clear();
                RedoValue.Clear();
                BasicPValue = tmp1;
                BasicValue = tmp2;
                // The current value goes back first: PrevValue's change message reads it.
                RedoValue.Push(tmp2);
                PrevValue = tmp1;
                // RedoValue holds one item here, so CanRedo is false and nextValue follows the
                // current value.
                if (!CanRedo)
                {
                    nextValue = tmp2;
                }
                SetValue(tmp2);
                 OnPropertyChanged(() => Value);
                 OnPropertyChanged(() => PrevValue);
            }
            catch { }
            _HasChanged = false;
            OnPropertyChanged(() => HasChanged);
        }
        protected bool _HasChanged = false;
        public bool HasChanged
        {
            get => _HasChanged;
            set
            {
                _HasChanged = value;
                // msgonCH is rebuilt at once on the calling thread, while the event and the
                // HasChanged notification are queued to the main thread and run later.
                msgonCH = Onchengedmsg();
                Xamarin.Forms.Device.BeginInvokeOnMainThread(
                () =>
                {
                    eHAS_Changed?.Invoke(this, new UEPElementEventArgs(_HasChanged));
                    OnPropertyChanged(() => HasChanged);
                });
            }
        }
        protected string _Name;
        public string Name
        {
            get => _Name;
            set
            { _Name = value; OnPropertyChanged(() => Name); }
        }

        protected string _ShortName;
        public string ShortName
        {
            get => _ShortName;
            set
            { _ShortName = value; OnPropertyChanged(() => ShortName); }
        }
        protected string _msgonCH;
        public string msgonCH
        {
            get => _msgonCH;
            set
            { _msgonCH = value; OnPropertyChanged(() => msgonCH); }
        }
        /// <summary>
        /// Empty when nothing changed; otherwise one padded line: a 16-wide blank, the Prev label,
        /// the previous text, the NewValue label and the current text, each left-aligned.
        /// </summary>
        public virtual string Onchengedmsg()
        {
            if (_HasChanged)
                return string.Format("{0,-16}{1,-17}= {2,-16}{3,-17}= {4,-15}", "", Prev, FunctionStrGetPreVal(), NewValue, FunctionStrGetVal());
            return "";
        }
        /// <summary>
        /// Formats with the raw Format string under the current culture.
        /// </summary>
        public virtual string StrGetPreVal()
        {
            return string.Format(_Format, GetPreValue());
        }
        public virtual string StrGetVal()
        {
            return string.Format(_Format, GetValue());
        }
        /// <summary>
        /// The value a Redo would bring back, or the current value when there is none: Undo sets it
        /// to the value being left, Redo to the item beneath the new top, and Value sets it when
        /// CanRedo is false.
        /// </summary>
        protected T _nextValue;
        public T nextValue
        {
            get => _nextValue;
            set { _nextValue = value; OnPropertyChanged(() => nextValue); }
        }

        /// <summary>
        /// Baseline pair that Clear restores; Unchanged and TruncateHistory set them from the stack
        /// tops. Setting them raises no notification.
        /// </summary>
        protected T _BasicValue;
        public T BasicValue
        {
            get => _BasicValue;
            set { _BasicValue = value; }
        }

        protected T _BasicPValue;
        public T BasicPValue
        {
            get => _BasicPValue;
            set { _BasicPValue = value;  }
        }

        /// <summary>
        /// Unboxing cast: the object must hold exactly a T, so for a float content a boxed double
        /// throws InvalidCastException.
        /// </summary>
        public object BoxedValue
        {
            get { return Value; }
            set { Value = (T)value; }
        }
        public object BoxedPrevValue
        {
            get { return PrevValue; }
            set { PrevValue = (T)value; }
        }
        /// <summary>
        /// Normalization hook applied to typed text before validation; the base returns it
        /// unchanged.
        /// </summary>
        public virtual string StrSetVal(string value)
        {
            return value;
        }
        /// <summary>
        /// Convert.ChangeType uses the current culture here; text that does not parse throws
        /// FormatException.
        /// </summary>
        public virtual T Converter()
        {
            return (T)Convert.ChangeType(StrValue, typeof(T));
        }
        public virtual bool isValid()
        {
            return true;
        }
        protected string _StrValue;
        public string StrValue
        {
            get { return _StrValue; }
            set
            {
                // The normalized text is stored first because isValid and Converter read the
                // stored text, not the argument.
                _StrValue = StrSetVal(value);
                if (isValid())
                {
                    // The Value setter records history, rewrites _StrValue from the value and
                    // raises StrValue itself; when the value is unchanged it returns early and no
                    // StrValue notification is raised.
                    Value = Converter();
                    return;
                }
                else
                {
                    // Bad input leaves Value untouched. When the undo stack holds at most one
                    // item, its top is duplicated so that CanUndo becomes true. This throws if the
                    // undo stack is empty.
                    if (!OnlyOneStep && UndoValue.Count() <= 1)
                    {
                        T lastvalue = UndoValue.Peek();
                        UndoValue.Push(lastvalue);
                        OnPropertyChanged(() => UndoValue);
                        OnPropertyChanged(() => PrevValue);
                        OnPropertyChanged(() => CanRedo);
                        OnPropertyChanged(() => CanUndo);
                    }
                }
                OnPropertyChanged(() => StrValue);
            }
        }
        protected T _Value;
        public T Value
        {
            get => GetValue();
            set
            {
                T getVal = GetValue();
                if (getVal.Equals(value)) return;
                // Example: current 1, previous 1; Value = 2 gives UndoValue [1, 1] and RedoValue
                // [2], so CanUndo and HasChanged are true and CanRedo false.
                SetPrevValue(GetValue());
                if (!CanRedo)
                {
                    nextValue = value;
                }
                // SetValue clears RedoValue, so assigning a value discards any values Redo could
                // still restore.
                SetValue(value);
                OnPropertyChanged(() => Value);
                OnPropertyChanged(() => PrevValue);
                T getVal2 = GetValue();
                T getPrevVal2 = GetPreValue();
                if (!getPrevVal2.Equals(getVal2))
                {
                    HasChanged = true;
                }
                else
                    HasChanged = false;

                // Set through the field so StrSetVal and validation do not run again.
                _StrValue = StrGetVal();

                OnPropertyChanged(() => StrValue);
            }
        }

        protected T _PrevValue;

        /// <summary>
        /// Undo never pops the bottom item, which is the base previous value, hence the threshold
        /// of two.
        /// </summary>
        public bool CanUndo
        {
            get { return UndoValue.Count > 1; }
        }
        public bool CanRedo
        {
            get { return RedoValue.Count > 1; }

        }

        /// <summary>
        /// Peek on an empty stack throws InvalidOperationException; FloatContent overrides this to
        /// return 0.
        /// </summary>
        public virtual T GetValue()
        { return (RedoValue.Peek()); }

        /// <summary>
        /// Replaces the whole redo stack with the single new value and records no undo step, so
        /// callers push the previous value first.
        /// </summary>
        public virtual void SetValue(T value)
        { _Value = value; RedoValue.Clear(); RedoValue.Push(value); OnPropertyChanged(() => CanRedo); }

        /// <summary>
        /// Starts a fresh history at one value: both stacks hold it and both flags are cleared
        /// through their fields, so eHAS_Changed and eHAS_Error are not raised. msgonCH, BasicValue
        /// and BasicPValue keep their values.
        /// </summary>
        public void ResetTo(T value)
        {
            _Value = value;
            _PrevValue = value;
            UndoValue.Clear();
            RedoValue.Clear();
            RedoValue.Push(value);
            UndoValue.Push(value);
            _HasChanged = false;
            _HasError = false;
            OnPropertyChanged(() => HasChanged);
            OnPropertyChanged(() => HasError);
            OnPropertyChanged(() => CanRedo);
            OnPropertyChanged(() => CanRedo);
            OnPropertyChanged(() => CanUndo);
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => PrevValue);
            _StrValue = StrGetVal();
            OnPropertyChanged(() => StrValue);
        }

        /// <summary>
        /// Re-raises the notifications of the main bound properties without changing any state.
        /// </summary>
        public virtual void Upload()
        {
            OnPropertyChanged(() => Name);
            OnPropertyChanged(() => CanRedo);
            OnPropertyChanged(() => CanUndo);
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => HasChanged);
            OnPropertyChanged(() => HasError);
            OnPropertyChanged(() => PrevValue);
            OnPropertyChanged(() => StrValue);
        }
        /// <summary>
        /// Top of UndoValue; throws on an empty stack unless overridden.
        /// </summary>
        public virtual T GetPreValue()
        { return (UndoValue.Peek()); }

        /// <summary>
        /// With OnlyOneStep set, only the first previous value enters UndoValue; later calls update
        /// _PrevValue alone, so this path never makes CanUndo true.
        /// </summary>
        protected void SetPrevValue(T value)
        {
            _PrevValue = value;
            if (OnlyOneStep)
            {
                if (UndoValue.Count() == 0)
                {
                    UndoValue.Push(value);
                }
            }
            else
                UndoValue.Push(value);
            OnPropertyChanged(() => CanUndo);

        }
        /// <summary>
        /// Sets the previous value without touching the current one. With OnlyOneStep the top is
        /// swapped in place; otherwise the value is pushed as a new undo step. HasChanged then
        /// compares the current value with the given one.
        /// </summary>
        public void ReplacePrevValue(T value)
        {
            _PrevValue = value;
            if (OnlyOneStep)
            {
                if (UndoValue.Count() == 0)
                {
                    UndoValue.Push(value);
                }
                else
                {
                    UndoValue.Pop();
                    UndoValue.Push(value);
                }
            }
            else
                UndoValue.Push(value);
            if (!GetValue().Equals(value))
            {
                HasChanged = true;
            }
            else
                HasChanged = false;
            OnPropertyChanged(() => msgonCH);
            OnPropertyChanged(() => HasChanged);
            OnPropertyChanged(() => PrevValue);
            OnPropertyChanged(() => CanRedo);
            OnPropertyChanged(() => CanUndo);

        }
        public T PrevValue
        {
            get => GetPreValue();
            set
            {
                SetPrevValue(value);
                // Compares with the _Value field rather than the redo top; SetValue writes both to
                // the same value.
                if (!GetPreValue().Equals(_Value))
                {
                    HasChanged = true;
                }
                else
                    HasChanged = false;
                OnPropertyChanged(() => PrevValue);
            }
        }
        public ICommand CMD_Redo { get; set; }
        public ICommand CMD_Undo { get; set; }
        /// <summary>
        /// Pops the newest previous value and, unless OnlyOneStep is set, pushes it onto the redo
        /// stack when it differs from the current value. The check on CanUndo leaves at least one
        /// item in UndoValue.
        /// </summary>
        public void Undo()
        {
            if (CanUndo)
            {

                // Example: UndoValue [1, 1], RedoValue [2]: the pop yields 1, which differs from 2
                // and is pushed, leaving UndoValue [1] and RedoValue [2, 1]; the current value is
                // 1, CanRedo is true and HasChanged false.
                T getval = UndoValue.Pop();
                if (!OnlyOneStep)
                {
                    // nextValue keeps the value being left, which a Redo would restore.
                    nextValue = RedoValue.Peek();
                    if (!nextValue.Equals(getval))
                    { RedoValue.Push(getval); }
                }

                T getVal2 = GetValue();
                T getPrevVal2 = GetPreValue();
                if (!getPrevVal2.Equals(getVal2))
                {
                    HasChanged = true;
                }
                else
                    HasChanged = false;
                _StrValue = StrGetVal();
                OnPropertyChanged(() => StrValue);
                OnPropertyChanged(() => CanUndo);
                OnPropertyChanged(() => CanRedo);
                OnPropertyChanged(() => Value);
                OnPropertyChanged(() => PrevValue);

            }
        }
        /// <summary>
        /// Moves the current value back onto UndoValue and uncovers the one beneath it. Continuing
        /// the Undo example, RedoValue [2, 1] drops 1 to leave [2] with nextValue 2, and UndoValue
        /// becomes [1, 1], so the current value is 2 again and HasChanged true.
        /// </summary>
        public void Redo()
        {
            if (CanRedo)
            {
                T getroll = RedoValue.Pop();
                // Looks two deep only to set nextValue to what a further Redo would restore; the
                // item goes straight back.
                if (RedoValue.Count > 1)
                {
                    T getval = RedoValue.Pop();
                    nextValue = RedoValue.Peek();
                    RedoValue.Push(getval);
                }
                else
                    nextValue = RedoValue.Peek();
                UndoValue.Push(getroll);
                T getVal2 = GetValue();
                T getPrevVal2 = GetPreValue();
                if (!getPrevVal2.Equals(getVal2))
                {
                    HasChanged = true;
                }
                else
                    HasChanged = false;
                _StrValue = StrGetVal();
                OnPropertyChanged(() => StrValue);
                OnPropertyChanged(() => CanUndo);
                OnPropertyChanged(() => CanRedo);
                OnPropertyChanged(() => Value);
                OnPropertyChanged(() => PrevValue);

            }
        }
        /// <summary>
        /// Restores the two basic values as the only history; the text and HasChanged follow them.
        /// </summary>
        public void Clear()
        {
            UndoValue.Clear();
            RedoValue.Clear();
            UndoValue.Push(BasicPValue);
            RedoValue.Push(BasicValue);
            // EqualityComparer<T>.Default also copes with null values.
            HasChanged = !EqualityComparer<T>.Default.Equals(BasicPValue, BasicValue);
            _StrValue = StrGetVal();
            OnPropertyChanged(() => StrValue);
        }
        /// <summary>
        /// Same reduction as Unchanged but without the try block, so an empty stack throws to the
        /// caller, and HasChanged ends as the comparison of the two kept tops instead of false.
        /// </summary>
        public void TruncateHistory()
        {
            T tmp1 = UndoValue.Pop();
            T tmp2 = RedoValue.Pop();
            UndoValue.Clear();
            RedoValue.Clear();
            BasicPValue = tmp1;
            BasicValue = tmp2;
            RedoValue.Push(tmp2);
            PrevValue = tmp1;
            // push recomputes HasChanged from the stack tops, replacing what the PrevValue setter
            // derived from _Value.
            push(tmp2);
            OnPropertyChanged(() => StrValue);
        }
        /// <summary>
        /// Sets the current value without recording an undo step, then recomputes HasChanged.
        /// </summary>
        void push(T value)
        {
            if (!CanRedo)
            {
                nextValue = value;
            }
            SetValue(value);
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => PrevValue);
            T getVal2 = GetValue();
            T getPrevVal2 = GetPreValue();
            if (!getPrevVal2.Equals(getVal2))
            {
                HasChanged = true;
            }
            else
                HasChanged = false;

        }
        public virtual void OnPrevEquals()
        {

        }

        public virtual void OnPrevnotEquals()
        {

        }
        public virtual void OnEquals()
        {

        }
        /// <summary>
        /// True means the content is in error.
        /// </summary>
        public bool CheckCredentials()
        {

            return HasError;
        }
        public virtual void OnnotEquals()
        {
        }


    }
}
