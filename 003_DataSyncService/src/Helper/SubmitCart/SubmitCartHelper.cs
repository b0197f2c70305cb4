using LE = lorlaVel.Connectors.LoyaltyEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading;
using DataSyncService.Model;
using ralraRix.PaymentEngine;

namespace DataSyncService.Helper.SubmitCart
{
    /// <summary>
    /// This will retrieve ticket from Counterpoint and will send
    /// to lorlaVel Loyalty Engine for further processing, then settles the gift and loyalty
    /// payments the register authorized on the ticket's cart (lorlaVelCartPayments) and activates
    /// the gift cards it sold (lorlaVelNewGiftCards).
    /// </summary>
    public class SubmitCartHelper
    {
        /// <summary>
        /// How often a long run asks the health callback whether it may go on.
        /// </summary>
        public static TimeSpan HealthCheckInterval { get; set; } = TimeSpan.FromMinutes(30);
        private readonly PaymentEngineService _paymentService;
        private readonly Stopwatch _sinceHealthCheck = new Stopwatch();
        private LoyaltyEngineServices _leServices;
        private ConfigurationHelper _configurationHelper = new ConfigurationHelper();
        private lorlaVel.Connectors.Logger _logger = new lorlaVel.Connectors.Logger();
        private LoggingHelper _log = new LoggingHelper();
        private string _lastSyncCommitCart = string.Empty;
        private string _lastSyncSubmitCart = string.Empty;

        /// <summary>
        /// Loyalty engine service constructor
        /// </summary> 
        public SubmitCartHelper(lorlaVel.Connectors.ServiceUrls serviceUrls, PaymentEngineService paymentService)
        {
            _leServices = new LoyaltyEngineServices(serviceUrls, _configurationHelper.ACCESS_KEY);
            _paymentService = paymentService;
        }


        /// <summary>
        /// Process submitted tickets - NOT POSTED TO ACTIVITY. Returns false when the health
        /// callback stops the run; the cursor then keeps the tickets already done.
        /// </summary>
        public async Task<bool> SubmitTicketsAsync(Func<Task<bool>> isConnectorHealthyAsync)
        {
            var orderHelper = new NCROrderHelper();
            int ticketCount = 0;
            int success = 0;
            int failures = 0;

            //Read COMMIT_CART data sync time
            GetSyncConfiguration();

            var entityCompareTime = new DateTime();

            // One read returns every ticket after the cursor, oldest first.
            var healthy = true;
            _sinceHealthCheck.Restart();
            var tickets = orderHelper.GetOrders(_lastSyncCommitCart).OrderBy(t => DateTime.TryParse(t.TKT_DT, out var d) ? d : DateTime.MinValue).ToList();

            foreach (var ticket in tickets)
            {
                if (!(healthy = await IsStillHealthyAsync(isConnectorHealthyAsync).ConfigureAwait(false)))
                    break;
                ticketCount++;
                // A failed ticket is counted and skipped rather than retried. The sync time
                // still moves past it on the next line, so it will not be picked up again in a
                // later run.
                if (await ProcessUnpostedTicketAsync(ticket, orderHelper).ConfigureAwait(true))
                    success += 1;
                else
                    failures += 1;
                // Keeps the latest TKT_DT seen in the run. entityCompareTime starts at
                // DateTime.MinValue, so the first parsed ticket always wins.
                GetOrderUpdatedDateTime(ref _lastSyncCommitCart, ref entityCompareTime, ticket);
            }

            // The sync time is written once, after the loop; when the health callback stops the
            // run it holds the last ticket done, so the next run starts after it.
            UpdateLastSyncDateTime(_lastSyncCommitCart);

            _logger.LogInfo($"******** NCR CounterPoint: Submit ticket(PS_DOC_HDR) to lorlaVel Count = {ticketCount}. Success: {success}. Failures: {failures}.");
            _log.LogInfo($"******** NCR CounterPoint: Submit ticket(PS_DOC_HDR) to lorlaVel Count = {ticketCount}. Success: {success}. Failures: {failures}.");
            // Logs are sent using the static ServiceUrls that the LoyaltyEngineServices
            // constructor sets, so _leServices must be built before this runs.
            await _logger.SubmitLogsAsync(LoyaltyEngineServices.ServiceUrls.LoggingApiUrl, _configurationHelper.ACCESS_KEY).ConfigureAwait(true);
            return healthy;
        }

