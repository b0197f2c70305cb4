/*
 * Records a membership in a customer list by list Uid, with creation time.
 */
using System;

namespace lorlaVel.Entities.Customers
{
    public class CustomerListMembershipSummary : IEntity
    {
        public Guid Uid { get; set; }
        public Guid ListUid { get; set; }
        public DateTime Created { get; set; }
    }
}
