/*
 * Defines the environment a connector runs in. It holds an access key and login domain, the grid
 * and loyalty service clients, service URLs, a logger and the configuration. It also carries the
 * current integration batch profile and a bag of custom state data. IConnectorInfo supplies the
 * connector's identity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.ServiceIntegration;
using lorlaVel.Connectors.LoyaltyEngine;

namespace lorlaVel.ConnectorFramework
{
    public interface IConnectorContext
    {
        string AccessKey { get; }
        string LoginDomain { get; }

        Connectors.ContextInfo ContextInfo { get; }

        IDictionary<string, object> CustomSettings { get; }
        GridService GridService { get; }
        LoyaltyService LoyaltyService { get; }
        Connectors.ServiceUrls ServiceUrls { get; }
        Connectors.Logger Logger { get; }

        ConnectorConfiguration Configuration { get; }

        IntegrationBatchProfile IntegrationBatchProfile { get; }
        Task SubmitLogsAsync();
        void SetAlteredCustomStateData(IDictionary<string, object> newStateData);
        void SetCustomStateData(string key, object value);
        void SetIntegrationBatchProfile(IntegrationBatchProfile profile);
        /// <summary>
        /// The generic getters return stored values typed as the caller asks, keyed by string.
        /// </summary>
        T GetCustomStateData<T>(string key);
        T GetConnectorSettingDictionaryData<T>(string key);
        T GetConnectorSettingDictionaryData<T>(string key, T defaultValue);
        void AddTempConnectorSettingToDictionaryData(string key, string value);
    }

    /// <summary>
    /// Identifies the running connector by name, version and machine name, and GetConnectorKey
    /// supplies its key.
    /// </summary>
    public interface IConnectorInfo
    {
        string ConnectorName { get; }
        string ConnectorVersion { get; }
        string MachineName { get; }
        string GetConnectorKey();
    }
}
