/*
 * Holds the program's settings as one shared object: the store database connection, keys and URLs
 * for the loyalty and NCR services, tender and item codes, keystroke settings and on/off flags.
 * Instance loads the object from ConfigurationRepository on its first read and returns that same
 * object on every later read. Setting Instance replaces it for every caller at once. An
 * assembly-resolve handler answers any request for a Newtonsoft.Json assembly with the one already
 * loaded.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace POSLibrary.Helpers
{
    public class Configurations
    {
        /// <summary>
        /// Cached settings object; it is null until the first read of Instance or an assignment to
        /// it.
        /// </summary>
        private static Configurations _instance;
        public static Configurations Instance
        {
            get
            {
                // Only the first read reaches the repository, so later changes to the stored
                // settings are not seen until Instance is assigned.
                if (_instance == null)
                {
                    var repo = new ConfigurationRepository();
                    _instance = repo.Get();
                }

                return _instance;
            }

            set
            {
                // Assigning null makes the next read load from the repository again.
                _instance = value;
            }
        }
        public string SNIPPET_URL { get; set; }
        public string LOGIN_DOMAIN { get; set; }
        public string ACCESS_KEY { get; set; }
        public string API_KEY { get; set; }
        public string CONNECTOR_KEY { get; set; }
        /// <summary>
        /// DiscountSets opens every connection with this string and also writes DATABASENAME into
        /// its SQL text as a bracketed name.
        /// </summary>
        public string DATABASE_CONNECTION_STR { get; set; }
        public string DATASOURCE { get; set; }
        public string DATABASENAME { get; set; }
        public string USERID { get; set; }
        public string PASSWORD { get; set; }
        public string CUSTOMER_CATEGORY_CODE { get; set; }
        public string LOYALTY_TENDER_CODE { get; set; }

        public string GIFTCARD_TENDER_CODE { get; set; }

        public bool ENABLE_lorlaVel { get; set; }

        public string DOMAIN_URL { get; set; }

        public string CUSTOM_DOMAIN_URL { get; set; }
        public bool IS_DISCOUNT_SUMMARY { get; set; }
        public bool IS_CALCULATE_DISCOUNT_WARNING { get; set; }

        // The gift card item codes under their older name: one setting with GiftCardCodes.
        public List<string> LOAD_GIFTCARD_ITEMS { get => GiftCardCodes; set => GiftCardCodes = value; }

        public string NCR_USER_ID { get; set; }
        public string NCR_PASSWORD { get; set; }
        public string NCR_Apikey { get; set; }
        public string NCR_API_URL { get; set; }
        public bool IS_WINDOWS_AUTH { get; set; }
        public string DEVICE_CODE { get; set; }
        public string STORE_CODE { get; set; }

        public string KEY_STROKE { get; set; }

        public string COMPLETE_BUTTON_KEY_STROKE { get; set; }

        public string SHIPPING_CHARGE_CODE { get; set; }

        public string SALES_TAX_CODE { get; set; }

        public bool IS_LORLAVEL_SETTINGS_TESTPASS { get; set; }

        public bool IS_NCR_SETTINGS_TESTPASS { get; set; }

        private static void SetupResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;

        }

        private static Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Any full name starting with "Newtonsoft.Json", whatever its version, resolves to the
            // loaded assembly. A null return lets the runtime go on with its normal failure for
            // every other assembly.
            if (args.Name.StartsWith("Newtonsoft.Json"))
                return typeof(JsonSerializer).Assembly;

            return null;
        }

        public string VERSION { get; set; }
        public List<string> GiftCardCodes { get; set; }
        public string PROVISION_SESSION_KEY { get; set; }
        public bool IS_HIDE_PRETENDER_SCREEN { get; set; }
        public bool IS_USE_CUSTOMER_SALES_REP { get; set; }

        /// <summary>
        /// If this is never set, it keeps DateTime.MinValue.
        /// </summary>
        public DateTime REGISTERED_DATE { get; set; }

        public bool IS_LOGGING { get; set; }
    }
}
