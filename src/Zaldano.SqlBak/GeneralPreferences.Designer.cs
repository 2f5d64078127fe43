namespace Zaldano.SqlBak
{
    partial class GeneralPreferences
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralPreferences));
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chkPortNumber = new System.Windows.Forms.CheckBox();
            this.lblEmail3 = new System.Windows.Forms.Label();
            this.txtPortNumber = new System.Windows.Forms.TextBox();
            this.lblEmail1 = new System.Windows.Forms.Label();
            this.txtMailServer = new System.Windows.Forms.TextBox();
            this.lblEmail2 = new System.Windows.Forms.Label();
            this.txtEmailAddress = new System.Windows.Forms.TextBox();
            this.chkEmailMe = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.nudSuspend = new System.Windows.Forms.NumericUpDown();
            this.lblWait1 = new System.Windows.Forms.Label();
            this.lblSuspend1 = new System.Windows.Forms.Label();
            this.lblRetry1 = new System.Windows.Forms.Label();
            this.lblSuspend2 = new System.Windows.Forms.Label();
            this.chkSuspend = new System.Windows.Forms.CheckBox();
            this.nudRetry = new System.Windows.Forms.NumericUpDown();
            this.lblRetry2 = new System.Windows.Forms.Label();
            this.lblWait2 = new System.Windows.Forms.Label();
            this.nudWait = new System.Windows.Forms.NumericUpDown();
            this.chkWait = new System.Windows.Forms.CheckBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.chkCommandTimeout = new System.Windows.Forms.CheckBox();
            this.nudCommandTimeout = new System.Windows.Forms.NumericUpDown();
            this.btnTestMail = new System.Windows.Forms.Button();
            this.tabPage1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudSuspend)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudRetry)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudWait)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudCommandTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Enabled = false;
            this.btnSave.Location = new System.Drawing.Point(346, 319);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(265, 319);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(401, 275);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Error Handling";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnTestMail);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.chkPortNumber);
            this.groupBox2.Controls.Add(this.lblEmail3);
            this.groupBox2.Controls.Add(this.txtPortNumber);
            this.groupBox2.Controls.Add(this.lblEmail1);
            this.groupBox2.Controls.Add(this.txtMailServer);
            this.groupBox2.Controls.Add(this.lblEmail2);
            this.groupBox2.Controls.Add(this.txtEmailAddress);
            this.groupBox2.Controls.Add(this.chkEmailMe);
            this.groupBox2.Location = new System.Drawing.Point(6, 123);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(389, 129);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Failure Actions";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(82, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(189, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Enter multiple addresses delimited by ';'";
            // 
            // chkPortNumber
            // 
            this.chkPortNumber.AutoSize = true;
            this.chkPortNumber.Location = new System.Drawing.Point(81, 94);
            this.chkPortNumber.Name = "chkPortNumber";
            this.chkPortNumber.Size = new System.Drawing.Size(15, 14);
            this.chkPortNumber.TabIndex = 10;
            this.chkPortNumber.UseVisualStyleBackColor = true;
            this.chkPortNumber.CheckedChanged += new System.EventHandler(this.chkPortNumber_CheckedChanged);
            // 
            // lblEmail3
            // 
            this.lblEmail3.AutoSize = true;
            this.lblEmail3.Location = new System.Drawing.Point(96, 94);
            this.lblEmail3.Name = "lblEmail3";
            this.lblEmail3.Size = new System.Drawing.Size(36, 13);
            this.lblEmail3.TabIndex = 9;
            this.lblEmail3.Text = "Port #";
            // 
            // txtPortNumber
            // 
            this.txtPortNumber.Location = new System.Drawing.Point(138, 91);
            this.txtPortNumber.Name = "txtPortNumber";
            this.txtPortNumber.ReadOnly = true;
            this.txtPortNumber.Size = new System.Drawing.Size(56, 20);
            this.txtPortNumber.TabIndex = 6;
            this.txtPortNumber.TextChanged += new System.EventHandler(this.txtPortNumber_TextChanged);
            // 
            // lblEmail1
            // 
            this.lblEmail1.AutoSize = true;
            this.lblEmail1.Location = new System.Drawing.Point(27, 40);
            this.lblEmail1.Name = "lblEmail1";
            this.lblEmail1.Size = new System.Drawing.Size(49, 13);
            this.lblEmail1.TabIndex = 5;
            this.lblEmail1.Text = "Email me";
            // 
            // txtMailServer
            // 
            this.txtMailServer.Enabled = false;
            this.txtMailServer.Location = new System.Drawing.Point(118, 65);
            this.txtMailServer.Name = "txtMailServer";
            this.txtMailServer.Size = new System.Drawing.Size(153, 20);
            this.txtMailServer.TabIndex = 4;
            this.txtMailServer.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // lblEmail2
            // 
            this.lblEmail2.AutoSize = true;
            this.lblEmail2.Enabled = false;
            this.lblEmail2.Location = new System.Drawing.Point(6, 68);
            this.lblEmail2.Name = "lblEmail2";
            this.lblEmail2.Size = new System.Drawing.Size(103, 13);
            this.lblEmail2.TabIndex = 3;
            this.lblEmail2.Text = "Outgoing mail server";
            // 
            // txtEmailAddress
            // 
            this.txtEmailAddress.Enabled = false;
            this.txtEmailAddress.Location = new System.Drawing.Point(82, 36);
            this.txtEmailAddress.Name = "txtEmailAddress";
            this.txtEmailAddress.Size = new System.Drawing.Size(189, 20);
            this.txtEmailAddress.TabIndex = 2;
            this.txtEmailAddress.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // chkEmailMe
            // 
            this.chkEmailMe.AutoSize = true;
            this.chkEmailMe.Location = new System.Drawing.Point(6, 39);
            this.chkEmailMe.Name = "chkEmailMe";
            this.chkEmailMe.Size = new System.Drawing.Size(15, 14);
            this.chkEmailMe.TabIndex = 1;
            this.chkEmailMe.UseVisualStyleBackColor = true;
            this.chkEmailMe.CheckedChanged += new System.EventHandler(this.chkEmailMe_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.nudSuspend);
            this.groupBox1.Controls.Add(this.lblWait1);
            this.groupBox1.Controls.Add(this.lblSuspend1);
            this.groupBox1.Controls.Add(this.lblRetry1);
            this.groupBox1.Controls.Add(this.lblSuspend2);
            this.groupBox1.Controls.Add(this.chkSuspend);
            this.groupBox1.Controls.Add(this.nudRetry);
            this.groupBox1.Controls.Add(this.lblRetry2);
            this.groupBox1.Controls.Add(this.lblWait2);
            this.groupBox1.Controls.Add(this.nudWait);
            this.groupBox1.Controls.Add(this.chkWait);
            this.groupBox1.Location = new System.Drawing.Point(6, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(389, 111);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Failure Recovery";
            // 
            // nudSuspend
            // 
            this.nudSuspend.Enabled = false;
            this.nudSuspend.Location = new System.Drawing.Point(216, 75);
            this.nudSuspend.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.nudSuspend.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudSuspend.Name = "nudSuspend";
            this.nudSuspend.ReadOnly = true;
            this.nudSuspend.Size = new System.Drawing.Size(46, 20);
            this.nudSuspend.TabIndex = 7;
            this.nudSuspend.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudSuspend.ValueChanged += new System.EventHandler(this.NumericUpDown_ValueChanged);
            // 
            // lblWait1
            // 
            this.lblWait1.AutoSize = true;
            this.lblWait1.Enabled = false;
            this.lblWait1.Location = new System.Drawing.Point(27, 20);
            this.lblWait1.Name = "lblWait1";
            this.lblWait1.Size = new System.Drawing.Size(44, 13);
            this.lblWait1.TabIndex = 3;
            this.lblWait1.Text = "Wait for";
            // 
            // lblSuspend1
            // 
            this.lblSuspend1.AutoSize = true;
            this.lblSuspend1.Enabled = false;
            this.lblSuspend1.Location = new System.Drawing.Point(33, 77);
            this.lblSuspend1.Name = "lblSuspend1";
            this.lblSuspend1.Size = new System.Drawing.Size(182, 13);
            this.lblSuspend1.TabIndex = 2;
            this.lblSuspend1.Text = "Suspend job after failure to complete ";
            // 
            // lblRetry1
            // 
            this.lblRetry1.AutoSize = true;
            this.lblRetry1.Enabled = false;
            this.lblRetry1.Location = new System.Drawing.Point(51, 48);
            this.lblRetry1.Name = "lblRetry1";
            this.lblRetry1.Size = new System.Drawing.Size(76, 13);
            this.lblRetry1.TabIndex = 2;
            this.lblRetry1.Text = "Retry job up to";
            // 
            // lblSuspend2
            // 
            this.lblSuspend2.AutoSize = true;
            this.lblSuspend2.Enabled = false;
            this.lblSuspend2.Location = new System.Drawing.Point(264, 77);
            this.lblSuspend2.Name = "lblSuspend2";
            this.lblSuspend2.Size = new System.Drawing.Size(98, 13);
            this.lblSuspend2.TabIndex = 8;
            this.lblSuspend2.Text = "consecutive time(s)";
            // 
            // chkSuspend
            // 
            this.chkSuspend.AutoSize = true;
            this.chkSuspend.Location = new System.Drawing.Point(6, 76);
            this.chkSuspend.Name = "chkSuspend";
            this.chkSuspend.Size = new System.Drawing.Size(15, 14);
            this.chkSuspend.TabIndex = 6;
            this.chkSuspend.UseVisualStyleBackColor = true;
            this.chkSuspend.CheckedChanged += new System.EventHandler(this.chkSuspend_CheckedChanged);
            // 
            // nudRetry
            // 
            this.nudRetry.Enabled = false;
            this.nudRetry.Location = new System.Drawing.Point(133, 45);
            this.nudRetry.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.nudRetry.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudRetry.Name = "nudRetry";
            this.nudRetry.ReadOnly = true;
            this.nudRetry.Size = new System.Drawing.Size(52, 20);
            this.nudRetry.TabIndex = 4;
            this.nudRetry.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudRetry.ValueChanged += new System.EventHandler(this.NumericUpDown_ValueChanged);
            // 
            // lblRetry2
            // 
            this.lblRetry2.AutoSize = true;
            this.lblRetry2.Enabled = false;
            this.lblRetry2.Location = new System.Drawing.Point(189, 48);
            this.lblRetry2.Name = "lblRetry2";
            this.lblRetry2.Size = new System.Drawing.Size(121, 13);
            this.lblRetry2.TabIndex = 3;
            this.lblRetry2.Text = "time(s)s before giving up";
            // 
            // lblWait2
            // 
            this.lblWait2.AutoSize = true;
            this.lblWait2.Enabled = false;
            this.lblWait2.Location = new System.Drawing.Point(135, 20);
            this.lblWait2.Name = "lblWait2";
            this.lblWait2.Size = new System.Drawing.Size(175, 13);
            this.lblWait2.TabIndex = 2;
            this.lblWait2.Text = "seconds after a failure and try again";
            // 
            // nudWait
            // 
            this.nudWait.Enabled = false;
            this.nudWait.Increment = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudWait.Location = new System.Drawing.Point(76, 18);
            this.nudWait.Maximum = new decimal(new int[] { 120, 0, 0, 0 });
            this.nudWait.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudWait.Name = "nudWait";
            this.nudWait.ReadOnly = true;
            this.nudWait.Size = new System.Drawing.Size(57, 20);
            this.nudWait.TabIndex = 1;
            this.nudWait.Value = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudWait.ValueChanged += new System.EventHandler(this.NumericUpDown_ValueChanged);
            // 
            // chkWait
            // 
            this.chkWait.AutoSize = true;
            this.chkWait.Location = new System.Drawing.Point(6, 19);
            this.chkWait.Name = "chkWait";
            this.chkWait.Size = new System.Drawing.Size(15, 14);
            this.chkWait.TabIndex = 0;
            this.chkWait.UseVisualStyleBackColor = true;
            this.chkWait.CheckedChanged += new System.EventHandler(this.chkWait_CheckedChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(409, 301);
            this.tabControl1.TabIndex = 1;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBox3);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(401, 275);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Job Execution";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.chkCommandTimeout);
            this.groupBox3.Controls.Add(this.nudCommandTimeout);
            this.groupBox3.Location = new System.Drawing.Point(6, 6);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(389, 111);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Behavior";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(30, 44);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(220, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Maximum time allowed for backup completion";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(120, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "seconds";
            // 
            // chkCommandTimeout
            // 
            this.chkCommandTimeout.AutoSize = true;
            this.chkCommandTimeout.Location = new System.Drawing.Point(11, 24);
            this.chkCommandTimeout.Name = "chkCommandTimeout";
            this.chkCommandTimeout.Size = new System.Drawing.Size(141, 17);
            this.chkCommandTimeout.TabIndex = 0;
            this.chkCommandTimeout.Text = "Adjust command timeout";
            this.chkCommandTimeout.UseVisualStyleBackColor = true;
            this.chkCommandTimeout.CheckedChanged += new System.EventHandler(this.chkCommandTimeout_CheckedChanged);
            // 
            // nudCommandTimeout
            // 
            this.nudCommandTimeout.Enabled = false;
            this.nudCommandTimeout.Location = new System.Drawing.Point(33, 60);
            this.nudCommandTimeout.Maximum = new decimal(new int[] { 900, 0, 0, 0 });
            this.nudCommandTimeout.Minimum = new decimal(new int[] { 30, 0, 0, 0 });
            this.nudCommandTimeout.Name = "nudCommandTimeout";
            this.nudCommandTimeout.Size = new System.Drawing.Size(81, 20);
            this.nudCommandTimeout.TabIndex = 1;
            this.nudCommandTimeout.Value = new decimal(new int[] { 30, 0, 0, 0 });
            this.nudCommandTimeout.ValueChanged += new System.EventHandler(this.nudCommandTimeout_ValueChanged);
            this.nudCommandTimeout.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nudCommandTimeout_KeyPress);
            // 
            // btnTestMail
            // 
            this.btnTestMail.Image = global::Zaldano.SqlBak.Properties.Resources.Envelope;
            this.btnTestMail.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnTestMail.Location = new System.Drawing.Point(206, 91);
            this.btnTestMail.Name = "btnTestMail";
            this.btnTestMail.Size = new System.Drawing.Size(65, 23);
            this.btnTestMail.TabIndex = 12;
            this.btnTestMail.Text = "Test";
            this.btnTestMail.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnTestMail.UseVisualStyleBackColor = true;
            this.btnTestMail.Click += new System.EventHandler(this.btnTestMail_Click);
            // 
            // GeneralPreferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(431, 349);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(414, 334);
            this.Name = "GeneralPreferences";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Preferences";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GeneralPreferences_FormClosing);
            this.tabPage1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudSuspend)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudRetry)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudWait)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudCommandTimeout)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label lblEmail1;
        private System.Windows.Forms.TextBox txtMailServer;
        private System.Windows.Forms.Label lblEmail2;
        private System.Windows.Forms.TextBox txtEmailAddress;
        private System.Windows.Forms.CheckBox chkEmailMe;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.NumericUpDown nudSuspend;
        private System.Windows.Forms.Label lblWait1;
        private System.Windows.Forms.Label lblSuspend1;
        private System.Windows.Forms.Label lblRetry1;
        private System.Windows.Forms.Label lblSuspend2;
        private System.Windows.Forms.CheckBox chkSuspend;
        private System.Windows.Forms.NumericUpDown nudRetry;
        private System.Windows.Forms.Label lblRetry2;
        private System.Windows.Forms.Label lblWait2;
        private System.Windows.Forms.NumericUpDown nudWait;
        private System.Windows.Forms.CheckBox chkWait;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.NumericUpDown nudCommandTimeout;
        private System.Windows.Forms.CheckBox chkCommandTimeout;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label lblEmail3;
        private System.Windows.Forms.TextBox txtPortNumber;
        private System.Windows.Forms.CheckBox chkPortNumber;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnTestMail;
    }
}
