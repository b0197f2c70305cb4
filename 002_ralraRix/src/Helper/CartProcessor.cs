/*
 * Prices a held ticket's cart through the loyalty engine, writes the priced result into the
 * store's loyalty tables, and then presses the configured hold/recall key so the till reloads the
 * ticket. Callers first run CalculateCartAsync, which also records the engine's cart Uid in
 * _cartUid, then pass its result to UpdatebLoyalCartTables, and may later call
 * GetCartApprovalAsync, which approves that recorded Uid. UpdatebLoyalCartTables saves the cart
 * header, then the lines (filling in missing ExternalIds), then the discount rows that point back
 * at those ExternalIds, and only then sends the keystroke. Most failures are shown in desktop
 * message boxes rather than thrown, but GetCalculatedCartAsync and GetCartApprovalAsync let
 * exceptions through.
 */
using System;
using System.Linq;
using lorlaVel.Connectors;
using lorlaVel.Connectors.LoyaltyEngine;
using POSLibrary.Helpers;
using POSLibrary.Models;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;

namespace ralraRix.Helper
{
    public class CartProcessor
    {
        LoyaltyEngineServices _services;
        POSDBHelper _posDBHelper = new POSDBHelper();
        HoldTicket _holdTicket;
        String _itemDiscountId;
        String _orderDiscountId;
        /// <summary>
        /// Engine-side cart Uid from the last successful CalculateCartAsync; it stays Guid.Empty
        /// until then, and GetCartApprovalAsync sends it as is.
        /// </summary>
        Guid _cartUid;
        LoggerHelper _logger = LoggerHelper.Instance;

        public CartProcessor(LoyaltyEngineServices services, HoldTicket holdTicket, String itemDiscountId, String orderDiscountId)
        {
            _services = services;
            _holdTicket = holdTicket;
            _itemDiscountId = itemDiscountId;
            _orderDiscountId = orderDiscountId;
        }

        public HoldTicket GetHoldTicket()
        {
            return _holdTicket;
        }

        public void SetHoldTicket(HoldTicket _ticket)
        {
            _holdTicket = _ticket;
        }


