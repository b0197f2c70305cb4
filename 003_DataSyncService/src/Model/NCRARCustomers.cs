/*
 * Pairs one customer record with an error code string; either may be null.
 */
namespace DataSyncService.Model
{
	public class NCRARCustomers
	{
		public ARCustomer AR_CUST { get; set; }

		public string ErrorCode { get; set; }
	}
}
