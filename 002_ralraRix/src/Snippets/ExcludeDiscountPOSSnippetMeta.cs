/*
 * Opens the exclude-discount page by passing the "/POS/ExcludeDiscount?SessionKey=" path and the
 * "excludediscount" type to the base, which builds the URL.
 */
using ralraRix.Helper;
using POSLibrary.Helpers;
using POSLibrary.Models;

namespace ralraRix.Snippets
{
    public class ExcludeDiscountPOSSnippetMeta : POSSnippetMetaBase
    {
        public ExcludeDiscountPOSSnippetMeta(HoldTicket holdTicket, LoyaltyEngineServices services, string sessionKey)
            : base(holdTicket, services, sessionKey, "/POS/ExcludeDiscount?SessionKey=", "excludediscount")
        {

        }
    }
}
