namespace ralraRix
{
    partial class frmralraRixSummary
    {
        private System.ComponentModel.IContainer components = null;

        internal System.Windows.Forms.Label lblTitle;
        internal System.Windows.Forms.ListView lvLines;
        internal System.Windows.Forms.Label lblTotal;
        internal System.Windows.Forms.Button applyButton;
        internal System.Windows.Forms.Button cancelButton;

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
            this.lvLines = new System.Windows.Forms.ListView();
            this.lblTotal = new System.Windows.Forms.Label();
            this.applyButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9.75F);
            this.lblTitle.Location = new System.Drawing.Point(16, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(400, 20);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "lorlaVel discounts for this ticket";
            // 
            // lvLines
            // 
            this.lvLines.Columns.Add("Item", 100);
            this.lvLines.Columns.Add("Description", 190);
            this.lvLines.Columns.Add("Qty", 50);
            this.lvLines.Columns.Add("Price", 70);
            this.lvLines.Columns.Add("Discount", 70);
            this.lvLines.Columns.Add("Reason", 80);
            this.lvLines.FullRowSelect = true;
            this.lvLines.Location = new System.Drawing.Point(16, 40);
            this.lvLines.Name = "lvLines";
            this.lvLines.Size = new System.Drawing.Size(598, 200);
            this.lvLines.TabIndex = 1;
            this.lvLines.View = System.Windows.Forms.View.Details;
            // 
            // lblTotal
            // 
            this.lblTotal.Location = new System.Drawing.Point(16, 252);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new System.Drawing.Size(350, 20);
            this.lblTotal.TabIndex = 2;
            // 
            // applyButton
            // 
            this.applyButton.Location = new System.Drawing.Point(394, 248);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(107, 32);
            this.applyButton.TabIndex = 3;
            this.applyButton.Text = "&Apply";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(507, 248);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(107, 32);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // frmralraRixSummary
            // 
            this.AcceptButton = this.applyButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(630, 292);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lvLines);
            this.Controls.Add(this.lblTotal);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.cancelButton);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmralraRixSummary";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "lorlaVel Discount Summary";
            this.Load += new System.EventHandler(this.frmralraRixSummary_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
