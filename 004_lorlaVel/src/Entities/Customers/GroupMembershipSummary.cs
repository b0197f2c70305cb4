/*
 * Records membership in a customer group by group Uid, with creation time.
 */
using System;

namespace lorlaVel.Entities.Customers
{
	public class GroupMembershipSummary : IEntity
	{
		public Guid Uid { get; set; }
		public Guid GroupUid { get; set; }
		public DateTime Created { get; set; }
	}
}
