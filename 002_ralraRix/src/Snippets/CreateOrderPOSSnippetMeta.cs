/*
 * Opens the create-order page using the "/POS/CreateOrder?SessionKey=" path and the "createorder"
 * type. Unlike the plain snippet metas, it also does work when the page closes. OnClose runs the
 * customer find-and-assign step on the ticket with the same services and waits for it to end.
 */
using System.Threading;
using System.Threading.Tasks;
using lorlaVel.Connectors.LoyaltyEngine;
using ralraRix.Helper;
using POSLibrary.Helpers;
using POSLibrary.Models;

namespace ralraRix.Snippets
{
    public class CreateOrderPOSSnippetMeta : POSSnippetMetaBase
    {
        public CreateOrderPOSSnippetMeta(HoldTicket holdTicket, LoyaltyEngineServices services, 
             string sessionKey, System.Func<CancellationToken?, Task<CalculatedCart>> calculateAsync = null)
            : base(holdTicket, services, sessionKey, "/POS/CreateOrder?SessionKey=", "createorder")
        {

        }

        public override void OnClose()
        {
            var customerHelper = new CustomerHelper(Services);
            Task.Run(() => customerHelper.GetAndAssignFindCustomerAsync(HoldTicket, null)).Wait();
        }
    }
}
