using System.ComponentModel;

namespace ralraRix
{
    partial class ProvisionForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.generateButton = new System.Windows.Forms.Button();
            this.deviceCodeLabel = new System.Windows.Forms.Label();
            this.deviceCodeTextBox = new System.Windows.Forms.TextBox();
            this.deviceNameTextBox = new System.Windows.Forms.TextBox();
            this.deviceNameLabel = new System.Windows.Forms.Label();
            this.storeCodeTextBox = new System.Windows.Forms.TextBox();
            this.storeCodeLabel = new System.Windows.Forms.Label();
            this.storeNameTextBox = new System.Windows.Forms.TextBox();
            this.storeNameLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.connectorKeyLabel = new System.Windows.Forms.Label();
            this.connectorKeyTextBox = new System.Windows.Forms.TextBox();
            this.domainTextBox = new System.Windows.Forms.TextBox();
            this.domainLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // generateButton
            // 
            this.generateButton.Enabled = false;
            this.generateButton.Location = new System.Drawing.Point(303, 10);
            this.generateButton.Name = "generateButton";
            this.generateButton.Size = new System.Drawing.Size(78, 21);
            this.generateButton.TabIndex = 12;
            this.generateButton.Text = "Generate...";
            this.generateButton.UseVisualStyleBackColor = true;
            this.generateButton.Click += new System.EventHandler(this.GenerateButton_Click);
            // 
            // deviceCodeLabel
            // 
            this.deviceCodeLabel.AutoSize = true;
            this.deviceCodeLabel.Location = new System.Drawing.Point(15, 39);
            this.deviceCodeLabel.Name = "deviceCodeLabel";
            this.deviceCodeLabel.Size = new System.Drawing.Size(69, 13);
            this.deviceCodeLabel.TabIndex = 2;
            this.deviceCodeLabel.Text = "Device Code";
            // 
            // deviceCodeTextBox
            // 
            this.deviceCodeTextBox.Location = new System.Drawing.Point(96, 36);
            this.deviceCodeTextBox.Name = "deviceCodeTextBox";
            this.deviceCodeTextBox.Size = new System.Drawing.Size(193, 20);
            this.deviceCodeTextBox.TabIndex = 3;
            this.deviceCodeTextBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            this.deviceCodeTextBox.Enter += new System.EventHandler(this.TextBox_Enter);
            // 
            // deviceNameTextBox
            // 
            this.deviceNameTextBox.Location = new System.Drawing.Point(96, 63);
            this.deviceNameTextBox.Name = "deviceNameTextBox";
            this.deviceNameTextBox.Size = new System.Drawing.Size(193, 20);
            this.deviceNameTextBox.TabIndex = 5;
            this.deviceNameTextBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            this.deviceNameTextBox.Enter += new System.EventHandler(this.TextBox_Enter);
            // 
            // deviceNameLabel
            // 
            this.deviceNameLabel.AutoSize = true;
            this.deviceNameLabel.Location = new System.Drawing.Point(15, 66);
            this.deviceNameLabel.Name = "deviceNameLabel";
            this.deviceNameLabel.Size = new System.Drawing.Size(72, 13);
            this.deviceNameLabel.TabIndex = 4;
            this.deviceNameLabel.Text = "Device Name";
            // 
            // storeCodeTextBox
            // 
            this.storeCodeTextBox.Location = new System.Drawing.Point(96, 92);
            this.storeCodeTextBox.Name = "storeCodeTextBox";
            this.storeCodeTextBox.Size = new System.Drawing.Size(193, 20);
            this.storeCodeTextBox.TabIndex = 7;
            this.storeCodeTextBox.Enter += new System.EventHandler(this.TextBox_Enter);
            this.storeCodeTextBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // storeCodeLabel
            // 
            this.storeCodeLabel.AutoSize = true;
            this.storeCodeLabel.Location = new System.Drawing.Point(15, 94);
            this.storeCodeLabel.Name = "storeCodeLabel";
            this.storeCodeLabel.Size = new System.Drawing.Size(60, 13);
            this.storeCodeLabel.TabIndex = 6;
            this.storeCodeLabel.Text = "Store Code";
            // 
            // storeNameTextBox
            // 
            this.storeNameTextBox.Location = new System.Drawing.Point(96, 120);
            this.storeNameTextBox.Name = "storeNameTextBox";
            this.storeNameTextBox.Size = new System.Drawing.Size(193, 20);
            this.storeNameTextBox.TabIndex = 9;
            this.storeNameTextBox.Enter += new System.EventHandler(this.TextBox_Enter);
            this.storeNameTextBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // storeNameLabel
            // 
            this.storeNameLabel.AutoSize = true;
            this.storeNameLabel.Location = new System.Drawing.Point(15, 123);
            this.storeNameLabel.Name = "storeNameLabel";
            this.storeNameLabel.Size = new System.Drawing.Size(63, 13);
            this.storeNameLabel.TabIndex = 8;
            this.storeNameLabel.Text = "Store Name";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(303, 36);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(78, 20);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // connectorKeyLabel
            // 
            this.connectorKeyLabel.AutoSize = true;
            this.connectorKeyLabel.Location = new System.Drawing.Point(14, 155);
            this.connectorKeyLabel.Name = "connectorKeyLabel";
            this.connectorKeyLabel.Size = new System.Drawing.Size(77, 13);
            this.connectorKeyLabel.TabIndex = 10;
            this.connectorKeyLabel.Text = "Connector Key";
            // 
            // connectorKeyTextBox
            // 
            this.connectorKeyTextBox.Location = new System.Drawing.Point(95, 152);
            this.connectorKeyTextBox.Name = "connectorKeyTextBox";
            this.connectorKeyTextBox.Size = new System.Drawing.Size(192, 20);
            this.connectorKeyTextBox.TabIndex = 11;
            this.connectorKeyTextBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            this.connectorKeyTextBox.Enter += new System.EventHandler(this.TextBox_Enter);
            // 
            // domainTextBox
            // 
            this.domainTextBox.Location = new System.Drawing.Point(95, 10);
            this.domainTextBox.Name = "domainTextBox";
            this.domainTextBox.ReadOnly = true;
            this.domainTextBox.Size = new System.Drawing.Size(193, 20);
            this.domainTextBox.TabIndex = 1;
            // 
            // domainLabel
            // 
            this.domainLabel.AutoSize = true;
            this.domainLabel.Location = new System.Drawing.Point(14, 13);
            this.domainLabel.Name = "domainLabel";
            this.domainLabel.Size = new System.Drawing.Size(59, 13);
            this.domainLabel.TabIndex = 0;
            this.domainLabel.Text = "Domain Url";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(231, 178);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(150, 13);
            this.label1.TabIndex = 14;
            this.label1.Text = "Codes must be case sensitive.";
            // 
            // ProvisionForm
            // 
            this.AcceptButton = this.generateButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(392, 200);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.domainTextBox);
            this.Controls.Add(this.domainLabel);
            this.Controls.Add(this.connectorKeyTextBox);
            this.Controls.Add(this.connectorKeyLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.storeNameTextBox);
            this.Controls.Add(this.storeNameLabel);
            this.Controls.Add(this.storeCodeTextBox);
            this.Controls.Add(this.storeCodeLabel);
            this.Controls.Add(this.deviceNameTextBox);
            this.Controls.Add(this.deviceNameLabel);
            this.Controls.Add(this.deviceCodeTextBox);
            this.Controls.Add(this.deviceCodeLabel);
            this.Controls.Add(this.generateButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ProvisionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Provision Key";
            this.Load += new System.EventHandler(this.ProvisionForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button generateButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label storeNameLabel;
        private System.Windows.Forms.Label storeCodeLabel;
        private System.Windows.Forms.TextBox storeCodeTextBox;
        private System.Windows.Forms.Label deviceNameLabel;
        private System.Windows.Forms.TextBox deviceNameTextBox;
        private System.Windows.Forms.TextBox deviceCodeTextBox;
        private System.Windows.Forms.Label deviceCodeLabel;
        private System.Windows.Forms.TextBox storeNameTextBox;
        private System.Windows.Forms.Label connectorKeyLabel;
        private System.Windows.Forms.TextBox connectorKeyTextBox;
        private System.Windows.Forms.TextBox domainTextBox;
        private System.Windows.Forms.Label domainLabel;
        private System.Windows.Forms.Label label1;
    }
}
