namespace ZALDANO
{
    using System;                  
    using System.Reflection;       
    using System.Diagnostics;  
    using BitFactory.Logging;

    public class EventLog
    {
        /// <summary>
        /// Stays null when the static constructor fails, and Log then only writes to the debug
        /// output.
        /// </summary>
        static BitFactory.Logging.Logger _logger = null;
        static EventLog()
        {
            try
            {
                if(null == _logger)
                {
                    // Both classes resolve the folder from the Logger type's assembly, so
                    // EventLog.log and ZALDANO.log land beside the same file even though this is
                    // EventLog.
                    string location = Assembly.GetAssembly(typeof(ZALDANO.Logger)).Location;
                    // Assumes a directory separator exists in the path; with none, i is -1 and
                    // Substring throws, which the catch turns into a debug message and leaves the
                    // logger null.
                    int i = location.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                    location = location.Substring(0,i);
                    location += System.IO.Path.DirectorySeparatorChar + "EventLog.log";
                    _logger = new FileLogger(location);
                }
            }
            catch(System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }
        public static void Log(object o)
        {
            if(null != _logger )
            {
                // Every event is recorded at Warning severity whatever the message.
                _logger.Log(LogSeverity.Warning,o);
                Debug.WriteLine(o);
            }
            else
            {
                Debug.WriteLine(@"Error: EventLogger not created");
            }
        }
    }
    public class Logger 
    {
        static BitFactory.Logging.Logger m_log=null;

        // Logging
        static Logger()
        {
            try
            {
                if(null == m_log)
                {
                    string location = Assembly.GetAssembly(typeof(ZALDANO.Logger)).Location;
                    int i = location.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                    location = location.Substring(0,i);
                    location += System.IO.Path.DirectorySeparatorChar + "ZALDANO.log";
                    m_log = new FileLogger( location );
                }
            }
            catch(System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }
        public static void LogFormat(string format, params object [] args)
        {
            try
            {
                if( null != m_log)
                    m_log.LogError(string.Format(format, args));

                // Formats a second time, so a bad format string is caught before reaching the
                // debug output.
                Debug.WriteLine(string.Format(format, args));
            }
            catch(System.Exception ex)
            {
                // With no file logger the error is dropped instead of thrown from here.
                if( null != m_log)
                    m_log.LogError(ex);
            }
        }
        public static void Log(object o)
        {
            if( null != m_log)
            {
                m_log.LogError(o);
                Debug.WriteLine(o);
            }
            else
            {
                Debug.WriteLine(@"Error: FileLogger not created.");
            }
        }
        static void SetLogFile( string someFile )
        {
            m_log = new FileLogger( someFile);
        }
    }
}
