/*
 * Runs each page-based snippet action through PosFixture on a held cart, passing the page's
 * submitted fields in an environment variable. It then checks what the action left in the cart
 * tables, the ticket tables or the cloud's records. NewKeys collects the keys an action sent to
 * the register, and every run is expected to exit 0.
 */
using System;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Each snippet action run as the register runs 002: the page acts on the held cart, the closing calculate writes the cart tables.</summary>
    public class PosSnippetTests : IClassFixture<PosFixture>
    {
        private readonly PosFixture _f;
        public PosSnippetTests(PosFixture f) => _f = f;

        /// <summary>
        /// The submit string holds name=value pairs joined with &amp;, as in a query string.
        /// </summary>
        private int Run(string action, string submit = "") => _f.Run(action, "WEBVIEW2_STANDIN_SUBMIT=" + submit);
        /// <summary>
        /// Reads one column of the fixture's current held cart row.
        /// </summary>
        private object Cart(string column) => _f.Sql($"SELECT {column} FROM lorlaVelCarts WHERE CartUid=@p0", _f.CartUid);
        private decimal LineDiscount(string line) => Convert.ToDecimal(_f.Sql("SELECT Discount FROM lorlaVelCartLines WHERE CartUid=@p0 AND ExternalId=@p1", _f.CartUid, line));

        [Fact]
        public void FindCustomerAttachesTheCustomerAndItsDiscount()
        {
            _f.HoldCart();
            Assert.Equal(new[] { "F9", "F9" }, _f.NewKeys(() => Assert.Equal(0, Run("findcustomer", "CustomerCode=L100"))));
            Assert.Equal("C100", Cart("CustomerCode"));
            Assert.Equal(2m, LineDiscount("1"));
        }

        [Fact]
        public void QuickSignupEnrolsAndAttachesTheCustomer()
        {
            _f.HoldCart();
            // Enrolment reaches both sides: the cart takes the first name, and the engine's
            // customer N1 holds the loyalty card number.
            Assert.Equal(0, Run("quicksignup", "FirstName=Bob&CustomerCode=N1&LoyaltyCardNumber=L200"));
            Assert.Equal("Bob", Cart("CustomerFirstName"));
            Assert.Equal("L200", (string)_f.Get("/stand-in/LoyaltyEngine/Customers/N1")["data"]["loyaltyCardNumber"]);
        }

        [Fact]
        public void QuickEditChangesTheCartsCustomer()
        {
            _f.Post("/stand-in/LoyaltyEngine/Seed", "{\"Customers\":[{\"Code\":\"E1\",\"FirstName\":\"Eve\"}]}");
            // The engine holds the cart with its customer, as after an earlier findcustomer.
            _f.Post($"/stand-in/LoyaltyEngine/Carts/{_f.HoldCart("E1")}", "{\"CustomerCode\":\"E1\"}");
            // The edit replaces the engine customer's first name and card number, and the cart's
            // columns follow.
            Assert.Equal(0, Run("quickedit", "FirstName=Evelyn&LoyaltyCardNumber=L301"));
            Assert.Equal("Evelyn", Cart("CustomerFirstName"));
            Assert.Equal("L301", Cart("LoyaltyCardNumber"));
        }

        [Fact]
        public void ViewCustomerClosesWithTheCustomersBalance()
        {
            _f.HoldCart("C100");
            // With nothing submitted the page just closes; the closing calculate writes C100's
            // loyalty balance of 25.
            Assert.Equal(0, Run("viewcustomer"));
            Assert.Equal(25m, Convert.ToDecimal(Cart("CurrentLoyaltyCurrency")));
        }

        [Fact]
        public void ApplyCouponTakesTheCouponOffTheOrder()
        {
            _f.HoldCart();
            // The coupon lands as an order discount of 5, with the coupon code as its reason.
            Assert.Equal(0, Run("applycoupon", "CouponCode=SAVE5"));
            Assert.Equal(5m, Convert.ToDecimal(Cart("Discount")));
            Assert.Equal("SAVE5", Cart("DiscountReasonCode"));
        }

        [Fact]
        public void CreateOrderPutsTheOrdersCustomerOnTheTicket()
        {
            _f.HoldCart();
            // The ticket header takes C100, and C100's customer row reads category LOYAL.
            Assert.Equal(0, Run("createorder", "CustomerCode=C100"));
            Assert.Equal("C100", _f.Sql("SELECT CUST_NO FROM PS_DOC_HDR WHERE DOC_ID=@p0", _f.DocId));
            Assert.Equal("LOYAL", _f.Sql("SELECT CATEG_COD FROM AR_CUST WHERE CUST_NO='C100'"));
        }

        [Fact]
        public void GiftCardBalanceShowsAKnownCard()
        {
            // Seeds card G1 with 50 so the balance lookup finds it.
            _f.Post("/stand-in/PaymentEngine/Cards?cardNumber=G1&balance=50", "");
            _f.HoldCart();
            Assert.Equal(new[] { "F9", "F9" }, _f.NewKeys(() => Assert.Equal(0, Run("giftcardbalance", "CardNumber=G1"))));
            Assert.Equal("LOYAL", Cart("CustomerCategoryCode")); // the cart written again once the page closed
        }

        [Fact]
        public void CheckInventoryShowsTheStockHeld()
        {
            // Seeds a held stock record of 7 for SKU1 at MAIN on the grid.
            _f.Post($"/stand-in/Grid/{_f.AccessKey}/Held/SOHAllocated", "[{\"InventoryLocationCode\":\"MAIN\",\"ProductCode\":\"SKU1\",\"ResetQuantity\":7}]");
            _f.HoldCart();
            Assert.Equal(new[] { "F9", "F9" }, _f.NewKeys(() => Assert.Equal(0, Run("checkinventory", "ProductCode=SKU1"))));
            Assert.Equal("LOYAL", Cart("CustomerCategoryCode")); // the cart written again once the page closed
        }

        [Fact]
        public void QuickLinkClosesWithTheCartPriced()
        {
            _f.HoldCart("C100");
            Assert.Equal(0, Run("quicklink"));
            Assert.Equal(1m, LineDiscount("2"));
        }

        [Fact]
        public void ExcludeDiscountTakesTheLinesDiscountAway()
        {
            _f.HoldCart("C100");
            Assert.Equal(0, Run("excludediscount", "ExcludedLines=2"));
            Assert.Equal(2m, LineDiscount("1"));
            Assert.Equal(0m, LineDiscount("2"));
        }
    }
}
