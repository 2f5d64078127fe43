/*
 * Sets up what the program does at start, shared by every test class in the "Program" collection.
 * The constructor writes a new configuration into a unique temporary folder and loads it with
 * XmlPersistence, then starts a TDS server on a free port over a data folder holding Sales.mdf.
 * Tests build connection strings and jobs through this fixture, and Dispose stops the server.
 */
using System;
using System.IO;
using System.Threading;
using SqlServerStandIn;
using Xunit;
using Zaldano.Core.Cryptography;
using Zaldano.SqlBak;
using Zaldano.SqlBak.Installation;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SqlBak.Tests
{
    /// <summary>
    /// What Program does at start: a new configuration file, loaded by XmlPersistence; and a SQL
    /// Server stand-in on a free port with one database, Sales.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        /// <summary>
        /// A new GUID per run keeps the configuration, backups and data away from earlier runs.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "sqlbak-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string ConfigFile;
        public readonly string DataFolder;
        public readonly TdsServer Server;

        public ProgramFixture()
        {
            Directory.CreateDirectory(Folder);
            ConfigFile = Path.Combine(Folder, "SqlBak.Configuration.xml");
            CreateConfig.WriteConfig(ConfigFile);
            XmlPersistence.InitializeXmlPersistence(ConfigFile);

            DataFolder = Path.Combine(Folder, "data");
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(Path.Combine(DataFolder, "Sales.mdf"), "the Sales database");
            // Port 0 lets the server pick a free port, read back later through Server.Port. Login
            // is sa with Secret1.
            Server = new TdsServer(0, DataFolder, "sa", "Secret1");
            Server.Start();
        }

        public string ConnectionString(string catalog, string password)
        {
            // Uses the "host,port" form of Data Source, the same form that BackupName and the
            // backup file pattern expect.
            return string.Format("Data Source=127.0.0.1,{0};Initial Catalog={1};User Id=sa;Password={2}", Server.Port, catalog, password);
        }

        /// <summary>
        /// A job as the job window makes it, added to the collection.
        /// </summary>
        public BackupJob AddJob(string name, string connectionString, string saveTo)
        {
            BackupJob job = new BackupJob();
            job.BeginUpdate();
            job.JobName = name;
            // Encrypts with the same wrapper the program uses, so BackupJob can decrypt the
            // connection string when it runs.
            job.ConnectionString = CryptoServer.GetEncryptionWrapper(EncryptionAlgorithm.Rijndael).Encrypt(connectionString);
            job.SaveToPath = saveTo;
            // A start date of yesterday and an end far in the future put today inside the job's
            // date range.
            job.StartDateString = DateTime.Today.AddDays(-1).ToShortDateString();
            job.EndDateString = new DateTime(2525, 1, 1).ToShortDateString();
            job.JobActive = true;
            job.JobConfiguration = string.Empty;
            job.EndUpdate();
            BackupJobCollection.Instance.Add(job);
            return job;
        }

        public string NewFolder()
        {
            string folder = Path.Combine(Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    /// <summary>
    /// Gives the three classes marked [Collection("Program")] one shared fixture instance.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
