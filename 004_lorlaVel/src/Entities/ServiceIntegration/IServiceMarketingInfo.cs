/*
 * Declares an empty marker interface with no members to implement.
 */
namespace lorlaVel.Entities.ServiceIntegration
{
    public interface IServiceMarketingInfo
    {
    }
}
