namespace ralraRix
{
    partial class frmConfiguration
    {
        private System.ComponentModel.IContainer components = null;

        internal System.Windows.Forms.Label lblTitle;
        internal System.Windows.Forms.TableLayoutPanel settingsPanel;
        internal System.Windows.Forms.Label lblTests;
        internal System.Windows.Forms.Button provisionButton;
        internal System.Windows.Forms.Button testCloudButton;
        internal System.Windows.Forms.Button testDatabaseButton;
        internal System.Windows.Forms.Button saveButton;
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
            this.settingsPanel = new System.Windows.Forms.TableLayoutPanel();
            this.lblTests = new System.Windows.Forms.Label();
            this.provisionButton = new System.Windows.Forms.Button();
            this.testCloudButton = new System.Windows.Forms.Button();
            this.testDatabaseButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Location = new System.Drawing.Point(16, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(400, 20);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "lorlaVel Master Settings";
            // 
            // settingsPanel
            // 
            this.settingsPanel.AutoScroll = true;
            this.settingsPanel.ColumnCount = 2;
            this.settingsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.settingsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.settingsPanel.Location = new System.Drawing.Point(16, 40);
            this.settingsPanel.Name = "settingsPanel";
            this.settingsPanel.Size = new System.Drawing.Size(568, 400);
            this.settingsPanel.TabIndex = 1;
            // 
            // lblTests
            // 
            this.lblTests.Location = new System.Drawing.Point(16, 448);
            this.lblTests.Name = "lblTests";
            this.lblTests.Size = new System.Drawing.Size(568, 20);
            this.lblTests.TabIndex = 2;
            // 
            // provisionButton
            // 
            this.provisionButton.Location = new System.Drawing.Point(16, 476);
            this.provisionButton.Name = "provisionButton";
            this.provisionButton.Size = new System.Drawing.Size(107, 32);
            this.provisionButton.TabIndex = 3;
            this.provisionButton.Text = "&Provision...";
            this.provisionButton.UseVisualStyleBackColor = true;
            this.provisionButton.Click += new System.EventHandler(this.ProvisionButton_Click);
            // 
            // testCloudButton
            // 
            this.testCloudButton.Location = new System.Drawing.Point(131, 476);
            this.testCloudButton.Name = "testCloudButton";
            this.testCloudButton.Size = new System.Drawing.Size(107, 32);
            this.testCloudButton.TabIndex = 4;
            this.testCloudButton.Text = "Test &lorlaVel";
            this.testCloudButton.UseVisualStyleBackColor = true;
            this.testCloudButton.Click += new System.EventHandler(this.TestCloudButton_Click);
            // 
            // testDatabaseButton
            // 
            this.testDatabaseButton.Location = new System.Drawing.Point(246, 476);
            this.testDatabaseButton.Name = "testDatabaseButton";
            this.testDatabaseButton.Size = new System.Drawing.Size(107, 32);
            this.testDatabaseButton.TabIndex = 5;
            this.testDatabaseButton.Text = "Test &Database";
            this.testDatabaseButton.UseVisualStyleBackColor = true;
            this.testDatabaseButton.Click += new System.EventHandler(this.TestDatabaseButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(362, 476);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(107, 32);
            this.saveButton.TabIndex = 6;
            this.saveButton.Text = "&Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(477, 476);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(107, 32);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // frmConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(600, 522);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.settingsPanel);
            this.Controls.Add(this.lblTests);
            this.Controls.Add(this.provisionButton);
            this.Controls.Add(this.testCloudButton);
            this.Controls.Add(this.testDatabaseButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.cancelButton);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConfiguration";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "lorlaVel Counterpoint Connector";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
