using System;
using System.Threading;
using lorlaVel.Entities;
using lorlaVel.Utilities;
using JsonIgnore = Newtonsoft.Json.JsonIgnoreAttribute;
using JsonSystemIgnore = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace lorlaVel.Entities.Customers
{
    /// <summary>
    /// Customer record that also serves as an identifier set for lookup, and that can produce a
    /// cached protobuf message of itself.
    /// </summary>
    public class CustomerSummary : ExpandableEntity, ICustomerSummary, ICustomerResolutionIds, ILookupEntity, IEntity, IPhoneNumbers, IbLoyalEntityExternal
    {
        /// <summary>
        /// Excluded from both JSON serializers so the binary snapshot is never written out
        /// alongside the plain properties.
        /// </summary>
        [JsonSystemIgnore]
        [JsonIgnore]
        public Protos.CustomerSummary? Proto
        {
            // The snapshot is published before the dirty flag is cleared, so a reader that sees
            // the flag at 0 also finds a finished snapshot. While the flag is 1, every read builds
            // a new message.
            get
            {
                // If not dirty and snapshot already exists, return it
                if (Volatile.Read(ref _protoDirty) == 0 && _proto is not null)
                    return _proto;
                
                // Build a new snapshot
                var snapshot = BuildProtoSnapshot();
                
                // Publish the finished snapshot so other threads see it
                Volatile.Write(ref _proto, snapshot);
                
                // Mark as clean
                Interlocked.Exchange(ref _protoDirty, 0);
                
                return snapshot;
            }
        }
        
        // Mark this object as needing a new snapshot
        private void MarkProtoDirty() => Interlocked.Exchange(ref _protoDirty, 1);

        /// <summary>
        /// Builds a new CustomerSummary proto message from current properties.
        /// </summary>
        private Protos.CustomerSummary BuildProtoSnapshot()
        {
            // Google.Protobuf string setters reject null, so each null property is sent as an
            // empty string. This means the message cannot tell null apart from an empty value.
            var result = new Protos.CustomerSummary
            {
                Uid = ProtoMapUtils.GuidToBytes(Uid),
                ExternalId = ExternalId ?? "",
                Code = Code ?? "",
                FirstName = FirstName ?? "",
                LastName = LastName ?? "",
                CompanyName = CompanyName ?? "",
                LoyaltyCardNumber = LoyaltyCardNumber ?? "",
                EmailAddress = EmailAddress ?? "",
                EmailAddress2 = EmailAddress2 ?? "",
                MobilePhone = MobilePhone ?? "",
                Phone1 = Phone1 ?? "",
                Phone2 = Phone2 ?? "",
                FaxNumber = FaxNumber ?? "",
                MobileDeviceId = MobileDeviceId ?? "",
                RegisteredCard = RegisteredCard ?? "",                
                Expandable = this.MapExpandableBaseToDto()
            };

            // Return a new instance
            return result;
        }
        
        
        #region MutableStateField
		// When set to 1 the cached snapshot is invalid
        private int _protoDirty = 1;

        // This is the cached proto snapshot, not directly accessible from outside
        private volatile Protos.CustomerSummary? _proto;
        #endregion

        #region Properties

        public Guid Uid { get; set; }

        public string? ExternalId { get; set; }

        public string? Code { get; set; }

        public string? FirstName { get; set; }

        public string? LastName { get; set; }

        public string? CompanyName { get; set; }

        public string? LoyaltyCardNumber { get; set; }
        
        public string? EmailAddress { get; set; }

        public string? EmailAddress2 { get; set; }
        
        public string? MobilePhone { get; set; }

        public string? Phone1 { get; set; }

        public string? Phone2 { get; set; }
        
        public string? FaxNumber { get; set; }

        public string? RegisteredCard { get; set; }

        public string? MobileDeviceId { get; set; }
        #endregion
    }
}
