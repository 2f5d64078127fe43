/*
 * Deletes old `.bak` backups in one directory whose names match a regex, and saves its settings to
 * and loads them from XML. `Reap` takes the top-level `.bak` files and keeps those matching the
 * pattern. If no more than `MinimumCount` remain, it stops; otherwise it reads each file's date
 * from the name and sorts the list newest first. It then runs date pruning and then size pruning,
 * and both delete from the oldest end of the list. Static delegate tables keyed by
 * `PersistenceKey` values are built by the first constructor call or by `FromXml`, and `ToXml`
 * reads property values through them.
 */
namespace Zaldano.SqlBak
{
   using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.IO;
    using System.Xml;
    using System.Reflection;
    using System.Globalization;
    using ZALDANO;
public class FileReaper
	{
        #region Statics
    #region Private
        /// <summary>
        /// Keyed by each property's `PersistenceKey` value, for example "DTR"; filled by
        /// `LoadReflectionObjects`.
        /// </summary>
        private static Dictionary<string, MutatorDelegate> _mutators;
        static Dictionary<string, AccessorDelegate> _accessors;
        /// <summary>
        /// Set once the tables are built, so later constructions skip the reflection work.
        /// </summary>
        private static bool _loadedReflection;
        #endregion
    #endregion
    #region Privates
        private bool _reapByDate = true;
        private bool _reapByFileSize = false;
        private int _daysToReap = 14;
        private int _maximumBackupSize = 1024;
        private int _minimumCount = 10;
    #endregion
    #region Constructors
        public FileReaper()
        {
            if (!_loadedReflection)
            {
                LoadReflectionObjects();
            }
        }
    #endregion
    #region Properties

                /// <summary>
                /// The persistence key is the property name written by `ToXml` and read by
                /// `FromXml`.
                /// </summary>
                [PersistenceKey("RBD")]
        public bool ReapByDate
        {
            get
            {
                return _reapByDate;
            }
            set
            {
                _reapByDate = value;
            }
        }
        
        [PersistenceKey("RBF")]
        public bool ReapByFileSize
        {
            get
            {
                return _reapByFileSize;
            }
            set
            {
                _reapByFileSize = value;
            }
        }
        
        [PersistenceKey("DTR")]
        public int DaysToReap
        {
            get
            {
                return _daysToReap;
            }
            set
            {
                _daysToReap = value;
            }
        }
        
        /// <summary>
        /// Compared with the sum of `FileSizeMB`, so the limit is in megabytes.
        /// </summary>
        [PersistenceKey("MBS")]
        public int MaximumBackupSize
        {
            get
            {
                return _maximumBackupSize;
            }
            set
            {
                _maximumBackupSize = value;
            }
        }

        /// <summary>
        /// Both pruning passes stop once the list holds this many files.
        /// </summary>
        [PersistenceKey("MINC")]
        public int MinimumCount
        {
            get
            {
                return _minimumCount;
            }
            set
            {
                _minimumCount = value;
            }
        }
    #endregion

    #region Public Methods
        /// <summary>
        /// The pattern's first capture group must hold the timestamp, because `ExtractBackupDate`
        /// reads `Groups[1]`.
        /// </summary>
        public void Reap(string fileRegexPattern, string directoryPath)
        {
            if (string.IsNullOrEmpty(fileRegexPattern))
            {
                throw new ArgumentNullException("fileRegexPattern");
            }

            if (string.IsNullOrEmpty(directoryPath))
            {
                throw new ArgumentNullException("directoryPath");
            }

            if (!Directory.Exists(directoryPath))
            {
                throw new ArgumentException(string.Format("No directory exists at '{0}' as specified by argument 'directoryPath'", directoryPath));
            }

            List<BackupFile> files = new List<BackupFile>();

            foreach (string fileName in Directory.GetFiles(directoryPath, "*.bak",SearchOption.TopDirectoryOnly))
            {
                files.Add(new BackupFile(fileName));
            }

            // Matching ignores case and runs on `FileName`, while deletion later uses `FullName`.
            files.RemoveAll(bf => { return !Regex.IsMatch(bf.FileName, fileRegexPattern, RegexOptions.IgnoreCase); });

            // With `MinimumCount` 10 and exactly 10 matching files, nothing is deleted and no
            // dates are parsed.
            if (files.Count <= MinimumCount)
            {
                return;
            }

            // A file whose captured text isn't a valid timestamp makes `ExtractBackupDate` throw,
            // which aborts `Reap` before any file is deleted.
            files.ForEach(delegate(BackupFile bf) { bf.SetBackupDate(item => ExtractBackupDate(item.FileName, fileRegexPattern)); });

            // The negated comparison sorts newest first, so the last index is the oldest file and
            // both pruning loops walk backward from it.
            files.Sort((x,y) => -(x.BackupDate.CompareTo(y.BackupDate)));

            if (ReapByDate)
            {
                PerformReapByDate(files);
            }

            // Size pruning sees the list after date pruning has removed the files it deleted.
            if (ReapByFileSize)
            {
                PerformReapByFileSize(files);
            }
        }
    #endregion

    #region Protected Methods
        /// <summary>
        /// Deletes the oldest files first until the total size is at most `MaximumBackupSize` or
        /// only `MinimumCount` files remain. The total is recomputed on every pass. If a delete
        /// throws an `IOException`, it is logged and the file stays in the list, so its size still
        /// counts and the loop moves on to the next newer file.
        /// </summary>
        protected void PerformReapByFileSize(List<BackupFile> backupFiles)
        {
            for (int i = (backupFiles.Count - 1); i >= 0 && backupFiles.Count > MinimumCount; i--)
            {
                if (GetTotalSizeOfFiles(backupFiles) <= MaximumBackupSize)
                {
                    return;
                }
                
                try
                {
                    File.Delete(backupFiles[i].FullName);
                    backupFiles.RemoveAt(i);
                }
                catch (IOException ex)
                {
                    Logger.Log(ex);
                }
            }
        }

