/*
 * Tests the XML configuration file kept by XmlPersistence: the file created at start, the
 * preferences and jobs written on each change, and the reload after another program edits the
 * file. Each check reads the file again from disk with Root, so it always sees the latest write.
 * Jobs are added through the shared fixture and removed at the end of each test so that the file
 * returns to its former set of jobs.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Xunit;
using Zaldano.SqlBak;

namespace SqlBak.Tests
{
    /// <summary>
    /// The configuration file as the program keeps it: made at start, written on every change,
    /// read again when another program edits it.
    /// </summary>
    [Collection("Program")]
    public class ConfigurationTests
    {
        private readonly ProgramFixture _program;

        public ConfigurationTests(ProgramFixture program)
        {
            _program = program;
        }

        private XmlElement Root()
        {
            XmlDocument doc = new XmlDocument();
            // Loads the file again on every call, so assertions never read a stale copy.
            doc.Load(_program.ConfigFile);
            return doc.DocumentElement;
        }

        private static string Property(XmlNode node, string name)
        {
            // Matches a child property element by its name attribute through XPath; the name is
            // inserted unescaped, so it must not contain an apostrophe. The method returns null
            // when no such property exists.
            XmlElement property = (XmlElement)node.SelectSingleNode(string.Format("property[@name='{0}']", name));
            return property == null ? null : property.GetAttribute("value");
        }

        [Fact]
        public void NewConfigurationHasSecurityConfigurationAndJobs()
        {
            XmlElement security = (XmlElement)Root().SelectSingleNode("Security");
            Assert.NotEqual(string.Empty, security.GetAttribute("iv"));
            Assert.NotEqual(string.Empty, security.GetAttribute("key"));
            Assert.NotNull(Root().SelectSingleNode("Configuration"));
            Assert.NotNull(Root().SelectSingleNode("Jobs"));
        }

        [Fact]
        public void SavedPreferencesAreWrittenAndReadBack()
        {
            // The edits sit between BeginUpdate and EndUpdate, and the test expects the file to
            // hold them once EndUpdate returns.
            Preferences.Instance.BeginUpdate();
            Preferences.Instance.SmtpPort = 2526;
            Preferences.Instance.EmailAddress = "ops@example.org";
            Preferences.Instance.EndUpdate();

            XmlNode configuration = Root().SelectSingleNode("Configuration");
            // SmtpPort is stored under SPN and EmailAddress under EM, both as attribute text.
            Assert.Equal("2526", Property(configuration, "SPN"));
            Assert.Equal("ops@example.org", Property(configuration, "EM"));

            // Setting the port to 25 and then loading from the saved node shows that LoadFromXml
            // restores 2526 from the file, not from memory.
            Preferences.Instance.SmtpPort = 25;
            Preferences.Instance.LoadFromXml(configuration);
            Assert.Equal(2526, Preferences.Instance.SmtpPort);
        }

        [Fact]
        public void JobIsStoredEncryptedEditedLoadedAndDeleted()
        {
            string connectionString = _program.ConnectionString("Sales", "Secret1");
            BackupJob job = _program.AddJob("Stored job", connectionString, _program.NewFolder());

            // Single also checks that adding the job wrote exactly one node named "Stored job".
            XmlNode stored = Root().SelectNodes("Jobs/Job").Cast<XmlNode>().Single(n => Property(n, "N") == "Stored job");
            // The CS property must not contain the password in plain text; FromXml is expected to
            // decrypt it back to the same string.
            Assert.DoesNotContain("Secret1", Property(stored, "CS"));
            BackupJob loaded = BackupJob.FromXml(stored);
            Assert.Equal(connectionString, loaded.SqlServer.ConnectionString);
            Assert.Equal("Sales", loaded.SqlServer.InitialCatalog);

            job.BeginUpdate();
            job.JobName = "Edited job";
            job.EndUpdate();
            Assert.Contains(Root().SelectNodes("Jobs/Job").Cast<XmlNode>(), n => Property(n, "N") == "Edited job");

            BackupJobCollection.Instance.Remove(job);
            // Removing the job is expected to drop its node from the file as well.
            Assert.DoesNotContain(Root().SelectNodes("Jobs/Job").Cast<XmlNode>(), n => Property(n, "N") == "Edited job");

            // A job that cannot be written yet leaves the file as it was.
            string before = File.ReadAllText(_program.ConfigFile);
            BackupJob unfinished = new BackupJob();
            // A job with no fields set cannot be added. The file must stay byte for byte the same,
            // and the Remove clears the job from the collection whether or not Add kept it.
            Assert.ThrowsAny<Exception>(() => BackupJobCollection.Instance.Add(unfinished));
            Assert.Equal(before, File.ReadAllText(_program.ConfigFile));
            BackupJobCollection.Instance.Remove(unfinished);
        }

        [Fact]
        public void OutsideEditIsReloaded()
        {
            BackupJob job = _program.AddJob("Before edit", _program.ConnectionString("Sales", "Secret1"), _program.NewFolder());
            ManualResetEvent reloaded = new ManualResetEvent(false);
            // One save can raise several events; the one that matters has read the whole file.
            EventHandler handler = (sender, e) => { if (BackupJobCollection.Instance.Any(j => j.JobName == "After edit")) reloaded.Set(); };
            XmlPersistence.Instance.ExternalSystemUpdate += handler;
            try
            {
                // Replaces the quoted attribute value, so only the exact job name changes.
                string edited = File.ReadAllText(_program.ConfigFile).Replace("\"Before edit\"", "\"After edit\"");
                // The program may be reading the file after its own last write; try again, as an editor would.
                for (int attempt = 1; ; attempt++)
                {
                    try
                    {
                        File.WriteAllText(_program.ConfigFile, edited);
                        break;
                    }
                    catch (IOException) when (attempt < 20)
                    {
                        Thread.Sleep(100);
                    }
                }
                Assert.True(reloaded.WaitOne(TimeSpan.FromSeconds(20)));
            }
            finally
            {
                // Unsubscribes even on failure, so the handler does not outlive the test on the
                // singleton.
                XmlPersistence.Instance.ExternalSystemUpdate -= handler;
            }
            // Exactly one renamed job and no old one shows that the reload replaces the job list
            // instead of appending to it.
            Assert.Single(BackupJobCollection.Instance, j => j.JobName == "After edit");
            Assert.DoesNotContain(BackupJobCollection.Instance, j => j.JobName == "Before edit");
            BackupJobCollection.Instance.Remove(BackupJobCollection.Instance.Single(j => j.JobName == "After edit"));
        }
    }
}
