namespace App2._710.Units.Econom
{
    /// <summary>
    /// A picker choice: its number and the name shown for it.
    /// </summary>
    public class EcoDay
    {
        public int num { get; set; }
        public string name { get; set; }
    }
}
