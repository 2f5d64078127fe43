/*
 * Declares the five job status events and their delegates; each passes the reporting BackupJob as
 * sender, and failures also carry JobFailedEventArgs.
 */
namespace Zaldano.SqlBak
{
    public delegate void JobSuccessEvent(BackupJob sender);
    public delegate void JobFailureEvent(BackupJob sender, JobFailedEventArgs e);
    public delegate void JobRunningEvent(BackupJob sender);
    public delegate void JobConfigurationChangedEvent(BackupJob sender);
    public delegate void JobSuspendedEvent(BackupJob sender);

    public interface IBackupJobEvents
    {
        event JobSuccessEvent JobSuccess;
        event JobFailureEvent JobFailure;
        event JobRunningEvent JobRunning;
        event JobConfigurationChangedEvent JobConfigurationChanged;
        event JobSuspendedEvent JobSuspended;
    }
}