        protected double GetTotalSizeOfFiles(List<BackupFile> backupFiles)
        {
            double result = 0;

            // Adds the sizes as doubles; an empty list gives 0.
            backupFiles.ForEach(bf => result += bf.FileSizeMB);

            return result;
        }

        /// <summary>
        /// The captured group must be exactly 14 digits in `yyyyMMddHHmmss` order, for example
        /// year, month, day, hour, minute and second run together; any other length or order
        /// throws.
        /// </summary>
        protected DateTime ExtractBackupDate(string fileName, string fileRegexPattern)
        {
            DateTime result;
            Match m = Regex.Match(fileName, fileRegexPattern, RegexOptions.IgnoreCase);

            if (!m.Success)
            {
                throw new ArgumentException("Provided file name doesn't match pattern; can't extract date");
            }

            if (!DateTime.TryParseExact(m.Groups[1].Value, "yyyyMMddHHmmss", CultureInfo.CurrentCulture.DateTimeFormat, DateTimeStyles.None, out result))
            {
                throw new ArgumentException("Provided file name cannot be parsed to a valid date; cannot proceed");
            }

            return result;
        }

        /// <summary>
        /// Walks from the oldest file and deletes each one that is old enough, while more than
        /// `MinimumCount` files remain, so the files kept are always the newest.
        /// </summary>
        protected void PerformReapByDate(List<BackupFile> backupFiles)
        {
            for (int i = (backupFiles.Count - 1); i >= 0 && backupFiles.Count > MinimumCount; i--)
            {
                DateTime value = backupFiles[i].BackupDate;
                
                // Only whole days are compared. With `DaysToReap` 14, a file dated exactly 14 days
                // ago is deleted at any time of day, and one dated 13 days ago is kept.
                if (value.Date <= DateTime.Today.AddDays(-DaysToReap).Date)
                {
                    try
                    {
                        File.Delete(backupFiles[i].FullName);
                        backupFiles.RemoveAt(i);
                    }
                    catch (IOException ex)
                    {
                        Logger.Log(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a "Reaper" element with one "property" child per key but doesn't append it to
        /// `parent`; the caller must do that. Values come from `ToString`, so booleans are written
        /// as "True" or "False", which `bool.Parse` accepts.
        /// </summary>
        public XmlNode ToXml(XmlElement parent)
        {
            XmlElement node = parent.OwnerDocument.CreateElement("Reaper");
            XmlElement propertyNode;

            foreach (KeyValuePair<string, AccessorDelegate> pair in _accessors)
            {
                propertyNode = parent.OwnerDocument.CreateElement("property");

                propertyNode.SetAttribute("name", pair.Key);
                propertyNode.SetAttribute("value", pair.Value(this).ToString());

                node.AppendChild(propertyNode);
            }

            return node;
        }

        /// <summary>
        /// A missing key gets a default here that differs from the field initializers: `DaysToReap`
        /// 7 instead of 14, `MinimumCount` 3 instead of 10, and `ReapByDate` false. A present but
        /// malformed value makes `Parse` throw.
        /// </summary>
        public static FileReaper FromXml(XmlNode node)
        {
            if (!_loadedReflection || _mutators == null || _accessors== null)
            {
                LoadReflectionObjects();
            }
            
            FileReaper result = new FileReaper()
            {
                ReapByDate = (XmlPersistence.GetXmlValue(node, "RBD") != null) ? bool.Parse(XmlPersistence.GetXmlValue(node, "RBD").ToString()) : false,
                ReapByFileSize = (XmlPersistence.GetXmlValue(node, "RBF") != null) ? bool.Parse(XmlPersistence.GetXmlValue(node, "RBF").ToString()) : false,
                DaysToReap = (XmlPersistence.GetXmlValue(node, "DTR") != null) ? int.Parse(XmlPersistence.GetXmlValue(node, "DTR").ToString()) : 7,
                MaximumBackupSize = (XmlPersistence.GetXmlValue(node, "MBS") != null) ? int.Parse(XmlPersistence.GetXmlValue(node, "MBS").ToString()) : 1024,
                MinimumCount = (XmlPersistence.GetXmlValue(node, "MINC") != null) ? int.Parse(XmlPersistence.GetXmlValue(node, "MINC").ToString()) : 3
            };

            return result;
        }
    #endregion

    #region Private Statics
        /// <summary>
        /// Only public instance properties are scanned. The `break` keeps the first
        /// `PersistenceKey` attribute on each property, and two properties with the same key would
        /// make `Add` throw.
        /// </summary>
        private static void LoadReflectionObjects()
        {
            _mutators = new Dictionary<string, MutatorDelegate>();
            _accessors = new Dictionary<string, AccessorDelegate>();
            Type type = typeof(FileReaper);

            PersistenceKeyAttribute persistKey;

            foreach (PropertyInfo propInfo in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                foreach (object attribute in propInfo.GetCustomAttributes(typeof(PersistenceKeyAttribute), true))
                {
                    persistKey = (PersistenceKeyAttribute)attribute;
                    _accessors.Add(persistKey.Key, DynamicMethodFactory.CreateAccessorDelegate(propInfo));
                    _mutators.Add(persistKey.Key, DynamicMethodFactory.CreateMutatorDelegate(propInfo));
                    break;
                }
            }

            _loadedReflection = true;
        }
   #endregion
    }
}
