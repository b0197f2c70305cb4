/*
 * Holds a password alongside several alternative customer identifiers: uid, code, email address,
 * loyalty card number and external id.
 */
using System;

namespace lorlaVel.Entities
{

    public class CustomerCredential
    {
        public Guid? Uid { get; set; }
        public string Code { get; set; }
        public string EmailAddress { get; set; }
        public string LoyaltyCardNumber { get; set; }
        public string ExternalId { get; set; }
        public string Password { get; set; }
    }
}
