using System;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace Zaldano.SqlBak
{
    /// <summary>
    /// Maps a SQL Server connection
    /// </summary>
    /// <remarks>
    /// Validation is performed to ensure that required arguments are provided
    /// </remarks>
    public class SqlServer
    {
        #region Private members

        private string _connectionString = string.Empty;
        private string _dataServer = string.Empty;
        private string _initialCatalog = string.Empty;
        private string _userId = string.Empty;
        private string _password = string.Empty;
        private SqlAuthMode _sqlAuthenticationMode = SqlAuthMode.Unknown;

        const string ConnStringError = "Value provided by '{0}' does not contain valid '{1}' information";

        #endregion Private members

        #region Constructor

        /// <summary>
        /// Constructs a SqlServer object from the supplied connection string, performing validation check
        /// at the object level.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <remarks>
        /// Missing components of the connection string may in some situations be acceptable. The relevant
        /// component exceptions will be thrown
        /// </remarks>
        public SqlServer(string connectionString)
        {
            InitializeConnectionString(connectionString);
            // This is stored only after validation passes, so a constructed instance always holds
            // a string that has a server and a catalog.
            _connectionString = connectionString;
        }

        #endregion Constructor

        #region Helper methods

        /// <summary>
        /// Performs validation checks on the supplied connection string
        /// </summary>
        /// <param name="connectionString"></param>
        private void ValidateConnectionString(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException("connectionString");

            if (!Regex.IsMatch(connectionString, RegexPatterns.DataSource, RegexOptions.IgnoreCase))
                throw new ArgumentException(string.Format(ConnStringError, "connectionString", "Data Server"));

            if (!Regex.IsMatch(connectionString, RegexPatterns.InitialCatalog, RegexOptions.IgnoreCase))
                throw new ArgumentException(string.Format(ConnStringError, "connectionString", "catalog/database"));

            // Integrated security set to true, yes or sspi needs no user id and password, and they
            // are not parsed.
            if (!Regex.IsMatch(connectionString, RegexPatterns.IntegratedSecurity, RegexOptions.IgnoreCase))
            {
                // For SQL Authentication
                if (!Regex.IsMatch(connectionString, RegexPatterns.UserId, RegexOptions.IgnoreCase))
                    throw new ArgumentException(string.Format(ConnStringError, "connectionString", "User Id"));
                if (!Regex.IsMatch(connectionString, RegexPatterns.Password, RegexOptions.IgnoreCase))
                    throw new ArgumentException(string.Format(ConnStringError, "connectionString", "Password"));
            }
            // Otherwise, using integrated security -- either provided with VIA Type=NT-AUTH or not provided at all [assume opportunistic]
        }

        /// <summary>
        /// Accepts a connection string and performs the appropriate parsing to the data members within
        /// the class. This is done once at the start of the class object instantiation.
        /// </summary>
        /// <param name="connectionString"></param>
        private void InitializeConnectionString(string connectionString)
        {
            ValidateConnectionString(connectionString);

            // All connection strings require these properties
            // NOTE -> repeatedly parsing the connection string by regex would be much more costly than once-off storage like is the method here.
            // As storage space is cheap and easy to read, it has been decided that this is the best course of action.
            Match match = Regex.Match(connectionString, RegexPatterns.DataSource, RegexOptions.IgnoreCase);
            // For example, "Server = db1 ;Database=x" stores "db1", with spaces trimmed.
            _dataServer = match.Groups[1].Value.Trim();
            match = Regex.Match(connectionString, RegexPatterns.InitialCatalog, RegexOptions.IgnoreCase);
            _initialCatalog = match.Groups[1].Value.Trim();

            // All the other remaining entries are for SQL Authentication connections
            if (Regex.IsMatch(connectionString, RegexPatterns.IntegratedSecurity, RegexOptions.IgnoreCase))
            {
                _sqlAuthenticationMode = SqlAuthMode.Integrated;
            }
            else
            {
                _sqlAuthenticationMode = SqlAuthMode.SqlAuth;
                match = Regex.Match(connectionString, RegexPatterns.UserId, RegexOptions.IgnoreCase);
                _userId = match.Groups[1].Value.Trim();
                match = Regex.Match(connectionString, RegexPatterns.Password, RegexOptions.IgnoreCase);
                // A password that contains a semicolon is cut at the semicolon, since the pattern
                // stops there. For example, "pwd=a;b" gives "a".
                _password = match.Groups[1].Value.Trim();
            }
        }

        #endregion Helper methods

        #region Public properties

        public string ConnectionString
        {
            get { return _connectionString; }
        }

        public string DataServer
        {
            get { return _dataServer; }
        }

        public string InitialCatalog
        {
            get { return _initialCatalog; }
        }

        public string UserId
        {
            get { return _userId; }
        }

        public string Password
        {
            get { return _password; }
        }

        public bool UseIntegratedSecurity
        {
            // Unknown counts as integrated. After construction, the mode is always either
            // Integrated or SqlAuth.
            get { return _sqlAuthenticationMode == SqlAuthMode.Integrated || _sqlAuthenticationMode == SqlAuthMode.Unknown; }
        }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Executes the supplied command against the data server with user-specified timeout
        /// </summary>
        /// <param name="commandText"></param>
        /// <param name="commandTimeout"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string commandText, int commandTimeout)
        {
            // The command is disposed here, but a caller-supplied SqlCommand passed to the other
            // overloads is not.
            using (SqlCommand sqlCommand = new SqlCommand(commandText))
            {
                sqlCommand.CommandTimeout = commandTimeout;
                return ExecuteNonQuery(sqlCommand);
            }
        }

        /// <summary>
        /// Executes the supplied command against the data server with user-specified timeout
        /// </summary>
        /// <param name="sqlCommand"></param>
        /// <param name="commandTimeout"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(SqlCommand sqlCommand, int commandTimeout)
        {
            sqlCommand.CommandTimeout = commandTimeout;
            return ExecuteNonQuery(sqlCommand);
        }

        /// <summary>
        /// Executes the supplied command against the data server with default timeout
        /// </summary>
        /// <param name="commandText"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string commandText)
        {
            // The command created here is never disposed. Its connection is still closed by the
            // callee.
            return ExecuteNonQuery(new SqlCommand(commandText));
        }

        /// <summary>
        /// Executes the supplied command against the data server with default timeout
        /// </summary>
        /// <param name="sqlCommand"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(SqlCommand sqlCommand)
        {
            // Each call opens and closes its own connection, so pooling, rather than this class,
            // reuses connections.
            using (SqlConnection sqlconnection = new SqlConnection(_connectionString))
            {
                sqlCommand.Connection = sqlconnection;
                sqlconnection.Open();
                return sqlCommand.ExecuteNonQuery();
            }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Tries to connect to the database with the current connection string
        /// </summary>
        /// <remarks>Doesn't alter the SqlServer object state</remarks>
        internal void TestConnection()
        {
            // Any connection or login failure surfaces as a SqlException. A successful return
            // means the server accepted the connection and ran a query.
            ExecuteNonQuery("SELECT 1");
        }

        /// <summary>
        /// Lets a connection string be tried before a SqlServer is built from it, without running
        /// this class's validation.
        /// </summary>
        internal static void TestConnection(string proposedConnectionString)
        {
            using (SqlConnection sqlConnection = new SqlConnection(proposedConnectionString))
            using (SqlCommand sqlCommandTestCommand = new SqlCommand("SELECT 1", sqlConnection))
            {
                sqlConnection.Open();
                sqlCommandTestCommand.ExecuteNonQuery();
                sqlConnection.Close();
            }
        }

        #endregion
    }
}
