/*
 * Describes a provisioning session as the provisioning service returns it: key and snippet URL,
 * connector and login identity, store, device and org unit details, flags for what to provision,
 * keys and service URLs. Because it extends the command type, it also carries the credential and
 * custom setting fields.
 */
using System;

namespace lorlaVel.Connectors
{
    public class ProvisionSession : ProvisionSessionCommand
    {
        public ProvisionSession()
        {
        }

        public string ProvisionSessionKey { get; set; }

        public string ProvisionSnippetUrl { get; set; }

        public Guid ConnectorUid { get; set; }

        public string LoginDomain { get; set; }

        public string StoreCode { get; set; }

        public string StoreName { get; set; }

        public string DeviceCode { get; set; }

        public string DeviceName { get; set; }

        public string OrgUnitCode { get; set; }

        public string OrgUnitName { get; set; }

        public bool ProvisionService { get; set; }

        public bool ProvisionStore { get; set; }

        public bool ProvisionDevice { get; set; }

        public string ApiKey { get; set; }

        public string AccessKey { get; set; }

        public Guid? ClientUid { get; set; }

        public string SolutionCode { get; set; }

        public Guid? ServiceUid { get; set; }
        public ServiceUrls ServiceUrls { get; set; }
    }
}
