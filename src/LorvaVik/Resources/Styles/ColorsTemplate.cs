namespace LorvaVik.Resources.Styles
{
    /// <summary>
    /// The app's colours for code that cannot take them from XAML (toasts).
    /// </summary>
    public static class ColorsTemplate
    {
        /// <summary>
        /// The primary colour #16316F, the one the pages' bars use.
        /// </summary>
        public static System.Drawing.Color GetPrimaryBackgroundColor()
        {
            return System.Drawing.Color.FromArgb(0x16, 0x31, 0x6F);
        }

        /// <summary>
        /// The same colour with the given opacity, 0..1.
        /// </summary>
        public static System.Drawing.Color WithAlpha(this System.Drawing.Color color, double alpha)
        {
            return System.Drawing.Color.FromArgb((int)(alpha * 255), color);
        }
    }
}