        /// <summary> 
        /// Process uncommitted tickets
        /// </summary>
        /// <param name="orderHelper">NCROrderHelper instance</param>
        /// <returns>Ticket Posting Success</returns>
        private async Task<bool> ProcessUnpostedTicketAsync
                               (OrderHelper ticket, NCROrderHelper orderHelper)
        {
            string ticketNumber = "";
            try
            {
                //get posted ticket number if the process suspended tickets
                ticketNumber = GetHoldPOSTicketNumber(ticket.DOC_ID);
                if (string.IsNullOrWhiteSpace(ticketNumber))
                    ticketNumber = ticket.TKT_NO;

                //Create a cart to submit
                var cart = GetCartToBeSubmitted(ticketNumber, orderHelper, ticket);
                if (cart == null)
                    return false;

                //create a commit command
                var submitCommand = new LE.SubmitCartCommand()
                {
                    Uid = Guid.NewGuid(),
                    Cart = cart,
                    DeviceCode = ticket.STA_ID,
                    StoreCode = ticket.STR_ID,
                    ReferenceNumber = ticket.TKT_NO,
                    GenerateTransaction = false
                };
                // The register's cart of this ticket: by its DOC_ID, else by its hold number (or
                // ticket number when it was never held).
                submitCommand.CartUid = GetCartUid(ticket.DOC_ID, ticketNumber.EndsWith("-H") ? ticketNumber.Substring(0, ticketNumber.Length - 2) : ticket.TKT_NO);

                //Call Loyalty engine Submit
                if ((await _leServices.SubmitAsync(submitCommand).ConfigureAwait(true)) == null)
                    return false;
                if (submitCommand.CartUid != Guid.Empty)
                    await SettleGiftAndLoyaltyAsync(submitCommand.CartUid, ticket.STR_ID, ticket.STA_ID).ConfigureAwait(false);
                return true;

            }
            catch (Exception ex)
            {
                // Written to both the lorlaVel logger and the local log. Either sink failing here
                // would escape this catch.
                _logger.LogErrorEx(ex, $"Unable to Submit Ticket to lorlaVel. TicketNumber: {ticketNumber}.");
                _log.LogException(ex, $"Unable to Submit Ticket to lorlaVel. TicketNumber: {ticketNumber}.");
                return false;
            }
        }

        /// <summary>
        /// create cart data using the ticket data from POS database
        /// </summary>
        private LE.Cart GetCartToBeSubmitted(string ticketNumber, NCROrderHelper orderHelper,
            OrderHelper ticket)
        {
            try
            {
                //Set these order header fields and send it for loyalty processing
                var cart = new LE.Cart
                {
                    SourceExternalId = ticketNumber,
                    ReferenceNumber = ticket.TKT_NO,
                    Payments = GetCartPayments(orderHelper.GetPayments(ticket.DOC_ID)),
                    Customer = GetCustomer(ticket.CUST_NO, ticket.STR_ID, orderHelper),
                };

                //create cart line items
                var (lines, orderDiscount) = GetCartLines(orderHelper.GetLines(ticket.DOC_ID), orderHelper);
                // GetCartLines returns (null, 0) when it fails. The miscellaneous charge Add below
                // would then throw, and the outer catch turns the whole cart into null.
                cart.Lines = lines;

                // Order-level discounts are summed from each line's per-unit OrderDiscount times its
                // quantity, which gives the original discount total.
                if (orderDiscount != 0m)
                {
                    cart.Discount = orderDiscount;
                    cart.ExternallyAppliedDiscount = false;
                }

                //Misc. Charge as a line item
                var miscCharge = orderHelper.GetMiscCharge(ticket.DOC_ID);
                // The miscellaneous charge is sent as a single line with quantity 1, not as a cart
                // field. For example, a charge of 5.00 becomes one line priced at 5.00.
                if (miscCharge != 0m)
                {
                    cart.Lines.Add(new LE.CartLine()
                    {
                        ProductName = "Misc Charges",
                        Price = miscCharge,
                        Quantity = 1m
                    });
                }
                return cart;
            }
            catch (Exception ex)
            {
                _log.LogException(ex, "Unable to create Cart to submit for Doc_ID:" + ticket.DOC_ID + " TKT_NO:" + ticket.TKT_NO);
            }

            // The caller submits nothing for a null cart and counts the ticket as failed.
            return null;
        }

