namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// Defines the values regarding what to print in receipt end or clerk information just to be sent
    /// and keep the last value saved
    /// </summary>
    public enum PrintClerkMachineOptions
    {
        /// <summary>
        /// Print nothing
        /// </summary>
        DontPrintClerkMachine = 0,

        /// <summary>
        /// Prints machine number and description on receipt's end
        /// </summary>
        PrintMachineNumberAndDescriptionOnReceipt = 1,

        /// <summary>
        /// Prints clerk description on receipt's start
        /// </summary>
        PrintClerkDescriptionInReceiptStart = 2,

        /// <summary>
        /// Prints clerk machine on receipt's start
        /// </summary>
        PrintClerkMachineOnReceiptStart = 3
    }
}
