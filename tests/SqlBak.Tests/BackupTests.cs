/*
 * Tests that run backup jobs end to end against the in-process TDS server from the shared fixture,
 * then check the written files, the job's counters and events, and the event log. Each test adds
 * its jobs through the fixture, runs them with RunManual or a schedule, and removes them from the
 * BackupJobCollection singleton at the end so that later tests and the saved configuration do not
 * carry them. The Preferences singleton is shared by every test in the collection, so each test
 * sets the preference values it depends on before running a job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zaldano.SqlBak;

namespace SqlBak.Tests
{
    /// <summary>
    /// Backups through BackupJob against the SQL Server stand-in.
    /// </summary>
    [Collection("Program")]
    public class BackupTests
    {
        private readonly ProgramFixture _program;

        public BackupTests(ProgramFixture program)
        {
            _program = program;
            // Preferences is one shared instance, so the constructor resets the retry and mail
            // settings before every test: mail off, up to 2 retries with no wait between them.
            Preferences.Instance.AllowEmailOnFailure = false;
            Preferences.Instance.AllowRetryOnFailure = true;
            Preferences.Instance.MaxRetries = 2;
            Preferences.Instance.SecondsBetweenRetries = 0;
        }

        private BackupJob SalesJob(string name, string folder)
        {
            return _program.AddJob(name, _program.ConnectionString("Sales", "Secret1"), folder);
        }

        private string BackupName(int daysAgo)
        {
            // Builds a file name in the job's own backup format: server and port, the catalog,
            // then a timestamp to the second, shifted back by daysAgo. The reaping tests use it to
            // plant backups of known age that the job treats as its own.
            return string.Format("127.0.0.1,{0}_Sales_{1:yyyyMMddHHmmss}.bak", _program.Server.Port, DateTime.Now.AddDays(-daysAgo));
        }

        [Fact]
        public void RunNowWritesTheBackupAndUpdatesTheJob()
        {
            string folder = _program.NewFolder();
            BackupJob job = SalesJob("Run now job", folder);
            // Starts with a non-zero failure count so the reset to 0 after a successful run can be
            // seen.
            job.CurrentJobFailures = 2;

            job.RunManual();

            string backup = Assert.Single(Directory.GetFiles(folder));
            Assert.Matches(@"^127\.0\.0\.1,\d+_Sales_\d{14}\.bak$", Path.GetFileName(backup));
            // The backup holds the exact text of Sales.mdf written by the fixture, so the
            // assertion shows the server copied that database file.
            Assert.Equal("the Sales database", File.ReadAllText(backup));
            Assert.Equal(DateTime.Today.ToShortDateString(), job.LastSuccessfulRunString);
            Assert.Equal(0, job.CurrentJobFailures);
            // The event log is read from the folder of the assembly that holds BackupJob, not from
            // the test folder.
            string log = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(BackupJob).Assembly.Location), "EventLog.log"));
            Assert.Contains("{Run now job} has started", log);
            Assert.Contains("{Run now job} has completed successfully", log);
            BackupJobCollection.Instance.Remove(job);
        }

        [Fact]
        public void FailedRunsAreCountedAndSuspendTheJob()
        {
            Preferences.Instance.AllowTemporySuspend = true;
            Preferences.Instance.MaxFailuresForSuspend = 2;
            // The database file exists when the job is added and is deleted before the run, so
            // only the backup step fails.
            string database = Path.Combine(_program.DataFolder, "Gone.mdf");
            File.WriteAllText(database, "soon gone");
            BackupJob job = _program.AddJob("Failing job", _program.ConnectionString("Gone", "Secret1"), _program.NewFolder());
            File.Delete(database);
            List<Exception> errors = new List<Exception>();
            bool suspended = false;
            job.JobFailure += (sender, e) => errors.Add(e.Error);
            job.JobSuspended += sender => suspended = true;

            job.RunManual();
            // Retries are allowed by the constructor, yet one manual run is expected to raise
            // exactly one failure event and add 1 to the count.
            Assert.Contains("Gone", Assert.Single(errors).Message);
            Assert.Equal(1, job.CurrentJobFailures);
            Assert.False(job.SuspendedDueToError);

            job.RunManual();
            Assert.Equal(2, errors.Count);
            Assert.Equal(2, job.CurrentJobFailures);
            // With MaxFailuresForSuspend at 2, the second failure is expected to suspend the job
            // and raise JobSuspended.
            Assert.True(job.SuspendedDueToError);
            Assert.True(suspended);
            BackupJobCollection.Instance.Remove(job);

            // With no server set up the run fails the same way instead of ending the program.
            BackupJob noServer = new BackupJob();
            noServer.JobName = "No server";
            noServer.RunManual();
            Assert.Equal(1, noServer.CurrentJobFailures);
        }

        [Fact]
        public void ScheduledTickRunsOnlyInsideTheDatesAndWhenNotSuspended()
        {
            BackupJob due = SalesJob("Due job", _program.NewFolder());
            BackupJob expired = SalesJob("Expired job", _program.NewFolder());
            expired.EndDateString = DateTime.Today.AddDays(-1).ToShortDateString();
            BackupJob suspended = SalesJob("Suspended job", _program.NewFolder());
            suspended.SuspendedDueToError = true;
            // Expects one signal from each job: success from the due job and a failure from each
            // of the two blocked jobs.
            CountdownEvent ticks = new CountdownEvent(3);
            due.JobSuccess += sender => ticks.Signal();
            Exception expiredError = null, suspendedError = null;
            expired.JobFailure += (sender, e) => { expiredError = e.Error; ticks.Signal(); };
            suspended.JobFailure += (sender, e) => { suspendedError = e.Error; ticks.Signal(); };

            // A daily schedule set two seconds ahead, in the current culture's long time format.
            // It is set only after the handlers are attached, so no tick can fire unobserved.
            string soon = "Daily||Once||" + DateTime.Now.AddSeconds(2).ToLongTimeString();
            foreach (BackupJob job in new BackupJob[] { due, expired, suspended })
                job.JobConfiguration = soon;

            // Waits up to 15 seconds for all three signals; a timeout fails the test instead of
            // hanging it.
            Assert.True(ticks.Wait(TimeSpan.FromSeconds(15)));
            Assert.Single(Directory.GetFiles(due.SaveToPath));
            Assert.Contains("outside of specified range", expiredError.Message);
            Assert.Empty(Directory.GetFiles(expired.SaveToPath));
            Assert.Contains("suspended", suspendedError.Message);
            Assert.Empty(Directory.GetFiles(suspended.SaveToPath));
            foreach (BackupJob job in new BackupJob[] { due, expired, suspended })
                BackupJobCollection.Instance.Remove(job);
        }

        [Fact]
        public void RunReapsOldBackupsByDateAndKeepsMinimumCount()
        {
            string folder = _program.NewFolder();
            // Plants four of this job's backups aged 30, 20, 10 and 1 days; the run adds a fifth,
            // new one.
            foreach (int daysAgo in new int[] { 30, 20, 10, 1 })
                File.WriteAllText(Path.Combine(folder, BackupName(daysAgo)), "old");
            // This name lacks the job's server and catalog prefix, so the reaper is expected
            // neither to count it nor to delete it.
            File.WriteAllText(Path.Combine(folder, "other_20200101000000.bak"), "not this job's");
            BackupJob job = SalesJob("Reaped by date", folder);
            job.FileReaper = new FileReaper { ReapByDate = true, ReapByFileSize = false, DaysToReap = 7, MinimumCount = 3 };

            job.RunManual();

            string[] left = Directory.GetFiles(folder).Select(Path.GetFileName).ToArray();
            // Five job files, three older than 7 days: deleting the 30 and 20 day files leaves
            // three, the minimum, so the 10 day file stays. Those three plus the other file make
            // 4.
            Assert.Equal(4, left.Length);
            Assert.Contains(BackupName(10), left);
            Assert.Contains(BackupName(1), left);
            Assert.Contains("other_20200101000000.bak", left);

            // Nothing is reaped with the reaper off, nor after a failed backup.
            string old = BackupName(30);
            File.WriteAllText(Path.Combine(folder, old), "old");
            job.AllowReaper = false;
            job.RunManual();
            Assert.True(File.Exists(Path.Combine(folder, old)));
            // A wrong password makes the backup fail. With the same reaper and folder, the old
            // file is expected to survive because reaping only follows a successful backup.
            BackupJob failing = _program.AddJob("Failed before reaping", _program.ConnectionString("Sales", "wrong"), folder);
            failing.FileReaper = job.FileReaper;
            failing.RunManual();
            Assert.True(File.Exists(Path.Combine(folder, old)));
            BackupJobCollection.Instance.Remove(failing);
            BackupJobCollection.Instance.Remove(job);
        }

        [Fact]
        public void RunReapsOldestBackupsWhileTheTotalPassesTheMaximumSize()
        {
            string folder = _program.NewFolder();
            foreach (int daysAgo in new int[] { 4, 3, 2, 1 })
                File.WriteAllBytes(Path.Combine(folder, BackupName(daysAgo)), new byte[400 * 1024]);
            BackupJob job = SalesJob("Reaped by size", folder);
            job.FileReaper = new FileReaper { ReapByDate = false, ReapByFileSize = true, MaximumBackupSize = 1, MinimumCount = 2 };

            job.RunManual();

            string[] left = Directory.GetFiles(folder).Select(Path.GetFileName).ToArray();
            // About 1600 KB in total: removing the two oldest leaves about 800 KB, and the test
            // expects exactly that. So a limit of 1 must allow 800 KB but not 1200 KB, while
            // MinimumCount 2 never applies.
            Assert.Equal(3, left.Length);
            Assert.Contains(BackupName(2), left);
            Assert.Contains(BackupName(1), left);
            BackupJobCollection.Instance.Remove(job);
        }

        [Fact]
        public void ConnectionStringsAreParsedAndTested()
        {
            // Uses the Server alias, spaces around the key and value, and pwd=a;b. The expected
            // results show that keys are matched loosely, values are trimmed, and the password
            // ends at the first semicolon.
            SqlServer sqlLogin = new SqlServer(@"Server = db1\INST ;Database=Sales;uid=backup;pwd=a;b");
            Assert.Equal(@"db1\INST", sqlLogin.DataServer);
            Assert.Equal("Sales", sqlLogin.InitialCatalog);
            Assert.Equal("backup", sqlLogin.UserId);
            Assert.Equal("a", sqlLogin.Password);
            Assert.False(sqlLogin.UseIntegratedSecurity);

            // Integrated Security=SSPI switches to integrated login and leaves UserId empty, while
            // false keeps the SQL login.
            SqlServer integrated = new SqlServer("Data Source=db1;Initial Catalog=Sales;Integrated Security=SSPI");
            Assert.True(integrated.UseIntegratedSecurity);
            Assert.Equal(string.Empty, integrated.UserId);
            SqlServer notIntegrated = new SqlServer("Data Source=db1;Initial Catalog=Sales;Integrated Security=false;User Id=sa;Password=x");
            Assert.False(notIntegrated.UseIntegratedSecurity);
            Assert.Equal("sa", notIntegrated.UserId);

            // An empty string throws ArgumentNullException; a missing data source, catalog or
            // password throws ArgumentException.
            Assert.Throws<ArgumentNullException>(() => new SqlServer(string.Empty));
            Assert.Throws<ArgumentException>(() => new SqlServer("Initial Catalog=Sales;Integrated Security=SSPI"));
            Assert.Throws<ArgumentException>(() => new SqlServer("Data Source=db1;User Id=sa;Password=x"));
            Assert.Throws<ArgumentException>(() => new SqlServer("Data Source=db1;Initial Catalog=Sales;User Id=sa"));

            string error;
            BackupJob job = new BackupJob();
            // An empty job configuration passes, so only the connection is tested, with a live
            // connection and a simple query.
            Assert.True(job.IsProposedJobValid(string.Empty, _program.ConnectionString("Sales", "Secret1"), out error));
            Assert.False(job.IsProposedJobValid(string.Empty, _program.ConnectionString("Sales", "wrong"), out error));
            Assert.Equal("Cannot connect to the database, or cannot execute simple query", error);
            // The server accepts the login, but a catalog with no database file still makes the
            // check fail.
            Assert.False(job.IsProposedJobValid(string.Empty, _program.ConnectionString("Missing", "Secret1"), out error));
        }

        [Fact]
        public void ProposedScheduleOfANewJobIsChecked()
        {
            string error;
            // A weekly schedule with nothing after the separators is rejected before any job is
            // created.
            Assert.False(new BackupJob().IsProposedJobValid("Weekly||Once||", _program.ConnectionString("Sales", "Secret1"), out error));
            Assert.Equal("Cannot schedule job - Job configuration is not in proper format", error);
        }
    }
}
