/*
 * Opens the apply-coupon page by passing the "/POS/ApplyCoupon?SessionKey=" path and the
 * "applycoupon" type to the base, which builds the URL.
 */
using ralraRix.Helper;
using POSLibrary.Helpers;
using POSLibrary.Models;

namespace ralraRix.Snippets
{
    public class ApplyCouponPOSSnippetMeta : POSSnippetMetaBase
    {
        public ApplyCouponPOSSnippetMeta(HoldTicket holdTicket, LoyaltyEngineServices services, string sessionKey)
            : base(holdTicket, services, sessionKey, "/POS/ApplyCoupon?SessionKey=", "applycoupon")
        {

        }
        
    }
}
