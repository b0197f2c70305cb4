/*
 * Name, title, company and address of a party, without the email and phone that Contact adds.
 */
namespace lorlaVel.Entities.Customers
{
	public class PartySummary : IPartySummary
	{
		public PartySummary()
		{
		}

		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Title { get; set; }
		public string CompanyName { get; set; }
		public Address Address { get; set; }
	}
}
