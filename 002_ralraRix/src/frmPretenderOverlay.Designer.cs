namespace ralraRix
{
    partial class frmPretenderOverlay
    {
        private System.ComponentModel.IContainer components = null;

        internal System.Windows.Forms.Label lblMessage;
        internal System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Timer cancelTimer;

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
            this.components = new System.ComponentModel.Container();
            this.lblMessage = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.cancelTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Font = new System.Drawing.Font("Tahoma", 9.75F);
            this.lblMessage.Location = new System.Drawing.Point(16, 16);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(300, 20);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "lorlaVel is working...";
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(209, 48);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(107, 32);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Visible = false;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // cancelTimer
            // 
            this.cancelTimer.Tick += new System.EventHandler(this.cancelTimer_Tick);
            // 
            // frmPretenderOverlay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(332, 92);
            this.ControlBox = false;
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.cancelButton);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmPretenderOverlay";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "lorlaVel";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.frmPretenderOverlay_Shown);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
