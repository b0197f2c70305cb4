/*
 * Holds up to two email address strings, either of which may be null.
 */
namespace DataSyncService.Model
{
	public class CustomerEmail
	{
		public string EMAIL_ADRS_1 { get; set; }

		public string EMAIL_ADRS_2 { get; set; }
	}
}