        /// <summary>
        /// Get Customer from POS database if CUST_NO is not a default CUST_NO
        /// </summary>  
        private LE.Customer GetCustomer(string CUST_NO, string STR_ID, NCROrderHelper orderHelper)
        {
            if (string.IsNullOrWhiteSpace(CUST_NO))
                return null;

            var defaultCustNo = orderHelper.GetDefaultCustomerCode(STR_ID);
            // The store's default customer code, compared case-insensitively, stands for an
            // anonymous sale, so no customer is attached.
            if (string.Equals(CUST_NO, defaultCustNo, StringComparison.InvariantCultureIgnoreCase))
                return null;

            return new LE.Customer()
            {
                Code = CUST_NO,
                ExternalId = CUST_NO
            };
        }

        /// <summary>
        /// Get Payments
        /// </summary>
        private List<LE.CartPayment> GetCartPayments(List<OrderPayment> orderPayments)
        {
            try
            {
                var payments = new List<LE.CartPayment>();
                foreach (var payment in orderPayments)
                {
                    decimal amt = 0;
                    // An unparseable amount becomes 0 and is dropped by the check below.
                    // Zero-value tenders are never sent.
                    decimal.TryParse(payment.AMT, out amt);
                    if (amt != 0)
                    {
                        payments.Add(new LE.CartPayment()
                        {
                            Amount = amt,
                            TenderCode = payment.PAY_COD,
                            Captured = true, //needed for rewards reversal 
                        });
                    }
                }
                return payments;
            }
            catch (Exception ex)
            {
                LogError(ex, "GetCartPayments");
            }

            // Null is returned only on an exception, for example when orderPayments itself is
            // null.
            return null;
        }

