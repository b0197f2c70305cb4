/*
 * Links a customer Uid to a segment and carries the segment's type, Uid, code and name alongside
 * the membership's creation time.
 */
using System;

namespace lorlaVel.Entities.Customers
{
	public class SegmentMembershipSummary : IEntity
	{
		public Guid Uid { get; set; }
		public SegmentType SegmentType { get; set; }
		public Guid CustomerUid { get; set; }
		public Guid SegmentUid { get; set; }
		public string SegmentCode { get; set; }
		public string SegmentName { get; set; }
		public DateTime Created { get; set; }
	}
}
