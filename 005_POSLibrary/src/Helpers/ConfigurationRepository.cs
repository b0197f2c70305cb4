using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace POSLibrary.Helpers
{
    /// <summary>
    /// Reads and writes the settings file the register programs share with the service:
    /// &lt;parent of AppContext.BaseDirectory&gt;/lorlaVelConfig/NCRStoreConnectorSettings-V-0001.xml.
    /// Elements carry the names the service's ConfigurationHelper reads; every other Configurations
    /// property is stored under its own name. Secrets go through CryptoGraphyHelper, flags are true
    /// only for the text "true", lists are &lt;Code&gt; children and REGISTERED_DATE is UTC.
    /// </summary>
    public class ConfigurationRepository
    {
        private static readonly Dictionary<string, string> ElementNames = new Dictionary<string, string>
        {
            ["ENABLE_lorlaVel"] = "EnablebLoyal", ["DOMAIN_URL"] = "DomainUrl", ["NCR_PASSWORD"] = "NCR_API_PW",
            ["NCR_USER_ID"] = "NCR_API_UserID", ["NCR_API_URL"] = "NCR_API_ApiUrl",
            ["GIFTCARD_TENDER_CODE"] = "GiftCardTenderCode", ["LOYALTY_TENDER_CODE"] = "LoyaltyTenderCode",
        };

        private static readonly string[] Encrypted = { "ACCESS_KEY", "DATABASE_CONNECTION_STR", "PASSWORD", "NCR_API_PW" };

        // As in the service: a file missing any of these leaves the enable and test-pass flags off.
        private static readonly string[] Required = { "EnablebLoyal", "LOGIN_DOMAIN", "ACCESS_KEY", "API_KEY",
            "DATABASE_CONNECTION_STR", "DATASOURCE", "DATABASENAME", "USERID", "PASSWORD", "DomainUrl", "NCR_API_PW",
            "NCR_API_UserID", "NCR_API_ApiUrl", "IS_LORLAVEL_SETTINGS_TESTPASS", "IS_NCR_SETTINGS_TESTPASS", "IS_NCR_API_TESTPASS" };

        public static string FilePath()
        {
            var configDir = new DirectoryInfo(AppContext.BaseDirectory).Parent.FullName;
            return Path.Combine(configDir, "lorlaVelConfig", "NCRStoreConnectorSettings-V-0001.xml");
        }

        private static IEnumerable<PropertyInfo> Properties() =>
            typeof(Configurations).GetProperties(BindingFlags.Public | BindingFlags.Instance);

        private static string ElementName(string property) =>
            ElementNames.TryGetValue(property, out var name) ? name : property;

        /// <summary>
        /// A missing or unreadable file, a missing required element or a value that does not
        /// decrypt leaves every gate off; values read before the fault are kept.
        /// </summary>
        public Configurations Get()
        {
            var config = new Configurations();
            try
            {
                var root = XDocument.Load(FilePath()).Root;
                foreach (var property in Properties())
                {
                    var name = ElementName(property.Name);
                    var element = root.Element(name);
                    if (element == null)
                        continue;
                    var text = Encrypted.Contains(name) && !string.IsNullOrWhiteSpace(element.Value)
                        ? CryptoGraphyHelper.DecryptCipherTextToPlainText(element.Value) : element.Value;
                    if (property.PropertyType == typeof(List<string>))
                        property.SetValue(config, element.Elements("Code").Select(c => c.Value).ToList());
                    else if (property.PropertyType == typeof(bool))
                        property.SetValue(config, text == "true");
                    else if (property.PropertyType == typeof(DateTime))
                        property.SetValue(config, string.IsNullOrWhiteSpace(text) ? default(DateTime)
                            : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal));
                    else
                        property.SetValue(config, text);
                }
                if (Required.Any(name => root.Element(name) == null))
                    throw new InvalidDataException("A required settings element is missing.");
            }
            catch (Exception)
            {
                config.ENABLE_lorlaVel = false;
                config.IS_LORLAVEL_SETTINGS_TESTPASS = false;
                config.IS_NCR_SETTINGS_TESTPASS = false;
            }
            return config;
        }

        /// <summary>
        /// Writes every Configurations property (the configuration form's save). Elements the form
        /// does not know, such as IS_NCR_API_TESTPASS, are kept, and missing required ones are
        /// added blank.
        /// </summary>
        public void Save(Configurations config)
        {
            Update(root =>
            {
                foreach (var property in Properties())
                    SetElement(root, ElementName(property.Name), property.GetValue(config));
                foreach (var name in Required.Where(name => root.Element(name) == null))
                    root.Add(new XElement(name));
            });
        }

        public void SaveVersionAndRegisteredDate(string version, DateTime registeredDate)
        {
            Update(root =>
            {
                SetElement(root, "VERSION", version);
                SetElement(root, "REGISTERED_DATE", registeredDate);
            });
        }

        private static void SetElement(XElement root, string name, object value)
        {
            var element = root.Element(name);
            if (element == null)
                root.Add(element = new XElement(name));
            if (value is List<string> list)
                element.ReplaceNodes(list.Select(code => new XElement("Code", code)));
            else if (value is bool flag)
                element.Value = flag ? "true" : "false";
            else if (value is DateTime date)
                element.Value = (date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date).ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture);
            else
                element.Value = value == null ? "" : Encrypted.Contains(name) && value.ToString() != ""
                    ? CryptoGraphyHelper.EncryptPlainTextToCipherText(value.ToString()) : value.ToString();
        }

        private static void Update(Action<XElement> change)
        {
            var path = FilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("NCRStoreConnectorSettings"));
            change(document.Root);
            document.Save(path);
        }
    }
}
