/*
 * Opens the quick sign-up page by passing the "/POS/QuickSignup?SessionKey=" path and the
 * "quicksignup" type to the base, which builds the URL.
 */
using ralraRix.Helper;
using POSLibrary.Helpers;
using POSLibrary.Models;

namespace ralraRix.Snippets
{
    public class QuickSignUpPOSSnippetMeta : POSSnippetMetaBase
    {
        public QuickSignUpPOSSnippetMeta(HoldTicket holdTicket, LoyaltyEngineServices services, string sessionKey)
            : base(holdTicket, services, sessionKey, "/POS/QuickSignup?SessionKey=", "quicksignup")
        {

        }
        
    }
}
