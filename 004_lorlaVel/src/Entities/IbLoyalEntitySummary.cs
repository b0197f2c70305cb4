/*
 * Minimal summary of an entity: integer id, Guid and display name.
 */
using System;

namespace lorlaVel.Entities;

public interface IbLoyalEntitySummary
{
    int Id { get; set; } 
    Guid Uid { get; set; }
    string Name { get; set; }   
}
