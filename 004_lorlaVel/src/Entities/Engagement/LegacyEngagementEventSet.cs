/*
 * Groups serialized engagement events under an integer set number, and both constructors leave the
 * event list empty but non-null.
 */
using System.Collections.Generic;

namespace lorlaVel.Entities.Engagement
{
    /// <summary>
    /// Represents set of Engagement Events.
    /// </summary>
    public class LegacyEngagementEventSet
    {
        /// <summary>
        /// Represents set of Engagement Events.
        /// </summary>
        public LegacyEngagementEventSet()
        {
            // Starting with an empty list lets callers add without a null check, though the public
            // setter can still replace the list with null.
            EngagementEvents = new List<SerializedEngagementEvent>();
        }

        /// <summary>
        /// Identifies set of Engagement Events.
        /// </summary>
        /// <param name="engagementEventSetNum"></param>
        public LegacyEngagementEventSet( int engagementEventSetNum )
            : this()
        {
            // Chains to the parameterless constructor first so that the list exists before the
            // number is assigned.
            EngagementEventSetNum = engagementEventSetNum;
        }

        /// <summary>
        /// Gets or sets the EngagementEventSetNum.
        /// </summary>
        /// <value>The EngagementEventSetNum.</value>
        public int EngagementEventSetNum { get; set; }
        /// <summary>
        /// Gets or sets the EngagementEvents.
        /// </summary>
        /// <value>The EngagementEvents.</value>
        public List<SerializedEngagementEvent> EngagementEvents { get; set; }
    }
}
