/*
 * Pairs a list of NCRCustomer records with an error code string.
 */
namespace DataSyncService.Model
{
    public class NCRCustomers
    {
        public System.Collections.Generic.List<NCRCustomer> Customers { get; set; }
        public string ErrorCode { get; set; }
    }
}
