/*
 * Identifies a customer by integer id, Guid and code, plus first and last name.
 */
namespace lorlaVel.Entities;

public interface ICustomerReference 
{
    int Id { get; set; }
    System.Guid Uid { get; set; }
    string Code { get; set; }
    string FirstName { get; set; }
    string LastName { get; set; }
}
