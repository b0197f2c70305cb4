using System;
using lorlaVel.Extensions;

namespace lorlaVel.Entities.Customers
{
	/// <summary>
	/// Points to a segment by Uid, by Code, or by both.
	/// </summary>
	public class SegmentIdentifier : ISegmentIdentifier
	{
		public SegmentType Type { get; set; }
		public Guid? SegmentUid { get; set; }
		public string SegmentCode { get; set; }

		/// <summary>
		/// A Uid given without a Code is invalid.
		/// </summary>
		public bool IsValid()
		{
			// If Guid is provided, Code must be provided as well
			if (SegmentUid.IsNotNullOrEmpty() && SegmentCode.IsNullOrWhiteSpace())
				return false;

			// A Code given alone, or neither value given, still passes this check.
			return true;
		}
	}
}
