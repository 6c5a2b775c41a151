namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// Defines the feecategory strings
    /// </summary>
    public enum FeeCategory
    {
        /// <summary>
        /// Cast from parameter field 25; 0 is the disabled value.
        /// </summary>
        Disable = 0,

        Accommodation = 1,

        Restaurant = 2,

        NightClubs = 3,

        Casino = 4,

        OtherFees = 5
    }
}
