/*
 * Identifies a customer by integer id, uid and code, plus first and last name.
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
