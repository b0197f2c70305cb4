/*
 * Exercises the loyalty engine client and the settings file. ProvisionAsync provisions a device
 * through ProvisioningService and seeds the same store and device codes. It then saves the
 * returned access key to the settings file, clears the cached Configurations and fetches the
 * ServiceUrls the client is built from. The settings tests write through ConfigurationRepository
 * and read the XML on disk to see which values are hidden there and when the enable flags are
 * dropped on read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using lorlaVel.Connectors;
using lorlaVel.Connectors.LoyaltyEngine;
using POSLibrary.Helpers;
using Xunit;

namespace Tests
{
    public class LoyaltyTests : IClassFixture<CloudFixture>
    {
        private readonly string _url;
        public LoyaltyTests(CloudFixture f) => _url = f.Cloud.BaseUrl;

        /// <summary>
        /// Posts seed data and reads no reply.
        /// </summary>
        private Task StandIn(string resource, object body) => new RestClient(null, _url).PostAsync(new RestRequest<object>(resource, body));

        /// <summary>A device provisioned and seeded on the stand-in, its access key in the settings file.</summary>
        private async Task<ServiceUrls> ProvisionAsync()
        {
            var session = await new ProvisioningService(new HttpClient(), _url).CreateProvisionDeviceSessionAsync(new ProvisionDeviceSessionCommand
                { ConnectorKey = Guid.NewGuid().ToString(), StoreCode = "S1", DeviceCode = "D1" });
            await StandIn("stand-in/LoyaltyEngine/Seed", new
            {
                Devices = new[] { new { StoreCode = "S1", DeviceCode = "D1", ShippingAllocationCode = "SHIP", SalesTaxAllocationCode = "TAX" } },
            });
            new ConfigurationRepository().Save(new Configurations { ACCESS_KEY = session.AccessKey, DEVICE_CODE = "D1", STORE_CODE = "S1" });
            Configurations.Instance = null; // the next read reloads the settings file
            return await lorlaVelService.GetServiceUrlsAsync(new HttpClient(), "standin", _url);
        }

        [Fact]
        public async Task DeviceGetsSessionProfileAndRegistration()
        {
            var urls = await ProvisionAsync();
            // Device code D9 was never seeded, so it gets no session key; only D1 does.
            Assert.Null(await new LoyaltyEngineServices(urls).GetSessionKeyAsync("D9", "S1"));
            var key = await new LoyaltyEngineServices(urls).GetSessionKeyAsync("D1", "S1");
            // The session key goes into a new client, and the shipping and tax codes it returns
            // are the allocation codes seeded for D1.
            var services = new LoyaltyEngineServices(urls, key);
            Assert.Equal(("SHIP", "TAX"), await services.GetbLoyalShippingInformationAsync());
            Assert.NotNull(await services.RegisterAsync("1.2.3"));
            // After these calls the static SNIPPET_Config_URL holds the base URL plus /POS.
            Assert.Equal(_url + "/POS", SnippetConfiguration.SNIPPET_Config_URL);
        }

        [Fact]
        public void SettingsRoundTripWithSecretsEncrypted()
        {
            var repository = new ConfigurationRepository();
            repository.Save(new Configurations { ENABLE_lorlaVel = true, IS_LORLAVEL_SETTINGS_TESTPASS = true, IS_NCR_SETTINGS_TESTPASS = true,
                ACCESS_KEY = "secret-key", PASSWORD = "pw", GiftCardCodes = new List<string> { "GC50", "GC100" } });
            // A UTC instant with a nonzero time of day shows that both the time and the kind are
            // saved, not just the day.
            var registered = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            repository.SaveVersionAndRegisteredDate("1.2.3", registered);

            // The raw XML must not hold the access key in clear text, while ENABLE_lorlaVel is
            // written under the element name EnablebLoyal.
            var text = File.ReadAllText(ConfigurationRepository.FilePath());
            Assert.DoesNotContain("secret-key", text);
            Assert.Contains("<EnablebLoyal>true</EnablebLoyal>", text);
            // Get turns the hidden values back into the originals and also returns the version and
            // registered date saved separately.
            var config = repository.Get();
            Assert.True(config.ENABLE_lorlaVel && config.IS_LORLAVEL_SETTINGS_TESTPASS && config.IS_NCR_SETTINGS_TESTPASS);
            Assert.Equal(("secret-key", "pw", "1.2.3"), (config.ACCESS_KEY, config.PASSWORD, config.VERSION));
            Assert.Equal(new[] { "GC50", "GC100" }, config.GiftCardCodes);
            Assert.Equal(registered, config.REGISTERED_DATE);
            Assert.Equal(DateTimeKind.Utc, config.REGISTERED_DATE.Kind);
        }

        [Fact]
        public void MissingRequiredElementLeavesGatesOff()
        {
            new ConfigurationRepository().Save(new Configurations { ENABLE_lorlaVel = true, IS_LORLAVEL_SETTINGS_TESTPASS = true, IS_NCR_SETTINGS_TESTPASS = true, LOGIN_DOMAIN = "d" });
            var path = ConfigurationRepository.FilePath();
            // Removing the LOGIN_DOMAIN element from the saved XML leaves all three enable and
            // test-pass flags false on read, although they were saved true.
            File.WriteAllText(path, File.ReadAllText(path).Replace("<LOGIN_DOMAIN>d</LOGIN_DOMAIN>", ""));
            var config = new ConfigurationRepository().Get();
            Assert.False(config.ENABLE_lorlaVel || config.IS_LORLAVEL_SETTINGS_TESTPASS || config.IS_NCR_SETTINGS_TESTPASS);
        }
    }
}
