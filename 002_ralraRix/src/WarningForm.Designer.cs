namespace ralraRix
{
    partial class WarningForm
    {
        private System.ComponentModel.IContainer components = null;

        internal System.Windows.Forms.Label lblMessage;
        internal System.Windows.Forms.Button okButton;
        internal System.Windows.Forms.Button actionButton;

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
            this.lblMessage = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.actionButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Font = new System.Drawing.Font("Tahoma", 9.75F);
            this.lblMessage.Location = new System.Drawing.Point(16, 16);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(408, 80);
            this.lblMessage.TabIndex = 0;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(317, 108);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(107, 32);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // actionButton
            // 
            this.actionButton.Location = new System.Drawing.Point(204, 108);
            this.actionButton.Name = "actionButton";
            this.actionButton.Size = new System.Drawing.Size(107, 32);
            this.actionButton.TabIndex = 1;
            this.actionButton.UseVisualStyleBackColor = true;
            this.actionButton.Visible = false;
            this.actionButton.Click += new System.EventHandler(this.ActionButton_Click);
            // 
            // WarningForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(440, 156);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.actionButton);
            this.Controls.Add(this.okButton);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WarningForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "lorlaVel Counterpoint Connector";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