        /// <summary>
        /// Get Cart Lines items
        /// </summary>
        private (List<LE.CartLine>, decimal) GetCartLines(List<OrderLine> orderLines, NCROrderHelper orderHelper)
        {
            decimal orderTotalDiscount = 0m;
            try
            {
                var lines = new List<LE.CartLine>();
                foreach (var orderLine in orderLines)
                {
                    decimal prc = 0;
                    // Unparseable price or quantity strings silently become 0.
                    decimal.TryParse(orderLine.PRC, out prc);

                    List<LE.TaxDetail> taxes = new List<LE.TaxDetail>();

                    decimal qtySold = 0;
                    decimal.TryParse(orderLine.QTY_SOLD, out qtySold);

                    var itemName = orderLine.DESCR ?? "";
                    // A dimension of "*" or a blank one is left out of both the name and the code.
                    // Example: ITEM_NO "A1" with dimensions "RED", "*", "M" gives code "A1-RED-M"
                    // and name "<DESCR> - RED - M".
                    if (!string.IsNullOrWhiteSpace(orderLine.DIM_1_UPR) && !orderLine.DIM_1_UPR.Equals("*"))
                        itemName += " - " + orderLine.DIM_1_UPR;
                    if (!string.IsNullOrWhiteSpace(orderLine.DIM_2_UPR) && !orderLine.DIM_2_UPR.Equals("*"))
                        itemName += " - " + orderLine.DIM_2_UPR;
                    if (!string.IsNullOrWhiteSpace(orderLine.DIM_3_UPR) && !orderLine.DIM_3_UPR.Equals("*"))
                        itemName += " - " + orderLine.DIM_3_UPR;

                    //Remind merchant to create Item Code, DEPT, CAT in LE Web
                    var itemDimCode = orderLine.ITEM_NO ?? "";
                    if (!string.IsNullOrWhiteSpace(orderLine.DIM_1_UPR) && !orderLine.DIM_1_UPR.Equals("*"))
                        itemDimCode += "-" + orderLine.DIM_1_UPR;
                    if (!string.IsNullOrWhiteSpace(orderLine.DIM_2_UPR) && !orderLine.DIM_2_UPR.Equals("*")) 
                        itemDimCode += "-" + orderLine.DIM_2_UPR;
                    if (!string.IsNullOrWhiteSpace(orderLine.DIM_3_UPR) && !orderLine.DIM_3_UPR.Equals("*")) 
                        itemDimCode += "-" + orderLine.DIM_3_UPR;

                    var line = new LE.CartLine
                    {
                        ProductCode = itemDimCode,
                        ProductName = itemName,
                        DepartmentCode = orderLine.CATEG_COD,
                        CategoryCode = orderLine.SUBCAT_COD,
                        Price = prc,
                        TaxDetails = taxes,
                        Quantity = qtySold
                    };

                    //Get Line item & order discount, if any                     
                    SetLineDiscounts(orderHelper, orderLine, line);
                    // Read after SetLineDiscounts, which may set it to a per-unit value. It
                    // stays 0 when there is no order discount.
                    orderTotalDiscount += line.OrderDiscount * line.Quantity;

                    //Get TAX amount, if any
                    if (!string.IsNullOrEmpty(orderLine.TAX_AMT_ALLOC))
                    {
                        decimal taxAmt = 0;
                        decimal.TryParse(orderLine.TAX_AMT_ALLOC, out taxAmt);
                        if (taxAmt != 0)
                            taxes.Add(new LE.TaxDetail() { Amount = taxAmt });

                    }
                    lines.Add(line);
                }
                return (lines, orderTotalDiscount);
            }
            catch (Exception ex)
            {
                LogError(ex, "GetCartLines");
            }

            return (null, 0m);
        }

        /// <summary>
        /// Get Line Item, Order Total Discount Amount
        /// </summary> 
        private static void SetLineDiscounts(NCROrderHelper orderHelper,
            OrderLine orderLine, LE.CartLine line)
        {
            var lineItemDiscount = orderHelper.GetLineItemDiscount(orderLine.DOC_ID, orderLine.LIN_SEQ_NO);
            // Only positive discounts are applied. Zero or negative values leave the line's
            // default discount unchanged.
            if (lineItemDiscount > 0)
            {
                // The line total discount becomes a per-unit amount. Example: 6.00 over a quantity
                // of 3 gives 2.00. A zero quantity throws DivideByZeroException, which fails the
                // whole cart.
                line.Discount = lineItemDiscount / line.Quantity;
                line.ExternallyAppliedDiscount = false;
            }
            var lineOrderDiscount = orderHelper.GetLineOrderDiscount(orderLine.DOC_ID, orderLine.LIN_SEQ_NO);
            if (lineOrderDiscount > 0)
            {
                line.OrderDiscount = lineOrderDiscount / line.Quantity;
            }
        }

