/*
 * The enum declares no named members, so every value is a bare integer.
 */
namespace lorlaVel.Entities
{
    public enum CustomerGroupType
    {
    }
}
