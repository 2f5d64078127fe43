/*
 * Runs one scheduled SQL Server database backup and keeps its settings. Properties tagged with
 * PersistenceKey hold the settings; FromXml and ToXml persist them, and a static reflection map
 * turns each key into accessor and mutator delegates. A ScheduleTimer built from JobConfiguration
 * calls ScheduleTimer_Elapsed. That method checks the date range, suspension, pause and JobActive,
 * then calls Run, which runs RunSqlBak on a worker thread, waits for it, and reaps old .bak files
 * on success. RunSqlBak issues BACKUP DATABASE with retries, updates the failure count, suspends
 * after too many failures and raises events that also log and email.
 */
using System;
using System.Xml;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using Zaldano.Core.Scheduler;
using Zaldano.Core.Cryptography;
using ZALDANO;
using EventLog = ZALDANO.EventLog;

namespace Zaldano.SqlBak
{
    /// <summary>
    /// Represents a specific complete database job
    /// </summary>
    public class BackupJob : INotifyPropertyChanged, IBackupJobEvents, IDisposable
    {
        /// <summary>
        /// Written as the job element's Guid attribute by ToXml and read back by FromXml; the
        /// parameterless constructor makes a fresh one.
        /// </summary>
        private string _guid;
        /// <summary>
        /// While true, OnPropertyChanged raises nothing. The parameterless constructor leaves it
        /// true and the guid constructor sets it false.
        /// </summary>
        private bool _isNew = true;
        /// <summary>
        /// Set by FromXml while it assigns properties, so loading raises no PropertyChanged;
        /// setters still reschedule.
        /// </summary>
        private bool _loading = false;
        /// <summary>
        /// True while RunSqlBak executes, muting the failure-count and last-success notifications
        /// made during a run.
        /// </summary>
        private bool _isRunning = false;
        private bool _isUpdating = false;
        private DateTime _startDate;
        private DateTime _endDate;
        /// <summary>
        /// Defaults to true for a new job, but FromXml sets false when the AR key is missing.
        /// </summary>
        private bool _allowReaper = true;
        /// <summary>
        /// Derived only in the JobConfiguration setter: true while the configuration is null or
        /// empty. A real job that is manual is never put on the timer.
        /// </summary>
        private bool _isManual = true;
        private DateTime _lastSuccess;

        /// <summary>
        /// Expected as three parts separated by "||"; ScheduleJob reads only the third part to
        /// choose the schedule kind.
        /// </summary>
        private string _jobConfiguration;
        private string _jobName;
        private string _connectionString;
        private string _saveToPath;
        /// <summary>
        /// Reset to 0 by a successful backup and raised by one for each failed run; compared with
        /// MaxFailuresForSuspend to decide suspension.
        /// </summary>
        private int _currentJobFailureCount;
        private bool _jobActive;
        /// <summary>
        /// Blocks timer-driven runs in ScheduleTimer_Elapsed but not RunManual.
        /// </summary>
        private bool _suspendedDueToError;
        /// <summary>
        /// Checked only by ScheduleTimer_Elapsed, so it pauses timed runs but not manual ones.
        /// </summary>
        private bool _pausedByService;

        /// <summary>
        /// Null until ConnectionString is assigned; rebuilt from the decrypted string on each
        /// change.
        /// </summary>
        private SqlServer _sqlServer;
        /// <summary>
        /// The job's live timer. IsProposedJobValid builds a separate throwaway timer so a test
        /// never disturbs this one.
        /// </summary>
        private ScheduleTimer _scheduleTimer = new ScheduleTimer();
        private FileReaper _fileReaper;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Keyed by PersistenceKey and shared by every instance. ToXml enumerates _accessors to
        /// write the property elements.
        /// </summary>
        private static Dictionary<string, MutatorDelegate> _mutators;
        private static Dictionary<string, AccessorDelegate> _accessors;
        private static bool _loadedReflection;

        /// <summary>
        /// Creates a new, unsaved job with its own GUID and an empty FileReaper.
        /// </summary>
        public BackupJob()
        {
            _guid = System.Guid.NewGuid().ToString();
            _fileReaper = new FileReaper();
            if (!_loadedReflection)
            {
                LoadReflectionObjects();
            }
        }

        /// <summary>
        /// Used by FromXml for a stored job. No FileReaper is created here; FromXml sets one only
        /// if the XML has a reaper child.
        /// </summary>
        public BackupJob(string guid)
        {
            _guid = guid;
            _isNew = false;

            if (!_loadedReflection)
            {
                LoadReflectionObjects();
            }
        }

