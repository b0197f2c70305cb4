/*
 * Carries the attribution captured with an engagement event: campaign source, medium, name,
 * content and term, referral and partner codes, two click IDs, landing and referring URLs, and
 * client session identifiers. Every field is optional, and IsEmpty reports whether any of them
 * holds a value.
 */
using System;

namespace lorlaVel.Entities.Engagement
{
    /// <summary>
    /// Attribution data captured for an engagement event.
    /// </summary>
    public class TrackingContext
    {
        /// <summary>
        /// Acquisition source (e.g. "google", "facebook", "bing").
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Acquisition medium/channel (e.g. "cpc", "email", "referral", "organic").
        /// </summary>
        public string Medium { get; set; }

        /// <summary>
        /// Campaign name.
        /// </summary>
        public string Campaign { get; set; }

        /// <summary>
        /// Content variation (e.g. "hero_banner_a", "blog_cta_bottom").
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Paid-search keyword term.
        /// </summary>
        public string Term { get; set; }

        /// <summary>
        /// Referral code from origin system.
        /// </summary>
        public string ReferralCode { get; set; }

        /// <summary>
        /// Partner code from origin system.
        /// </summary>
        public string PartnerCode { get; set; }

        /// <summary>
        /// Google Click ID.
        /// </summary>
        public string GoogleClickId { get; set; }

        /// <summary>
        /// Meta Click ID.
        /// </summary>
        public string MetaClickId { get; set; }

        /// <summary>
        /// Landing URL.
        /// </summary>
        public string LandingUrl { get; set; }

        /// <summary>
        /// HTTP Referer (Referring/Source URL).
        /// </summary>
        public string Referrer { get; set; }

        /// <summary>
        /// Client session id.
        /// </summary>
        public string SessionId { get; set; }

        /// <summary>
        /// Provisional session Uid.
        /// </summary>
        public Guid? ProvisionSessionUid { get; set; }

        /// <summary>
        /// Returns true when no tracking data is present.
        /// </summary>
        public bool IsEmpty()
        {
            // A string counts as absent when it is null, empty or only whitespace, and the Guid
            // counts as absent only when it has no value; all thirteen fields must be absent for
            // true. For example, with only Referrer set to "  ", the result is true, while setting
            // Medium to "email" or giving ProvisionSessionUid any value makes it false.
            return string.IsNullOrWhiteSpace( Source )
                && string.IsNullOrWhiteSpace( Medium )
                && string.IsNullOrWhiteSpace( Campaign )
                && string.IsNullOrWhiteSpace( Content )
                && string.IsNullOrWhiteSpace( Term )
                && string.IsNullOrWhiteSpace( ReferralCode )
                && string.IsNullOrWhiteSpace( PartnerCode )
                && string.IsNullOrWhiteSpace( GoogleClickId )
                && string.IsNullOrWhiteSpace( MetaClickId )
                && string.IsNullOrWhiteSpace( LandingUrl )
                && string.IsNullOrWhiteSpace( Referrer )
                && string.IsNullOrWhiteSpace( SessionId )
                && !ProvisionSessionUid.HasValue;
        }
    }
}
