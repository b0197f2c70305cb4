/*
 * Reads the card number from a magnetic-stripe capture: track 1 (%B<number>^<name>^…?) or
 * track 2 (;<number>=<data>?), as the gift form collects it up to the closing Enter.
 */
namespace ralraRix.GiftAndLoyalty
{
    public class FinancialCard
    {
        public FinancialCard(string track)
        {
            var data = (track ?? "").TrimStart('%', ';');
            // Track 1 puts a format code letter (B for bank cards) before the number.
            if ((track ?? "").StartsWith("%") && data.Length > 0 && char.IsLetter(data[0]))
                data = data.Substring(1);
            var end = data.IndexOfAny(new[] { '^', '=', '?' });
            CardNumber = end < 0 ? data : data.Substring(0, end);
        }

        public string CardNumber { get; }
    }
}
