using System;
using System.Collections.Generic;

namespace lorlaVel.Entities.Customers
{
    public sealed class EngagementAudience
    {
        /// <summary>
        /// The audience targets customers unless another actor type is set.
        /// </summary>
        public ActorType ActorType { get; set; } = ActorType.Customer;

		// Segments the audience MUST be in
		public List<SegmentIdentifier> IncludedSegments { get; set; }

		// Segments the audience MUST NOT be in
		public List<SegmentIdentifier> ExcludedSegments { get; set; }
		
		// Custom list of actor Uids to include alongside dynamic segment membership
		public List<Guid> IncludedActorUids { get; set; }
	}
}
