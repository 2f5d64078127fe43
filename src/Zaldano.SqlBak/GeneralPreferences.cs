/*
 * Edits the retry, suspend, failure-email and SQL command-timeout settings held in
 * Preferences.Instance. The constructor copies the current values into the controls through
 * BindValues. Each edit handler then marks the dialog dirty, which enables Save. SaveSettings
 * writes every value back between BeginUpdate and EndUpdate and clears the flag, and closing while
 * dirty asks whether to save first. CloseImmediately skips that prompt, and the Test button sends
 * mail using the values currently typed, whether saved or not.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Zaldano.Core.Cryptography;
using ZALDANO;

namespace Zaldano.SqlBak
{
    public partial class GeneralPreferences : Form, ICloseImmediately
    {
        /// <summary>
        /// Mirrors btnSave.Enabled and is only written through DataIsDirty, so the two never drift
        /// apart; FormClosing reads it to decide whether to prompt.
        /// </summary>
        bool _dataDirty;

        public GeneralPreferences()
        {
            InitializeComponent();
            ((Bitmap)btnTestMail.Image).MakeTransparent(Color.Magenta);
            // Must run after InitializeComponent, because it assigns values to the controls that
            // method creates.
            BindValues();
        }

        #region Bind/Save Values

        /// <summary>
        /// Setting the controls fires their changed handlers. Those handlers enable the dependent
        /// rows but also mark the dialog dirty, which is why the flag is reset at the end.
        /// </summary>
        private void BindValues()
        {
            try
            {
                // NumericUpDown throws if a stored value lies outside its range: wait 5–120
                // seconds, retries 1–10, suspend 1–20 and timeout 30–900. The finally block still
                // clears the flag before the exception leaves the constructor.
                nudWait.Value = Preferences.Instance.SecondsBetweenRetries;
                nudRetry.Value = Preferences.Instance.MaxRetries;
                nudSuspend.Value = Preferences.Instance.MaxFailuresForSuspend;
                txtEmailAddress.Text = Preferences.Instance.EmailAddress;
                txtMailServer.Text = Preferences.Instance.OutgoingMailServer;
                chkWait.Checked = Preferences.Instance.AllowRetryOnFailure;
                chkSuspend.Checked = Preferences.Instance.AllowTemporySuspend;
                chkEmailMe.Checked = Preferences.Instance.AllowEmailOnFailure;
                chkCommandTimeout.Checked = Preferences.Instance.UseSpecifiedTimeout;
                nudCommandTimeout.Value = Preferences.Instance.SqlCommandTimeout;
                txtPortNumber.Text = Preferences.Instance.SmtpPort.ToString();
            }
            finally
            {
                // Leaves a freshly loaded dialog clean, with Save disabled, even though every
                // assignment above raised a change event.
                DataIsDirty = false;
            }
        }

        private void SaveSettings()
        {
            try
            {
                // EndUpdate sits in the finally block, so it is paired with this call even when
                // the port check returns early.
                Preferences.Instance.BeginUpdate();
                int tempPortNumber = Preferences.Instance.SmtpPort;
                // The port is checked before any property is written, so a bad value leaves
                // Preferences untouched. Empty text also fails the parse.
                if (!Int32.TryParse(txtPortNumber.Text, out tempPortNumber))
                {
                    MessageBox.Show(this, "Please enter a valid integer value for the Outgoing Mail Server port number", "Alert", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    txtPortNumber.Focus();
                    return;
                }
                txtEmailAddress.Text = txtEmailAddress.Text.Replace(",", ";");
                Preferences.Instance.EmailAddress = txtEmailAddress.Text;
                Preferences.Instance.OutgoingMailServer = txtMailServer.Text;
                Preferences.Instance.AllowEmailOnFailure = chkEmailMe.Checked;
                Preferences.Instance.SmtpPort = tempPortNumber;
                Preferences.Instance.AllowRetryOnFailure = chkWait.Checked;
                Preferences.Instance.AllowTemporySuspend = chkSuspend.Checked;
                Preferences.Instance.MaxRetries = Convert.ToInt32(nudRetry.Value);
                Preferences.Instance.MaxFailuresForSuspend = Convert.ToInt32(nudSuspend.Value);
                Preferences.Instance.SecondsBetweenRetries = Convert.ToInt32(nudWait.Value);
                Preferences.Instance.UseSpecifiedTimeout = chkCommandTimeout.Checked;
                Preferences.Instance.SqlCommandTimeout = Convert.ToInt32(nudCommandTimeout.Value);
                // A bad port returns above and leaves the edits unsaved and the dialog dirty.
                DataIsDirty = false;
            }
            finally
            {
                Preferences.Instance.EndUpdate();
            }
        }

        /// <summary>
        /// Write-only; keeps the backing field and the Save button's enabled state the same.
        /// </summary>
        bool DataIsDirty
        {
            set
            {
                btnSave.Enabled = _dataDirty = value;
            }
        }

        #endregion

        private void chkWait_CheckedChanged(object sender, EventArgs e)
        {
            // One checkbox governs both the wait row and the retry row. Only the controls' enabled
            // state changes, and the stored values stay as they are.
            nudWait.Enabled = lblWait1.Enabled = lblWait2.Enabled =
                nudRetry.Enabled = lblRetry1.Enabled = lblRetry2.Enabled = chkWait.Checked;
            DataIsDirty = true;
        }

        private void chkSuspend_CheckedChanged(object sender, EventArgs e)
        {
            nudSuspend.Enabled = lblSuspend1.Enabled = lblSuspend2.Enabled = chkSuspend.Checked;
            DataIsDirty = true;
        }

        private void chkEmailMe_CheckedChanged(object sender, EventArgs e)
        {
            // lblEmail1 is not part of this chain, so it stays enabled whatever the checkbox
            // state.
            lblEmail2.Enabled = txtEmailAddress.Enabled = txtMailServer.Enabled = chkEmailMe.Checked;
            DataIsDirty = true;
        }

        private void NumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            DataIsDirty = true;
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            DataIsDirty = true;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void GeneralPreferences_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel keeps the dialog open. No lets it close without saving. Yes saves and closes,
            // unless the save failed.
            if (_dataDirty)
            {
                // Close() from the Close button also reaches this point, because btnCancel_Click
                // calls it.
                DialogResult r = MessageBox.Show(this, "Settings have changed.\nDo you want to save your changes?", "Confirm", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information);

                if (r == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                if (r == DialogResult.Yes)
                {
                    SaveSettings();
                    // SaveSettings leaves the flag true only when the port fails to parse, so
                    // closing is cancelled and the user can correct it.
                    e.Cancel = _dataDirty;
                }
            }
        }

        private void chkCommandTimeout_CheckedChanged(object sender, EventArgs e)
        {
            DataIsDirty = true;
            nudCommandTimeout.Enabled = chkCommandTimeout.Checked;
        }

        private void nudCommandTimeout_ValueChanged(object sender, EventArgs e)
        {
            DataIsDirty = true;
        }

        private void chkPortNumber_CheckedChanged(object sender, EventArgs e)
        {
            // Only unlocks the port box. It does not mark the dialog dirty, and its state is
            // neither loaded nor saved, while SaveSettings stores the port either way.
            txtPortNumber.ReadOnly = !chkPortNumber.Checked;
        }

        private void txtPortNumber_TextChanged(object sender, EventArgs e)
        {
            DataIsDirty = true;
        }

        private void nudCommandTimeout_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        private void btnTestMail_Click(object sender, EventArgs e)
        {
            try
            {
                // When checked, the typed port is used; otherwise the overload without a port is
                // called.
                if (chkPortNumber.Checked)
                {
                    int portNumber = 0;
                    if (string.IsNullOrEmpty(txtPortNumber.Text))
                    {
                        MessageBox.Show(this, "Port number must be specified if the checkbox is checked", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    if (!Int32.TryParse(txtPortNumber.Text, out portNumber))
                    {
                        MessageBox.Show(this, "Couldn't parse port number to valid integer; please correct", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    Emailer.SendEmail(
                        txtMailServer.Text,
                        portNumber,
                        "Test message from SqlBak; if you are reading this, the test has succeeded",
                        "Test message",
                        txtEmailAddress.Text);
                }
                else
                {
                    Emailer.SendEmail(
                        txtMailServer.Text,
                        "Test message from SqlBak; if you are reading this, the test has succeeded",
                        "Test message",
                        txtEmailAddress.Text);
                }
            }
            catch (Exception x)
            {
                // Any failure, including one thrown by Emailer, shows the same generic warning;
                // the details go only to the log.
                MessageBox.Show(this, "The test did not succeed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Logger.Log(x);
            }
        }

        public void CloseImmediately()
        {
            // Removing the handler drops the save prompt, so unsaved edits are discarded on this
            // close.
            this.FormClosing -= new FormClosingEventHandler(this.GeneralPreferences_FormClosing);
            Close();
        }
    }
}
