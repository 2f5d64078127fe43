using System.Data.SqlClient;

namespace Zaldano.SqlBak
{
}
