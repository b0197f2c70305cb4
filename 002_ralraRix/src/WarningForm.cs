/*
 * The small notice the connector shows when a run cannot go on: one message and an OK button. The
 * warning forms below differ only in their message; frmDisableEnablebLoyal also shows the action
 * button, which enables the connector.
 */
using System;
using System.Windows.Forms;
using POSLibrary.Helpers;

namespace ralraRix
{
    public partial class WarningForm : Form
    {
        public WarningForm(string message)
        {
            InitializeComponent();
            lblMessage.Text = message;
        }

        protected virtual void OnAction()
        {
        }

        private void ActionButton_Click(object sender, EventArgs e)
        {
            OnAction();
        }

        // Hidden while its dialog still runs, so it is off the screen when ShowDialog returns, as on
        // Windows, and a closed warning (its title holds "Counterpoint") is not taken for the register.
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Hide();
            base.OnFormClosed(e);
        }
    }

    public class frmConfigurationSettingsWarning : WarningForm
    {
        public frmConfigurationSettingsWarning() : base("The lorlaVel settings have not passed their tests. Open the lorlaVel Master Settings (the configuration button), test the lorlaVel connection and the database, and save.") { }
    }

    public class frmServerOfflineWarning : WarningForm
    {
        public frmServerOfflineWarning() : base("lorlaVel is offline or did not give a session for this store and device. Please try again later; if it persists, check the device in the lorlaVel Master Settings.") { }
    }

    public class frmSetupWarning : WarningForm
    {
        public frmSetupWarning() : base("This lorlaVel button is not set up correctly. Please check the lorlaVel Buttons and view the setup guide for more information if needed.") { }
    }

    public class frmbLoyalDiscountRuleWarning : WarningForm
    {
        public frmbLoyalDiscountRuleWarning() : base("The lorlaVel discount codes BLITDIS and BLORDIS are missing in Counterpoint. Open the lorlaVel Master Settings and test the database to create them.") { }
    }

    /// <summary>
    /// Shown when ENABLE_lorlaVel is off; Enable saves the flag, and Program reloads the settings
    /// once the dialog closes.
    /// </summary>
    public class frmDisableEnablebLoyal : WarningForm
    {
        public frmDisableEnablebLoyal() : base("lorlaVel is disabled for this register. Enable it?")
        {
            actionButton.Text = "&Enable";
            actionButton.Visible = true;
            okButton.Text = "&Close";
        }

        protected override void OnAction()
        {
            var repository = new ConfigurationRepository();
            var configuration = repository.Get();
            configuration.ENABLE_lorlaVel = true;
            repository.Save(configuration);
            DialogResult = DialogResult.OK;
        }
    }
}
