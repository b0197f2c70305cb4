namespace ralraRix
{
	partial class CalculateCart
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		internal System.Windows.Forms.ProgressBar pgDiscount;
		internal System.Windows.Forms.Button cancelButton;
		internal System.Windows.Forms.Label lblProgress1;
		internal System.Windows.Forms.Button bypassButton;
		private System.Windows.Forms.Timer bypassTimer;
		private System.Windows.Forms.Timer delayDisplayTimer;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pgDiscount = new System.Windows.Forms.ProgressBar();
			this.cancelButton = new System.Windows.Forms.Button();
			this.lblProgress1 = new System.Windows.Forms.Label();
			this.delayDisplayTimer = new System.Windows.Forms.Timer(this.components);
			this.bypassButton = new System.Windows.Forms.Button();
			this.bypassTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// pgDiscount
			// 
			this.pgDiscount.Location = new System.Drawing.Point(27, 62);
			this.pgDiscount.MarqueeAnimationSpeed = 250;
			this.pgDiscount.Name = "pgDiscount";
			this.pgDiscount.Size = new System.Drawing.Size(690, 25);
			this.pgDiscount.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.pgDiscount.TabIndex = 3;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(511, 239);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(107, 38);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// lblProgress1
			// 
			this.lblProgress1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblProgress1.Location = new System.Drawing.Point(24, 24);
			this.lblProgress1.Name = "lblProgress1";
			this.lblProgress1.Size = new System.Drawing.Size(297, 20);
			this.lblProgress1.TabIndex = 1;
			this.lblProgress1.Text = "Calculating this Transaction...";
			// 
			// delayDisplayTimer
			// 
			this.delayDisplayTimer.Interval = 1000;
			// 
			// bypassButton
			// 
			this.bypassButton.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.bypassButton.Location = new System.Drawing.Point(398, 239);
			this.bypassButton.Name = "bypassButton";
			this.bypassButton.Size = new System.Drawing.Size(107, 38);
			this.bypassButton.TabIndex = 4;
			this.bypassButton.Text = "&Bypass";
			this.bypassButton.UseVisualStyleBackColor = true;
			this.bypassButton.Visible = false;
			this.bypassButton.Click += new System.EventHandler(this.BypassButton_Click);
			// 
			// bypassTimer
			// 
			this.bypassTimer.Interval = 1000;
			this.bypassTimer.Tick += new System.EventHandler(this.bypassTimer_Tick);
			// 
			// CalculateCart
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(630, 289);
			this.ControlBox = false;
			this.Controls.Add(this.bypassButton);
			this.Controls.Add(this.pgDiscount);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.lblProgress1);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CalculateCart";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "lorlaVel Discounts";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.CalculateCart_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
