/*
 * Read model for a customer group: numeric and Guid keys, code, name, active flag, group type with
 * its sub-type identifiers, and creation time.
 */
using System;

namespace lorlaVel.Entities.Customers
{
	public class CustomerGroupSummary : IEntity
	{
		public int Id { get; set; }
		public Guid Uid { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
		public bool Active { get; set; }
		public CustomerGroupType Type { get; set; }
		public int SubTypeId { get; set; }
		public Guid SubTypeUid { get; set; }
		public DateTime Created { get; set; }
	}
}
