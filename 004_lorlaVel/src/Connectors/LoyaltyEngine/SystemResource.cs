/*
 * Device-level calls to the engine. The session and profile are GETs whose query carries the
 * device and store codes, and registration POSTs a RegisterDeviceCommand to "Devices". Each path
 * is the root, which ends in "System/", plus the action.
 */
using System.Threading;
using System.Threading.Tasks;

namespace lorlaVel.Connectors.LoyaltyEngine
{
    /// <summary>
    /// Device session, device profile and registration: "api/v4/{key}/System/...".
    /// </summary>
    public class SystemResource
    {
        private readonly RestClient _client;
        private readonly string _root;

        internal SystemResource(RestClient client, string root)
        {
            _client = client;
            _root = root;
        }

        public Task<DeviceSession> GetSessionAsync(string deviceCode, string storeCode)
        {
            return _client.GetAsync<DeviceSession>(_root + "Session?" + LoyaltyService.Query(deviceCode, storeCode));
        }

        public Task<DeviceProfile> GetDeviceProfileAsync(string deviceCode, string storeCode)
        {
            return _client.GetAsync<DeviceProfile>(_root + "DeviceProfile?" + LoyaltyService.Query(deviceCode, storeCode));
        }

        /// <summary>
        /// This is the only call here that takes a CancellationToken; it is passed to RestClient
        /// with the request.
        /// </summary>
        public Task<DeviceProfile> RegisterDeviceAsync(RegisterDeviceCommand command, CancellationToken token)
        {
            return _client.PostAsync<RegisterDeviceCommand, DeviceProfile>(new RestRequest<RegisterDeviceCommand>(_root + "Devices", command), token);
        }
    }
}
