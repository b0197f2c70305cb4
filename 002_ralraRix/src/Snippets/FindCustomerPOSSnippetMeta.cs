/*
 * Opens the find-customer page by passing the "/POS/FindCustomer?SessionKey=" path and the
 * "findcustomer" type to the base, which builds the URL.
 */
using ralraRix.Helper;
using POSLibrary.Helpers;
using POSLibrary.Models;

namespace ralraRix.Snippets
{
    public class FindCustomerPOSSnippetMeta : POSSnippetMetaBase
    {
        public FindCustomerPOSSnippetMeta(HoldTicket holdTicket, LoyaltyEngineServices services, string sessionKey)
            : base(holdTicket, services, sessionKey, "/POS/FindCustomer?SessionKey=", "findcustomer")
        {

        }
        
    }
}
