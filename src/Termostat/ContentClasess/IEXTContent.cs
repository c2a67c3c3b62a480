namespace Termostat.ContentClasess
{
    /// <summary>
    /// Editable value with undo and redo history. BoxedValue is the current value and
    /// BoxedPrevValue is the one it is compared against.
    /// </summary>
    public interface IEXTContent
    {
        int ArrayIndex { get; set; }
        bool HasError { get; set; }
        bool HasChanged { get; set; }
         string Name { get; set; }
         string ShortName { get; set; }
         void Undo();
         void Redo();
         void Clear();
         void TruncateHistory();
         bool CanUndo { get; }
         bool CanRedo { get; }
         object BoxedValue { get; set; }
        object BoxedPrevValue { get; set; }
        /// <summary>
        /// Marks the current value as unchanged.
        /// </summary>
        void Unchanged();

    }
}