        /// <summary>
        /// get order payment data from POS and suppy the same to loyalty engine
        /// to calculate reward points redeem 
        /// </summary>
        private void SetOrderPayments(NCROrderHelper
            orderHelper, OrderHelper order, LE.CommitCartCommand commitCommand)
        {
            try
            {
                var payments = orderHelper.GetPayments(order.DOC_ID);

                if (payments == null || payments.Count == 0)
                    return;
                List<LE.CartPayment> orderPayments = new List<LE.CartPayment>();
                foreach (var payment in payments)
                {
                    decimal amt = 0;
                    decimal.TryParse(payment.AMT, out amt);
                    orderPayments.Add(new LE.CartPayment()
                    {
                        Amount = amt,
                        TenderCode = payment.PAY_COD,
                        Captured = true, //needed for rewards reversal 
                    });
                }

                if (orderPayments.Count > 0)
                {
                    commitCommand.Payments = orderPayments;
                }
            }
            catch (Exception ex)
            {
                LogError(ex, "SubmitCartHelper - GetOrderPayments");
            }
        }

        /// <summary>
        /// Get latest updated date
        /// </summary> 
        private static void GetOrderUpdatedDateTime(ref string lastSync,
            ref DateTime entityCompareTime, OrderHelper order)
        {
            DateTime.TryParse(order.TKT_DT, out var lastUpdatedTime);
            // An empty lastSync always takes the first ticket's time. An unparseable TKT_DT parses
            // to DateTime.MinValue and never replaces a later time.
            if (string.IsNullOrEmpty(lastSync) || lastUpdatedTime > entityCompareTime)
            {
                entityCompareTime = lastUpdatedTime;
                // The raw TKT_DT string is stored, not a reformatted date. It is later passed back
                // to GetOrders unchanged.
                lastSync = order.TKT_DT;
            }
        }

        /// <summary>
        /// Update Last Sync updated date thru XML file
        /// </summary> 
        private void UpdateLastSyncDateTime(string lastSync)
        {
            try
            {
                // Makes sure the settings file exists with both nodes before loading it. Without
                // it, Load would throw on a first run.
                CreateConnectorSettingFile();

                var xDoc = new XmlDocument();
                var configPath = GetConfigurationFilePath();
                xDoc.Load(configPath);
                xDoc.DocumentElement
                    .SelectSingleNode("LAST_SYNC_COMMIT_CART")
                    .InnerText = lastSync;
                xDoc.Save(configPath);
            }
            catch (Exception ex)
            {
                LogError(ex, "SubmitCartHelper - UpdateLastSyncDateTime");
            }
        }

        /// <summary>
        /// Update Last Sync updated date thru XML file
        /// </summary> 
        private void UpdateLastHistSyncDateTime(string lastSync)
        {
            try
            {
                CreateConnectorSettingFile();

                var xDoc = new XmlDocument();
                var configPath = GetConfigurationFilePath();
                xDoc.Load(configPath);
                xDoc.DocumentElement
                    .SelectSingleNode("LAST_SYNC_SUBMIT_CART")
                    .InnerText = lastSync;
                xDoc.Save(configPath);
            }
            catch (Exception ex)
            {
                LogError(ex, "SubmitCartHelper - UpdateLastHistSyncDateTime");
            }
        }

        /// <summary>
        /// Get Hold POS ticket number from Hold_POS Transaction table
        /// </summary> 
        public string GetHoldPOSTicketNumber(string docId)
        {
            string holdTicketNumber = string.Empty;
            try
            {
                holdTicketNumber = new NCROrderHelper().GetHoldTicketNumber(docId);
                // The "-H" suffix sets hold ticket numbers apart from normal TKT_NO values. An
                // empty result is returned as empty, and the caller then falls back to TKT_NO.
                if (!string.IsNullOrWhiteSpace(holdTicketNumber))
                    holdTicketNumber = holdTicketNumber + "-H";
            }
            catch (Exception ex)
            {
                LogError(ex, "GetHoldPOSTicketNumber");
            }
            return holdTicketNumber;
        }

