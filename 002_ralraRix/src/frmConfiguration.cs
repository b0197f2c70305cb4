/*
 * lorlaVel Master Settings (the configuration action): edits the shared settings file through
 * ConfigurationRepository, one field per Configurations property. The two test-pass flags are not
 * fields: Test lorlaVel (service URL discovery plus a device session for the store and device with
 * the access key) sets IS_LORLAVEL_SETTINGS_TESTPASS, and Test Database (opening the register's
 * database, then creating the BLITDIS/BLORDIS discount codes through DiscountSets when missing)
 * sets IS_NCR_SETTINGS_TESTPASS. Editing a field a test depends on clears that test's flag.
 * Provision opens ProvisionForm and stores the session it returns (keys, login domain, codes).
 * The connection string is built from DATASOURCE/DATABASENAME/USERID/PASSWORD/IS_WINDOWS_AUTH when
 * DATASOURCE is given, otherwise the stored one is kept.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using lorlaVel.Connectors;
using lorlaVel.Connectors.LoyaltyEngine;
using POSLibrary.Helpers;
using POSLibrary.Models;

namespace ralraRix
{
    public partial class frmConfiguration : Form
    {
        // Set by the tests or at run time, or built from other fields; LOAD_GIFTCARD_ITEMS is GiftCardCodes.
        private static readonly string[] NotEdited = { "IS_LORLAVEL_SETTINGS_TESTPASS", "IS_NCR_SETTINGS_TESTPASS", "VERSION",
            "REGISTERED_DATE", "SHIPPING_CHARGE_CODE", "SALES_TAX_CODE", "DATABASE_CONNECTION_STR", "LOAD_GIFTCARD_ITEMS" };
        /// <summary>
        /// Fields in this list get TextBoxes that mask their input with the system password
        /// character, so the stored keys and passwords are not shown while being edited.
        /// </summary>
        private static readonly string[] Secret = { "ACCESS_KEY", "API_KEY", "PASSWORD", "NCR_PASSWORD" };
        /// <summary>
        /// These are exactly the five values TestCloudButton_Click passes to the service URL lookup
        /// and the session call, which is why a change to any of them clears the lorlaVel flag in
        /// FieldChanged.
        /// </summary>
        private static readonly string[] CloudFields = { "LOGIN_DOMAIN", "ACCESS_KEY", "DOMAIN_URL", "DEVICE_CODE", "STORE_CODE" };
        /// <summary>
        /// ReadFields builds the connection string from these same five values.
        /// </summary>
        private static readonly string[] DatabaseFields = { "DATASOURCE", "DATABASENAME", "USERID", "PASSWORD", "IS_WINDOWS_AUTH" };

        /// <summary>
        /// The one Configurations instance loaded in the constructor. Tests, Provision and the
        /// fields all change it in place, and only SaveButton_Click writes it to the file, so test
        /// flags set here are persisted only on Save.
        /// </summary>
        private readonly ConfigurationRepository _repository = new ConfigurationRepository();
        private readonly Configurations _configuration;
        /// <summary>
        /// Maps each edited property to its control. ReadFields and WriteFields walk it to copy
        /// values in either direction.
        /// </summary>
        private readonly Dictionary<PropertyInfo, Control> _fields = new Dictionary<PropertyInfo, Control>();
        /// <summary>
        /// True while WriteFields fills the controls, so the TextChanged and CheckedChanged events
        /// this raises do not clear the test flags in FieldChanged.
        /// </summary>
        private bool _loading;

        public frmConfiguration()
        {
            // Must run first so settingsPanel exists before the generated fields are added to it.
            InitializeComponent();
            _configuration = _repository.Get();
            foreach (var property in typeof(Configurations).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => !NotEdited.Contains(p.Name)))
            {
                // A bool property gets a CheckBox; every other property gets a TextBox, with
                // List<string> values shown comma-joined.
                Control field = property.PropertyType == typeof(bool) ? (Control)new CheckBox { AutoSize = true }
                    : new TextBox { Width = 300, UseSystemPasswordChar = Secret.Contains(property.Name) };
                // Each foreach iteration has its own property variable, so each handler reports
                // the name of its own field.
                EventHandler changed = (s, e) => FieldChanged(property.Name);
                if (field is CheckBox box) box.CheckedChanged += changed; else field.TextChanged += changed;
                settingsPanel.Controls.Add(new Label { Text = property.Name, AutoSize = true, Anchor = AnchorStyles.Left });
                settingsPanel.Controls.Add(field);
                _fields[property] = field;
            }
            // Runs after every handler is attached, and the _loading guard keeps this first fill
            // from clearing either flag.
            WriteFields();
        }

        /// <summary>
        /// Copies _configuration into the controls and refreshes the test label. It runs after each
        /// test and after Provision so that values those steps changed are shown.
        /// </summary>
        private void WriteFields()
        {
            _loading = true;
            foreach (var field in _fields)
            {
                var value = field.Key.GetValue(_configuration);
                // A null string shows as "", and a list ["A","B"] shows as "A,B".
                if (field.Value is CheckBox box) box.Checked = (bool)value;
                else field.Value.Text = value is List<string> list ? string.Join(",", list) : (string)value ?? "";
            }
            _loading = false;
            ShowTests();
        }

        private void ShowTests()
        {
            lblTests.Text = "lorlaVel test: " + (_configuration.IS_LORLAVEL_SETTINGS_TESTPASS ? "passed" : "not passed")
                + "    Database test: " + (_configuration.IS_NCR_SETTINGS_TESTPASS ? "passed" : "not passed");
        }

        /// <summary>
        /// Copies the controls back into _configuration. List text is split on commas, trimmed, and
        /// stripped of empty entries, so " A, ,B " becomes ["A","B"]. Other text is trimmed.
        /// </summary>
        private void ReadFields()
        {
            foreach (var field in _fields)
            {
                if (field.Value is CheckBox box) field.Key.SetValue(_configuration, box.Checked);
                else if (field.Key.PropertyType == typeof(List<string>))
                    field.Key.SetValue(_configuration, field.Value.Text.Split(',').Select(x => x.Trim()).Where(x => x != "").ToList());
                else field.Key.SetValue(_configuration, field.Value.Text.Trim());
            }
            if (!string.IsNullOrWhiteSpace(_configuration.DATASOURCE))
            {
                var builder = new SqlConnectionStringBuilder { DataSource = _configuration.DATASOURCE, InitialCatalog = _configuration.DATABASENAME, IntegratedSecurity = _configuration.IS_WINDOWS_AUTH };
                // With Windows authentication the builder sets Integrated Security=True and adds
                // no user or password, even when those fields are filled.
                if (!_configuration.IS_WINDOWS_AUTH)
                {
                    builder.UserID = _configuration.USERID;
                    builder.Password = _configuration.PASSWORD;
                }
                _configuration.DATABASE_CONNECTION_STR = builder.ConnectionString;
            }
        }

        private void FieldChanged(string name)
        {
            // Ignores the events raised while WriteFields fills the controls.
            if (_loading)
                return;
            if (CloudFields.Contains(name))
                _configuration.IS_LORLAVEL_SETTINGS_TESTPASS = false;
            if (DatabaseFields.Contains(name))
                _configuration.IS_NCR_SETTINGS_TESTPASS = false;
            ShowTests();
        }

        private async void TestCloudButton_Click(object sender, EventArgs e)
        {
            // Reads the fields first so the test uses the edited values rather than the ones
            // loaded. Disabling the form blocks Save or a second test while the awaits run.
            ReadFields();
            Enabled = false;
            try
            {
                var urls = await lorlaVelService.GetServiceUrlsAsync(new HttpClient(), _configuration.LOGIN_DOMAIN, _configuration.DOMAIN_URL).ConfigureAwait(true);
                var session = await new LoyaltyService(new HttpClient(), urls.LoyaltyEngineApiUrl, _configuration.ACCESS_KEY)
                    .SystemResource.GetSessionAsync(_configuration.DEVICE_CODE, _configuration.STORE_CODE).ConfigureAwait(true);
                // A null session or a blank key counts as a failure with no message.
                // ConfigureAwait(true) brings this code back to the UI thread.
                _configuration.IS_LORLAVEL_SETTINGS_TESTPASS = !string.IsNullOrWhiteSpace(session?.Key);
            }
            catch (Exception ex)
            {
                // Any exception from the lookup or the session call clears the flag and shows its
                // message.
                _configuration.IS_LORLAVEL_SETTINGS_TESTPASS = false;
                MessageBox.Show(this, "lorlaVel test failed: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Enabled = true;
            // Shows the new flag and any values ReadFields trimmed or rebuilt.
            WriteFields();
        }

        private async void TestDatabaseButton_Click(object sender, EventArgs e)
        {
            ReadFields();
            Enabled = false;
            try
            {
                // Opening the database is the test; the discount codes are created when missing.
                await Task.Run(() => DiscountSets.SetDiscountsSettings(_configuration)).ConfigureAwait(true);
                _configuration.IS_NCR_SETTINGS_TESTPASS = true;
            }
            catch (Exception ex)
            {
                _configuration.IS_NCR_SETTINGS_TESTPASS = false;
                MessageBox.Show(this, "Database test failed: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Enabled = true;
            WriteFields();
        }

        private void ProvisionButton_Click(object sender, EventArgs e)
        {
            ReadFields();
            // The current store and device codes go to ProvisionForm as the previous session.
            // ReadFields runs first so that edits typed but not yet read are included.
            var previous = new ProvisionSession { StoreCode = _configuration.STORE_CODE, DeviceCode = _configuration.DEVICE_CODE };
            using (var provisionForm = new ProvisionForm(_configuration.DOMAIN_URL, _configuration.CONNECTOR_KEY, previous))
            {
                // A cancelled dialog or a missing session changes nothing.
                if (provisionForm.ShowDialog(this) != DialogResult.OK || provisionForm.ProvisionSession == null)
                    return;
                var session = provisionForm.ProvisionSession;
                _configuration.PROVISION_SESSION_KEY = session.ProvisionSessionKey;
                _configuration.ACCESS_KEY = session.AccessKey;
                _configuration.API_KEY = session.ApiKey;
                // When ConnectorKey is null, the text of ConnectorUid is stored instead.
                _configuration.CONNECTOR_KEY = session.ConnectorKey ?? session.ConnectorUid.ToString();
                // A null LoginDomain keeps the domain already configured.
                _configuration.LOGIN_DOMAIN = session.LoginDomain ?? _configuration.LOGIN_DOMAIN;
                _configuration.STORE_CODE = session.StoreCode;
                _configuration.DEVICE_CODE = session.DeviceCode;
                // The keys and codes changed, so the lorlaVel test must be run again. The database
                // flag is left as it was.
                _configuration.IS_LORLAVEL_SETTINGS_TESTPASS = false;
            }
            WriteFields();
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            ReadFields();
            _repository.Save(_configuration);
            // The setter reloads the saved file.
            Configurations.Instance = null;
            // OK tells the caller the settings were saved.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
