namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// Implicit codes: Short is 0 and Analytical is 1.
    /// </summary>
    public enum ReportType
    {
        /// <summary>
        /// The result includes suppliers only
        /// </summary>
        Short,

        /// <summary>
        /// The result includes everything
        /// </summary>
        Analytical
    }
}