        /// <summary>
        /// Get Commit cart sync setting from Config XML file
        /// </summary> 
        private void GetSyncConfiguration()
        {
            try
            {
                var xDoc = new XmlDocument();
                var configPath = GetConfigurationFilePath();
                xDoc.Load(configPath);
                // If the file or a node is missing, this throws and is logged, and both values
                // stay empty. An empty value makes the first processed ticket set the sync time.
                _lastSyncCommitCart = xDoc.DocumentElement
                    .SelectSingleNode("LAST_SYNC_COMMIT_CART").InnerText;
                _lastSyncSubmitCart = xDoc.DocumentElement
                    .SelectSingleNode("LAST_SYNC_SUBMIT_CART").InnerText;                
            }
            catch (Exception ex)
            {
                LogError(ex, "SubmitCartHelper - GetConfiguration");
            }
        }

        /// <summary>
        /// Save Commit cart sync setting to Config XML file
        /// </summary> 
        public bool CreateConnectorSettingFile()
        {
            bool saved = false;

            try
            {
                var configPath = GetConfigurationFilePath();

                // The file is only created, never overwritten. Existing sync times are kept.
                if (!File.Exists(configPath))
                {
                    var stringWriter = new StringWriter();
                    var xmlTextWriter = new XmlTextWriter(stringWriter);
                    xmlTextWriter.Formatting = Formatting.Indented;
                    xmlTextWriter.WriteStartDocument();
                    xmlTextWriter.WriteStartElement("LorlaVelConfiguration");

                    xmlTextWriter.WriteElementString("LAST_SYNC_COMMIT_CART", string.Empty);
                    xmlTextWriter.WriteElementString("LAST_SYNC_SUBMIT_CART", string.Empty);
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteEndDocument();

                    var xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(stringWriter.ToString());
                    xmlDocument.Save(configPath);
                }

                // Returns true both when the file already existed and when it was just created.
                saved = true;
            }
            catch (Exception ex)
            {
                LogError(ex, "SubmitCartHelper - CreateConnnectorSettingFile");
            }
            return saved;
        }

        /// <summary>
        /// Get Configuration file path: lorlaVelConfig/NCRSubmitCartSettings.xml beside the settings
        /// (the folder is created there when missing)
        /// </summary>  
        private string GetConfigurationFilePath() => _configurationHelper.GetSubmitCartSettingsFilePath();

        /// <summary>
        /// Releases (not yet captured) or credits back (captured) the gift and loyalty payments of
        /// tickets Counterpoint voided after completion (PS_VOID_HIST), and marks them voided.
        /// </summary>
        public async Task VoidCompletedGiftAndLoyaltyTicketsAsync(Func<Task<bool>> isConnectorHealthyAsync)
        {
            _sinceHealthCheck.Restart();
            var sql = "SELECT p.CartUid, p.CustomerCode, p.CardNumber, p.TenderCode, p.TransactionCode, p.Amount, p.IsGiftCard, p.IsSubmitted, v.STR_ID, v.STA_ID " +
                "FROM [dbo].[PS_VOID_HIST] v LEFT JOIN [dbo].[PS_TKT_HIST_HOLD_QUOT] h ON h.DOC_ID = v.DOC_ID " +
                "JOIN [dbo].[lorlaVelCarts] c ON c.DocId = v.DOC_ID OR c.SourceExternalId = COALESCE(h.ORIG_HOLD_NO, v.TKT_NO) " +
                "JOIN [dbo].[lorlaVelCartPayments] p ON p.CartUid = c.CartUid " +
                "WHERE p.IsVoided = 0 AND p.IsDeleted = 0 AND p.TransactionCode IS NOT NULL AND p.TransactionCode <> ''";
            var voided = Query(sql, null, r => (Payment: ReadPayment(r), Store: r["STR_ID"].ToString(), Device: r["STA_ID"].ToString()));
            foreach (var (p, store, device) in voided)
            {
                if (!await IsStillHealthyAsync(isConnectorHealthyAsync).ConfigureAwait(false))
                    return;
                try
                {
                    var response = !p.IsSubmitted
                        ? await _paymentService.UnauthorizeAsync(p.TransactionCode, store, device, CancellationToken.None).ConfigureAwait(false)
                        : p.IsGiftCard
                            ? await _paymentService.GiftCardCreditAsync(p.CardNumber, p.CustomerCode, p.TenderCode, p.Amount, store, device, CancellationToken.None).ConfigureAwait(false)
                            : await _paymentService.CreditByCustomerCodeAsync(p.CustomerCode, p.Amount, p.TenderCode, store, device, CancellationToken.None).ConfigureAwait(false);
                    if (response?.Status == CardRequestStatus.Approved)
                        SetPaymentFlag("IsVoided", p.CartUid, p.TransactionCode);
                    else
                        _log.LogInfo($"Voided ticket payment not returned. CartUid: {p.CartUid} Message: {response?.Message}");
                }
                catch (Exception ex)
                {
                    LogError(ex, "SubmitCartHelper - VoidCompletedGiftAndLoyaltyTicketsAsync");
                    _log.LogException(ex, $"Unable to void payment of cart {p.CartUid}.");
                }
            }
        }

