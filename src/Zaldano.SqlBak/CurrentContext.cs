namespace Zaldano.SqlBak
{
    /// <summary>
    /// Where this process runs; Program sets it before anything is loaded.
    /// </summary>
    public static class CurrentContext
    {
        private static ExecutionContext _execution = ExecutionContext.Unknown;

        public static ExecutionContext Execution
        {
            get { return _execution; }
            set { _execution = value; }
        }
    }

    /// <summary>
    /// Whether scheduled runs may happen. The program has no service that pauses them, so they
    /// run while it runs.
    /// </summary>
    public static class ServiceStatus
    {
        public static bool RunJobs
        {
            get { return true; }
        }
    }
}
