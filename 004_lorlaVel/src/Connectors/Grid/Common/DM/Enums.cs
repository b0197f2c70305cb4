/*
 * Values are set explicitly, so they hold if members are reordered or added.
 */
namespace lorlaVel.Connectors.Grid.Common.DM
{
    public enum ProductItemType
    {
        Product = 0,
        Service = 1
    }

    public enum ProductStatus
    {
        Active = 0,
        Discontinued = 1,
        New = 2
    }

    public enum InventoryTransArea
    {
        StockOnHand = 0
    }
}
