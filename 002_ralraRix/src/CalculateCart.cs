/*
 * Runs the pricing delegate when the form loads, passing a token from _cancelSource that both
 * buttons can trip. A result goes to CalculatedCart with DialogResult OK. Cancellation or any
 * other exception gives Cancel, the latter after an error box, and the form always closes itself.
 * The form starts transparent and becomes opaque only when bypassTimer fires.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using lorlaVel.Utilities;
using lorlaVel.Connectors.LoyaltyEngine;

namespace ralraRix
{
	public partial class CalculateCart : Form
	{
		private readonly Func<CancellationToken?, System.Threading.Tasks.Task<CalculatedCart>> _getCartAsync;
		public CalculatedCart CalculatedCart { get; private set; }
		public Exception ErrorInfo { get; private set; }
		private readonly int _delay;
		private readonly int _bypass = 8; // Allow for cancel/bypass after X seconds
		private CancellationTokenSource _cancelSource = new CancellationTokenSource();

		public CalculateCart(Func<CancellationToken?, System.Threading.Tasks.Task<CalculatedCart>> getCartAsync)
		{
			Guard.NotNull(getCartAsync, nameof(getCartAsync));

			_getCartAsync = getCartAsync;
			InitializeComponent();
			// Fully transparent, so a quick calculation finishes and closes without being seen;
			// bypassTimer_Tick restores opacity.
			this.Opacity = 0;
		}

		private void DelayDisplayTimer_Tick(object sender, EventArgs e)
		{
			if (this.DialogResult != DialogResult.None)
			{
				this.Visible = true;
			}
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.None;
			_cancelSource.Cancel(true);
			Close();
		}

		private async void CalculateCart_Load(object sender, EventArgs e)
		{
			if (_delay > 0)
			{
				this.delayDisplayTimer.Interval = (_delay * 1000);
				this.delayDisplayTimer.Enabled = true;
				this.Visible = false;
			}
			else
			{
				this.Visible = true;
			}

			if (_bypass > 0)
			{
				// With _bypass at 8 this is 8 * 1000 = 8000 ms before the form turns opaque.
				this.bypassTimer.Interval = (_bypass * 1000);
				this.bypassTimer.Enabled = true;
				this.bypassButton.Visible = false;
			}
			await GetCartAsync().ConfigureAwait(true);
		}

		private async System.Threading.Tasks.Task GetCartAsync()
		{
			try
			{
				// ConfigureAwait(true) resumes on the UI thread, which setting DialogResult and
				// calling Close require.
				var c = await this._getCartAsync(_cancelSource.Token).ConfigureAwait(true);
				this.CalculatedCart = c;
				this.DialogResult = DialogResult.OK;
			}
			catch (System.Threading.Tasks.TaskCanceledException)
			{
				this.DialogResult = DialogResult.Cancel;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Unable to get calculated cart. Exception:" + ex.Message, "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				this.DialogResult = DialogResult.Cancel;
			}
			this.Close();
		}


		private void bypassTimer_Tick(object sender, EventArgs e)
		{
			this.bypassTimer.Enabled = false;
			// The char converts to the double 1.0, full opacity.
			this.Opacity = '\x0001';
			this.bypassButton.Visible = true;

		}

		private void BypassButton_Click(object sender, EventArgs e)
		{
			// Only cancels the token; GetCartAsync sets the result and closes once the delegate
			// ends.
			_cancelSource.Cancel();
		}
	}
}
