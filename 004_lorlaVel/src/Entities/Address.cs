/*
 * An address entity type that declares no properties of its own.
 */
namespace lorlaVel.Entities
{
    public class Address
    {
    }
}
