/*
 * Opens the top-level page by passing the bare "/POS?SessionKey=" path and the "quicklink" type to
 * the base.
 */
using ralraRix.Helper;
using POSLibrary.Helpers;
using POSLibrary.Models;

namespace ralraRix.Snippets
{
    public class QuickLinkPOSSnippetMeta : POSSnippetMetaBase
    {
        public QuickLinkPOSSnippetMeta(HoldTicket holdTicket, LoyaltyEngineServices services, string sessionKey)
            : base(holdTicket, services, sessionKey, "/POS?SessionKey=", "quicklink")
        {

        }
        
    }
}
