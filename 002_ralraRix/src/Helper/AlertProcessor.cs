/*
 * Shows each loyalty alert from a priced cart as its own modal pop-up. Process walks the alert
 * list in order and opens one alert form at a time, waiting for each to close before showing the
 * next. The form type is taken from the path of the alert's snippet URL.
 */
using System;
using System.Windows.Forms;
using lorlaVel.Connectors.LoyaltyEngine;

namespace ralraRix.Helper
{
    public class AlertProcessor
    {
        private CalculatedCart _calculatedCart { get; set; }
        private CartProcessor _processor;

        public AlertProcessor(CalculatedCart calculatedCart, 
                CartProcessor processor)
        {
            _calculatedCart = calculatedCart;
            _processor = processor;
        }

        public void Process()
        {
            ShowAlerts(_calculatedCart);
        }

        private void ShowAlerts(CalculatedCart calculatedCart)
        {
            try
            {
                // A null cart, summary or alert list, or an empty list, skips the loop and shows
                // nothing.
                if (calculatedCart?.LoyaltySummary?.Alerts?.Count > 0)
                {
                    foreach (var alert in calculatedCart.LoyaltySummary.Alerts)
                    {
                        // Alerts with an empty Uid or a blank snippet URL are skipped silently.
                        if (!alert.Uid.Equals(Guid.Empty)
                            && !string.IsNullOrWhiteSpace(alert.SnippetUrl))
                        {
                            // The using block disposes each form after ShowDialog returns.
                            using (var alertForm = new frmAlerts(_processor, alert.SnippetUrl, GetAlertSnippetType(alert.SnippetUrl)))
                            {
                                alertForm.ShowDialog(ModalOwner.Get());
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {                
                // Any exception, including a UriFormatException from a relative or malformed
                // snippet URL, stops the remaining alerts and shows a single error box.
                MessageBox.Show($"Failed to initialize and launch AlertSnippet... Exception: {ex?.Message}", 
                    "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, 
                    MessageBoxIcon.Error, 
                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        private string GetAlertSnippetType(string url)
        {
            var uri = new Uri(url);

            return uri.AbsolutePath.TrimStart('/');            
        }
    }
}
