namespace ralraRix
{
    partial class frmbLoyalPreTender
    {
        private System.ComponentModel.IContainer components = null;

        internal System.Windows.Forms.Label lblTitle;
        internal System.Windows.Forms.Label lblCustomer;
        internal System.Windows.Forms.Label lblDiscount;
        internal System.Windows.Forms.Label lblBalance;
        internal System.Windows.Forms.Button continueButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblCustomer = new System.Windows.Forms.Label();
            this.lblDiscount = new System.Windows.Forms.Label();
            this.lblBalance = new System.Windows.Forms.Label();
            this.continueButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Location = new System.Drawing.Point(16, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(400, 20);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "lorlaVel rewards for this ticket";
            // 
            // lblCustomer
            // 
            this.lblCustomer.Location = new System.Drawing.Point(16, 44);
            this.lblCustomer.Name = "lblCustomer";
            this.lblCustomer.Size = new System.Drawing.Size(400, 20);
            this.lblCustomer.TabIndex = 1;
            // 
            // lblDiscount
            // 
            this.lblDiscount.Location = new System.Drawing.Point(16, 68);
            this.lblDiscount.Name = "lblDiscount";
            this.lblDiscount.Size = new System.Drawing.Size(400, 20);
            this.lblDiscount.TabIndex = 2;
            // 
            // lblBalance
            // 
            this.lblBalance.Location = new System.Drawing.Point(16, 92);
            this.lblBalance.Name = "lblBalance";
            this.lblBalance.Size = new System.Drawing.Size(400, 20);
            this.lblBalance.TabIndex = 3;
            // 
            // continueButton
            // 
            this.continueButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.continueButton.Location = new System.Drawing.Point(309, 124);
            this.continueButton.Name = "continueButton";
            this.continueButton.Size = new System.Drawing.Size(107, 32);
            this.continueButton.TabIndex = 4;
            this.continueButton.Text = "&Continue";
            this.continueButton.UseVisualStyleBackColor = true;
            // 
            // frmbLoyalPreTender
            // 
            this.AcceptButton = this.continueButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.continueButton;
            this.ClientSize = new System.Drawing.Size(432, 170);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblCustomer);
            this.Controls.Add(this.lblDiscount);
            this.Controls.Add(this.lblBalance);
            this.Controls.Add(this.continueButton);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmbLoyalPreTender";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "lorlaVel Pre-Tender";
            this.Load += new System.EventHandler(this.frmbLoyalPreTender_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
