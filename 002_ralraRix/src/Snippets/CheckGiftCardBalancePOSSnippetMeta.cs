/*
 * Opens the gift-card balance page by passing the "/POS/GiftCardBalance?SessionKey=" path and the
 * "giftcardbalance" type to the base, which builds the URL.
 */
using ralraRix.Helper;
using POSLibrary.Helpers;
using POSLibrary.Models;

namespace ralraRix.Snippets
{
    public class CheckGiftCardBalancePOSSnippetMeta : POSSnippetMetaBase
    {
        public CheckGiftCardBalancePOSSnippetMeta(HoldTicket holdTicket, LoyaltyEngineServices services, string sessionKey)
            : base(holdTicket, services, sessionKey, "/POS/GiftCardBalance?SessionKey=", "giftcardbalance")
        {

        }
        
    }
}
