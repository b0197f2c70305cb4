/*
 * applydiscount and previewdiscount: prices the held ticket through CalculateCart, then either
 * lists the lines and their lorlaVel discounts for the cashier to apply (IS_DISCOUNT_SUMMARY) or
 * applies them at once. Applying hides the summary, then writes the cart and discount rows with
 * UpdatebLoyalCartTables, which also presses hold/recall so Counterpoint reloads the ticket. With
 * IS_CALCULATE_DISCOUNT_WARNING the cashier is told when no discount applies. A failed or
 * cancelled calculation closes the form with Cancel and writes nothing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using lorlaVel.Connectors.LoyaltyEngine;
using POSLibrary.Helpers;
using POSLibrary.Models;
using ralraRix.Helper;

namespace ralraRix
{
    public partial class frmralraRixSummary : Form
    {
        private readonly CartProcessor _processor;
        private CalculatedCart _calculatedCart;

        public frmralraRixSummary(HoldTicket holdTicket, LoyaltyEngineServices services, string itemDiscId, string orderDiscId)
        {
            _processor = new CartProcessor(services, holdTicket, itemDiscId, orderDiscId);
            InitializeComponent();
        }

        private void frmralraRixSummary_Load(object sender, EventArgs e)
        {
            using (var calculateCart = new CalculateCart(_processor.CalculateCartAsync))
            {
                calculateCart.ShowDialog(ModalOwner.Get());
                _calculatedCart = calculateCart.CalculatedCart;
            }

            var cart = _calculatedCart?.Cart;
            if (cart == null)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            decimal lineDiscount = cart.Lines?.Sum(x => x.Discount * x.Quantity) ?? 0;
            if (lineDiscount == 0 && cart.Discount == 0 && Configurations.Instance.IS_CALCULATE_DISCOUNT_WARNING)
                MessageBox.Show("No lorlaVel discounts apply to this ticket.", "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

            if (!Configurations.Instance.IS_DISCOUNT_SUMMARY)
            {
                Apply();
                return;
            }

            foreach (var line in cart.Lines ?? Enumerable.Empty<CartLine>())
                lvLines.Items.Add(new ListViewItem(new[] { line.ProductCode, line.ProductName, line.Quantity.ToString("0.##"), line.Price.ToString("0.00"), (line.Discount * line.Quantity).ToString("0.00"), line.DiscountReasonCode }));
            if (cart.Discount != 0)
                lvLines.Items.Add(new ListViewItem(new[] { "", "Order discount", "", "", cart.Discount.ToString("0.00"), cart.DiscountReasonCode }));
            lblTotal.Text = "Total lorlaVel discount: " + (lineDiscount + cart.Discount).ToString("0.00");
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            Apply();
        }

        private void Apply()
        {
            // Off the screen before the key, so the register is in front again.
            Hide();
            Application.DoEvents();
            _processor.UpdatebLoyalCartTables(_calculatedCart);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
