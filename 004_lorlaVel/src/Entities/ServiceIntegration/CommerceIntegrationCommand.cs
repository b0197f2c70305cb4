/*
 * Defines the data used to attach and detach an external service. The provisioning command carries
 * session and service ids, connector and key values, a webhook URL and a ServiceConfiguration. The
 * deprovisioning command names the same session and service and says whether the integration is
 * deleted. ServiceConfiguration pairs fixed credential fields with an open settings bag, and
 * ServiceMarketingInfo holds display text, links, trial length and engagement type codes.
 */
using lorlaVel.Commands;
using System;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Diagnostics.CodeAnalysis;
using lorlaVel.Utilities;

namespace lorlaVel.Entities.ServiceIntegration
{
  public class ProvisionServiceCommand : lorlaVelCommand
  {
    public ProvisionServiceCommand()
    {
      // Configuration starts non-null, so callers can set its fields directly.
      Configuration = new ServiceConfiguration();
    }
    public Guid ProvisionSessionUid { get; set; }
    public Guid ClientServiceUid { get; set; }
    public string ServiceName { get; set; }
    public Guid? ServiceIntegrationUid { get; set; }
    public string OrgUnitCode { get; set; }
    public string ConnectorKey { get; set; }
    public string ApiKey { get; set; }

    public string ProvisionServiceWebhookUrl { get; set; }
    public ServiceConfiguration Configuration { get; set; }
  }


  public class DeprovisionServiceCommand : lorlaVelCommand
  {
    public Guid ProvisionSessionUid { get; set; }
    public Guid ClientServiceUid { get; set; }
    public Guid? ServiceIntegrationUid { get; set; }
    public bool DeleteServiceIntegration { get; set; }
    public string DeprovisionServiceWebhookUrl { get; set; }
  }

  public class ServiceConfiguration
  {
    public ServiceConfiguration()
    {
      // An ExpandoObject accepts members at run time, for example CustomSettings.Region = "east",
      // which can then be read back by name; a misspelled name fails only when it runs.
      CustomSettings = new ExpandoObject();
    }

    public Guid ServiceIntegrationUid { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }
    public string SecurityKey { get; set; }
    public string CustomConnectorApiUrl { get; set; }

    public dynamic CustomSettings { get; set; }
  }

  public class ServiceMarketingInfo : IServiceMarketingInfo
  {

    public Guid Uid { get; set; }
    public string ShortDescription { get; set; }
    public string LongDescription { get; set; }
    public string LogoUrl { get; set; }
    public string ProvisioningHelpVideoTitle { get; set; }
    public string ProvisioningHelpVideoUrl { get; set; }
    public string ProductCode { get; set; }
    public int? SubscriptionTrialDays { get; set; }
    public string ActivateEngagementTypeCode { get; set; }
    public string DeactivateEngagementTypeCode { get; set; }
    public string ProvisionEngagementTypeCode { get; set; }
  }
}
