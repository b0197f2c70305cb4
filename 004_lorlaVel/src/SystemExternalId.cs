/*
 * Links an external id string to the Guid of the system that issued it, with a flag for whether
 * the link is verified.
 */
using System;

namespace lorlaVel
{
    public class SystemExternalId
    {
        public SystemExternalId()
        {
        }

        public SystemExternalId(Guid systemUid, string externalId, bool verified)
        {
            SystemUid = systemUid;
            ExternalId = externalId;
            Verified = verified;
        }

		/// <summary>
		/// The two-argument form leaves the link unverified.
		/// </summary>
		public SystemExternalId(Guid systemUid, string externalId)
         {
			SystemUid = systemUid;
			ExternalId = externalId;
			Verified = false;
		}

        public Guid SystemUid { get; set; }

        public string ExternalId { get; set; }

        public bool Verified { get; set; }

        /// <summary>
        /// Alias of SystemUid that both serializers ignore, so the value is written only once,
        /// under SystemUid.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid ApplicationSystemUid { get => SystemUid; set => SystemUid = value; }
    }
}
