/*
 * Holds what one pop-up page needs for a ticket: the ticket, the services, the session key, a type
 * name and a CartProcessor built with the item-level and order-level discount ids. Subclasses
 * supply only a path and a type. GetUrl joins these into the page address, and OnClose is a hook
 * that does nothing here.
 */
using ralraRix.Helper;
using POSLibrary.Helpers;
using POSLibrary.Models;

namespace ralraRix.Snippets
{
    public class POSSnippetMetaBase
    {
        public HoldTicket HoldTicket;
        public string SessionKey;
        public LoyaltyEngineServices Services;
        public CartProcessor Processor;
        public string SnippetType;
        private string _snippetUrl;


        public POSSnippetMetaBase(HoldTicket holdTicket, 
            LoyaltyEngineServices services, 
            string sessionKey, string snippetUrl, string snippetType)
        {
            HoldTicket = holdTicket;
            SessionKey = sessionKey;
            Services = services;
            Processor = new CartProcessor(Services, HoldTicket, 
                DiscountSets.ItemLevelDiscountId,
                DiscountSets.OrderLevelDiscountId);
            SnippetType = snippetType;
            _snippetUrl = snippetUrl;
            // This tags later log entries with this ticket's cart Uid. A null holdTicket or cart
            // throws here.
            LoggerHelper.Instance.CartUid = $"{holdTicket.lorlaVelCart.Uid}";
        }

        public virtual string GetUrl()
        {
            // Each path ends in "SessionKey=", so the key is appended directly after it. For
            // example, the config URL plus "/POS?SessionKey=" plus the key is followed by CartUID,
            // LoginDomain, CashierCode and IsManager as "Yes" or "No".
            return (SnippetConfiguration.SNIPPET_Config_URL
            + _snippetUrl + SessionKey
            + "&CartUID=" + HoldTicket.lorlaVelCart.Uid
                + "&LoginDomain=" + Configurations.Instance.LOGIN_DOMAIN
                + "&CashierCode=" + HoldTicket.SLS_REP
                + "&IsManager=" + (HoldTicket.IsManager ? "Yes" : "No"));
        }

        public virtual void OnClose()
        {

        }
    }
}
