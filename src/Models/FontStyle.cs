namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// Defines the font styles that can be used inside a print line
    /// </summary>
    public enum FontStyle
    {
        /// <summary>
        /// Codes start at 1, so 0 is not a style.
        /// </summary>
        Normal = 1,

        DoubleHeight = 2,

        DoubleWidth = 3,

        DoubleHeightAndWidth = 4
    }
}
