/*
 * Recalculates a held POS ticket through the loyalty engine and writes the returned discounts and
 * sale prices back to the ticket in the POS database. CalculateTicket first clears the discounts
 * stored under the two given ids, then reads the ticket lines. GetCart turns those lines into a
 * cart request, carrying any discounts already on the ticket, and CalculateCart sends it and logs
 * the request and response. The response is then written back in order: per-line item discounts
 * and markdowns, per-line order discount shares, and finally the order header discount. A sequence
 * counter is shared by reference across these writes, and shipping charges are added only when an
 * order is being created.
 */
using lorlaVel;
using lorlaVel.Connectors.LoyaltyEngine;
using Newtonsoft.Json;
using POSLibrary.Helpers;
using POSLibrary.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralraRix.Helper
{
    public class CalculateTransaction
    {
        POSDBHelper _posDBHelper = new POSDBHelper();
        readonly LoyaltyEngineServices _services = new LoyaltyEngineServices();
        readonly LoggerHelper _logger = LoggerHelper.Instance;
        /// <summary>
        /// Returns null when the engine gives no cart or no lines. Any exception is logged and not
        /// rethrown, so the caller gets whatever cart was obtained before the failure, which may be
        /// null.
        /// </summary>
        public CalculatedCart CalculateTicket(HoldTicket holdTicket, string itemDiscountId, string orderDiscountId, bool isCreateOrder, bool isQuickLink)
        {
            CalculatedCart calculatedCart = null;
            try
            {
                _posDBHelper.SetEmptyLorlaVelDiscountToTicket(holdTicket.DOC_ID, itemDiscountId);
                _posDBHelper.SetEmptyLorlaVelDiscountToTicket(holdTicket.DOC_ID, orderDiscountId);
                var ticketLines = _posDBHelper.GetTicketLines(holdTicket.DOC_ID);
                calculatedCart = CalculateCart(ticketLines, holdTicket, isQuickLink);
                if (calculatedCart == null || calculatedCart.Cart == null || calculatedCart.Cart.Lines == null)
                {
                    return null;
                }

                decimal discPct = 0, totalAmount = 0;
                // Incremented for every discount or markdown written here, then passed by
                // reference to ApplyOrderDiscountHeader. For example, two line discounts take 1
                // and 2, and the header takes 3.
                var discountSequenceNumber = 0;
                foreach (var line in calculatedCart.Cart.Lines)
                {
                    // Response lines are matched back by product code plus line sequence number,
                    // since GetCart sends LIN_SEQ_NO as ExternalId.
                    var posLine = ticketLines.FirstOrDefault(t => t.ProductCode.Equals(line.ProductCode) && t.LIN_SEQ_NO.Equals(line.ExternalId));

                    if (posLine != null)
                    {
                        //Apply  a negative discount to the ticket item,If the item discount is greater than 0.
                        if (line.Discount > 0 && !line.ExternallyAppliedDiscount)
                        {
                            // The line's previous external discount is cleared before the new one
                            // is written.
                            _posDBHelper.SetEmptyLineExternalDiscount(posLine.DOC_ID, posLine.LIN_SEQ_NO);
                            discountSequenceNumber++;
                            // Discount is per unit, because GetCart divides stored totals by
                            // quantity, so it is multiplied back. For example, 2.50 × 3 = 7.50.
                            // Lines flagged ExternallyAppliedDiscount already carry their discount
                            // on the ticket and are skipped.
                            _posDBHelper.ApplyLorlaVelDiscountToTicket(posLine.DOC_ID, posLine.LIN_SEQ_NO, itemDiscountId, line.Discount * line.Quantity, discountSequenceNumber);
                        }
                        //Applying  a returned sale price as mark down
                        if (!string.IsNullOrEmpty(line.SalePriceReasonCode))
                        {
                            var orginalPrice = 0m;
                            if (decimal.TryParse(posLine.PRC_1, out orginalPrice))
                            {
                                // The engine's per-unit markdown (Price − SalePrice) is taken off
                                // the POS price. For example, PRC_1 "20.00", Price 20 and
                                // SalePrice 15 give 15. If PRC_1 does not parse, no markdown is
                                // written.
                                var newPrice = orginalPrice - (line.Price - line.SalePrice);
                                discountSequenceNumber++;

                                _posDBHelper.ApplybLoyalSalePrice(holdTicket.TICKET_NO, newPrice, posLine.LIN_SEQ_NO);
                            }
                        }
                    }
                    else
                    {
                        // Fallback when the sequence number does not match: the first ticket line
                        // with the same product code. Only the item discount is applied this way,
                        // not markdowns or order discounts.
                        var posVariantLine = ticketLines.FirstOrDefault(t => t.ProductCode.Equals(line.ProductCode));

                        //Apply  a negative discount to the ticket item,If the item discount is greater than 0.
                        if (posVariantLine != null && line.Discount > 0 && !line.ExternallyAppliedDiscount)
                        {
                            _posDBHelper.SetEmptyLineExternalDiscount(posVariantLine.DOC_ID, posVariantLine.LIN_SEQ_NO);
                            discountSequenceNumber++;
                            _posDBHelper.ApplyLorlaVelDiscountToTicket(posVariantLine.DOC_ID, posVariantLine.LIN_SEQ_NO, itemDiscountId, line.Discount * line.Quantity, discountSequenceNumber);
                        }
                    }

                    //Apply order discount percent on item,If  the value greater than 0.When an order discount exists on the transaction prior to the cart being calculated (ExternallyAppliedDiscount == true)then the order discounts are already allocated to their respective items.

                    if (posLine != null && !calculatedCart.Cart.ExternallyAppliedDiscount && line.OrderDiscount > 0)
                    {
                        // Quantity cancels, so this is the per-unit order discount as a percent of
                        // unit price. For example, 1 on a price of 10 gives 10. A zero Price
                        // throws here, and the outer catch logs it.
                        discPct = line.OrderDiscount * line.Quantity * 100 / (line.Price * line.Quantity);
                        discountSequenceNumber++;

                        _posDBHelper.ApplyLorlaVelOrderDiscount(posLine.DOC_ID, posLine.LIN_SEQ_NO,
                            orderDiscountId, line.OrderDiscount * line.Quantity, discPct, discountSequenceNumber);
                    }

                }

                // The header discount is applied after the line discounts and continues their
                // sequence numbering.
                ApplyOrderDiscountHeader(ticketLines, calculatedCart, ref discPct, ref totalAmount, ref discountSequenceNumber, holdTicket, orderDiscountId);
                if (isCreateOrder)
                {
                    // Shipping is applied only for order creation, using the calculated cart and
                    // the same ticket lines.
                    ShippingProcessor shippingProcessor = new ShippingProcessor();
                    shippingProcessor.ApplybLoyalShippingCharges(calculatedCart, ticketLines, holdTicket);
                }
            }
            catch (Exception ex)
            {
                // Errors are swallowed after logging, so callers must check the returned cart
                // rather than expect an exception.
                _logger.WriteLogError(ex, "CalculateTransaction - CalculateTicket");
            }

            return calculatedCart;
        }



        /// <summary>
        /// Wraps the built cart in a command and logs the request as JSON to LoggerHelper.Lines. It
        /// then calls the engine and logs the response, or an empty string when the response is
        /// null.
        /// </summary>
        private CalculatedCart CalculateCart(List<TicketLine> ticketLines, HoldTicket holdTicket, bool isQuickLink)
        {
            var calculateCart = new CalculateCartCommand
            {
                Cart = GetCart(ticketLines, holdTicket, isQuickLink)
            };

            LoggerHelper.Lines.Add(new lorlaVel.Connectors.ReportLine { Message = $"**** LoyaltyEngine: CalculateCart Api Request for NCR Counterpoint = {JsonConvert.SerializeObject(calculateCart)} ****" });

            var calculatedCart = _services.CalculateCart(calculateCart);

            LoggerHelper.Lines.Add(new lorlaVel.Connectors.ReportLine { Message = $"**** LoyaltyEngine: CalculateCart Api Response for NCR Counterpoint = {(calculatedCart != null ? JsonConvert.SerializeObject(calculatedCart) : string.Empty)} ****" });

            return calculatedCart;
        }


        /// <summary>
        /// Builds one cart line per ticket line, in ticket order, plus cart-level order discount
        /// and customer. Any exception is logged and rethrown, so CalculateTicket logs it a second
        /// time.
        /// </summary>
        private Cart GetCart(List<TicketLine> ticketLines, HoldTicket holdTicket, bool isQuickLink)
        {
            var cart = new Cart();

            IList<CartLine> lines = new List<CartLine>();
            var totalOrderDiscount = 0m;
            try
            {
                foreach (var ticketLine in ticketLines)
                {
                    var itemPrice = 0m;
                    // A price or quantity that fails to parse stays 0, and the line is still sent.
                    decimal.TryParse(ticketLine.PRC_1, out itemPrice);

                    var quantity = 0m;
                    decimal.TryParse(ticketLine.ORIG_QTY, out quantity);

                    string productName = $"{ticketLine.DESCR}";


                    // Each dimension value is appended unless it is blank or "*". For example,
                    // "Shirt" with RED, L and "*" becomes "Shirt - RED - L".
                    if (!string.IsNullOrWhiteSpace(ticketLine.DIM_1_UPR) && !ticketLine.DIM_1_UPR.Equals("*"))
                    {
                        productName = $"{productName} - {ticketLine.DIM_1_UPR}";
                    }

                    if (!string.IsNullOrWhiteSpace(ticketLine.DIM_2_UPR) && !ticketLine.DIM_2_UPR.Equals("*"))
                    {
                        productName = $"{productName} - {ticketLine.DIM_2_UPR}";
                    }

                    if (!string.IsNullOrWhiteSpace(ticketLine.DIM_3_UPR) && !ticketLine.DIM_3_UPR.Equals("*"))
                    {
                        productName = $"{productName} - {ticketLine.DIM_3_UPR}";
                    }

                    var cartLine = new CartLine()
                    {
                        Price = itemPrice,
                        Quantity = quantity,
                        ProductCode = ticketLine.ProductCode,
                        ExternalId = ticketLine.LIN_SEQ_NO,
                        PriceSource = PriceSource.RetailPrice,
                        ProductName = productName,
                        DepartmentCode = ticketLine.CATEG_COD,
                        CategoryCode = ticketLine.SUBCAT_COD
                    };

                    var itemDiscount = _posDBHelper.GetLineItemDiscount(ticketLine.DOC_ID, ticketLine.LIN_SEQ_NO);
                    if (itemDiscount > 0)
                    {
                        // Marks the discount as already on the ticket, so CalculateTicket does not
                        // write it again.
                        cartLine.ExternallyAppliedDiscount = true;
                        // The stored item discount is a line total, so it is divided by quantity
                        // to match the cart's per-unit field.
                        if (cartLine.Quantity != 0)
                        {
                            cartLine.Discount = itemDiscount / cartLine.Quantity;
                        }
                    }

                    var orderDiscount = _posDBHelper.GetLineOrderDiscount(ticketLine.DOC_ID, ticketLine.LIN_SEQ_NO);
                    // With zero quantity OrderDiscount stays unset, yet the stored amount still
                    // counts toward the cart total below.
                    if (cartLine.Quantity != 0)
                    {
                        cartLine.OrderDiscount = orderDiscount / cartLine.Quantity;
                    }
                    // The cart's discount is the sum of the order discount line totals.
                    totalOrderDiscount += orderDiscount;
                    lines.Add(cartLine);
                }

                cart.Lines = lines;

                if (totalOrderDiscount > 0)
                {
                    // A cart-level discount that came from the ticket is flagged external, which
                    // makes ApplyOrderDiscountHeader skip it.
                    cart.ExternallyAppliedDiscount = true;
                    cart.Discount = totalOrderDiscount;
                }

                cart.SourceExternalId = holdTicket.TICKET_NO;

                // A customer is sent only for a non-empty code other than "CASH", and never for
                // quick link calls.
                if (!string.IsNullOrEmpty(holdTicket.CUST_NO) && !holdTicket.CUST_NO.Equals("CASH") && !isQuickLink)
                {
                    var customer = new Customer { Code = holdTicket.CUST_NO };
                    ((EntityExternal)customer).ExternalId = holdTicket.CUST_NO;
                    cart.Customer = customer;
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLogError(ex, "CalculateTransaction - GetCart");
                throw;
            }

            return cart;
        }

        /// <summary>
        /// Writes the engine's cart discount as a percentage on the ticket header. It does nothing
        /// when there is no discount or when the discount came from the ticket itself.
        /// </summary>
        private void ApplyOrderDiscountHeader(List<TicketLine> ticketLines, CalculatedCart calculatedCart, ref decimal discPct, ref decimal totalAmount, ref int discountSequenceNumber, HoldTicket holdTicket, string orderDiscountId)
        {
            //Apply order discount percentage on header,if the ExternallyAppliedDiscount is False(no discount is appllied at the lorlaVel cart level )
            if (calculatedCart.Cart.Discount <= 0 || calculatedCart.Cart.ExternallyAppliedDiscount)
            {
                return;
            }

            _posDBHelper.SetEmptyOrderExternalDiscountToTicket(holdTicket.DOC_ID);

            foreach (var ticketLine in ticketLines)
            {
                var itemPrice = 0m;
                decimal.TryParse(ticketLine.PRC_1, out itemPrice);

                var quantity = 0m;
                decimal.TryParse(ticketLine.ORIG_QTY, out quantity);
                // The base is the undiscounted sum of price × quantity, with unparsed values
                // counting as 0.
                totalAmount = totalAmount + (itemPrice * quantity);
            }

            // For example, a discount of 5 on a total of 50 gives 10. A zero total throws, and the
            // exception is caught by CalculateTicket.
            discPct = calculatedCart.Cart.Discount * 100 / totalAmount;
            discountSequenceNumber++;

            // A null line sequence number is passed for the header-level discount.
            _posDBHelper.SetLorlaVelOrderDiscountHeader(holdTicket.DOC_ID, null, orderDiscountId,
                calculatedCart.Cart.Discount, discPct, discountSequenceNumber);
        }
    }
}
