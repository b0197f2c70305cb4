/*
 * Declares a four-member enumeration with implicit values 0 through 3.
 */
namespace lorlaVel.Connectors
{
    public enum BackofficeConnectorScope
    {
        /// <summary>
        /// Device is 0, so default(BackofficeConnectorScope) yields Device.
        /// </summary>
        Device,
        Store,
        OrgUnit,
        Client
    }
}
