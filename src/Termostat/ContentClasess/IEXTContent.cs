namespace Termostat.ContentClasess
{
    /// <summary>
    /// Editable value with undo and redo history. Value_2 is the current value and PrevValue_2 is
    /// the one it is compared against.
    /// </summary>
    public interface IEXTContent
    {
        int indexarray_2 { get; set; }
        bool HasError { get; set; }
        bool HasChanged { get; set; }
         string Name { get; set; }
         string ShortName { get; set; }
         void Undo();
         void Redo();
         void Clear();
         void TruncateHistory();
         bool Count1 { get; }
         bool Count2 { get; }
         object Value_2 { get; set; }
        object PrevValue_2 { get; set; }
        /// <summary>
        /// Marks the current value as unchanged.
        /// </summary>
        void Unchanged();

    }
}
