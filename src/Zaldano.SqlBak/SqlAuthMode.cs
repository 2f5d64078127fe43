#region using

using System;

using Zaldano.SqlBak.Support;

#endregion

namespace Zaldano.SqlBak
{
    /// <summary>
    /// Unknown comes last, so it is not the default value of this enum.
    /// </summary>
    public enum SqlAuthMode
    {
        /// <summary>
        /// Use the Server account context
        /// </summary>
        Integrated,

        /// <summary>
        /// Use a Sql Authentication account (username/pwd)
        /// </summary>
        SqlAuth,

        /// <summary>
        /// Authentication mode is not specified
        /// </summary>
        Unknown
    }
}
