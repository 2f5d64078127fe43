using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Zaldano.Core.Cryptography;
using Zaldano.SqlBak.Support;
using ZALDANO;

namespace Zaldano.SqlBak
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class PersistenceKeyAttribute : Attribute
    {
        private string _key;

        public PersistenceKeyAttribute()
        {
        }

        public PersistenceKeyAttribute(string key)
        {
            _key = key;
        }

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
    }


    /// <summary>
    /// Very simple content persistence class utilizing XML format.
    /// </summary>
    /// <remarks>
    /// This has been made a singleton since there is no need to have another instance floating around.
    /// The FilePath property has a mutator in case the file name changes.
    /// </remarks>
    public class XmlPersistence
    {
        #region Private Members

        private static object _lock = typeof(XmlPersistence);
        private static XmlPersistence _instance = null;

        private string _filePath = string.Empty;
        private FileSystemWatcher _fileWatcher;
        private bool _iAmFlushing, _iAmReloading;
        private byte[] _lastFileHash;
        private XmlDocument _xmlDocument;
        protected byte[] _initializationVector, _encryptionKey;
        private bool _shuttingDown;

        #endregion Private Members

        #region Constructor

        private XmlPersistence(string filePath)
        {
            // Perform validation on the file path
            _filePath = filePath;
            if (!File.Exists(filePath))
                throw new ArgumentException(string.Format("File specified by '{0}' does not exist", filePath));
            FileInfo fileInfo = new FileInfo(_filePath);
            if (fileInfo.Length <= 0)
                throw new InvalidOperationException("Configuration file is damaged and/or invalid; zero length");

            // OK to proceed with load
            LoadXmlDocument();
            LoadSecuritySettings();
            LoadPreferences();
            LoadJobs();
            // This hash is the baseline used to tell external edits from unchanged rewrites.
            _lastFileHash = GetSha1ForFile();

            // Monitor the configuration file
            string path = Path.GetDirectoryName(filePath);
            string file = Path.GetFileName(filePath);
            _fileWatcher = new FileSystemWatcher(path, file);
            _fileWatcher.IncludeSubdirectories = false;
            _fileWatcher.EnableRaisingEvents = true;
            _fileWatcher.NotifyFilter = NotifyFilters.LastWrite;
            _fileWatcher.Changed += new FileSystemEventHandler(FileWatcher_Changed);
        }

        #endregion Constructor

        #region Instance Accessor

        public static XmlPersistence Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                        throw new ApplicationException("XmlPersistence was not initialized; cannot proceed");
                    return _instance;
                }
            }
        }

        public static void InitializeXmlPersistence(string filePath)
        {
            // This check is not under _lock, so only the first initialization takes effect and
            // later paths are ignored.
            if (_instance == null)
            {
                _instance = new XmlPersistence(filePath);
            }
        }

        #endregion Instance Accessor

        #region Events

        public event EventHandler InternalSystemUpdate;

        public event EventHandler ExternalSystemUpdate;

        #endregion Events

        #region Public Members

        protected virtual string FilePath
        {
            set { _filePath = value; }
            get { return _filePath; }
        }

        /// <summary>
        /// Loads the Xml document from file
        /// </summary>
        protected void LoadXmlDocument()
        {
            // A file caught half written does not load, and the document in use stays.
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(_filePath);
            _xmlDocument = xmlDocument;
        }

        protected void LoadPreferences()
        {
            try
            {
                // The handler is detached during load so that filling Preferences does not call
                // Flush and rewrite the file being read. The finally block reattaches it even if
                // loading throws. Only the first Configuration node is used.
                Preferences.Instance.PreferencesUpdated -= new EventHandler(PreferencesUpdated);
                foreach (XmlNode node in _xmlDocument.DocumentElement.SelectNodes("Configuration"))
                {
                    Preferences.Instance.LoadFromXml(node);
                    break;
                }
            }
            finally
            {
                Preferences.Instance.PreferencesUpdated += new EventHandler(PreferencesUpdated);
            }
        }

        protected void LoadJobs()
        {
            try
            {
                // The handler is detached so that loading jobs does not fire ListChanged and cause
                // a flush mid-load.
                BackupJobCollection.Instance.ListChanged -= new BackupJobCollection.ListChangedEvent(BackupJobCollection_ListChanged);
                XmlNode node = XmlDocument.DocumentElement.SelectSingleNode("Jobs");
                BackupJobCollection.Instance.LoadFromXml(node);
            }
            finally
            {
                BackupJobCollection.Instance.ListChanged += new BackupJobCollection.ListChangedEvent(BackupJobCollection_ListChanged);
            }
        }

        /// <summary>
        /// Flushes the Xml content back to its source file
        /// </summary>
        // Jobs finish on their own threads; one flush at a time, never during a reload.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void Flush()
        {
            if (!_iAmReloading)
            {
                _iAmFlushing = true;
                try
                {
                    // Replace the configuration and jobs nodes with the current content
                    XmlNode configurationNode = XmlDocument.DocumentElement.SelectSingleNode("Configuration");
                    XmlNode jobsNode = XmlDocument.DocumentElement.SelectSingleNode("Jobs");
                    // ReplaceChild needs an existing Configuration and Jobs node under the
                    // root. If either is missing, the old node is null and this throws. The
                    // content is built before the writer empties the file.
                    XmlDocument.DocumentElement.ReplaceChild(Preferences.Instance.ToXml(this.XmlDocument.DocumentElement), configurationNode);
                    XmlDocument.DocumentElement.ReplaceChild(BackupJobCollection.Instance.ToXml(this.XmlDocument.DocumentElement), jobsNode);

                    using (XmlWriter xmlWriter = new XmlTextWriter(_filePath, Encoding.UTF8))
                    {
                        // All updates to the XmlDocument have been made, write the content to the file
                        XmlDocument.WriteTo(xmlWriter);

                        // Make sure all jobs are set to "Is New" false otherwise they'll get blasted out
                        // when next the jobs are flushed out to XML because of recursive change notifications.
                        foreach (BackupJob job in BackupJobCollection.Instance)
                            job.IsNew = false;
                    }
                    // Our own write is not an external edit: the watcher compares against this.
                    _lastFileHash = GetSha1ForFile();
                }
                finally
                {
                    // Listeners are notified and the flag is cleared even when the write fails.
                    OnInternalSystemUpdate();
                    _iAmFlushing = false;
                }
            }
        }

        /// <summary>
        /// Stops watching the file and flushes the content one last time.
        /// </summary>
        public void FinalFlush()
        {
            // The handler is detached before the last write so that the write raises no reload.
            // The flag also silences the update events.
            _shuttingDown = true;
            _fileWatcher.Changed -= new FileSystemEventHandler(FileWatcher_Changed);
            Flush();
        }

        #endregion Public Members

        #region Protected members

        /// <summary>
        /// Obtains the security settings from the options file
        /// </summary>
        protected void LoadSecuritySettings()
        {
            byte[] initVector = null, encryptKey = null;

            XmlElement securityElement = null;
            int i = 1;
            foreach (XmlElement e in XmlDocument.GetElementsByTagName("Security"))
            {
                // At most one Security element may appear anywhere in the document.
                if (i > 1)
                    throw new ArgumentException("Too many 'Security' elements present in configuration file; cannot proceed");
                securityElement = e;
                i++;
            }

            if (securityElement == null)
            {
                // Generate new values
                encryptKey = DpapiWrapper.ProtectThis(Encoding.ASCII.GetBytes(StringGenerator.Generate(24)));
                initVector = DpapiWrapper.ProtectThis(Encoding.ASCII.GetBytes(StringGenerator.Generate(24)));
            }
            else
            {
                // Stored values are hex of DPAPI-protected bytes. They only unprotect under the
                // same Windows user or machine scope that protected them.
                initVector = DpapiWrapper.FromHex(securityElement.Attributes["iv"].Value);
                encryptKey = DpapiWrapper.FromHex(securityElement.Attributes["key"].Value);
            }

            // Store unprotected key and IV in CryptoServer
            CryptoServer.InitializeValues(DpapiWrapper.UnProtectThis(encryptKey), DpapiWrapper.UnProtectThis(initVector));
        }

        protected byte[] GetSha1ForFile()
        {
            byte[] hash;
            using (FileStream fileStream = new FileStream(_filePath, FileMode.Open, FileAccess.Read))
            {
                hash = new SHA1CryptoServiceProvider().ComputeHash(fileStream);
            }
            return hash;
        }

        protected bool AreHashesEqual(byte[] hash1, byte[] hash2)
        {
            bool result = false;
            if (hash1.Length == hash2.Length)
            {
                int i;
                for (i = 0; i < hash1.Length; i++)
                    if (hash1[i] != hash2[i])
                        break;
                // The loop reaches the full length only when no byte differed. Arrays of unequal
                // length are never equal.
                result = i == hash1.Length;
            }
            return result;
        }

        protected void OnInternalSystemUpdate()
        {
            if (!_shuttingDown && InternalSystemUpdate != null)
                InternalSystemUpdate(this, EventArgs.Empty);
        }

        protected void OnExternalSystemUpdate()
        {
            if (!_shuttingDown && ExternalSystemUpdate != null)
                ExternalSystemUpdate(this, EventArgs.Empty);
        }

        protected virtual XmlDocument XmlDocument
        {
            get { return _xmlDocument; }
        }

        #endregion Protected members

        #region XML Helper Methods

        /// <summary>
        /// Evaluates the specified XmlNode for an attribute value of the given name
        /// </summary>
        /// <param name="node"></param>
        /// <param name="AttributeName"></param>
        /// <returns></returns>
        public static object GetXmlValue(XmlNode node, string AttributeName)
        {
            // Returns the value attribute of the first child property element whose name matches,
            // or null when there is none. A property element without a name attribute throws.
            XElement nodeElement = XDocument.Parse(node.OuterXml).Root;
            XElement resultElement = nodeElement.Elements("property").Where(e => e.Attribute("name").Value == AttributeName).FirstOrDefault();
            return resultElement == null ? null : resultElement.Attribute("value").Value;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Detects if the configuration file has been modified externally to the program
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        // One save can raise several events at once; one at a time, so a reload never runs twice.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void FileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // A write made by Flush raises this same event. Skipping it while flushing stops our
            // own save from triggering a reload.
            if (!_iAmFlushing)
            {
                // Try to access the file; if we can't this means another operation has a lock on it; retry a few times before giving up
                bool fileAccessed = false;
                int iterationCounter = 0;
                byte[] newHash = null;
                // The editor that raised the change may still hold the file open. This makes up to
                // 10 reads 250 ms apart, about 2.25 s of waiting in all, before giving up.
                while (!fileAccessed)
                    try
                    {
                        iterationCounter++;
                        newHash = GetSha1ForFile();
                        fileAccessed = true;
                    }
                    catch (IOException)
                    {
                        if (iterationCounter >= 10)
                            break;
                        Thread.Sleep(250);
                    }
                if (!fileAccessed) // no point proceeding
                {
                    Logger.Log("Unable to read modified file after 10 attempts");
                    return;
                }

                // Editors and the watcher often raise several LastWrite events for one save.
                // Comparing against the last known hash reloads only when the content really
                // differs.
                if (!AreHashesEqual(newHash, _lastFileHash))
                {
                    try
                    {
                        // While this is set, Flush does nothing. That stops the change events
                        // raised by reloading from writing the half-loaded state back over the
                        // edited file.
                        _iAmReloading = true;
                        LoadXmlDocument();
                        // Both singletons are discarded once the new document has loaded, so the
                        // reload rebuilds them from it instead of merging into stale objects.
                        BackupJobCollection.DisposeInstance();
                        Preferences.DisposeInstance();

                        LoadPreferences();
                        LoadJobs();
                    }
                    catch (Exception ex)
                    {
                        // A file that does not load is logged; this runs on the watcher's thread,
                        // where nothing else catches.
                        Logger.Log(ex);
                    }
                    finally
                    {
                        _iAmReloading = false;
                        // The hash is recorded even if loading throws, so the same bad content is
                        // not retried on the next event.
                        _lastFileHash = newHash;
                        OnExternalSystemUpdate();
                    }
                }
            }
        }

        private void BackupJobCollection_ListChanged(object sender)
        {
            Flush();
        }

        private void PreferencesUpdated(object sender, EventArgs e)
        {
            Flush();
        }

        #endregion Event Handlers
    }
}
