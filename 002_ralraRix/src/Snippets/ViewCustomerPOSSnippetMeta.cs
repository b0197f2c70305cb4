/*
 * Opens the view-customer page by passing the "/POS/ViewCustomer?SessionKey=" path and the
 * "viewcustomer" type to the base, which builds the URL.
 */
using ralraRix.Helper;
using POSLibrary.Helpers;
using POSLibrary.Models;

namespace ralraRix.Snippets
{
    public class ViewCustomerPOSSnippetMeta : POSSnippetMetaBase
    {
        public ViewCustomerPOSSnippetMeta(HoldTicket holdTicket, LoyaltyEngineServices services, string sessionKey)
            : base(holdTicket, services, sessionKey, "/POS/ViewCustomer?SessionKey=", "viewcustomer")
        {

        }

    }
}