        /// <summary>
        /// Deletes the connector's cart rows (header, lines, discounts, payments, new gift cards)
        /// of carts created more than 30 days ago.
        /// </summary>
        public void ClearOldbLoyalSubmittedCarts()
        {
            try
            {
                var old = "SELECT CartUid FROM [dbo].[lorlaVelCarts] WHERE CreatedDate < @Cutoff";
                var cutoff = new Dictionary<string, object> { ["@Cutoff"] = DateTime.Now.AddDays(-30) };
                foreach (var table in new[] { "lorlaVelCartPayments", "lorlaVelNewGiftCards", "lorlaVelCartLineDiscounts", "lorlaVelCartLines" })
                    Execute($"DELETE FROM [dbo].[{table}] WHERE CartUid IN ({old})", cutoff);
                Execute("DELETE FROM [dbo].[lorlaVelCarts] WHERE CreatedDate < @Cutoff", cutoff);
            }
            catch (Exception ex)
            {
                LogError(ex, "SubmitCartHelper - ClearOldbLoyalSubmittedCarts");
                _log.LogException(ex, "SubmitCartHelper - ClearOldbLoyalSubmittedCarts");
            }
        }

        /// <summary>
        /// Asks the health callback once HealthCheckInterval has passed since the last answer.
        /// </summary>
        private async Task<bool> IsStillHealthyAsync(Func<Task<bool>> isConnectorHealthyAsync)
        {
            if (_sinceHealthCheck.Elapsed < HealthCheckInterval)
                return true;
            _sinceHealthCheck.Restart();
            return await isConnectorHealthyAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Captures the cart's authorized gift and loyalty payments and activates the gift cards
        /// sold on it; each row done is marked so a later run does not repeat it.
        /// </summary>
        private async Task SettleGiftAndLoyaltyAsync(Guid cartUid, string storeCode, string deviceCode)
        {
            var key = new Dictionary<string, object> { ["@CartUid"] = cartUid };
            var payments = Query("SELECT * FROM [dbo].[lorlaVelCartPayments] WHERE CartUid = @CartUid AND IsDeleted = 0 AND IsSubmitted = 0 AND IsVoided = 0 ORDER BY PaymentSequenceNumber", key, ReadPayment);
            foreach (var p in payments.Where(p => !string.IsNullOrWhiteSpace(p.TransactionCode)))
            {
                var response = await _paymentService.CaptureAsync(p.TransactionCode, p.Amount, storeCode, deviceCode, CancellationToken.None).ConfigureAwait(false);
                if (response?.Status == CardRequestStatus.Approved)
                    SetPaymentFlag("IsSubmitted", cartUid, p.TransactionCode);
                else
                    _log.LogInfo($"Capture declined. CartUid: {cartUid} Message: {response?.Message}");
            }

            var cards = Query("SELECT * FROM [dbo].[lorlaVelNewGiftCards] WHERE CartUid = @CartUid AND (TransactionCode IS NULL OR TransactionCode = '')", key,
                r => new NewGiftCard { CartUid = cartUid, CardNumber = r["CardNumber"].ToString(), CustomerCode = r["CustomerCode"].ToString(), Amount = Convert.ToDecimal(r["Amount"]) });
            foreach (var card in cards)
            {
                var response = await _paymentService.GiftCardActivateAsync(card.CustomerCode, card.CardNumber, card.Amount, storeCode, deviceCode, CancellationToken.None).ConfigureAwait(false);
                if (response?.Status == CardRequestStatus.Approved)
                    Execute("UPDATE [dbo].[lorlaVelNewGiftCards] SET TransactionCode = @TransactionCode WHERE CartUid = @CartUid AND CardNumber = @CardNumber",
                        new Dictionary<string, object> { ["@TransactionCode"] = response.TransactionCode ?? card.CardNumber, ["@CartUid"] = cartUid, ["@CardNumber"] = card.CardNumber });
                else
                    _log.LogInfo($"Gift card activation declined. CartUid: {cartUid} Message: {response?.Message}");
            }
        }

        /// <summary>
        /// The register's cart of a ticket document or source external id, or Guid.Empty.
        /// </summary>
        private Guid GetCartUid(string docId, string sourceExternalId) =>
            Query("SELECT CartUid FROM [dbo].[lorlaVelCarts] WHERE DocId = @DocId OR SourceExternalId = @Id",
                new Dictionary<string, object> { ["@DocId"] = long.TryParse(docId, out var id) ? id : -1, ["@Id"] = sourceExternalId ?? "" },
                r => Guid.Parse(r["CartUid"].ToString())).FirstOrDefault();

        private void SetPaymentFlag(string column, Guid cartUid, string transactionCode) =>
            Execute($"UPDATE [dbo].[lorlaVelCartPayments] SET {column} = 1 WHERE CartUid = @CartUid AND TransactionCode = @TransactionCode",
                new Dictionary<string, object> { ["@CartUid"] = cartUid, ["@TransactionCode"] = transactionCode });

        private static GiftAndLoyaltyPayment ReadPayment(SqlDataReader r) => new GiftAndLoyaltyPayment
        {
            CartUid = Guid.Parse(r["CartUid"].ToString()),
            CustomerCode = r["CustomerCode"].ToString(),
            CardNumber = r["CardNumber"].ToString(),
            TenderCode = r["TenderCode"].ToString(),
            TransactionCode = r["TransactionCode"].ToString(),
            Amount = Convert.ToDecimal(r["Amount"]),
            IsGiftCard = Convert.ToBoolean(r["IsGiftCard"]),
            IsSubmitted = Convert.ToBoolean(r["IsSubmitted"]),
        };

        private List<T> Query<T>(string sql, Dictionary<string, object> parameters, Func<SqlDataReader, T> read)
        {
            var result = new List<T>();
            using (var conn = new SqlConnection(_configurationHelper.DATABASE_CONNECTION_STR))
            using (var cmd = new SqlCommand(sql, conn))
            {
                foreach (var p in parameters ?? new Dictionary<string, object>())
                    cmd.Parameters.AddWithValue(p.Key, p.Value);
                conn.Open();
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        result.Add(read(reader));
            }
            return result;
        }

        private void Execute(string sql, Dictionary<string, object> parameters)
        {
            using (var conn = new SqlConnection(_configurationHelper.DATABASE_CONNECTION_STR))
            using (var cmd = new SqlCommand(sql, conn))
            {
                foreach (var p in parameters)
                    cmd.Parameters.AddWithValue(p.Key, p.Value);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Log Error data to lorlaVel
        /// </summary>        
        private void LogError(Exception ex, string method)
        {
            try
            {
                _logger.LogErrorEx(ex, method);
            }
            catch { }
        }
    }
}
