/*
 * Lightweight customer handle with integer and Guid identifiers, a code and the customer's name.
 */
using System;

namespace lorlaVel.Entities
{
    public class CustomerReference : ICustomerReference
    {
        public int Id { get; set; }
        public Guid Uid { get; set; }
        public string Code { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
