/*
 * Declares card entry modes, tender actions and tender kinds for gift and loyalty handling, and the
 * tender transaction the gift form builds from them.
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

    public class TenderTransaction
    {
        public TenderTransaction(TenderTransactionType type, TenderActions action, string tenderCode, string cardNumber, bool swiped, decimal amount, string customerCode)
        {
            Type = type; Action = action; TenderCode = tenderCode; CardNumber = cardNumber; Swiped = swiped; Amount = amount; CustomerCode = customerCode;
        }

        public TenderTransactionType Type { get; }
        public TenderActions Action { get; }
        public string TenderCode { get; }
        public string CardNumber { get; }
        public bool Swiped { get; }
        public decimal Amount { get; }
        public string CustomerCode { get; }

        /// <summary>
        /// The card number with all but its last four characters masked, for messages.
        /// </summary>
        public string GetCardNumberMask()
            => CardNumber == null || CardNumber.Length <= 4 ? CardNumber : new string('*', CardNumber.Length - 4) + CardNumber.Substring(CardNumber.Length - 4);
    }
}
