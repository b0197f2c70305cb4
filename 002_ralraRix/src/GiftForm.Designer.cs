namespace ralraRix
{
    partial class GiftForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GiftForm));
            this.sbFooter = new System.Windows.Forms.StatusStrip();
            this.progbarStatus = new System.Windows.Forms.ToolStripProgressBar();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.btnCheckBalance = new System.Windows.Forms.Button();
            this.cbMultipleCards = new System.Windows.Forms.CheckBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnApprove = new System.Windows.Forms.Button();
            this.txtAmount = new System.Windows.Forms.TextBox();
            this.lblAmount = new System.Windows.Forms.Label();
            this.txtCardNumber = new System.Windows.Forms.TextBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnViewCardNumber = new System.Windows.Forms.Button();
            this.Separator1 = new Line();
            this.Separator3 = new Line();
            this.sbFooter.SuspendLayout();
            this.pnlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // sbFooter
            // 
            this.sbFooter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.progbarStatus,
            this.lblStatus});
            this.sbFooter.Location = new System.Drawing.Point(0, 277);
            this.sbFooter.Name = "sbFooter";
            this.sbFooter.Padding = new System.Windows.Forms.Padding(1, 0, 16, 0);
            this.sbFooter.Size = new System.Drawing.Size(494, 22);
            this.sbFooter.TabIndex = 22;
            this.sbFooter.Text = "StatusStrip1";
            // 
            // progbarStatus
            // 
            this.progbarStatus.Name = "progbarStatus";
            this.progbarStatus.Size = new System.Drawing.Size(117, 18);
            this.progbarStatus.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progbarStatus.Visible = false;
            // 
            // lblStatus
            // 
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(0, 17);
            this.lblStatus.Visible = false;
            // 
            // btnCheckBalance
            // 
            this.btnCheckBalance.Enabled = false;
            this.btnCheckBalance.Location = new System.Drawing.Point(33, 230);
            this.btnCheckBalance.Name = "btnCheckBalance";
            this.btnCheckBalance.Size = new System.Drawing.Size(96, 27);
            this.btnCheckBalance.TabIndex = 55;
            this.btnCheckBalance.Text = "Check &Balance";
            this.btnCheckBalance.UseVisualStyleBackColor = true;
            this.btnCheckBalance.Click += new System.EventHandler(this.btnCheckBalance_Click);
            // 
            // cbMultipleCards
            // 
            this.cbMultipleCards.AutoSize = true;
            this.cbMultipleCards.Location = new System.Drawing.Point(36, 183);
            this.cbMultipleCards.Name = "cbMultipleCards";
            this.cbMultipleCards.Size = new System.Drawing.Size(149, 18);
            this.cbMultipleCards.TabIndex = 54;
            this.cbMultipleCards.Text = "More card\u007Fs to process";
            this.cbMultipleCards.UseVisualStyleBackColor = true;
            // 
            // lblDescription
            // 
            this.lblDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblDescription.Location = new System.Drawing.Point(40, 72);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(324, 32);
            this.lblDescription.TabIndex = 51;
            this.lblDescription.Text = "Swipe or enter card";
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.Color.Black;
            this.lblTitle.Location = new System.Drawing.Point(31, 18);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(127, 18);
            this.lblTitle.TabIndex = 50;
            this.lblTitle.Text = "Approve Charge";
            // 
            // btnReset
            // 
            this.btnReset.Location = new System.Drawing.Point(135, 230);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(96, 27);
            this.btnReset.TabIndex = 45;
            this.btnReset.Text = "&Clear Number";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(357, 230);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(96, 27);
            this.btnCancel.TabIndex = 47;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnApprove
            // 
            this.btnApprove.Enabled = false;
            this.btnApprove.Location = new System.Drawing.Point(255, 230);
            this.btnApprove.Name = "btnApprove";
            this.btnApprove.Size = new System.Drawing.Size(96, 27);
            this.btnApprove.TabIndex = 46;
            this.btnApprove.Text = "&Approve";
            this.btnApprove.UseVisualStyleBackColor = true;
            this.btnApprove.Click += new System.EventHandler(this.btnApprove_Click);
            // 
            // txtAmount
            // 
            this.txtAmount.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtAmount.Location = new System.Drawing.Point(166, 142);
            this.txtAmount.Name = "txtAmount";
            this.txtAmount.Size = new System.Drawing.Size(194, 26);
            this.txtAmount.TabIndex = 44;
            this.txtAmount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtAmount.TextChanged += new System.EventHandler(this.txtAmount_TextChanged);
            this.txtAmount.Validating += new System.ComponentModel.CancelEventHandler(this.txtAmount_Validating);
            // 
            // lblAmount
            // 
            this.lblAmount.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAmount.Location = new System.Drawing.Point(6, 145);
            this.lblAmount.Name = "lblAmount";
            this.lblAmount.Size = new System.Drawing.Size(127, 18);
            this.lblAmount.TabIndex = 49;
            this.lblAmount.Text = "Amount:";
            this.lblAmount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCardNumber
            // 
            this.txtCardNumber.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtCardNumber.Location = new System.Drawing.Point(166, 110);
            this.txtCardNumber.Name = "txtCardNumber";
            this.txtCardNumber.Size = new System.Drawing.Size(194, 26);
            this.txtCardNumber.TabIndex = 43;
            this.txtCardNumber.UseSystemPasswordChar = true;
            this.txtCardNumber.TextChanged += new System.EventHandler(this.txtCardNumber_TextChanged);
            this.txtCardNumber.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.GiftCardForm_KeyPress);
            this.txtCardNumber.Leave += new System.EventHandler(this.txtCardNumber_Leave);
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Label2.Location = new System.Drawing.Point(33, 113);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(100, 18);
            this.Label2.TabIndex = 48;
            this.Label2.Text = "Card Number:";
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.Color.White;
            this.pnlHeader.Controls.Add(this.pictureBox2);
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(494, 52);
            this.pnlHeader.TabIndex = 12;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(344, 0);
            this.pictureBox2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(150, 66);
            this.pictureBox2.TabIndex = 51;
            this.pictureBox2.TabStop = false;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(152)))), ((int)(((byte)(202)))), ((int)(((byte)(60)))));
            this.label1.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(-4, 56);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(499, 10);
            this.label1.TabIndex = 56;
            // 
            // btnViewCardNumber
            // 
            this.btnViewCardNumber.Enabled = false;
            this.btnViewCardNumber.Location = new System.Drawing.Point(366, 110);
            this.btnViewCardNumber.Name = "btnViewCardNumber";
            this.btnViewCardNumber.Size = new System.Drawing.Size(96, 27);
            this.btnViewCardNumber.TabIndex = 57;
            this.btnViewCardNumber.Text = "&View Number";
            this.btnViewCardNumber.UseVisualStyleBackColor = true;
            this.btnViewCardNumber.Visible = false;
            this.btnViewCardNumber.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnViewCardNumber_MouseDown);
            this.btnViewCardNumber.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnViewCardNumber_MouseUp);
            // 
            // Separator1
            // 
            this.Separator1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Separator1.Location = new System.Drawing.Point(36, 94);
            this.Separator1.Name = "Separator1";
            this.Separator1.Size = new System.Drawing.Size(426, 10);
            this.Separator1.TabIndex = 53;
            this.Separator1.Text = "Separator1";
            // 
            // Separator3
            // 
            this.Separator3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Separator3.Location = new System.Drawing.Point(21, 214);
            this.Separator3.Name = "Separator3";
            this.Separator3.Size = new System.Drawing.Size(455, 10);
            this.Separator3.TabIndex = 52;
            this.Separator3.Text = "Separator3";
            // 
            // GiftForm
            // 
            this.AcceptButton = this.btnApprove;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(494, 299);
            this.Controls.Add(this.btnViewCardNumber);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCheckBalance);
            this.Controls.Add(this.cbMultipleCards);
            this.Controls.Add(this.Separator1);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.Separator3);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnApprove);
            this.Controls.Add(this.txtAmount);
            this.Controls.Add(this.lblAmount);
            this.Controls.Add(this.txtCardNumber);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.sbFooter);
            this.Controls.Add(this.pnlHeader);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 325);
            this.Name = "GiftForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "lorlaVel - Gift and Loyalty";
            this.Load += new System.EventHandler(this.GiftCard_Load);
            this.sbFooter.ResumeLayout(false);
            this.sbFooter.PerformLayout();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        internal System.Windows.Forms.Panel pnlHeader;
        internal System.Windows.Forms.StatusStrip sbFooter;
        internal System.Windows.Forms.ToolStripProgressBar progbarStatus;
        internal System.Windows.Forms.ToolStripStatusLabel lblStatus;
        internal System.Windows.Forms.Button btnCheckBalance;
        internal System.Windows.Forms.CheckBox cbMultipleCards;
        internal Line Separator1;
        internal System.Windows.Forms.Label lblDescription;
        internal Line Separator3;
        internal System.Windows.Forms.Label lblTitle;
        internal System.Windows.Forms.Button btnReset;
        internal System.Windows.Forms.Button btnCancel;
        internal System.Windows.Forms.Button btnApprove;
        internal System.Windows.Forms.TextBox txtAmount;
        internal System.Windows.Forms.Label lblAmount;
        internal System.Windows.Forms.TextBox txtCardNumber;
        internal System.Windows.Forms.Label Label2;
        private System.Windows.Forms.Label label1;
        internal System.Windows.Forms.PictureBox pictureBox2;
        internal System.Windows.Forms.Button btnViewCardNumber;
    }
}
