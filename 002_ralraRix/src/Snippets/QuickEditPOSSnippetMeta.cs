/*
 * Opens the quick-edit page by passing the "/POS/QuickEdit?SessionKey=" path and the "quickedit"
 * type to the base, which builds the URL.
 */
using ralraRix.Helper;
using POSLibrary.Helpers;
using POSLibrary.Models;

namespace ralraRix.Snippets
{
    public class QuickEditPOSSnippetMeta : POSSnippetMetaBase
    {
        public QuickEditPOSSnippetMeta(HoldTicket holdTicket, LoyaltyEngineServices services, string sessionKey)
            : base(holdTicket, services, sessionKey, "/POS/QuickEdit?SessionKey=", "quickedit")
        {

        }
        
    }
}
