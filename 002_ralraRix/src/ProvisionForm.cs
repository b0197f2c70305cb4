/*
 * A modal dialog collects store and device codes and names plus a connector key, then asks a
 * provisioning service to create a device session. The constructor takes the domain URL, the key
 * and any earlier session, and Load copies them into the text boxes. Each text change re-checks
 * whether Generate may be enabled. Generate builds a command from the current text and awaits the
 * service. On success it stores the returned session in ProvisionSession and sets DialogResult to
 * OK, which the caller reads once the dialog closes.
 */
using lorlaVel.Connectors;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ralraRix
{
    public partial class ProvisionForm : Form
    {
        private readonly string _domainUrl;

        public ProvisionForm(string domainUrl, string connectorKey, ProvisionSession provisionSession)
        {
            _domainUrl = domainUrl;
            ConnectorKey = connectorKey;
            ProvisionSession = provisionSession;

            // A key starting with "[" is replaced by an empty string before the form shows it. A
            // null key stays null here and is shown as empty by Load.
            if (ConnectorKey?.StartsWith("[") ?? false)
            {
                ConnectorKey = "";
            }

            InitializeComponent();
        }

        public string ConnectorKey { get; private set; }

        public ProvisionSession ProvisionSession { get; private set; }

        private async void GenerateButton_Click(object sender, EventArgs e)
        {
            await GenerateProvisionKeyAsync();
        }

        private async Task GenerateProvisionKeyAsync()
        {
            var provisionService = new ProvisioningService(new HttpClient(), _domainUrl);
            var provisionSessionCommand = BuildProvisionSessionRequest();

            // Disabling the whole form blocks further clicks and edits while the request is
            // pending.
            Enabled = false;
            try
            {
                // ConfigureAwait(true) resumes on the UI thread, so the later changes to
                // DialogResult and Enabled run on the thread that owns the form.
                var provisionSession = await provisionService.CreateProvisionDeviceSessionAsync(provisionSessionCommand).ConfigureAwait(true);
                ProvisionSession = provisionSession;
                
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Provision Key Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The form closes after both success and failure. On a failure DialogResult is never
            // set to OK, so WinForms reports Cancel to the caller of ShowDialog.
            Enabled = true;
            Close();
        } 

        private ProvisionDeviceSessionCommand BuildProvisionSessionRequest()
        {
            // Every request gets a new Guid as its Uid. All values come from the text boxes as
            // typed, so letter case is kept.
            return new ProvisionDeviceSessionCommand
            {
                Uid = Guid.NewGuid(),
                ConnectorKey = connectorKeyTextBox.Text,
                StoreCode = storeCodeTextBox.Text,
                StoreName = storeNameTextBox.Text,
                DeviceCode = deviceCodeTextBox.Text,
                DeviceName = deviceNameTextBox.Text
            };
        }

        private void ProvisionForm_Load(object sender, EventArgs e)
        {
            domainTextBox.Text = _domainUrl ?? "";
            storeCodeTextBox.Text = ProvisionSession?.StoreCode ?? "";
            storeNameTextBox.Text = ProvisionSession?.StoreName ?? "";
            deviceCodeTextBox.Text = ProvisionSession?.DeviceCode ?? "";
            deviceNameTextBox.Text = ProvisionSession?.DeviceName ?? "";
            connectorKeyTextBox.Text = ConnectorKey ?? "";
        }

        private void EnableGenerateButton()
        {
            // Setting the text boxes in Load raises TextChanged, so prefilled valid values enable
            // Generate as soon as the form opens. A key such as "abc" fails Guid.TryParse and
            // keeps the button disabled.
            generateButton.Enabled = 
                storeCodeTextBox.Text.Length > 0
                && storeNameTextBox.Text.Length > 0
                && deviceNameTextBox.Text.Length > 0
                && deviceCodeTextBox.Text.Length > 0
                && Guid.TryParse(connectorKeyTextBox.Text, out var key);
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            EnableGenerateButton();
        }

        private void TextBox_Enter(object sender, EventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }
    }
}
