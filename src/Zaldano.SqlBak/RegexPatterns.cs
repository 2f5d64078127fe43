/*
 * Regex patterns that SqlServer applies case-insensitively to check and read a connection string.
 * Each value pattern's group 1 captures up to the next semicolon.
 */
namespace Zaldano.SqlBak
{
    public class RegexPatterns
    {
        /// <summary>
        /// Connection string components; reference [http://msdn.microsoft.com/en-us/library/system.data.sqlclient.sqlconnection.connectionstring.aspx]
        /// </summary>
        public const string UserId = @"u(?:ser ?)?id *= *([^;]*);?";
        public const string Password = @"(?:password|pwd) ?= ?([^;]*);?";
        public const string DataSource = @"(?:Data Source|Server) ?= ?([^;]*);?";
        public const string InitialCatalog = @"(?:database|initial catalog) ?= ?([^;]*);?";
        /// <summary>
        /// Matches only true, yes or sspi, ending at a semicolon or the end, and captures nothing.
        /// </summary>
        public const string IntegratedSecurity = @"integrated security *= *(?:true|yes|sspi) *(?:;|$)";
    }
}
