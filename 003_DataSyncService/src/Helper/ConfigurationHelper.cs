/*
 * Loads the service settings from an XML file in a lorlaVelConfig folder next to the application's
 * base directory and decrypts the secret fields. It then replaces the tender codes and POS flag
 * with values from a configuration table in the database. The constructor calls Initialize, so
 * creating an instance reads the file and opens a database connection before it returns. The path
 * helpers all build paths under the same folder and create it when it is missing. A static
 * assembly-resolve hook is registered first, so requests for Newtonsoft.Json get the assembly that
 * is already loaded.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using POSLibrary.Helpers;

namespace DataSyncService.Helper
{
    public class ConfigurationHelper
    {
        public string LOGIN_DOMAIN { get; set; }
        public string ACCESS_KEY { get; set; }
        public string API_KEY { get; set; }
        public string CONNECTOR_KEY { get; set; }
        public string DATABASE_CONNECTION_STR { get; set; }
        public string DATASOURCE { get; set; }
        public string DATABASENAME { get; set; }
        public string USERID { get; set; }
        public string PASSWORD { get; set; }
        public bool ENABLE_lorlaVel { get; set; }
        public string DOMAIN_URL { get; set; }
        public string NCR_USER_ID { get; set; }
        public string NCR_PASSWORD { get; set; }
        public string NCR_Apikey { get; set; }
        public string NCR_API_URL { get; set; }
        public bool IS_LORLAVEL_SETTINGS_TESTPASS { get; set; } = false;
        public bool IS_NCR_DATABASE_SETTINGS_TESTPASS { get; set; } = false;
        public bool IS_NCR_API_TESTPASS { get; set; } = false;
        public string GiftCardTenderCode { get; set; }
        public string LoyaltyTenderCode { get; set; }
        public string DefaultCustomerCode { get; set; }
        public string API_KEY_TYPE { get; set; }
        public string PROVISION_SESSION_KEY { get; set; }
        public bool IS_POS_ENABLED { get; set; } = false;
        /// <summary>
        /// Static, so one name is shared by every instance and read by GetLoggingTxtPath.
        /// </summary>
        public static string LogFileName { get; set; } = "NCRCounterpointLogging.txt";

        public ConfigurationHelper()
        {
            Initialize();
        }
        /// <summary>
        /// The XML has to be read first, because DATABASE_CONNECTION_STR and DATABASENAME, which
        /// GetDatabaseSettings needs, come from it. Elements read without ?. must exist. A missing
        /// one throws NullReferenceException, which the catch absorbs. Properties assigned before
        /// the failure keep their values, and later ones stay at their defaults.
        /// </summary>
        public void Initialize()
        {
            try
            {
                SetupResolver();
                System.Xml.XmlDocument Doc = new System.Xml.XmlDocument();
                string lorlaVelConfigFilePath = ConfigurationFilePath();

                Doc.Load(lorlaVelConfigFilePath ?? "");
                // Only the exact lowercase text "true" gives true, so "True" or "1" gives false.
                // The value comes from the EnablebLoyal element, whose name differs from the
                // property.
                ENABLE_lorlaVel = Doc.DocumentElement.SelectSingleNode("EnablebLoyal").InnerText == "true" ? true : false;
                LOGIN_DOMAIN = Doc.DocumentElement.SelectSingleNode("LOGIN_DOMAIN").InnerText;
                // Secret fields are decrypted only when they are not blank. A blank element gives
                // an empty string and the decryptor is not called.
                ACCESS_KEY = !string.IsNullOrWhiteSpace(Doc.DocumentElement.SelectSingleNode("ACCESS_KEY").InnerText) ? CryptoGraphyHelper.DecryptCipherTextToPlainText(Doc.DocumentElement.SelectSingleNode("ACCESS_KEY").InnerText) : string.Empty;
                API_KEY = Doc.DocumentElement.SelectSingleNode("API_KEY").InnerText;
                // These two elements are optional: with ?. a missing node gives null instead of
                // throwing.
                PROVISION_SESSION_KEY = Doc.DocumentElement.SelectSingleNode("PROVISION_SESSION_KEY")?.InnerText;
                API_KEY_TYPE = Doc.DocumentElement.SelectSingleNode("API_KEY_TYPE")?.InnerText;
                CONNECTOR_KEY = "YOUR_CONNECTOR_KEY";
                DATABASE_CONNECTION_STR = !string.IsNullOrWhiteSpace(Doc.DocumentElement.SelectSingleNode("DATABASE_CONNECTION_STR").InnerText) ? CryptoGraphyHelper.DecryptCipherTextToPlainText(Doc.DocumentElement.SelectSingleNode("DATABASE_CONNECTION_STR").InnerText) : string.Empty;
                DATASOURCE = Doc.DocumentElement.SelectSingleNode("DATASOURCE").InnerText;
                DATABASENAME = Doc.DocumentElement.SelectSingleNode("DATABASENAME").InnerText;
                USERID = Doc.DocumentElement.SelectSingleNode("USERID").InnerText;
                PASSWORD = !string.IsNullOrWhiteSpace(Doc.DocumentElement.SelectSingleNode("PASSWORD").InnerText) ? CryptoGraphyHelper.DecryptCipherTextToPlainText(Doc.DocumentElement.SelectSingleNode("PASSWORD").InnerText) : string.Empty;
                // A blank DomainUrl falls back to a built-in default address.
                DOMAIN_URL = !string.IsNullOrWhiteSpace(Doc.DocumentElement.SelectSingleNode("DomainUrl").InnerText) ? Doc.DocumentElement.SelectSingleNode("DomainUrl").InnerText : "https://domain.loyalty.example";
                NCR_PASSWORD = !string.IsNullOrWhiteSpace(Doc.DocumentElement.SelectSingleNode("NCR_API_PW").InnerText) ? CryptoGraphyHelper.DecryptCipherTextToPlainText(Doc.DocumentElement.SelectSingleNode("NCR_API_PW").InnerText) : string.Empty;
                NCR_Apikey = "YOUR_NCR_API_KEY";
                NCR_USER_ID = Doc.DocumentElement.SelectSingleNode("NCR_API_UserID").InnerText;
                NCR_API_URL = Doc.DocumentElement.SelectSingleNode("NCR_API_ApiUrl").InnerText;
                IS_LORLAVEL_SETTINGS_TESTPASS = Doc.DocumentElement.SelectSingleNode("IS_LORLAVEL_SETTINGS_TESTPASS").InnerText == "true" ? true : false;
                // The element read here is IS_NCR_SETTINGS_TESTPASS, whose name differs from the
                // property.
                IS_NCR_DATABASE_SETTINGS_TESTPASS = Doc.DocumentElement.SelectSingleNode("IS_NCR_SETTINGS_TESTPASS").InnerText == "true" ? true : false;
                IS_NCR_API_TESTPASS = Doc.DocumentElement.SelectSingleNode("IS_NCR_API_TESTPASS").InnerText == "true" ? true : false;
                GiftCardTenderCode = Doc.DocumentElement.SelectSingleNode("GiftCardTenderCode")?.InnerText;
                LoyaltyTenderCode = Doc.DocumentElement.SelectSingleNode("LoyaltyTenderCode")?.InnerText;

                (string giftCardTenderCode, string loyaltyTenderCode, bool IS_POS_ENABLED) settings = GetDatabaseSettings(DATABASE_CONNECTION_STR, DATABASENAME);
                GiftCardTenderCode = settings.giftCardTenderCode;
                LoyaltyTenderCode = settings.loyaltyTenderCode;
                IS_POS_ENABLED = settings.IS_POS_ENABLED;
            }
            catch (Exception)
            {
                // Any failure turns off the enable flag and the three test-pass flags. Other
                // properties keep whatever was assigned before the exception.
                ENABLE_lorlaVel = false;
                IS_LORLAVEL_SETTINGS_TESTPASS = false;
                IS_NCR_DATABASE_SETTINGS_TESTPASS = false;
                IS_NCR_API_TESTPASS = false;
            }
        }

        /// <summary>
        /// Returns empty codes and false unless the query succeeds. If the table has several rows,
        /// the last row read wins. A DBNull flag counts as false, and null code columns come back
        /// as empty strings. Any exception returns the values gathered so far instead of
        /// propagating.
        /// </summary>
        private (string giftCardTenderCode, string loyaltyTenderCode, bool IS_POS_ENABLED) GetDatabaseSettings(string connectionString, string databaseName)
        {
            string giftCardTenderCode = string.Empty;
            string loyaltyTenderCode = string.Empty;
            bool IS_POS_ENABLED = false;
            // Early return if inputs are invalid
            if (string.IsNullOrWhiteSpace(connectionString) || string.IsNullOrWhiteSpace(databaseName))
            {
                return (giftCardTenderCode, loyaltyTenderCode, IS_POS_ENABLED);
            }

            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    // Doubling ] keeps the name inside its brackets: a database named A]B becomes
                    // [A]]B].
                    string sqlQuery = $"SELECT lorlaVelCounterpointGiftCardTenderCode, lorlaVelCounterpointLoyaltyTenderCode, IsbLoyalEnabled FROM [{databaseName.Replace("]", "]]")}].[dbo].[lorlaVelConfiguration];";

                    using (SqlCommand command = new SqlCommand(sqlQuery, conn))
                    {
                        conn.Open();
                        using (var oReader = command.ExecuteReader())
                        {
                            while (oReader.Read())
                            {
                                giftCardTenderCode = Convert.ToString(oReader["lorlaVelCounterpointGiftCardTenderCode"]?.ToString());
                                loyaltyTenderCode = Convert.ToString(oReader["lorlaVelCounterpointLoyaltyTenderCode"]?.ToString());
                                IS_POS_ENABLED = oReader["IsbLoyalEnabled"] != DBNull.Value && Convert.ToBoolean(oReader["IsbLoyalEnabled"]);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return (giftCardTenderCode, loyaltyTenderCode, IS_POS_ENABLED);
            }

            return (giftCardTenderCode, loyaltyTenderCode, IS_POS_ENABLED);
        }

        public string ConfigurationFilePath()
        {
            // Uses the parent of the base directory, so with a base of ...\Service\bin the file
            // lands in ...\Service\lorlaVelConfig. Each call creates that folder if it does not
            // exist.
            var configDir = new DirectoryInfo(AppContext.BaseDirectory).Parent.FullName;
            var lorlaVelConfigFilePath = Path.Combine(configDir, "lorlaVelConfig");
            if (!Directory.Exists(lorlaVelConfigFilePath))
            {
                Directory.CreateDirectory(lorlaVelConfigFilePath);
            }
            return Path.Combine(lorlaVelConfigFilePath, "NCRStoreConnectorSettings-V-0001.xml");
        }

        public string GetLoggingTxtPath()
        {
            var configDir = new DirectoryInfo(AppContext.BaseDirectory).Parent.FullName;
            var lorlaVelConfigFilePath = Path.Combine(configDir, "lorlaVelConfig");
            if (!Directory.Exists(lorlaVelConfigFilePath))
            {
                Directory.CreateDirectory(lorlaVelConfigFilePath);
            }
            // Combines with the static LogFileName, so changing it moves the log for every
            // instance.
            return Path.Combine(lorlaVelConfigFilePath, LogFileName);
        }
        public string GetSubmitCartSettingsFilePath()
        {
            var configDir = new DirectoryInfo(AppContext.BaseDirectory).Parent.FullName;
            var lorlaVelConfigFilePath = Path.Combine(configDir, "lorlaVelConfig");
            if (!Directory.Exists(lorlaVelConfigFilePath))
            {
                Directory.CreateDirectory(lorlaVelConfigFilePath);
            }
            // Uses the same folder logic as ConfigurationFilePath; only the file name differs.
            return Path.Combine(lorlaVelConfigFilePath, "NCRSubmitCartSettings.xml");
        }

        static void SetupResolver()
        {
            // Register an event handler to try to get Newtonsoft's assembly from anywhere but where the Counterpoint client decided to put it...
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
        }

        /// <summary>
        /// Matches any requested name that begins with Newtonsoft.Json, whatever version it asks
        /// for, and returns the assembly this code was built against. Returning null for other
        /// names leaves them to other handlers or the runtime's normal failure.
        /// </summary>
        static Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.Name.StartsWith("Newtonsoft.Json"))
                return typeof(Newtonsoft.Json.JsonSerializer).Assembly;
            return null;
        }
    }
}
