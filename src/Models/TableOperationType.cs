/*
 * Numeric codes for restaurant-table operations, covering opening and closing, transfers, returns
 * and reports. No member has value 2, 6 or 7, so casting one of those codes gives an unnamed value
 * and not an error.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum TableOperationType
    {
        /// <summary>
        /// Defines an open table
        /// </summary>
        OpenTable = 0,

        StartClosureProcedure = 1,

        FinalClose = 3,

        StartTransferTransactions = 4,

        StartAReturnTransaction = 5,

        ReadAvaiableLinesForSelectionWhilePartialTransfering = 8,

        SelectAlreadyReadLinesForTransferWhilePartialTransfering=9,

        ReportOpenTables=10,

        ReadOpenTableOrder=11,

        CheckIfTableClosureCompleted=12,

        ReadOpenTableStatusOrderNumberAndTotal = 13,

        CloseAllOpenTablesWithCash = 14,

        UnselectOpenTable = 15

    }
}
