/*
 * Holds a customer's identifying and contact fields and caches a protobuf CustomerSummary built
 * from them. Every property setter stores its value and raises a shared dirty flag. The Proto
 * getter returns the cached message while the flag is clear; otherwise it builds a fresh message
 * from the current fields, publishes it and clears the flag. The message is not kept in step with
 * the fields: it is rebuilt only when Proto is next read.
 */
using System;
using System.Threading;
using lorlaVel.Entities;
using lorlaVel.Utilities;
using JsonIgnore = Newtonsoft.Json.JsonIgnoreAttribute;
using JsonSystemIgnore = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace lorlaVel.Entities.Customers
{
    public class CustomerSummary : ExpandableEntity, ICustomerSummary, ICustomerResolutionIds, ILookupEntity, IEntity, IPhoneNumbers, IbLoyalEntityExternal
    {
        /// <summary>
        /// Both attributes are needed because Newtonsoft.Json and System.Text.Json each honour only
        /// their own ignore attribute, so the snapshot stays out of JSON output whichever
        /// serializer writes this object.
        /// </summary>
        [JsonSystemIgnore]
        [JsonIgnore]
        public Protos.CustomerSummary? Proto
        {
            // The flag starts at 1 and the cache starts null, so the first read always builds.
            // Example: setting FirstName to "Ann" raises the flag, the next read builds a message
            // with FirstName "Ann" and stores it, and a second read with no setter call in between
            // returns that same instance.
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
                
                // Returns the local snapshot rather than re-reading the field, so the caller gets
                // the message this call built.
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
            // Each null string becomes "" because Google.Protobuf string properties throw on null;
            // an ExternalId of null is sent as an empty string. The Guid is converted to bytes and
            // the expandable base data is mapped by their helpers.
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

        /// <summary>
        /// Every setter below raises the dirty flag even when the new value equals the old one, so
        /// any assignment makes the next Proto read build a new message.
        /// </summary>
        private Guid _uid;
        public Guid Uid { get => _uid; set { _uid = value; MarkProtoDirty(); } }

        private string? _externalId;
        public string? ExternalId { get => _externalId; set { _externalId = value; MarkProtoDirty(); } }

        private string? _code;
        public string? Code { get => _code; set { _code = value; MarkProtoDirty(); } }

        private string? _firstName;
        public string? FirstName { get => _firstName; set { _firstName = value; MarkProtoDirty(); } }

        private string? _lastName;
        public string? LastName { get => _lastName; set { _lastName = value; MarkProtoDirty(); } }

        private string? _companyName;
        public string? CompanyName { get => _companyName; set { _companyName = value; MarkProtoDirty(); } }

        private string? _loyaltyCardNumber;
        public string? LoyaltyCardNumber { get => _loyaltyCardNumber; set { _loyaltyCardNumber = value; MarkProtoDirty(); } }
        
        private string? _emailAddress;
        public string? EmailAddress { get => _emailAddress; set { _emailAddress = value; MarkProtoDirty(); } }

        private string? _emailAddress2;
        public string? EmailAddress2 { get => _emailAddress2; set { _emailAddress2 = value; MarkProtoDirty(); } }
        
        private string? _mobilePhone;
        public string? MobilePhone { get => _mobilePhone; set { _mobilePhone = value; MarkProtoDirty(); } }

        private string? _phone1;
        public string? Phone1 { get => _phone1; set { _phone1 = value; MarkProtoDirty(); } }

        private string? _phone2;
        public string? Phone2 { get => _phone2; set { _phone2 = value; MarkProtoDirty(); } }
        
        private string? _faxNumber;
        public string? FaxNumber { get => _faxNumber; set { _faxNumber = value; MarkProtoDirty(); } }

        private string? _registeredCard;
        public string? RegisteredCard { get => _registeredCard; set { _registeredCard = value; MarkProtoDirty(); } }

        private string? _mobileDeviceId;
        public string? MobileDeviceId { get => _mobileDeviceId; set { _mobileDeviceId = value; MarkProtoDirty(); } }
        #endregion
    }
}
