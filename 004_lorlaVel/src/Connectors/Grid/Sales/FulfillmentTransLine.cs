/*
 * One fulfillment transaction line: a product with its price and quantity.
 */
namespace lorlaVel.Connectors.Grid.Sales
{
    public class FulfillmentTransLine
    {
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
    }
}
