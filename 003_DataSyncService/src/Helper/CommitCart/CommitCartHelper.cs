using LE = lorlaVel.Connectors.LoyaltyEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using DataSyncService.Model;

namespace DataSyncService.Helper.CommitCart
{
    /// <summary>
    /// This will retrieve ticket from Counterpoint and will send
    /// to lorlaVel Loyalty Engine for further processing
    /// </summary>
    public class CommitCartHelper
    {
        private LoyaltyEngineServices _leServices;
        private ConfigurationHelper _configurationHelper = new ConfigurationHelper();
        private lorlaVel.Connectors.Logger _logger = new lorlaVel.Connectors.Logger();
        private LoggingHelper _log = new LoggingHelper();
        private string _lastSyncCommitCart = string.Empty;
        private string _lastSyncSubmitCart = string.Empty;

        /// <summary>
        /// Loyalty engine service constructor
        /// </summary> 
        public CommitCartHelper(lorlaVel.Connectors.ServiceUrls serviceUrls)
        {
            _leServices = new LoyaltyEngineServices(serviceUrls);
        }


        /// <summary>
        /// Process submitted tickets - NOT POSTED TO ACTIVITY
        /// </summary>
        public async Task SubmitTicketsAsync()
        {
            var posDBHelper = new POSDBHelper();
            int ticketCount = 0;
            int success = 0;
            int failures = 0;

            //Read COMMIT_CART data sync time
            GetSyncConfiguration();

            var entityCompareTime = new DateTime();

            // Pages through tickets using the running count as the offset, and stops when a page
            // comes back null or empty. _lastSyncCommitCart is not advanced during the loop
            // because it is passed by ref only to GetOrderUpdatedDateTime, so the query filter
            // stays fixed while the offset grows.
            while (true)
            {
                var tickets = posDBHelper.GetOrders(_lastSyncCommitCart, ticketCount);

                if (tickets == null || tickets.Count() == 0)
                    break;

                ticketCount += tickets.Count();
                foreach (var ticket in tickets)
                {
                    // A failed ticket is counted and skipped rather than retried. The sync time
                    // still moves past it on the next line, so it will not be picked up again in a
                    // later run.
                    if (await ProcessUnpostedTicketAsync(ticket, posDBHelper).ConfigureAwait(true))
                        success += 1;
                    else
                        failures += 1;
                    // Keeps the latest TKT_DT seen across all pages. entityCompareTime starts at
                    // DateTime.MinValue, so the first parsed ticket always wins.
                    GetOrderUpdatedDateTime(ref _lastSyncCommitCart, ref entityCompareTime, ticket);
                }
            }

            // The sync time is written once, after every page is done. If the process stops
            // mid-run, the next run starts again from the previous saved time.
            UpdateLastSyncDateTime(_lastSyncCommitCart);

            _logger.LogInfo($"******** NCR CounterPoint: Submit ticket(PS_DOC_HDR) to lorlaVel Count = {ticketCount}. Success: {success}. Failures: {failures}.");
            _log.LogInfo($"******** NCR CounterPoint: Submit ticket(PS_DOC_HDR) to lorlaVel Count = {ticketCount}. Success: {success}. Failures: {failures}.");
            // Logs are sent using the static ServiceUrls that the LoyaltyEngineServices
            // constructor sets, so _leServices must be built before this runs.
            await _logger.SubmitLogsAsync(LoyaltyEngineServices.ServiceUrls.LoggingApiUrl, _configurationHelper.ACCESS_KEY).ConfigureAwait(true);
        }

