/*
 * Holds one process-wide key and initialization vector, set by InitializeValues from code in the
 * same assembly, and passes them to each EncryptionWrapper that GetEncryptionWrapper builds.
 */
#region namespace declarations

using Zaldano.Core.Cryptography;

#endregion

namespace Zaldano.SqlBak
{
    public class CryptoServer
    {
        private static byte[] _encryptionKey;
        private static byte[] _initializationVector;

        public static EncryptionWrapper GetEncryptionWrapper(EncryptionAlgorithm algorithm)
        {
            // The shared fields are read at call time, so a wrapper built before InitializeValues
            // runs gets null for both.
            return new EncryptionWrapper(algorithm, EncryptionKey, InitializationVector);
        }

        internal static void InitializeValues(byte[] encryptionKey, byte[] iniVector)
        {
            _encryptionKey = encryptionKey;
            _initializationVector = iniVector;
        }

        public static byte[] EncryptionKey
        {
            get
            {
                return _encryptionKey;
            }
        }

        public static byte[] InitializationVector
        {
            get
            {
                return _initializationVector;
            }
        }



    }
}
