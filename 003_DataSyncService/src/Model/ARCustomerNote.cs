namespace DataSyncService.Model
{
    /// <summary>
    /// A note row (AR_CUST_NOTE) of an ARCustomer payload; no member is read.
    /// </summary>
    public class ARCustomerNote
    {
    }
}
