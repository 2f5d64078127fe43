/*
 * Main window that lists the jobs of the current BackupJobCollection and opens dialogs to add,
 * edit and delete jobs, run a job at once, or set preferences. Collection events arrive on worker
 * threads and are passed to the window thread with BeginInvoke. Each handler then redraws the
 * whole list from the collection. The most recent event of each job is kept in a dictionary keyed
 * by the job object and shown in the last column. When the persistence layer reloads its file, the
 * form closes dialogs that edit old objects, moves its subscriptions to the new collection and
 * forgets the old events. A close that is not cancelled ends with a final flush.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Zaldano.SqlBak
{
    /// <summary>
    /// Lists the jobs of BackupJobCollection.Instance and opens the job and preferences windows.
    /// </summary>
    public class MainForm : Form
    {
        private ListView lvJobs = new ListView();
        private BackupJobCollection _jobs;
        // The last event of each job: running, succeeded, or failed with its error.
        private Dictionary<BackupJob, string> _lastEvents = new Dictionary<BackupJob, string>();

        public MainForm()
        {
            Text = "SqlBak";
            ClientSize = new Size(900, 400);

            lvJobs.Dock = DockStyle.Fill;
            lvJobs.View = View.Details;
            lvJobs.FullRowSelect = true;
            lvJobs.MultiSelect = false;
            lvJobs.HideSelection = false;
            // The order of these seven columns must match the order of the string array built in
            // RefreshList.
            foreach (string column in new string[] { "Name", "Active", "Schedule", "Last successful run", "Failures", "Suspended", "Last event" })
                lvJobs.Columns.Add(column, 120);
            // Double-click uses the edit handler, which ignores its arguments.
            lvJobs.DoubleClick += new EventHandler(btnEdit_Click);

            FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
            pnlButtons.Dock = DockStyle.Top;
            pnlButtons.AutoSize = true;
            AddButton(pnlButtons, "&New", btnNew_Click);
            AddButton(pnlButtons, "&Edit", btnEdit_Click);
            AddButton(pnlButtons, "&Delete", btnDelete_Click);
            AddButton(pnlButtons, "&Run now", btnRunNow_Click);
            AddButton(pnlButtons, "&Preferences", btnPreferences_Click);

            // WinForms docks controls in reverse z-order, so the panel added second is laid out
            // first and takes the top. The list then fills what is left.
            Controls.Add(lvJobs);
            Controls.Add(pnlButtons);

            XmlPersistence.Instance.ExternalSystemUpdate += new EventHandler(XmlPersistence_ExternalSystemUpdate);
            FollowJobs();
        }

        private static void AddButton(Control parent, string text, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            button.Click += click;
            parent.Controls.Add(button);
        }

        /// <summary>
        /// Tag holds the BackupJob that RefreshList stored on the row; the value is null when no
        /// row is selected.
        /// </summary>
        private BackupJob SelectedJob
        {
            get { return lvJobs.SelectedItems.Count == 0 ? null : (BackupJob)lvJobs.SelectedItems[0].Tag; }
        }

        /// <summary>
        /// Subscribes to the current collection, which the persistence layer replaces on a reload.
        /// </summary>
        private void FollowJobs()
        {
            // The instance is kept in _jobs so that the same object can be unsubscribed later,
            // after Instance points to a new collection.
            _jobs = BackupJobCollection.Instance;
            _jobs.ListChanged += new BackupJobCollection.ListChangedEvent(Jobs_ListChanged);
            _jobs.JobRunning += new JobRunningEvent(Jobs_JobRunning);
            _jobs.JobSuccess += new JobSuccessEvent(Jobs_JobSuccess);
            _jobs.JobFailure += new JobFailureEvent(Jobs_JobFailure);
            RefreshList();
        }

        private void RefreshList()
        {
            // Clearing the items loses the selection, so the job is remembered here and selected
            // again by reference further down. A job that has been removed simply matches no row.
            BackupJob selected = SelectedJob;
            lvJobs.BeginUpdate();
            lvJobs.Items.Clear();
            foreach (BackupJob job in _jobs)
            {
                string lastEvent;
                // A job with no event yet leaves lastEvent null, which shows as an empty cell.
                _lastEvents.TryGetValue(job, out lastEvent);
                ListViewItem item = new ListViewItem(new string[] {
                    job.JobName,
                    job.JobActive ? "Yes" : "No",
                    string.IsNullOrEmpty(job.JobConfiguration) ? "Manual" : job.JobConfiguration,
                    job.LastSuccessfulRunString,
                    job.CurrentJobFailures.ToString(),
                    job.SuspendedDueToError ? "Yes" : "No",
                    lastEvent ?? string.Empty });
                item.Tag = job;
                item.Selected = job == selected;
                lvJobs.Items.Add(item);
            }
            lvJobs.EndUpdate();
        }

        /// <summary>
        /// Job events come on worker threads; the list is changed on the window's thread.
        /// </summary>
        private void OnWindowThread(MethodInvoker action)
        {
            // BeginInvoke needs a window handle. Events before the handle exists, or after
            // disposal, are dropped. The call does not wait, so the worker thread is never blocked
            // by the window.
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke(action);
        }

        private void SetLastEvent(BackupJob job, string lastEvent)
        {
            OnWindowThread(delegate
            {
                // The dictionary is read and written only on the window thread, so it needs no
                // lock.
                _lastEvents[job] = lastEvent;
                RefreshList();
            });
        }

        #region Event Handlers

        private void Jobs_ListChanged(object sender)
        {
            OnWindowThread(RefreshList);
        }

        private void Jobs_JobRunning(BackupJob sender)
        {
            SetLastEvent(sender, "Running");
        }

        private void Jobs_JobSuccess(BackupJob sender)
        {
            SetLastEvent(sender, "Succeeded");
        }

        private void Jobs_JobFailure(BackupJob sender, JobFailedEventArgs e)
        {
            string error = e.Error == null ? string.Empty : e.Error.Message;
            // CR and LF are removed so that a message of several lines fits in one cell. For
            // example, "Timeout\r\nRetry" becomes "Failed: Timeout Retry".
            SetLastEvent(sender, "Failed: " + string.Join(" ", error.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)));
        }

        /// <summary>
        /// The file was reloaded: the jobs and preferences are new objects, so the windows that
        /// edit the old ones close.
        /// </summary>
        private void XmlPersistence_ExternalSystemUpdate(object sender, EventArgs e)
        {
            OnWindowThread(delegate
            {
                // The windows are collected first because closing a form changes
                // Application.OpenForms, which cannot be changed while it is being enumerated.
                List<ICloseImmediately> windows = new List<ICloseImmediately>();
                foreach (Form form in Application.OpenForms)
                    if (form is ICloseImmediately)
                        windows.Add((ICloseImmediately)form);
                foreach (ICloseImmediately window in windows)
                    window.CloseImmediately();

                // Removing a new delegate works because delegates are equal when their target and
                // method are equal. The old collection is still in _jobs at this point.
                _jobs.ListChanged -= new BackupJobCollection.ListChangedEvent(Jobs_ListChanged);
                _jobs.JobRunning -= new JobRunningEvent(Jobs_JobRunning);
                _jobs.JobSuccess -= new JobSuccessEvent(Jobs_JobSuccess);
                _jobs.JobFailure -= new JobFailureEvent(Jobs_JobFailure);
                // The keys are jobs of the old collection, which would never match the new
                // objects.
                _lastEvents.Clear();
                FollowJobs();
            });
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            // The list is not refreshed here; new or changed jobs reach it only through the
            // collection's events.
            using (JobForm form = new JobForm(null))
                form.ShowDialog(this);
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            BackupJob job = SelectedJob;
            if (job == null)
                return;
            using (JobForm form = new JobForm(job))
                form.ShowDialog(this);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            BackupJob job = SelectedJob;
            if (job == null)
                return;
            // Only a Yes answer removes the job. The redraw follows from ListChanged.
            if (MessageBox.Show(this, string.Format("Delete the job '{0}'?", job.JobName), "Confirm",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                _jobs.Remove(job);
        }

        private void btnRunNow_Click(object sender, EventArgs e)
        {
            BackupJob job = SelectedJob;
            if (job != null)
                ThreadPool.QueueUserWorkItem(delegate { job.RunManual(); });
        }

        private void btnPreferences_Click(object sender, EventArgs e)
        {
            using (GeneralPreferences form = new GeneralPreferences())
                form.ShowDialog(this);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call raises FormClosing, where a handler may set Cancel; the flush runs
            // only when the form really closes.
            base.OnFormClosing(e);
            if (!e.Cancel)
                XmlPersistence.Instance.FinalFlush();
        }

        #endregion
    }
}