        public event JobSuccessEvent JobSuccess;

        public event JobFailureEvent JobFailure;

        public event JobRunningEvent JobRunning;

        public event JobConfigurationChangedEvent JobConfigurationChanged;

        public event JobSuspendedEvent JobSuspended;

        /// <summary>
        /// The event is raised in finally, so success handlers run even if logging throws; that
        /// exception still propagates.
        /// </summary>
        protected void OnJobSuccess()
        {
            try
            {
                EventLog.Log("{" + JobName + "} has completed successfully");
            }
            finally
            {
                if (JobSuccess != null)
                {
                    JobSuccess(this);
                }
            }
        }

        /// <summary>
        /// Logs the failure and emails it if that is enabled, then raises JobFailure in finally so
        /// handlers run even if logging throws; a mail that cannot be sent is only logged. A null
        /// exception is logged with empty error text.
        /// </summary>
        protected void OnJobFailure(Exception ex)
        {
            try
            {
                string error = string.Empty;
                if (ex != null)
                {
                    error = ex.Message;
                }
                EventLog.Log(string.Format("'{0}; has failed.  Error returned is: {1}:", JobName, error));
                // build and send the email here...
                if (Preferences.Instance.AllowEmailOnFailure &&
                    Preferences.Instance.EmailAddress != string.Empty &&
                    Preferences.Instance.OutgoingMailServer != string.Empty)
                {
                    Emailer.SendEmail(Preferences.Instance.OutgoingMailServer,
                        Preferences.Instance.SmtpPort,
                        string.Format("The SQLBak job '[{0}]' has failed. Please take any appropriate actions", JobName),
                        "SQLBak Job Failure",
                        Preferences.Instance.EmailAddress);
                }
            }
            catch (Exception mailError)
            {
                // A mail that cannot be sent is logged; the failure is still reported below.
                Logger.Log(mailError);
            }
            finally
            {
                if (JobFailure != null)
                {
                    JobFailure(this, new JobFailedEventArgs(ex));
                }
            }
        }

        /// <summary>
        /// Reads SqlServer.InitialCatalog, so ConnectionString must already be set. The tripled
        /// braces print literal braces: a job named Nightly is logged as {Nightly}.
        /// </summary>
        protected void OnJobRunning()
        {
            try
            {
                EventLog.Log(string.Format("{{{0}}} has started.  Performing backup of catalog {1} to {2} as {0}_{3}.bak",
                    JobName,
                    SqlServer.InitialCatalog,
                    SaveToPath,
                    string.Format("{0:yyyyMMdd}", DateTime.Now)));
            }
            finally
            {
                if (JobRunning != null)
                {
                    JobRunning(this);
                }
            }
        }

        /// <summary>
        /// RunSqlBak increments CurrentJobFailures before calling this, so the mail reports the
        /// count that triggered the suspension.
        /// </summary>
        protected void OnJobSuspended()
        {
            try
            {
                EventLog.Log(string.Format("'[{0}]' has been suspended due to failure", JobName));
                // build and send the email here...
                if (Preferences.Instance.AllowEmailOnFailure &&
                    Preferences.Instance.EmailAddress != string.Empty &&
                    Preferences.Instance.OutgoingMailServer != string.Empty)
                {
                    Emailer.SendEmail(Preferences.Instance.OutgoingMailServer,
                        Preferences.Instance.SmtpPort,
                        string.Format("The SQLBak job '[{0}]' has failed to run {1} times and is now suspended", JobName, CurrentJobFailures),
                        "SQLBak Job Suspended",
                        Preferences.Instance.EmailAddress);
                }
            }
            catch (Exception mailError)
            {
                Logger.Log(mailError);
            }
            finally
            {
                if (JobSuspended != null)
                {
                    JobSuspended(this);
                }
            }
        }

        /// <summary>
        /// All four flags must be clear, so notifications are dropped while new, loading, running
        /// or inside BeginUpdate/EndUpdate. Callers pass an empty name to mean that every property
        /// may have changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (!_loading && !_isNew && !_isRunning && !_isUpdating && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Reschedules the live timer. The event is raised in finally even if scheduling throws,
        /// and the exception then reaches the JobConfiguration setter's caller after the new value
        /// is already stored.
        /// </summary>
        protected void OnJobConfigurationChanged()
        {
            try
            {
                // reschedule jobs...
                ScheduleJob(_scheduleTimer, true);
            }
            finally
            {
                if (JobConfigurationChanged != null)
                {
                    JobConfigurationChanged(this);
                }
            }
        }

