/*
 * Plain data entity for a contact: name, title, company, email, phone and postal address, also
 * usable wherever a party summary is expected.
 */
namespace lorlaVel.Entities.Customers
{
	public class Contact : lorlaVelEntity, IContact, IPartySummary
	{
		public Contact()
		{
		}

		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Title { get; set; }
		public string CompanyName { get; set; }
		public string EmailAddress { get; set; }
		public string Phone { get; set; }
		public Address Address { get; set; }
	}
}
