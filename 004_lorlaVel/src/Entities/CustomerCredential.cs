/*
 * Holds the identifiers a customer can be looked up by (Uid, code, email address, loyalty card
 * number, external id) plus a password; every member is nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;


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
