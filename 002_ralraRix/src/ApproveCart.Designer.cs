namespace ralraRix
{
    partial class ApproveCart
    {
        private System.ComponentModel.IContainer components = null;

        internal System.Windows.Forms.ProgressBar pgApprove;
        internal System.Windows.Forms.Button cancelButton;
        internal System.Windows.Forms.Label lblProgress1;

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
            this.pgApprove = new System.Windows.Forms.ProgressBar();
            this.cancelButton = new System.Windows.Forms.Button();
            this.lblProgress1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pgApprove
            // 
            this.pgApprove.Location = new System.Drawing.Point(27, 62);
            this.pgApprove.MarqueeAnimationSpeed = 250;
            this.pgApprove.Name = "pgApprove";
            this.pgApprove.Size = new System.Drawing.Size(576, 25);
            this.pgApprove.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pgApprove.TabIndex = 1;
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(496, 110);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(107, 38);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // lblProgress1
            // 
            this.lblProgress1.Font = new System.Drawing.Font("Tahoma", 9.75F);
            this.lblProgress1.Location = new System.Drawing.Point(24, 24);
            this.lblProgress1.Name = "lblProgress1";
            this.lblProgress1.Size = new System.Drawing.Size(400, 20);
            this.lblProgress1.TabIndex = 0;
            this.lblProgress1.Text = "Approving this Transaction...";
            // 
            // ApproveCart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(630, 165);
            this.ControlBox = false;
            this.Controls.Add(this.pgApprove);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.lblProgress1);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApproveCart";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "lorlaVel Approval";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ApproveCart_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ApproveCart_FormClosed);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
