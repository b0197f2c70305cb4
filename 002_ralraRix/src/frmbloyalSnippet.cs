/*
 * Hosts one lorlaVel POS snippet page in a WebView2 control on the environment that
 * SnippetWebViewWarmup shares. The page says it is done by navigating to a path ending in "/Close"
 * (its form posts, and the reply redirects there); the user or the overlay cancel may also close
 * the form. The page's changes live in the loyalty engine under the cart's Uid, so on closing the
 * ticket's cart is calculated again, written to the lorlaVel cart tables and kept in CalculatedCart,
 * and then the meta's OnClose runs.
 */
using System;
using System.Windows.Forms;
using lorlaVel.Connectors.LoyaltyEngine;
using Microsoft.Web.WebView2.Core;
using ralraRix.Snippets;

namespace ralraRix
{
    public partial class frmbloyalSnippet : Form
    {
        private readonly POSSnippetMetaBase _meta;
        private readonly string _url;

        /// <summary>
        /// The cart calculated when the form closed; null when the calculation failed or was
        /// cancelled.
        /// </summary>
        public CalculatedCart CalculatedCart { get; private set; }

        public frmbloyalSnippet(POSSnippetMetaBase meta)
            : this(meta.GetUrl(), meta.SnippetType)
        {
            _meta = meta;
        }

        protected frmbloyalSnippet(string url, string title)
        {
            _url = url;
            InitializeComponent();
            Text = "lorlaVel - " + title;
        }

        private async void frmbloyalSnippet_Load(object sender, EventArgs e)
        {
            try
            {
                // ConfigureAwait(true) resumes on the UI thread, which the control requires.
                var environment = await SnippetWebViewWarmup.EnvironmentAsync().ConfigureAwait(true);
                await webView.EnsureCoreWebView2Async(environment).ConfigureAwait(true);
                webView.Source = new Uri(_url);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to open the lorlaVel page. Exception: " + ex.Message, "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                Close();
            }
        }

        private void webView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Setting DialogResult ends ShowDialog.
            if (webView.Source != null && webView.Source.AbsolutePath.EndsWith("/Close", StringComparison.OrdinalIgnoreCase))
                DialogResult = DialogResult.OK;
        }

        private void frmbloyalSnippet_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_meta == null)
                return;

            using (var calculateCart = new CalculateCart(_meta.Processor.CalculateCartAsync))
            {
                calculateCart.ShowDialog();
                CalculatedCart = _meta.Processor.UpdatebLoyalCartTables(calculateCart.CalculatedCart);
            }
            // After the calculation, which files the cart under its ticket number, so OnClose of
            // createorder finds it there.
            _meta.OnClose();
        }
    }
}
