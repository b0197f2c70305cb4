/*
 * Minimal customer identity: integer Id, Guid Uid, Code and first and last name, all settable.
 */
using System;

namespace lorlaVel.Entities;

public interface ICustomerReference
{
    int Id { get; set; }
    
    Guid Uid { get; set; }
    string Code { get; set; }
    string FirstName { get; set; }
    string LastName { get; set; }
}
