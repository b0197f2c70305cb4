namespace DataSyncService.Model
{
    /// <summary>
    /// A ship-to row (AR_SHIP_ADRS) of an ARCustomer payload; no member is read.
    /// </summary>
    public class ARShippingAddress
    {
    }
}
