using System;

namespace Zaldano.SqlBak
{
    /// <summary>
    /// Carries the error of a failed run to JobFailure listeners.
    /// </summary>
    public class JobFailedEventArgs : EventArgs
    {
        private Exception _error;

        public JobFailedEventArgs(Exception error)
        {
            _error = error;
        }

        public Exception Error
        {
            get { return _error; }
        }
    }

    /// <summary>
    /// A scheduled tick on which the job was not run.
    /// </summary>
    public class JobFailedException : Exception
    {
        public JobFailedException(string message)
            : base(message)
        {
        }
    }
}
