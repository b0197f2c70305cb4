/*
 * Lets a cashier tender a ticket with gift cards or loyalty balance, and activate gift cards sold
 * on it, through modal dialogs over the point-of-sale window. A tender first recalculates the cart
 * in a dialog backed by the cart processor. If any discount is present, it writes the cart out,
 * sends a keystroke so the store system refreshes the ticket, and recalculates again. It then
 * collects one or more tenders in gift-card dialogs, saves each to the payment table, and finally
 * writes the returned cart back through the processor. Activation skips calculation and opens one
 * dialog for each card still missing on every gift-card line.
 */
using lorlaVel.Connectors;
using lorlaVel.Connectors.LoyaltyEngine;
using lorlaVel.Entities;
using POSLibrary;
using POSLibrary.Helpers;
using POSLibrary.Models;
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ralraRix.Helper
{
    public class GiftAndLoyaltyProcessor
    {
        /// <summary>
        /// Shared cart processor: supplies the hold ticket and the async calls the calculate and
        /// approve dialogs run, and receives the final cart.
        /// </summary>
        private CartProcessor _processor;
        /// <summary>
        /// Captured once in the constructor; CalculateWithCounterpoint replaces its cart and pushes
        /// it back to the processor, so later reads see the refreshed cart.
        /// </summary>
        private HoldTicket _holdTicket;
        private PaymentEngineService _service;
        private POSDBHelper _helper;
        /// <summary>
        /// Set true only when the tenders saved in one run exactly equal the ticket total minus
        /// earlier payments; nothing here clears it after the constructor.
        /// </summary>
        public bool isCompletedTicket;


        public GiftAndLoyaltyProcessor(CartProcessor processor, PaymentEngineService service, POSDBHelper helper)
        {
            _processor = processor;
            _holdTicket = processor.GetHoldTicket();
            _service = service;
            _helper = helper;
            isCompletedTicket = false;
        }
        /// <summary>
        /// "activategiftcard" runs activation without recalculating; every other value goes through
        /// the calculate step first, and values other than "loyalty" or "giftcard" stop there
        /// without saving anything.
        /// </summary>
        public void Process(string type)
        {
            if (type.Equals("activategiftcard"))
            {
                ActivateGiftCardsNoCalc();
            }
            else
            {
                ProcessGiftAndLoyaltyTender(type);
            }
        }

        /// <summary>
        /// Calculation must succeed before any tender dialog opens; a null result is reported as a
        /// connection failure and nothing is saved.
        /// </summary>
        private void ProcessGiftAndLoyaltyTender(string type)
        {
            var calculatedCart = CalculateCart();

            if (calculatedCart == null)
            {
                ShowEnginesUnreachable();
                return;
            }

            if (type.Equals("loyalty"))
            {
                calculatedCart.Cart = ProcessLoyalty(calculatedCart);
            }
            else if (type.Equals("giftcard"))
            {
                calculatedCart.Cart = ProcessGift(calculatedCart);
            }
            else
            {
                return;
            }

            // The cart returned by ProcessLoyalty or ProcessGift replaces the calculated cart
            // before it is written. A cancelled loyalty dialog returns null, and that null is what
            // gets stored here.
            _processor.UpdatebLoyalCartTables(calculatedCart);
        }

        /// <summary>
        /// The message for a calculation that returned no cart: a failure or a cancel.
        /// </summary>
        private static void ShowEnginesUnreachable()
        {
            MessageBox.Show("Unable to connect to lorlaVel's engines. Connector must be able to communicate with lorlaVel in order to perform gift and loyalty.",
                "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }

        /// <summary>
        /// Works from the cart already on the hold ticket, so it needs no round trip to the loyalty
        /// engine; a ticket without a cart or lines yields an empty sequence.
        /// </summary>
        private void ActivateGiftCardsNoCalc()
        {
            var cart = _processor.GetHoldTicket().lorlaVelCart;
            var giftCardLines = cart?.Lines?.Where(x => IsGiftCardProduct(x.ProductCode)) ?? Enumerable.Empty<CartLine>();

            if (giftCardLines.Count() == 0)
            {
                //this is ok since they may only be wanting to activate other items
                MessageBox.Show("Unable to find any GiftCards on the Ticket. Please add at least one GiftCard and try again.",
                    "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.OK, MessageBoxIcon.Information,
                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            foreach (var line in giftCardLines)
            {
                // Asks the database how many cards are already saved for this line, so a repeated
                // run only prompts for the cards still missing.
                var (allFound, howMany) = _helper.CheckForGiftCards(cart.Uid, line.Price, line.ExternalId, line.Quantity);

                if(!allFound)
                {
                    // For a quantity of 3 with 1 card saved, this opens 2 dialogs; Math.Abs lets
                    // return lines with negative quantity count the same way.
                    for (int i = 0; i < (Math.Abs(line.Quantity) - howMany) ; i++)
                    {
                        ActivateGiftCard(cart.Uid, line, cart.Customer?.Code, cart.CashierCode);
                    }
                    (allFound, howMany) = _helper.CheckForGiftCards(cart.Uid, line.Price, line.ExternalId, line.Quantity);

                    if(!allFound)
                    {
                        MessageBox.Show($"{howMany} out of {Math.Round(Math.Abs(line.Quantity))} Gift Card CardNumber(s) is(are) set. Please " +
                            $"make sure to enter {Math.Round(Math.Abs(line.Quantity)) - howMany} more Gift Card CardNumber(s) by reissuing the Activate Gift Card Form.",
                            "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.OK, MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the approval dialog against the processor's async approval call. Alerts are still
        /// shown after a failure, and a null approval simply shows none.
        /// </summary>
        private void SendCartApproval()
        {
            using (var approveCart = new ApproveCart(_processor.GetCartApprovalAsync))
            {
                var dialogResult = approveCart.ShowDialog(ModalOwner.Get());
                var cartApproval = approveCart.CartApproval;

                if (dialogResult == DialogResult.None || dialogResult == DialogResult.Cancel || cartApproval == null)
                {
                    MessageBox.Show(
                        "Unable to Approve ticket", "lorlaVel Counterpoint Connector",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }

                ShowApprovalAlerts(cartApproval);
            }
        }

        /// <summary>
        /// Only alerts with a non-empty Uid and a snippet URL open a dialog. The URL path without
        /// its leading slash is passed along too, so a path of /alerts/x becomes alerts/x.
        /// </summary>
        private void ShowApprovalAlerts(CartApproval cartApproval)
        {
            if ((cartApproval?.Alerts?.Count ?? 0) == 0) { return; }

            foreach (var alert in cartApproval.Alerts)
            {
                if (alert.Uid != Guid.Empty && !string.IsNullOrWhiteSpace(alert.SnippetUrl))
                {
                    var aUri = new Uri(alert.SnippetUrl);
                    var alertUrl = aUri.AbsolutePath.TrimStart('/');

                    using (var alertDialog = new frmAlerts(_processor, alert.SnippetUrl, alertUrl))
                    {
                        alertDialog.ShowDialog(ModalOwner.Get());
                    }
                }
            }
        }

        /// <summary>
        /// Returns whatever the dialog left in CalculatedCart once it closes; callers treat null as
        /// an inability to reach the engine.
        /// </summary>
        private CalculatedCart CalculateCart()
        {
            using (var calculateCart = new CalculateCart(_processor.CalculateCartAsync))
            {
                calculateCart.ShowDialog(ModalOwner.Get());
                return calculateCart.CalculatedCart;
            }
        }

        /// <summary>
        /// Opens one activation dialog per card. Both the limit and the default amount are the line
        /// price, and a negative quantity marks it as a return. A row is saved with the card number
        /// and transaction code only when the cashier confirms.
        /// </summary>
        public void ActivateGiftCard(Guid cartUid, CartLine line, string customerCode, string cashierCode)
        {
            using (var gForm = new GiftForm(_processor, _service, false))
            {
                gForm.Cashier = cashierCode;
                gForm.IsManager = _holdTicket.IsManager;
                gForm.CardMax = line.Price;
                gForm.CustomerCode = customerCode;
                gForm.CardAmount = line.Price;
                gForm.Operation = GiftForm.Operations.Activate;
                gForm.IsReturn = line.Quantity < 0;
                gForm.TenderCode = Configurations.Instance.GIFTCARD_TENDER_CODE;
                gForm.Configure();
                var result = gForm.ShowDialog(ModalOwner.Get());
                if (result == DialogResult.OK)
                {
                    _helper.SaveNewGiftCardTobLoyalTable(cartUid, line.ExternalId, customerCode,
                        Configurations.Instance.GIFTCARD_TENDER_CODE, gForm.CardAmount, gForm.TransactionCode, gForm.CardNumber);
                }

            }
        }

        private Cart ProcessGift(CalculatedCart calculatedCart)
        {

            var cart = calculatedCart;
            // Any cart-level or line-level discount sends the ticket through a store-system
            // refresh and recalculation before tendering, so the totals read below reflect those
            // discounts.
            if (cart.Cart.Discount > 0 || cart.Cart.Lines.Sum(x => x.Discount) > 0)
            {
                cart = CalculateWithCounterpoint(calculatedCart);
                if (cart == null)
                {
                    ShowEnginesUnreachable();
                    return calculatedCart.Cart;
                }
            }
            var updatedCart = cart.Cart;
            //get ticket total(tenders w accounting can be charged for more than total cart amount)
            decimal amountTendered = _helper.GetExistingCartPaymentAmount(updatedCart.Uid); ;
            decimal cartTotal = _helper.GetTicketTotal(updatedCart.Uid.ToString());
            // The amount still owed is the ticket total minus earlier payments. For example, a 100
            // total with 30 paid gives 70, which is both the first card's limit and its default
            // amount.
            decimal difference = cartTotal - amountTendered;
            decimal cardMax = difference;
            decimal totalProcessed = 0;
            bool addAnother = false;

            // One dialog per card. The loop ends when the cashier cancels, declines another card,
            // or the gift tender code is missing.
            while (true)
            {
                using (var gForm = new GiftForm(_processor, _service, addAnother))
                {
                    gForm.Cashier = updatedCart.CashierCode;
                    gForm.IsManager = _holdTicket.IsManager;
                    gForm.CardMax = cardMax;
                    gForm.CardAmount = cardMax;
                    gForm.Operation = GiftForm.Operations.Sale;
                    gForm.CustomerCode = updatedCart.Customer?.Code;
                    gForm.IsReturn = updatedCart.Lines.Sum(x => x.Quantity) < 0;
                    // Checked on every pass so no payment row is ever saved under a tender code
                    // the store system lacks.
                    if(!_helper.CheckForbLoyalTenderCode(Configurations.Instance.GIFTCARD_TENDER_CODE))
                    {
                        MessageBox.Show("Unable to find a Counterpoint Paycode of \"" + Configurations.Instance.GIFTCARD_TENDER_CODE + "\". Please add one and try again.",
                            "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.OK, MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        break;
                    }
                    gForm.TenderCode = Configurations.Instance.GIFTCARD_TENDER_CODE;
                    gForm.Configure();
                    var result = gForm.ShowDialog(ModalOwner.Get());
                    if (result == DialogResult.OK)
                    {
                        // ProcessMoreCards is passed into the next dialog's constructor, letting
                        // it know it is a follow-on card.
                        addAnother = gForm.ProcessMoreCards;
                        totalProcessed += gForm.CardAmount;
                        _helper.SaveCartPaymentTobLoyalTable(updatedCart.Uid, updatedCart.Customer?.Code, Configurations.Instance.GIFTCARD_TENDER_CODE, gForm.CardAmount, gForm.TransactionCode, gForm.CardNumber);

                        if (!addAnother)
                        {
                            // Exact equality is required: with 70 owed, paying 50 and then 20
                            // marks the ticket complete, while stopping after 50 leaves it open.
                            if (totalProcessed == difference)
                            {
                                isCompletedTicket = true;
                            }
                            break;
                        }
                        else
                        {
                            // The next card's limit shrinks by what was just charged; after 50 of
                            // 70, the next dialog offers 20.
                            cardMax -= gForm.CardAmount;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return updatedCart;
        }

        /// <summary>
        /// Takes a single loyalty tender from the customer's balance. It returns the possibly
        /// refreshed cart, or null if the cashier cancels the dialog.
        /// </summary>
        private Cart ProcessLoyalty(CalculatedCart calculatedCart)
        {
            Cart updatedCart = null;
            var cart = calculatedCart;
            if (cart.Cart.Discount > 0 || cart.Cart.Lines.Sum(x => x.Discount) > 0)
            {
                cart = CalculateWithCounterpoint(calculatedCart);
                if (cart == null)
                {
                    ShowEnginesUnreachable();
                    return calculatedCart.Cart;
                }
            }
            updatedCart = cart.Cart;

            decimal amountTendered = _helper.GetExistingCartPaymentAmount(updatedCart.Uid);
            decimal cartTotal = _helper.GetTicketTotal(updatedCart.Uid.ToString());
            decimal difference = cartTotal - amountTendered;

            decimal totalProcessed = 0;

            using (var gForm = new GiftForm(_processor, _service, false))
            {
                // Reads the customer from the originally calculated cart, not from the refreshed
                // one.
                var customer = calculatedCart.Cart.Customer;

                gForm.CustomerCode = customer?.Code;
                var customerBalance = customer?.CurrentLoyaltyCurrency ?? 0;

                // A zero or negative balance is rejected only when the ticket total is positive,
                // so refund tickets can still post a loyalty tender.
                if (customerBalance <= 0 && cartTotal > 0)
                {
                    MessageBox.Show("Customer has a zero or negative loyalty balance and cannot be used for a Loyalty Tender. " +
                        $"Balance:{customerBalance}",
                        "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return updatedCart;
                }
                // The default amount is the smaller of what is owed and the balance: 70 owed with
                // a 40 balance offers 40, while the dialog's limit stays at the full balance.
                var cardAmount = Math.Min(difference, customerBalance);

                gForm.Cashier = updatedCart.CashierCode;
                gForm.IsManager = _holdTicket.IsManager;
                gForm.CardAmount = cardAmount;
                gForm.Operation = GiftForm.Operations.Loyalty;
                // Without a loyalty card number, the first name plus "'s Loyalty" serves as the
                // card label, and that label is what gets saved as the card number.
                gForm.LoyaltyCardNumber = !string.IsNullOrWhiteSpace(customer?.LoyaltyCardNumber) ? 
                    customer.LoyaltyCardNumber : customer?.FirstName + "'s Loyalty";
               
                gForm.CardMax = customerBalance;
                gForm.IsReturn = updatedCart.Lines.Sum(x => x.Quantity) < 0;
                if (!_helper.CheckForbLoyalTenderCode(Configurations.Instance.LOYALTY_TENDER_CODE))
                {
                    MessageBox.Show("Unable to find a Counterpoint Paycode of \"" + Configurations.Instance.LOYALTY_TENDER_CODE + "\". Please add one and try again.",
                        "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return updatedCart;
                }
                gForm.TenderCode = Configurations.Instance.LOYALTY_TENDER_CODE;
                gForm.Configure();

                var result = gForm.ShowDialog(ModalOwner.Get());
                if (result == DialogResult.OK)
                {
                    totalProcessed += gForm.CardAmount;

                    _helper.SaveCartPaymentTobLoyalTable(updatedCart.Uid, updatedCart.Customer?.Code, Configurations.Instance.LOYALTY_TENDER_CODE, gForm.CardAmount, gForm.TransactionCode, gForm.LoyaltyCardNumber);

                    // Completion needs the single loyalty amount to cover the whole remaining
                    // balance of the ticket exactly.
                    if (totalProcessed == difference)
                    {
                        isCompletedTicket = true;
                    }
                }
                else
                {
                    updatedCart = null;
                }

            }
            return updatedCart;
        }

        /// <summary>
        /// Asks the store system to recompute discounts and waits for evidence that it did. The
        /// cart is written out, the line table's row version is recorded, and then the configured
        /// keystroke is sent.
        /// </summary>
        private CalculatedCart CalculateWithCounterpoint(CalculatedCart calculatedCart)
        {
            _processor.UpdatebLoyalCartTables(calculatedCart);
            byte[] preSendRowVersion = _helper.GetCartLineTableRowVersion(calculatedCart.Cart.Uid);
            KeyStrokeHelper.SendKeyStroke(Configurations.Instance.KEY_STROKE, true);
            bool cpUpdated = false;
            var globalWatch = Stopwatch.StartNew();
            // Polls for up to 4 seconds. Each pass pumps Windows messages for about 100 ms so the
            // UI thread stays responsive, then re-reads the row version.
            while (globalWatch.ElapsedMilliseconds < 4000)
            {
                var stopwatch = Stopwatch.StartNew();
                while (stopwatch.ElapsedMilliseconds < 100) // pump Windows messages
                {
                    Application.DoEvents();
                    Thread.Sleep(15);
                }

                var postSendRowVersion = _helper.GetCartLineTableRowVersion(calculatedCart.Cart.Uid);

                // Row versions are byte arrays, so they are compared element by element; a greater
                // value means the store system rewrote the lines after the keystroke.
                if (StructuralComparisons.StructuralComparer.Compare(postSendRowVersion, preSendRowVersion) > 0)
                {
                    cpUpdated = true;
                    break;
                }
            }
            // A timeout is only logged; the cart is reloaded and recalculated anyway, possibly
            // from unchanged data.
            if (!cpUpdated)
            {
                LoggerHelper.Instance.WriteLogError(new Exception($"CP did not update cart row version within 4 seconds after hold/recall keystroke."), "CalculateWithCounterpoint");
            }
                

            // The reloaded cart goes onto the hold ticket and back to the processor before
            // recalculating, because the calculate dialog works from the processor's hold ticket.
            _holdTicket.lorlaVelCart = _helper.GetCartFrombLoyalTable(calculatedCart.Cart.Uid);
            _processor.SetHoldTicket(_holdTicket);

            return CalculateCart();
        }

        /// <summary>
        /// Matches against the configured gift-card product codes, ignoring case under the
        /// invariant culture, so "gc50" matches "GC50".
        /// </summary>
        private bool IsGiftCardProduct(string productCode)
        {
            foreach (var code in (Configurations.Instance.GiftCardCodes))
            {
                if (code.Equals(productCode, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same per-line activation as ActivateGiftCardsNoCalc, but it reads lines, cart id,
        /// customer and cashier from a calculated cart, and its message shows the absolute quantity
        /// without rounding.
        /// </summary>
        private void ActivateGiftCards(CalculatedCart calculatedCart)
        { 
            var giftCardLines = calculatedCart?.Cart?.Lines?.Where(x => IsGiftCardProduct(x.ProductCode)) ?? Enumerable.Empty<CartLine>();

            if (giftCardLines.Count() == 0)
            {
                MessageBox.Show("Unable to find any GiftCards on the Ticket. Please add at least one GiftCard and try again.",
                    "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.OK, MessageBoxIcon.Information,
                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            foreach (var line in giftCardLines)
            {
                //the quantity will not always be 1 and of course we need to make sure that all the questions are asked, which is why this was implemented
                var (allFound, howMany) = _helper.CheckForGiftCards(calculatedCart.Cart.Uid, line.Price, line.ExternalId, line.Quantity);

                if (!allFound)
                {
                    for (int i = 0; i < (Math.Abs(line.Quantity) - howMany); i++)
                    {
                        ActivateGiftCard(calculatedCart.Cart.Uid, line, calculatedCart.Cart.Customer?.Code, calculatedCart.Cart.CashierCode);
                    }
                    (allFound, howMany) = _helper.CheckForGiftCards(calculatedCart.Cart.Uid, line.Price, line.ExternalId, line.Quantity);

                    if (!allFound)
                    {
                        MessageBox.Show($"{howMany} out of {Math.Abs(line.Quantity)} Gift Card CardNumber(s) is(are) set. Please " +
                            $"make sure to enter {Math.Abs(line.Quantity) - howMany} more Gift Card CardNumber(s) by reissuing the Activate Gift Card Form.",
                            "lorlaVel - Gift and Loyalty Processing", MessageBoxButtons.OK, MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }
                }
            }
        }
    }
}
