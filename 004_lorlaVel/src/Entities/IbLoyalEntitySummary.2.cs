/*
 * Summary view of an entity: integer Id, Guid Uid and Name.
 */
using System;

namespace lorlaVel.Entities;

public interface IbLoyalEntitySummary
{
    int Id { get; set; }
    
    Guid Uid { get; set; }
    
    string Name { get; set; }
}
