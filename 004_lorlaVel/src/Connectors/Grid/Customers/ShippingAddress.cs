/*
 * The grid's shape of a customer's ship-to address. It carries three separate identifiers (Uid,
 * numeric Id and ExternalId).
 */
using System;

namespace lorlaVel.Connectors.Grid.Customers
{
    public class ShippingAddress : IEntity
    {
        public Guid Uid { get; set; }
        public int Id { get; set; }
        public string ExternalId { get; set; }
        /// <summary>
        /// Names the owning customer twice, by code and by external id; nothing here keeps the two
        /// consistent.
        /// </summary>
        public string CustomerCode { get; set; }
        public string CustomerExternalId { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string EmailAddress { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string FaxNumber { get; set; }
        public string Instructions { get; set; }
    }
}
