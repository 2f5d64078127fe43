using System;
using System.IO;

namespace Zaldano.SqlBak
{
    /// <summary>
    /// Picks a date from a backup file, for example to sort or filter by it.
    /// </summary>
    public delegate DateTime GetDateTimeDelegate(BackupFile item);

    public class BackupFile
    {
        private FileInfo _fileInfo;
        /// <summary>
        /// Stays 1900-01-01 until SetBackupDate supplies a date.
        /// </summary>
        private DateTime _backupDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// The file must exist when the object is constructed. A later deletion shows up only
        /// through Exists, which checks the disk on every call.
        /// </summary>
        public BackupFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }
            if (!File.Exists(filePath))
            {
                throw new ArgumentException("File specified does not exist", "filePath");
            }
            _fileInfo = new FileInfo(filePath);
        }

        public bool Exists
        {
            get { return File.Exists(FullName); }
        }

        /// <summary>
        /// Gets the current backup date.
        /// </summary>
        /// <value>The backup date.</value>
        public DateTime BackupDate
        {
            get { return _backupDate; }
        }

        public string Directory
        {
            get { return _fileInfo.DirectoryName; }
        }

        public string FileName
        {
            get { return _fileInfo.Name; }
        }

        public string FullName
        {
            get { return _fileInfo.FullName; }
        }

        /// <summary>
        /// Gets the size of the file in Megabytes (MB).
        /// 1 MB = 1,024 bytes raised to the power of 2.
        /// </summary>
        /// <value>The size of the file in MB.</value>
        public double FileSizeMB
        {
            // For example, 5,242,880 bytes gives 5.0.
            get { return _fileInfo.Length / Math.Pow(1024, 2); }
        }

        public void SetBackupDate(GetDateTimeDelegate getDateTime)
        {
            _backupDate = getDateTime(this);
        }
    }
}
