/*
 * pretender: before the cashier tenders, prices the ticket (CalculateCart), writes the discounts
 * back with UpdatebLoyalCartTables, and approves the cart (ApproveCart). It then shows the
 * customer's rewards (discount total and the loyalty balance the payment engine still has
 * available) until Continue, or closes at once when IS_HIDE_PRETENDER_SCREEN is set. A failed or
 * cancelled calculation or approval closes the form with Cancel.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using lorlaVel.Connectors.LoyaltyEngine;
using POSLibrary.Helpers;
using POSLibrary.Models;
using ralraRix.Helper;
using ralraRix.PaymentEngine;

namespace ralraRix
{
    public partial class frmbLoyalPreTender : Form
    {
        /// <summary>
        /// Holds the ticket and the two discount codes. Both the calculation and the approval run
        /// through it.
        /// </summary>
        private readonly CartProcessor _processor;
        /// <summary>
        /// May be null, and then the payment-engine balance lookup is skipped.
        /// </summary>
        private readonly PaymentEngineService _paymentService;

        public frmbLoyalPreTender(HoldTicket holdTicket, LoyaltyEngineServices services, PaymentEngineService paymentService, string itemDiscId, string orderDiscId)
        {
            _processor = new CartProcessor(services, holdTicket, itemDiscId, orderDiscId);
            _paymentService = paymentService;
            InitializeComponent();
        }

        /// <summary>
        /// The steps run in order: calculate, write the discounts, approve, then show the rewards.
        /// Each failure ends the form before the next step.
        /// </summary>
        private async void frmbLoyalPreTender_Load(object sender, EventArgs e)
        {
            CalculatedCart calculatedCart;
            using (var calculateCart = new CalculateCart(_processor.CalculateCartAsync))
            {
                calculateCart.ShowDialog(ModalOwner.Get());
                calculatedCart = calculateCart.CalculatedCart;
            }
            // A null result or a cart-less result is a failure, and it closes without a message.
            if (calculatedCart?.Cart == null)
            {
                Finish(DialogResult.Cancel);
                return;
            }

            _processor.UpdatebLoyalCartTables(calculatedCart);

            using (var approveCart = new ApproveCart(_processor.GetCartApprovalAsync))
            {
                // A non-OK result and a null approval are both treated as failure.
                if (approveCart.ShowDialog(ModalOwner.Get()) != DialogResult.OK || approveCart.CartApproval == null)
                {
                    MessageBox.Show("Unable to Approve ticket", "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    Finish(DialogResult.Cancel);
                    return;
                }
            }

            // When the screen is hidden, the form closes with OK right after approval, and no
            // labels or balance lookup are filled.
            if (Configurations.Instance.IS_HIDE_PRETENDER_SCREEN)
            {
                Finish(DialogResult.OK);
                return;
            }

            var cart = calculatedCart.Cart;
            var customer = cart.Customer;
            lblCustomer.Text = customer == null ? "No lorlaVel customer on this ticket." : "Customer: " + customer.FirstName + " (" + customer.Code + ")";
            lblDiscount.Text = "lorlaVel discounts: " + ((cart.Lines?.Sum(x => x.Discount * x.Quantity) ?? 0) + cart.Discount).ToString("0.00");
            // Shows the engine's CurrentLoyaltyCurrency (null shows 0.00) until the payment engine
            // answers below.
            lblBalance.Text = customer == null ? "" : "Loyalty balance: " + (customer.CurrentLoyaltyCurrency ?? 0).ToString("0.00");

            if (customer == null || _paymentService == null)
                return;
            try
            {
                // Holds already placed on the balance are left out by the payment engine.
                var response = await _paymentService.GiftCardBalanceAsync(customer.Code,
                    !string.IsNullOrWhiteSpace(customer.LoyaltyCardNumber) ? customer.LoyaltyCardNumber : customer.FirstName + "'s Loyalty",
                    Configurations.Instance.LOYALTY_TENDER_CODE, false, new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token).ConfigureAwait(true);
                // The form may already be closed by Continue during the await. Only an Approved
                // reply replaces the first balance.
                if (!IsDisposed && response?.Status == CardRequestStatus.Approved)
                    lblBalance.Text = "Loyalty balance available: " + response.AvailableBalance.ToString("0.00");
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the first balance stays on screen.
                LoggerHelper.Instance.WriteLogError(ex, "frmbLoyalPreTender - loyalty balance");
            }
        }

        private void Finish(DialogResult result)
        {
            // Does nothing once the form is disposed.
            if (IsDisposed)
                return;
            DialogResult = result;
            Close();
        }
    }
}