        /// <summary>
        /// A single flag, not a counter: nested BeginUpdate calls are ended by the first EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            _isUpdating = true;
        }

        /// <summary>
        /// Sends one all-properties notification, unless another mute flag is still set.
        /// </summary>
        public void EndUpdate()
        {
            _isUpdating = false;
            OnPropertyChanged(string.Empty);
        }

        public bool IsUpdating
        {
            get { return _isUpdating; }
        }

        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; }
        }

        private bool Loading
        {
            get { return _loading; }
            set { _loading = value; }
        }

        private bool IsManual
        {
            get { return _isManual; }
        }

        public bool PausedByService
        {
            get { return _pausedByService; }
            set { _pausedByService = value; }
        }

        /// <summary>
        /// Reschedules the live timer from the stored JobConfiguration.
        /// </summary>
        private void ScheduleJob()
        {
            ScheduleJob(_scheduleTimer, true);
        }

        /// <summary>
        /// The timer is stopped and cleared first so a reschedule replaces the earlier schedule
        /// instead of adding to it. An inactive or manual job ends up with nothing scheduled.
        /// isRealJob false lets IsProposedJobValid test a schedule for an inactive, new or manual
        /// job: only a real job bails on IsManual, which reflects the stored JobConfiguration.
        /// </summary>
        private void ScheduleJob(ScheduleTimer timer, bool isRealJob, string jobConfiguration)
        {
            timer.Stop();
            timer.ClearJobs();
            // since we may call this routine to test prospective job schedules,
            // we need to bail if we should not go any further
            if (isRealJob && !_jobActive)
            {
                return;
            }

            if (isRealJob && IsManual)
            {
                // bail...
                return;
            }

            // An empty configuration reaches this check only for a test schedule or an active real
            // job that is not manual. Both throw ArgumentNullException.
            if (jobConfiguration != string.Empty)
            {
                // RemoveEmptyEntries drops blank parts, so the string must yield exactly three
                // non-empty parts. For example, "a||b||x" gives "x" as the schedule part.
                string[] splitConfig = jobConfiguration.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                if (splitConfig.Length != 3)
                {
                    throw new ArgumentException("Job configuration is not in proper format");
                }
                // look at the actual date/time configuration...
                string[] daysToHours;
                // The "|" test runs before the "," test, so a schedule part holding both is
                // treated as weekly. Each "|"-separated piece becomes its own weekly ScheduledTime
                // on the same handler.
                if (splitConfig[2].Contains("|"))
                {
                    // it's on specific day(s)
                    daysToHours = splitConfig[2].Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string hourVal in daysToHours)
                    {
                        timer.AddJob(new ScheduledTime("Weekly", hourVal), new TickHandler(ScheduleTimer_Elapsed));
                    }
                }
                else if (splitConfig[2].Contains(","))
                {
                    // it's on an hourly interval
                    daysToHours = splitConfig[2].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    // The first comma field is the interval in minutes. The second and third
                    // fields go to BlockWrapper with "Daily". Fewer than three fields throws
                    // IndexOutOfRangeException, and a non-numeric first field throws
                    // FormatException.
                    int numberOfMinutes = int.Parse(daysToHours[0]);
                    if (numberOfMinutes == 0)
                    {
                        throw new InvalidOperationException("Invalid time span specified for interval");
                    }
                    // The interval is anchored at midnight of the current day. For example,
                    // "30,x,y" ticks every 30 minutes from that midnight, limited by BlockWrapper
                    // with x and y.
                    timer.AddJob(new BlockWrapper(new SimpleInterval(DateTime.Now.Date,
                        TimeSpan.FromMinutes(numberOfMinutes)), "Daily", daysToHours[1], daysToHours[2]), new TickHandler(ScheduleTimer_Elapsed));
                }
                else if (DateTime.Parse(splitConfig[2]) > DateTime.MinValue)
                {
                    // it's on a specific day at a specific hour
                    timer.AddJob(new ScheduledTime("Daily", splitConfig[2]), new TickHandler(ScheduleTimer_Elapsed));
                }
                else
                {
                    throw new InvalidOperationException("Could not parse job configuration; not in recognized format");
                }

                // Started only after every job is added; any exception above leaves the timer
                // stopped and empty.
                timer.Start();
            }
            else
            {
                throw new ArgumentNullException("jobConfiguration");
            }
        }

        /// <summary>
        /// Real schedules go through this overload, which reads the stored JobConfiguration.
        /// </summary>
        private void ScheduleJob(ScheduleTimer timer, bool isRealJob)
        {
            ScheduleJob(timer, isRealJob, JobConfiguration);
        }

        /// <summary>
        /// Clears the scheduled jobs before disposing the timer, so no tick can call back into this
        /// job.
        /// </summary>
        public void Dispose()
        {
            _scheduleTimer.ClearJobs();
            _scheduleTimer.Dispose();
        }

        /// <summary>
        /// This runs even when ServiceStatus.RunJobs is off, and the caller blocks until the worker
        /// thread ends. RunSqlBak reports its own failures. This catch sees only a failure to start
        /// the thread and reaping failures, and a reaping failure is only logged because success
        /// is already true. Reaping runs only when AllowReaper is on and the backup succeeded.
        /// </summary>
        public void RunManual()
        {
            bool success = false;
            try
            {
                Thread thread = new Thread(RunSqlBak);
                thread.Start();
                thread.Join();
                // Join returns when RunSqlBak finishes. RunSqlBak traps errors in its own body, so
                // reaching this line does not mean the backup succeeded; the reap check below uses
                // the failure count instead.
                success = true;
                // go reap files, if necessary: a successful run has just reset the failure count.
                if (AllowReaper && CurrentJobFailures == 0)
                    FileReaper.Reap(GetRegexPatternForBakFile(), SaveToPath);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                if (!success)
                {
                    OnJobFailure(ex);
                }
            }
        }

        /// <summary>
        /// Timer-driven counterpart of RunManual. When ServiceStatus.RunJobs is off it returns
        /// silently, with no failure event and no change to the count.
        /// </summary>
        protected void Run()
        {
            if (ServiceStatus.RunJobs)
            {
                bool success = false;
                try
                {
                    Thread thread = new Thread(RunSqlBak);
                    thread.Start();
                    thread.Join();
                    // From here on the catch logs only, because RunSqlBak has already reported its
                    // own outcome.
                    success = true;
                    // go reap files, if necessary: a successful run has just reset the failure count.
                    if (AllowReaper && CurrentJobFailures == 0)
                        FileReaper.Reap(GetRegexPatternForBakFile(), SaveToPath);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    if (!success)
                    {
                        OnJobFailure(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread. _isRunning mutes property notifications for the whole run. The
        /// finally block clears it and sends one all-properties notification, also after a non-SQL
        /// error.
        /// </summary>
        private void RunSqlBak()
        {
            try
            {
                _isRunning = true;
                OnJobRunning();
                string bakSql = string.Empty;
                string catalog = SqlServer.InitialCatalog ?? string.Empty;
                // The catalog is bracketed with "]" doubled, and each value inside quotes has "'"
                // doubled. For example, catalog Sales on server SRV\INST saved to D:\Bak gives TO
                // DISK='D:\Bak\SRV_INST_Sales_<14-digit timestamp>.bak'.
                bakSql = string.Format("BACKUP DATABASE [{0}]\nTO DISK='{1}'\n" +
                    "WITH FORMAT, \nNAME='Full Backup of {4},[{2},{3}]'\n",
                    catalog.Replace("]", "]]"),
                    string.Format("{0}\\{1}", SaveToPath, GetFileNameForBackup()).Replace("'", "''"),
                    JobName.Replace("'", "''"),
                    DateTime.Now.ToShortDateString(),
                    catalog.Replace("'", "''"));
                // yes, I know it says debug...
                Debug.WriteLine(bakSql);
                // at this point we need to loop through the retry attempt...
                bool allowRetries = Preferences.Instance.AllowRetryOnFailure;
                // These preferences are read once per run, so changes made mid-run apply only to
                // the next run.
                bool allowSupend = Preferences.Instance.AllowTemporySuspend;
                int maxRetryCount = Preferences.Instance.MaxRetries;
                int maxFailuresBeforeSuspend = Preferences.Instance.MaxFailuresForSuspend;
                int timeBetweenRetrySeconds = Preferences.Instance.SecondsBetweenRetries;
                // Converts seconds to the milliseconds Thread.Sleep expects; for example, 15
                // seconds becomes 15000.
                int timeBetweenRetriesMilliseconds = timeBetweenRetrySeconds * 1000;
                // Counts the first attempt, so MaxRetries is the total number of attempts. With 3:
                // fail, 2<=3; fail, 3<=3; fail, 4>3, stop after three tries. A value of 0 or 1
                // allows one attempt.
                int retryCount = 1;
                bool success = false;
                // in case we make it through the loop without ever calling success but forward progress is made...
                Exception lastError = new Exception();
                // Passed to SqlServer.ExecuteNonQuery; it stays 30 unless UseSpecifiedTimeout
                // selects SqlCommandTimeout.
                int timeout = 30;
                // default to what is set as the default timout for sql commands...
                if (Preferences.Instance.UseSpecifiedTimeout)
                {
                    timeout = Preferences.Instance.SqlCommandTimeout;
                }

                do
                {
                    // database command here... 
                    try
                    {
                        // Only SqlException is retried. Any other exception ends the run as a
                        // failure in the catch below the loop.
                        SqlServer.ExecuteNonQuery(bakSql, timeout);
                        success = true;
                        // Resetting the count here is what lets Run and RunManual reap files only
                        // after a successful backup.
                        CurrentJobFailures = 0;
                    }
                    catch (System.Data.SqlClient.SqlException ex)
                    {
                        lastError = ex;
                        Logger.Log(ex);
                        // With retries off, a SQL error ends the loop after one attempt and skips
                        // the sleep.
                        if (!allowRetries)
                        {
                            break;
                        }
                        // The sleep also follows the final failed attempt, before the loop
                        // condition ends the retries.
                        Thread.Sleep(timeBetweenRetriesMilliseconds);
                    }
                    // yes, I got all geeky and did a conditional while loop...
                } while (!success && (++retryCount <= maxRetryCount));

                // check status of sql execute command...
                if (!success)
                {
                    // The failure event is raised before the count rises, so JobFailure handlers
                    // see the count from before this run.
                    OnJobFailure(lastError);
                    CurrentJobFailures++;
                }
                else
                {
                    // finished without error, thus, a success...
                    OnJobSuccess();
                    // Stored as today's short date text; the setter parses it back into
                    // _lastSuccess.
                    LastSuccessfulRunString = DateTime.Today.ToShortDateString();
                    Debug.WriteLine(string.Format("just updated the last successful run to {0}", DateTime.Today.ToShortDateString()));
                }
                // before we leave, check if we should suspend the job due to error, and further, whether we can suspend at all...
                if (!success)
                {
                    // Uses the count just incremented. With MaxFailuresForSuspend 3, the third
                    // failed run in a row suspends the job. A failure caught by the outer catch
                    // never suspends.
                    if (allowSupend && _currentJobFailureCount >= maxFailuresBeforeSuspend)
                    {
                        SuspendedDueToError = true;
                        OnJobSuspended();
                    }
                }
            }
            catch (Exception ex)
            {
                // Nothing catches on this thread above here: any other error is a failed run.
                Logger.Log(ex);
                // Covers errors other than SqlException, including errors in building the command
                // or raised by event handlers. Each counts as one failed run.
                OnJobFailure(ex);
                CurrentJobFailures++;
            }
            finally
            {
                _isRunning = false;
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// A non-empty schedule is tried on a throwaway timer with isRealJob false, then the
        /// connection is tested. If both fail, the database message replaces the schedule message,
        /// while ret stays false.
        /// </summary>
        public bool IsProposedJobValid(string proposedJobSchedule, string proposedConnectionString, out string error)
        {
            error = string.Empty;
            bool ret = true;
            // check the schedule #..
            try
            {
                if (proposedJobSchedule != string.Empty)
                {
                    using (ScheduleTimer proposedTimer = new ScheduleTimer())
                    {
                        // ScheduleJob starts the proposed timer, so it is stopped and cleared
                        // before disposal and the test schedule cannot run this job.
                        ScheduleJob(proposedTimer, false, proposedJobSchedule);
                        proposedTimer.Stop();
                        proposedTimer.ClearJobs();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                ret = false;
                error = "Cannot schedule job - " + ex.Message;
            }
            // check the database #...
            try
            {
                SqlServer.TestConnection(proposedConnectionString);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                ret = false;
                error = "Cannot connect to the database, or cannot execute simple query";
            }

            return ret;
        }

        /// <summary>
        /// Validates only the connection, for callers that are not changing the schedule.
        /// </summary>
        public bool IsProposedJobValid(string proposedConnectionString, out string error)
        {
            error = string.Empty;
            bool ret = true;
            // check the database #...
            try
            {
                SqlServer.TestConnection(proposedConnectionString);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                ret = false;
                error = "Cannot connect to the database, or cannot execute simple query";
            }

            return ret;
        }

        /// <summary>
        /// Writes one property element per persistence key, with the value taken from ToString.
        /// Values such as ConnectionString are written in their stored form.
        /// </summary>
        public XmlNode ToXml(XmlElement parent)
        {
            // create a new element (representing a job)
            XmlElement job = parent.OwnerDocument.CreateElement("Job");
            job.SetAttribute("Guid", _guid);
            // loop through Accessors and add, providing keys...
            foreach (KeyValuePair<string, AccessorDelegate> accessor in _accessors)
            {
                XmlElement prop = parent.OwnerDocument.CreateElement("property");
                prop.SetAttribute("name", accessor.Key);
                prop.SetAttribute("value", accessor.Value(this).ToString());
                job.AppendChild(prop);
            }
            // now go get the file list and add it as well...
            if (FileReaper != null)
            {
                job.AppendChild(FileReaper.ToXml(job));
            }
            else
            {
                FileReaper reaper = new FileReaper();
                job.AppendChild(reaper.ToXml(job));
            }

            return job;
        }

        private string GetFileNameBase()
        {
            // Backslashes from a named instance become underscores. For example, server SRV\INST
            // with catalog Sales gives "SRV_INST_Sales".
            return string.Format("{0}_{1}", SqlServer.DataServer.Replace("\\", "_"), SqlServer.InitialCatalog);
        }

        private string GetFileNameForBackup()
        {
            string fileNameBase = GetFileNameBase();
            // Appends a 14-digit yyyyMMddHHmmss timestamp, giving for example "SRV_INST_Sales_<14
            // digits>.bak". GetRegexPatternForBakFile matches this shape.
            return string.Format("{0}_{1}.bak", fileNameBase, string.Format("{0:yyyyMMddHHmmss}", DateTime.Now));
        }

        private string GetRegexPatternForBakFile()
        {
            // Parentheses in the base are escaped, and the 14-digit stamp is captured before
            // ".bak" at the end of the name. For example, "(?:SRV_INST_Sales)_([0-9]{14})\.bak$".
            // The pattern is not anchored at the start.
            return string.Format("(?:{0})_{1}", GetFileNameBase().Replace("(", "\\(").Replace(")", "\\)"),
                @"([0-9]{14})\.bak$");
        }

        private void ScheduleTimer_Elapsed(DateTime time)
        {
            DateTime now = DateTime.Now;
            // Both date bounds are inclusive, and the test uses only the date part of now. Each
            // skip below is reported through JobFailure but does not change CurrentJobFailures.
            if (now.Date < _startDate || DateTime.Now.Date > _endDate)
            {
                OnJobFailure(new JobFailedException("Job will not be run; current date outside of specified range"));
                return;
            }
            if (SuspendedDueToError)
            {
                OnJobFailure(new JobFailedException("Job will not be run; Job is currently suspended due to error"));
                return;
            }
            if (PausedByService)
            {
                OnJobFailure(new JobFailedException("Job will not be run; job is currently paused by service"));
                return;
            }
            // An inactive job that still gets a tick returns without any event.
            if (JobActive)
            {
                Run();
            }
        }

        #region PROPERTIES

        [PersistenceKey("SD")]
        public string StartDateString
        {
            get
            {
                return _startDate.ToShortDateString();
            }
            set
            {
                // TryParse assigns _startDate even on failure, so a rejected value leaves it at
                // DateTime.MinValue before the exception. FromXml passes an empty string when SD
                // is missing, which throws here.
                if (!DateTime.TryParse(value, out _startDate))
                {
                    throw new ArgumentException("Couldn't convert value to valid start date");
                }
                OnPropertyChanged("StartDateString");
            }
        }

        [PersistenceKey("ED")]
        public string EndDateString
        {
            get
            {
                return _endDate.ToShortDateString();
            }
            set
            {
                // Works like StartDateString: a rejected value leaves _endDate at
                // DateTime.MinValue and throws.
                if (!DateTime.TryParse(value, out _endDate))
                {
                    throw new ArgumentException("Couldn't convert value to valid end date");
                }
                OnPropertyChanged("EndDateString");
            }
        }

        [PersistenceKey("C")]
        public string JobConfiguration
        {
            get
            {
                return _jobConfiguration;
            }
            set
            {
                // Acts only on a real change. It recomputes the manual flag, notifies, then
                // reschedules. Setting null or an empty string makes the job manual, and its timer
                // is cleared.
                if (value != _jobConfiguration)
                {
                    _isManual = string.IsNullOrEmpty(value);
                    _jobConfiguration = value;
                    OnPropertyChanged("JobConfiguration");
                    OnJobConfigurationChanged();
                }
            }
        }

        [PersistenceKey("N")]
        public string JobName
        {
            get
            {
                return _jobName;
            }
            set
            {
                if (value != _jobName)
                {
                    _jobName = value;
                    OnPropertyChanged("JobName");
                }
            }
        }

        [PersistenceKey("CJF")]
        public int CurrentJobFailures
        {
            get { return _currentJobFailureCount; }
            set
            {
                if (value != _currentJobFailureCount)
                {
                    _currentJobFailureCount = value;
                    OnPropertyChanged("CurrentJobFailures");
                }
            }
        }

        [PersistenceKey("CS")]
        public string ConnectionString
        {
            get
            {
                return _connectionString;
            }
            set
            {
                // The stored value stays encrypted; only the SqlServer instance gets the decrypted
                // text. If decryption throws, the new encrypted value is already stored but
                // _sqlServer still holds the old connection.
                if (value != _connectionString)
                {
                    _connectionString = value;
                    // decrypt the database password so we can create/test the ConnectionString...
                    EncryptionWrapper e = CryptoServer.GetEncryptionWrapper(EncryptionAlgorithm.Rijndael);
                    _sqlServer = new SqlServer(e.Decrypt(value));
                    OnPropertyChanged("ConnectionString");
                }
            }
        }

        [PersistenceKey("ST")]
        public string SaveToPath
        {
            get
            {
                return _saveToPath;
            }
            set
            {
                if (value != _saveToPath)
                {
                    _saveToPath = value;
                    OnPropertyChanged("SaveToPath");
                }
            }
        }

        public SqlServer SqlServer
        {
            get
            {
                return _sqlServer;
            }
        }

        [PersistenceKey("AR")]
        public bool AllowReaper
        {
            get
            {
                return _allowReaper;
            }
            set
            {
                if (value != _allowReaper)
                {
                    _allowReaper = value;
                    OnPropertyChanged("AllowReaper");
                }
            }
        }

        /// <summary>
        /// Has no persistence key and raises no notification; ToXml writes it as a child element
        /// instead of a property element.
        /// </summary>
        public FileReaper FileReaper
        {
            get
            {
                return _fileReaper;
            }
            set
            {
                _fileReaper = value;
            }
        }

        [PersistenceKey("A")]
        public bool JobActive
        {
            get
            {
                return _jobActive;
            }
            set
            {
                // Reschedules before notifying. Turning the job off stops and clears the live
                // timer.
                if (value != _jobActive)
                {
                    _jobActive = value;
                    ScheduleJob();
                    OnPropertyChanged("JobActive");
                }
            }
        }

        [PersistenceKey("LS")]
        public string LastSuccessfulRunString
        {
            // Values before the cutoff in the getter read back as empty, including the fallback
            // set by the setter.
            get { if (_lastSuccess < new DateTime(2000, 1, 1)) { return string.Empty; }; return _lastSuccess.ToShortDateString(); }
            set
            {
                // Unparsable text, empty text included, falls back to the early sentinel, so the
                // getter reports no successful run.
                if (!DateTime.TryParse(value, out _lastSuccess))
                {
                    _lastSuccess = new DateTime(1900, 1, 1);
                }
                OnPropertyChanged("LastSuccessfulRunString");
            }
        }

        [PersistenceKey("SDTR")]
        public bool SuspendedDueToError
        {
            get { return _suspendedDueToError; }
            set
            {
                // Set true by RunSqlBak; nothing in this class ever clears it.
                if (value != _suspendedDueToError)
                {
                    _suspendedDueToError = value;
                    OnPropertyChanged("SuspendedDueToError");
                }
            }
        }

        #endregion

        /// <summary>
        /// A missing key gets an empty string, 0 or false, but a missing SD or ED throws from the
        /// date setters. The order matters: JobConfiguration is assigned before JobActive, so its
        /// reschedule returns early while the job is still inactive.
        /// </summary>
        public static BackupJob FromXml(XmlNode xmlNode)
        {
            if (!_loadedReflection || _mutators == null || _accessors == null)
            {
                LoadReflectionObjects();
            }

            if (xmlNode.Attributes["Guid"] == null)
            {
                throw new ArgumentException("Supplied XmlNode does not contain 'Guid' attribute; no valid BackupJob can be created");
            }

            string guid = xmlNode.Attributes["Guid"].Value;

            // The guid constructor clears _isNew, so only Loading mutes the property assignments
            // below.
            BackupJob job = new BackupJob(guid);
            job.Loading = true;

            job.StartDateString = ((XmlPersistence.GetXmlValue(xmlNode, "SD") != null) ?
                XmlPersistence.GetXmlValue(xmlNode, "SD").ToString() : string.Empty);
            job.EndDateString = ((XmlPersistence.GetXmlValue(xmlNode, "ED") != null) ?
                XmlPersistence.GetXmlValue(xmlNode, "ED").ToString() : string.Empty);
            job.JobConfiguration = ((XmlPersistence.GetXmlValue(xmlNode, "C") != null) ?
                XmlPersistence.GetXmlValue(xmlNode, "C").ToString() : string.Empty);
            job.JobName = ((XmlPersistence.GetXmlValue(xmlNode, "N") != null) ?
                XmlPersistence.GetXmlValue(xmlNode, "N").ToString() : string.Empty);
            job.CurrentJobFailures = ((XmlPersistence.GetXmlValue(xmlNode, "CJF") != null) ?
                int.Parse(XmlPersistence.GetXmlValue(xmlNode, "CJF").ToString()) : 0);
            job.ConnectionString = ((XmlPersistence.GetXmlValue(xmlNode, "CS") != null) ?
                XmlPersistence.GetXmlValue(xmlNode, "CS").ToString() : string.Empty);
            job.SaveToPath = ((XmlPersistence.GetXmlValue(xmlNode, "ST") != null) ?
                XmlPersistence.GetXmlValue(xmlNode, "ST").ToString() : string.Empty);
            job.AllowReaper = ((XmlPersistence.GetXmlValue(xmlNode, "AR") != null) ?
                bool.Parse(XmlPersistence.GetXmlValue(xmlNode, "AR").ToString()) : false);
            // Turning JobActive on here already schedules the job using the configuration loaded
            // above.
            job.JobActive = ((XmlPersistence.GetXmlValue(xmlNode, "A") != null) ?
                bool.Parse(XmlPersistence.GetXmlValue(xmlNode, "A").ToString()) : false);
            job.LastSuccessfulRunString = (XmlPersistence.GetXmlValue(xmlNode, "LS") != null) ?
                XmlPersistence.GetXmlValue(xmlNode, "LS").ToString() : string.Empty;
            job.SuspendedDueToError = ((XmlPersistence.GetXmlValue(xmlNode, "SDTR") != null) ?
                bool.Parse(XmlPersistence.GetXmlValue(xmlNode, "SDTR").ToString()) : false);
            // Only the first child named reaper, in any case, is used.
            foreach (XmlElement childElem in xmlNode.ChildNodes)
            {
                if (childElem.Name.ToLower() == "reaper")
                {
                    job.FileReaper = FileReaper.FromXml(childElem);
                    break;
                }
            }
            job.Loading = false;
            // The final reschedule runs once everything is loaded, so the timer reflects the
            // complete settings.
            job.ScheduleJob();
            // finally return the newly created BackupJob...
            return job;
        }

        /// <summary>
        /// Both dictionaries are rebuilt from scratch. Each public instance property contributes
        /// only its first PersistenceKey attribute. Two properties sharing one key make Add throw.
        /// </summary>
        private static void LoadReflectionObjects()
        {
            _mutators = new Dictionary<string, MutatorDelegate>();
            _accessors = new Dictionary<string, AccessorDelegate>();
            // loop through for technique...
            System.Type t = typeof(BackupJob);
            foreach (PropertyInfo prop in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                object[] attributes = prop.GetCustomAttributes(typeof(PersistenceKeyAttribute), true);
                for (int i = 0; i < attributes.Length; i++)
                {
                    PersistenceKeyAttribute pka = (PersistenceKeyAttribute)attributes[i];
                    _accessors.Add(pka.Key, DynamicMethodFactory.CreateAccessorDelegate(prop));
                    _mutators.Add(pka.Key, DynamicMethodFactory.CreateMutatorDelegate(prop));
                    break;
                }
            }
            _loadedReflection = true;
        }

        private delegate void TickHandler(DateTime tick);
    }
}
