/*
 * Edits or creates one BackupJob in a modal dialog. The constructor fills the text boxes, the
 * Active box and the schedule control from the given job, or uses defaults when the job is null.
 * OK first checks the typed values, then copies them into the job inside BeginUpdate/EndUpdate. A
 * new job enters BackupJobCollection.Instance only after that, so a cancelled or rejected new job
 * leaves no trace. Through ICloseImmediately, MainForm can close an open form when the backing
 * file is reloaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zaldano.Core.Cryptography;
using Zaldano.SqlBak.Support;

namespace Zaldano.SqlBak
{
    /// <summary>
    /// Edits a job, or makes a new one when given none.
    /// </summary>
    public class JobForm : Form, ICloseImmediately
    {
        private BackupJob _job;
        private TextBox txtName = new TextBox();
        private TextBox txtConnectionString = new TextBox();
        private TextBox txtSaveTo = new TextBox();
        private CheckBox chkActive = new CheckBox();
        /// <summary>
        /// Holds the schedule as a configuration string plus start and end date strings; OK reads
        /// all three back into the job.
        /// </summary>
        private NortanexScheduler scheduler = new NortanexScheduler();

        public JobForm(BackupJob job)
        {
            _job = job;
            Text = job == null ? "New job" : "Job " + job.JobName;
            ClientSize = new Size(560, 560);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            AddField("Name", txtName, 10);
            AddField("Connection string", txtConnectionString, 40);
            AddField("Save to folder", txtSaveTo, 70);
            chkActive.Text = "Active";
            chkActive.Location = new Point(140, 100);
            Controls.Add(chkActive);
            scheduler.Location = new Point(10, 125);
            Controls.Add(scheduler);

            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.Location = new Point(380, 525);
            btnOk.Click += new EventHandler(btnOk_Click);
            Controls.Add(btnOk);
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.Location = new Point(470, 525);
            // Cancel ends the dialog through DialogResult alone and never touches the job.
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(btnCancel);
            AcceptButton = btnOk;
            CancelButton = btnCancel;

            if (job != null)
            {
                txtName.Text = job.JobName;
                txtConnectionString.Text = job.SqlServer == null ? string.Empty : job.SqlServer.ConnectionString;
                txtSaveTo.Text = job.SaveToPath;
                chkActive.Checked = job.JobActive;
                // A job with no schedule gets an empty configuration string, which MainForm lists
                // as "Manual".
                scheduler.ConfigurationString = job.JobConfiguration ?? string.Empty;
                scheduler.DurationStartStr = job.StartDateString;
                scheduler.DurationEndStr = job.EndDateString;
            }
            else
            {
                // New jobs start active with an empty schedule.
                chkActive.Checked = true;
                scheduler.ConfigurationString = string.Empty;
            }
        }

        private void AddField(string caption, TextBox box, int top)
        {
            Label label = new Label();
            label.Text = caption;
            label.Location = new Point(10, top + 3);
            label.AutoSize = true;
            box.Location = new Point(140, top);
            box.Width = 400;
            Controls.Add(label);
            Controls.Add(box);
        }

        /// <summary>
        /// Checks the schedule and the connection before anything of the job changes; the
        /// connection string is stored encrypted.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // For a new job this object is not in any collection yet; if a check below fails it is
            // simply dropped.
            BackupJob job = _job ?? new BackupJob();
            string error;
            try
            {
                // The instance is built only to see whether it throws ArgumentException. Any other
                // exception type is not caught here.
                new SqlServer(txtConnectionString.Text);
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The plain connection string is checked, before it is encrypted below.
            if (!job.IsProposedJobValid(scheduler.ConfigurationString, txtConnectionString.Text, out error))
            {
                MessageBox.Show(this, error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The finally pairs every BeginUpdate with an EndUpdate, even when encryption or a
            // setter throws partway through.
            job.BeginUpdate();
            try
            {
                job.JobName = txtName.Text;
                job.ConnectionString = CryptoServer.GetEncryptionWrapper(EncryptionAlgorithm.Rijndael).Encrypt(txtConnectionString.Text);
                job.SaveToPath = txtSaveTo.Text;
                job.StartDateString = scheduler.DurationStartStr;
                job.EndDateString = scheduler.DurationEndStr;
                job.JobActive = chkActive.Checked;
                job.JobConfiguration = scheduler.ConfigurationString;
            }
            finally
            {
                job.EndUpdate();
            }
            // Only a new job is added, because an edited job already belongs to the collection.
            if (_job == null)
                BackupJobCollection.Instance.Add(job);
            // Setting DialogResult closes the form, which was opened with ShowDialog.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// MainForm calls this when the jobs file is reloaded and this form's job is no longer
        /// current.
        /// </summary>
        public void CloseImmediately()
        {
            Close();
        }
    }
}
