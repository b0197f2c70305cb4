/*
 * Declares card entry modes, tender actions and tender kinds for gift and loyalty handling.
 */
namespace ralraRix.GiftAndLoyalty
{
    /// <summary>
    /// The enumeration indicating the type of entry.
    /// </summary>
    public enum FinancialCardEntryMode
    {
        Manual,
        Swiped,
    }

    /// <summary>
    /// An enumeration of gift functions.
    /// </summary>
    public enum TenderActions
    {
        /// <summary>
        /// Undefined is zero, the default of any unset field of this type.
        /// </summary>
        Undefined,
        Activate,
        Credit,
        Charge,
        Balance,
        Void,
    }

    public enum TenderTransactionType
    {
        Undefined,
        Gift,
        Loyalty,
    }
}