        /// <summary> 
        /// Process uncommitted tickets
        /// </summary>
        /// <param name="posDBHelper">PosDBHelper instance</param>
        /// <returns>Ticket Posting Success</returns>
        private async Task<bool> ProcessUnpostedTicketAsync
                               (OrderDTO ticket, POSDBHelper posDBHelper)
        {
            string ticketNumber = "";
            try
            {
                //get posted ticket number if the process suspended tickets
                ticketNumber = GetHoldPOSTicketNumber(ticket.DOC_ID);
                if (string.IsNullOrWhiteSpace(ticketNumber))
                    ticketNumber = ticket.TKT_NO;

                //Create a cart to submit
                var cart = GetCartToBeSubmitted(ticketNumber, posDBHelper, ticket);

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

                //Call Loyalty engine Submit
                return (await _leServices.SubmitAsync(submitCommand).ConfigureAwait(true)) != null;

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
        private LE.Cart GetCartToBeSubmitted(string ticketNumber, POSDBHelper posDBHelper,
            OrderDTO ticket)
        {
            try
            {
                //Set these order header fields and send it for loyalty processing
                var cart = new LE.Cart
                {
                    SourceExternalId = ticketNumber,
                    ReferenceNumber = ticket.TKT_NO,
                    Payments = GetCartPayments(posDBHelper.GetPayments(ticket.DOC_ID)),
                    Customer = GetCustomer(ticket.CUST_NO, ticket.STR_ID, posDBHelper),
                };

                //create cart line items
                var (lines, orderDiscount) = GetCartLines(posDBHelper.GetTicketLines(ticket.DOC_ID), posDBHelper);
                // GetCartLines returns (null, 0) when it fails. The miscellaneous charge Add below
                // would then throw, and the outer catch turns the whole cart into null.
                cart.Lines = lines;

                // Order-level discounts are summed from each line's OrderDiscount. That is a
                // per-unit value, so for quantities other than 1 the sum is not the original
                // discount total.
                if (orderDiscount != 0m)
                {
                    cart.Discount = orderDiscount;
                    cart.ExternallyAppliedDiscount = false;
                }

                //Misc. Charge as a line item
                var miscCharge = posDBHelper.GetMiscCharge(ticket.DOC_ID);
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

            // A null cart is still submitted by the caller. The service response then decides
            // whether the ticket counts as a success.
            return null;
        }

        /// <summary>
        /// Get Customer from POS database if CUST_NO is not a default CUST_NO
        /// </summary>  
        private LE.Customer GetCustomer(string CUST_NO, string STR_ID, POSDBHelper posDBHelper)
        {
            if (string.IsNullOrWhiteSpace(CUST_NO))
                return null;

            var defaultCustNo = posDBHelper.GetDefaultCustomerCode(STR_ID);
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
        private (List<LE.CartLine>, decimal) GetCartLines(List<TicketLine> orderLines, POSDBHelper orderHelper)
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
                    GetLineItemDiscount(orderHelper, orderLine, line);
                    // Read after GetLineItemDiscount, which may set it to a per-unit value. It
                    // stays 0 when there is no order discount.
                    orderTotalDiscount += line.OrderDiscount;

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
        private static void GetLineItemDiscount(POSDBHelper orderHelper,
            TicketLine orderLine, LE.CartLine line)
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
        private void GetOrderPayments(POSDBHelper
            posDBHelper, OrderDTO order, LE.CommitCartCommand commitCommand)
        {
            try
            {
                var payments = posDBHelper.GetPayments(order.DOC_ID);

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
                LogError(ex, "CommitCartHelper - GetOrderPayments");
            }
        }

        /// <summary>
        /// Get latest updated date
        /// </summary> 
        private static void GetOrderUpdatedDateTime(ref string lastSync,
            ref DateTime entityCompareTime, OrderDTO order)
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
                CommitCartConnnectorSetting();

                var xDoc = new XmlDocument();
                var uriCommitCart = Path.Combine(Environment.GetFolderPath
                                   (Environment.SpecialFolder.CommonApplicationData),
                                  "lorlaVel\\Settings\\NCRCommitCartSettings.xml");
                xDoc.Load(uriCommitCart);
                xDoc.DocumentElement
                    .SelectSingleNode("LAST_SYNC_COMMIT_CART")
                    .InnerText = lastSync;
                xDoc.Save(uriCommitCart);
            }
            catch (Exception ex)
            {
                LogError(ex, "CommitCartHelper - UpdateLastSyncDateTime");
            }
        }

        /// <summary>
        /// Update Last Sync updated date thru XML file
        /// </summary> 
        private void UpdateLastHistSyncDateTime(string lastSync)
        {
            try
            {
                CommitCartConnnectorSetting();

                var xDoc = new XmlDocument();
                var uriCommitCart = Path.Combine
                                   (Environment.GetFolderPath
                                  (Environment.SpecialFolder.CommonApplicationData),
                                  "lorlaVel\\Settings\\NCRCommitCartSettings.xml");
                xDoc.Load(uriCommitCart);
                xDoc.DocumentElement
                    .SelectSingleNode("LAST_SYNC_SUBMIT_CART")
                    .InnerText = lastSync;
                xDoc.Save(uriCommitCart);
            }
            catch (Exception ex)
            {
                LogError(ex, "CommitCartHelper - UpdateLastHistSyncDateTime");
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
                POSDBHelper posDBCore = new POSDBHelper();
                holdTicketNumber = posDBCore.GetHoldPOSTicketNumber(docId);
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
                LogError(ex, "CommitCartHelper - GetConfiguration");
            }
        }

        /// <summary>
        /// Save Commit cart sync setting to Config XML file
        /// </summary> 
        public bool CommitCartConnnectorSetting()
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
                LogError(ex, "CommitCartHelper - CreateConnnectorSettingFile");
            }
            return saved;
        }

        /// <summary>
        /// Get Configuration file path
        /// </summary>  
        private string GetConfigurationFilePath()
        {
            string folderPath = Path.Combine(Environment.GetFolderPath
                               (Environment.SpecialFolder.CommonApplicationData),
                                "lorlaVel\\Settings");
            // The folder is created so that saving the settings file does not fail on a new
            // machine.
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);

            return Path.Combine(Environment.GetFolderPath
                               (Environment.SpecialFolder.CommonApplicationData),
                               "lorlaVel\\Settings\\NCRCommitCartSettings.xml");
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
