/*
 * Opens the inventory check page by passing the "/POS/CheckInventory?SessionKey=" path and the
 * "checkinventory" type to the base, which builds the URL.
 */
using ralraRix.Helper;
using POSLibrary.Helpers;
using POSLibrary.Models;

namespace ralraRix.Snippets
{
    public class CheckInventoryPOSSnippetMeta : POSSnippetMetaBase
    {
        public CheckInventoryPOSSnippetMeta(HoldTicket holdTicket, LoyaltyEngineServices services, string sessionKey)
            : base(holdTicket, services, sessionKey, "/POS/CheckInventory?SessionKey=", "checkinventory")
        {

        }
        
    }
}
