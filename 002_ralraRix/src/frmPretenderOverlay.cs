/*
 * The small always-on-top "working" window shown while the connector talks to lorlaVel and reads
 * the ticket. It is shown modeless; its Cancel button appears once timeoutMs has passed (the same
 * idea as CalculateCart's delayed bypass) and raises CancelRequested, which the callers turn into
 * their own stops. The overlay never closes itself.
 */
using System;
using System.Windows.Forms;

namespace ralraRix
{
    public partial class frmPretenderOverlay : Form
    {
        public event EventHandler CancelRequested;

        public frmPretenderOverlay(int timeoutMs)
        {
            InitializeComponent();
            cancelTimer.Interval = Math.Max(1, timeoutMs);
        }

        private void frmPretenderOverlay_Shown(object sender, EventArgs e)
        {
            cancelTimer.Start();
        }

        private void cancelTimer_Tick(object sender, EventArgs e)
        {
            cancelTimer.Stop();
            cancelButton.Visible = true;
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Raised once; the handlers decide what stops.
            cancelButton.Enabled = false;
            lblMessage.Text = "Cancelling...";
            CancelRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
