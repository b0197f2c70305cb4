using lorlaVel.Connectors.LoyaltyEngine;
using POSLibrary.Helpers;
using POSLibrary.Models;
using System;
using System.Threading.Tasks;

namespace ralraRix.Snippets
{
    /// <summary>
    /// Finds the ticket's customer in the loyalty service, adds or updates that customer locally,
    /// then attaches them to the ticket.
    /// </summary>
    public class CustomerHelper
    {
        private readonly LoyaltyEngineServices _services;

        public CustomerHelper(LoyaltyEngineServices services)
        {
            _services = services;
        }

        /// <summary>
        /// When no customer is passed, it is read from the service's cart whose source external id
        /// is the ticket number; without a customer code the method logs and returns without
        /// changes.
        /// </summary>
        public async Task GetAndAssignFindCustomerAsync(HoldTicket holdTicket, Customer customer = null)
        {

            var ticketNumber = holdTicket.TICKET_NO;
            var _logger = LoggerHelper.Instance;
            try
            {
                CalculatedCart calculatedCart = null;
                POSDBHelper posDbHelper = new POSDBHelper();
                if (customer == null)
                {
                    calculatedCart = await _services.GetCartBySourceExternalIdAsync(ticketNumber);

                    if (calculatedCart?.Cart?.Customer != null && !string.IsNullOrWhiteSpace(calculatedCart.Cart.Customer.Code))
                    {
                        customer = calculatedCart.Cart.Customer;
                    }
                    else
                    {
                        _logger.WriteLogInfo($"**** Unable to find transaction Customer using lorlaVel Snippet : cartSourceExternalId = {ticketNumber}");
                        return;
                    }
                }

                // A blank result means no local customer with this code was found, so the customer
                // is added instead of updated.
                var customerCode = posDbHelper.GetCustomerByCode(customer.Code);

                if (string.IsNullOrWhiteSpace(customerCode) && !string.IsNullOrWhiteSpace(customer.Code) && customer.Code.Length > 15)
                {
                    //NCR Counterpoint allow customer codes < 15.  If the code is 15 (like some of lorlaVel test data),we cant query_CST_NO with it. Trim it to 14 and try again.
                    customerCode = customer.Code.Substring(0, 14) + ".";
                    // For a 16-character code this retries with the first 14 characters plus a
                    // period.
                    customerCode = posDbHelper.GetCustomerByCode(customerCode);
                }

                var isCustomerUpdated = false;
                if (string.IsNullOrWhiteSpace(customerCode))
                {
                    isCustomerUpdated = posDbHelper.AddCustomer(customer, holdTicket);

                }
                else
                {
                    isCustomerUpdated = posDbHelper.UpdateCustomer(customer, holdTicket);
                }

                // The ticket gets the customer only when the add or update reports success, and it
                // is given the code found locally, or the service's code when the customer was added.
                if (isCustomerUpdated)
                {

                    posDbHelper.SetCustomertoTicket(ticketNumber, string.IsNullOrWhiteSpace(customerCode) ? customer.Code : customerCode);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers get no signal that the customer
                // was not attached.
                _logger.WriteLogError(ex, "Find Customer - GetAndAssignFindCustomerAsync FAILURE");
            }

        }
    }
}