        public async Task<CalculatedCart> CalculateCartAsync(CancellationToken? token)
        {
            CalculatedCart calculatedCart = null;
            try
            {
                var calculateCartCommand = new CalculateCartCommand()
                {
                    Uid = Guid.NewGuid(),
                    Cart = _holdTicket.lorlaVelCart,
                    DeviceCode = _holdTicket.STATION_ID,
                    StoreCode = _holdTicket.STORE_ID,
                };
                // ConfigureAwait(true) resumes on the caller's context, so when this is called
                // from the UI thread the message box and later work stay on that thread.
                calculatedCart = await _services.CalculateCartAsync(calculateCartCommand).ConfigureAwait(true);
                // If the engine returns no Cart, this line throws, the message is shown and the
                // non-null calculatedCart is still returned; only a failed service call yields
                // null.
                _cartUid = calculatedCart.Cart.Uid;
            }
            catch (Exception Ex)
            {
                MessageBox.Show("Unable to get Cart from the Loyalty Engine. Exception: " + Ex?.Message, "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            return calculatedCart;
        }

        void CheckTotals(Cart cart)
        {
            decimal lineTotal = cart.Lines.Sum(x => x.Price * x.Quantity);
            decimal tax = cart.Lines.Sum(x => x.TaxDetails?.Sum(t => t?.Amount ?? 0) ?? 0);
            decimal discount = cart.Lines.Sum(x => x.Discount * x.Quantity);
            decimal orderDiscount = cart.Discount;
            decimal tender = cart.Payments.Sum(x => x.Amount);
            decimal amount = lineTotal + tax - discount - orderDiscount;
        }

        public CalculatedCart UpdatebLoyalCartTables(CalculatedCart calculatedCart)
        {
            if (calculatedCart == null || calculatedCart?.Cart == null)
                return null;

            try
            {
                // A cart the store database does not know is returned untouched: nothing is saved
                // and no key is sent.
                if (!DoesCartExist(calculatedCart.Cart))
                    return calculatedCart;
                SaveCartTobLoyalTable(calculatedCart);
                // Lines are saved before discounts because saving them assigns ExternalIds that
                // the discount rows reference. The keystroke comes last so the till reloads only
                // after all rows are written.
                SaveCartLinesTobLoyalTable(calculatedCart.Cart);
                SaveCartLineDiscountsTobLoyalTable(calculatedCart.Cart);
                SendKeyStroke();
            }
            catch (Exception Ex)
            {
                // Any failure above lands here, including the rethrow from SendKeyStroke; the cart
                // is still returned so the caller can continue.
                _logger.WriteLogError(Ex, "Unable to save CalculatedCart to Counterpoint Database. Ex: " + Ex?.Message);
                MessageBox.Show("Unable to save CalculatedCart to Counterpoint Database. Ex: " + Ex?.Message, "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            return calculatedCart;
        }

        bool DoesCartExist(Cart cart)
        {
            return _posDBHelper.CheckForCart(cart.Uid);
        }

        void SendKeyStroke()
        {
            // A missing key setting only warns and returns, so the rows stay saved but the till is
            // not refreshed.
            if (string.IsNullOrWhiteSpace(Configurations.Instance.KEY_STROKE))
            {
                MessageBox.Show("Please add a KeyStroke to the Counterpoint Hold and Recall Button and type the button selected in the lorlaVel Master Settings.", "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            try
            {
                KeyStrokeHelper.SendKeyStroke(Configurations.Instance.KEY_STROKE, false);
            }
            catch (Exception Ex)
            {
                _logger.WriteLogError(Ex, "Unable to send KeyStroke to Counterpoint. KeyStroke: " + Configurations.Instance.KEY_STROKE);
                MessageBox.Show("Unable to send KeyStroke to Counterpoint. KeyStroke: " + Configurations.Instance.KEY_STROKE
                    + " Please manually press hold and recall to get changes. Exception: " + Ex?.Message, "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                // Rethrown after the message, so UpdatebLoyalCartTables logs it and shows a second
                // message of its own.
                throw;
            }
            
        }

        void SaveCartLinesTobLoyalTable(Cart cart)
        {
            if ((cart.Lines?.Count ?? 0) == 0)
                return;

            foreach (var cartLine in cart.Lines)
            {
                if (string.IsNullOrWhiteSpace(cartLine.ExternalId)) {
                    // A blank id becomes one more than the highest numeric id in the cart, with
                    // blanks counted as 0. Because each assignment is seen by the next Max, lines
                    // "1", "", "" get "2" and then "3". A non-numeric id makes Convert.ToInt32
                    // throw.
                    cartLine.ExternalId = (cart.Lines.Max(x => Convert.ToInt32(string.IsNullOrWhiteSpace(x.ExternalId) ? "0" : x.ExternalId)) + 1).ToString();
                }
                _posDBHelper.SaveCartLineTobLoyalTable(cartLine, cart.Uid);
            }
        }

        void SaveCartLineDiscountsTobLoyalTable(Cart cart) {
            // Discount rows are numbered from the stored sequence plus two, and the counter is
            // bumped before each save, so a stored 10 gives the first row 13.
            var currentExternalId = _posDBHelper.GetCurrentDiscountSequenceNumber(cart.Uid) + 2;
            // Old discount rows for this cart are removed first, so running again replaces them
            // instead of adding duplicates.
            DeletebLoyalTableRows(cart.Uid, "lorlaVelCartLineDiscounts");
            string itemDiscountId =  GetCPDiscountId("BLITDIS");
            string orderDiscountId = GetCPDiscountId("BLORDIS");
            // Total of the unrounded item discounts of the lines written below, rounded once; the
            // last line absorbs any gap between this and the sum of per-line rounded amounts.
            decimal totalItemDiscount = Math.Round(cart.Lines.Where(IsItemDiscountWritten).Sum(x => x.Discount * x.Quantity), 2, MidpointRounding.AwayFromZero);
            decimal itemDiscountRemainder = 0;
            for (int i = 0; i < cart.Lines.Count; i++)
            {
                CartLine line = cart.Lines[i];
                if (line.Discount == 0) 
                    continue;
                if (IsItemDiscountWritten(line))
                {
                    currentExternalId++;
                    decimal lineItemDiscount = Math.Round(line.Discount * line.Quantity, 2, MidpointRounding.AwayFromZero);
                    itemDiscountRemainder += lineItemDiscount;
                    decimal itemTotalAmount = line.Price * line.Quantity;
                    // The percent is a fraction taken before any last-line adjustment: a 2.00
                    // discount on a 20.00 line gives 0.1.
                    decimal percent = GetDiscountPercent(lineItemDiscount, itemTotalAmount);
                    // Example: two lines each with discount 0.335 and quantity 1 both round to
                    // 0.34, summing to 0.68, while the total 0.67 rounds to 0.67, so the last line
                    // is written as 0.33. The adjustment happens only if the last line itself is
                    // written.
                    if (i == (cart.Lines.Count - 1)) {
                        decimal diff = totalItemDiscount - itemDiscountRemainder;
                        lineItemDiscount = lineItemDiscount + diff;
                    }
                    _posDBHelper.SaveCartLineDiscountTobLoyalTable(cart.Uid, line.ProductCode, false, lineItemDiscount, percent, 
                        line.DiscountReasonCode ?? "External" , itemDiscountId, "BLITDIS", line.ExternalId, currentExternalId);
                }
            }
            // The order discount is written when it was not applied externally or when it is
            // negative, and only if it is nonzero.
            if (!cart.ExternallyAppliedDiscount || cart.Discount < 0)
            {
                if (cart.Discount != 0 )
                {
                    currentExternalId++;
                    decimal discount = Math.Round(cart.Discount, 2, MidpointRounding.AwayFromZero);
                    decimal orderAmount = cart.Lines.Sum(x => x.Price * x.Quantity);
                    // The percent divides by the line totals: an order discount of 5 on 40 gives 0.125.
                    decimal percent = GetDiscountPercent(discount, orderAmount);
                    _posDBHelper.SaveCartLineDiscountTobLoyalTable(cart.Uid, null, true, discount, percent,
                    cart.DiscountReasonCode, orderDiscountId, "BLORDIS", null, currentExternalId);
                }
            }
        }

        // A line is written when its discount was not applied externally, or when it is a return
        // line (negative quantity) whose reason code is BLITDIS or BLORDIS, matched ignoring case.
        static bool IsItemDiscountWritten(CartLine line)
        {
            return !line.ExternallyAppliedDiscount || (line.Quantity < 0 && !string.IsNullOrWhiteSpace(line.DiscountReasonCode) && (line.DiscountReasonCode.Equals("BLITDIS", StringComparison.InvariantCultureIgnoreCase)|| line.DiscountReasonCode.Equals("BLORDIS", StringComparison.InvariantCultureIgnoreCase)));
        }

        decimal GetDiscountPercent(decimal discount, decimal totalAmount)
        {
            // A zero base returns 0 instead of throwing DivideByZeroException.
            if (totalAmount == 0)
            {
                return 0;
            }
            return discount / totalAmount;
        }

        void SaveCartTobLoyalTable(CalculatedCart calculatedCart)
        {
            _posDBHelper.SaveCartTobLoyalTable(calculatedCart, _holdTicket.STORE_ID, _holdTicket.STATION_ID, _holdTicket.CustomerCategoryCode);
        }

        String GetCPDiscountId(string discountCode)
        {
            return _posDBHelper.GetDiscountId(discountCode);
        }

        void DeletebLoyalTableRows(Guid cartUid, string lorlaVelTableName)
        {
            _posDBHelper.DeleteRowsFrombLoyalTable(cartUid, lorlaVelTableName);
        }

        public async Task<CalculatedCart> GetCalculatedCartAsync(CancellationToken? token)
        {
            // Looks the cart up by the held ticket's own cart Uid rather than _cartUid; exceptions
            // are not caught here.
            return await _services.GetCartAsync(_holdTicket.lorlaVelCart.Uid, null, null).ConfigureAwait(true);
        }

        public async Task<CartApproval> GetCartApprovalAsync(CancellationToken? token)
        {   
            var approveCart = new ApproveCartCommand() {
                Uid = Guid.NewGuid(),
                CartUid = _cartUid,
                DeviceCode = _holdTicket.STATION_ID,
                StoreCode = _holdTicket.STORE_ID,
            };
            // The serialized request is added to LoggerHelper.Lines before sending; a failed
            // approval call propagates to the caller.
            LoggerHelper.Lines.Add(new ReportLine { Message = $"**** LoyaltyEngine: ApproveCart Api Request for NCR Counterpoint = {Newtonsoft.Json.JsonConvert.SerializeObject(approveCart)} ****"});
            return await _services.ApproveCartAsync(approveCart).ConfigureAwait(true);
        }
    }
}
