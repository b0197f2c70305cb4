/*
 * The approval counterpart of CalculateCart: runs the approval delegate when the form loads with a
 * token that Cancel trips. A result goes to CartApproval with DialogResult OK; cancellation or any
 * other exception gives Cancel, the latter after an error box, and the form always closes itself.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using lorlaVel.Utilities;
using lorlaVel.Connectors.LoyaltyEngine;

namespace ralraRix
{
    public partial class ApproveCart : Form
    {
        private readonly Func<CancellationToken?, Task<CartApproval>> _approveCartAsync;
        private readonly CancellationTokenSource _cancelSource = new CancellationTokenSource();
        private bool _closed;
        public CartApproval CartApproval { get; private set; }

        public ApproveCart(Func<CancellationToken?, Task<CartApproval>> approveCartAsync)
        {
            Guard.NotNull(approveCartAsync, nameof(approveCartAsync));

            _approveCartAsync = approveCartAsync;
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            _cancelSource.Cancel();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private async void ApproveCart_Load(object sender, EventArgs e)
        {
            var result = DialogResult.Cancel;
            CartApproval cartApproval = null;
            try
            {
                cartApproval = await _approveCartAsync(_cancelSource.Token).ConfigureAwait(true);
                result = DialogResult.OK;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to approve cart. Exception:" + ex.Message, "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            // Cancel, or the overlay's cancel, may have closed the form while the call ran.
            if (_closed || IsDisposed)
                return;
            CartApproval = cartApproval;
            DialogResult = result;
            Close();
        }

        private void ApproveCart_FormClosed(object sender, FormClosedEventArgs e)
        {
            _closed = true;
        }
    }
}
