/*
 * Unit of a weight value; Pounds is the zero default.
 */
namespace lorlaVel.Entities
{
    public enum WeightUnit
    {
        Pounds = 0,
        Kilograms = 1
    }
}
