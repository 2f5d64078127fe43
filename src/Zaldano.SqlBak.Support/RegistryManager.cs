/*
 * Reads and writes registry values under a root path taken from EnumConfiguration, in either the
 * current-user or the local-machine hive. One instance per hive is created on first use and handed
 * out by the two static properties through GetRegistryManager. The enum-based overloads turn their
 * arguments into a subkey path and forward to the string-based SetValue and GetValue. Those open
 * the key, use it and close it while holding a lock on the RegistryManager type object. The
 * GetValue overload that takes a default also writes that default into the registry when the value
 * is missing.
 */
namespace Zaldano.SqlBak.Support
{
    using System;
    using System.Reflection;
    using Microsoft.Win32;
    using ZALDANO.Common;
    using ZALDANO.Data.CurrentApp;
    using ZALDANO.Utility;

    /// <summary>
    /// Summary description for RegistryManager.
    /// </summary>
    public sealed class RegistryManager
    {
        private static volatile RegistryManager _hklmRegistryManager = null;
        private static volatile RegistryManager _hkcuRegistryManager = null;
        /// <summary>
        /// typeof(RegistryManager) is the same object that SetValue and GetValue lock on, so
        /// creating an instance and touching the registry share one monitor.
        /// </summary>
        private static object _lock = typeof(RegistryManager);
        /// <summary>
        /// Fixed at construction, this decides which hive CurrentKey returns for every call made on
        /// this instance.
        /// </summary>
        private RegistryScope _registryScope;

        private RegistryManager(RegistryScope rs)
        {
            _registryScope = rs;
        }

        private RegistryKey CurrentKey
        {
            get
            {
                // The hive keys come from the static Registry fields and are only used to open
                // subkeys, never closed here.
                if (_registryScope == RegistryScope.CurrentUser)
                    return Registry.CurrentUser;
                else if (_registryScope == RegistryScope.LocalMachine)
                    return Registry.LocalMachine;
                else
                    throw new InvalidOperationException("Can't return current key for current object state");
            }
        }

        private string CurrentRoot
        {
            get
            {
                return EnumConfiguration.CurrentRootKey;
            }
        }

        private string GetSubKey(RegistryKeys rk)
        {
            // The parts are joined with no separator inserted, so a root of "A\" and a key value
            // of "B" give "A\B"; any backslash has to come from the values themselves.
            return string.Format("{0}{1}", CurrentRoot, StringEnum.GetStringValue(rk));
        }

        private string GetSubKey(NortanexApplication ba, RegistryKeys rk)
        {
            // The application's string value goes between the root and the key's value, giving
            // root, then application, then key.
            return string.Format("{0}{1}{2}", CurrentRoot, StringEnum.GetStringValue(ba), StringEnum.GetStringValue(rk));
        }

        private string GetSubKey(Assembly a)
        {
            throw new ArgumentException("No valid sub key specified for calling assembly");
        }

        public void SetValue(string key, object value)
        {
            SetValue(GetSubKey(Assembly.GetCallingAssembly()), key, value);
        }

        public void SetValue(string sk, string key, object value)
        {
            RegistryKey rk;
            // lock the registry object
            lock (typeof(RegistryManager))
            {
                // The subkey is opened with write access; OpenSubKey returns null when the subkey
                // does not exist yet.
                rk = CurrentKey.OpenSubKey(sk, true);
                if (rk == null)
                {
                    // The key CreateSubKey returns is closed at once, and the key is opened again
                    // with write access before the value is set.
                    CurrentKey.CreateSubKey(sk).Close();
                    rk = CurrentKey.OpenSubKey(sk, true);
                }
                try
                {
                    // set the value
                    rk.SetValue(key, value);
                }
                finally
                {
                    // close the key
                    if (rk != null)
                        rk.Close();
                }
            }
        }

        public void SetValue(RegistryKeys rk, string key, object value)
        {
            SetValue(GetSubKey(rk), key, value);
        }

        public void SetValue(NortanexApplication ba, RegistryKeys rk, string key, object value)
        {
            SetValue(GetSubKey(ba, rk), key, value);
        }

        public object GetValue(string key)
        {
            return GetValue(GetSubKey(Assembly.GetCallingAssembly()), key);
        }

        public object GetValue(string sk, string key)
        {
            RegistryKey rk;

            // lock the registry object
            lock (typeof(RegistryManager))
            {
                // The subkey is opened read-only, and a missing subkey yields null instead of
                // being created.
                rk = CurrentKey.OpenSubKey(sk, false);
                try
                {
                    // atempt to return the registry value
                    return rk == null ? null : rk.GetValue(key);
                }
                finally
                {
                    // close the key
                    if (rk != null)
                        rk.Close();
                }
            }
        }

        public object GetValue(RegistryKeys rk, string key)
        {
            return GetValue(GetSubKey(rk), key);
        }

        public object GetValue(NortanexApplication ba, RegistryKeys rk, string key)
        {
            return GetValue(GetSubKey(ba, rk), key);
        }

        public object GetValue(string sk, string key, object defaultValue)
        {
            RegistryKey rk;

            // lock the registry object
            lock (typeof(RegistryManager))
            {
                // The nested SetValue calls below run while this lock is held, which works because
                // a C# lock can be re-entered by the thread that already owns it.
                rk = CurrentKey.OpenSubKey(sk, false);
                try
                {
                    // if the subkey is not found then return the default value
                    if (rk == null)
                    {
                        // The subkey is missing, so SetValue creates it and stores the default,
                        // and the default is returned without reading anything back.
                        SetValue(sk, key, defaultValue);
                        return defaultValue;
                    }
                    // if the value is not found then insert it and return the default value
                    if (rk.GetValue(key) == null)
                        SetValue(sk, key, defaultValue);

                    // Returns the stored value when present, otherwise defaultValue; for example,
                    // a missing value "Port" with default 1433 is first written as 1433 and then
                    // 1433 is returned.
                    return rk.GetValue(key, defaultValue);
                }
                finally
                {
                    // close the key
                    if (rk != null)
                        rk.Close();
                }
            }
        }

        public object GetValue(RegistryKeys rk, string key, object defaultValue)
        {
            return GetValue(GetSubKey(rk), key, defaultValue);
        }

        public object GetValue(NortanexApplication ba, RegistryKeys rk, string key, object defaultValue)
        {
            return GetValue(GetSubKey(ba, rk), key, defaultValue);
        }

        /// <summary>
        /// Every call takes the lock, so two threads can't both see a null field and build two
        /// instances for the same hive; later calls return the cached instance.
        /// </summary>
        private static RegistryManager GetRegistryManager(RegistryScope rs)
        {
            lock (_lock)
            {
                if (rs == RegistryScope.CurrentUser)
                {
                    if (_hkcuRegistryManager == null)
                        _hkcuRegistryManager = new RegistryManager(rs);
                    return _hkcuRegistryManager;
                }
                if (rs == RegistryScope.LocalMachine)
                {
                    if (_hklmRegistryManager == null)
                        _hklmRegistryManager = new RegistryManager(rs);
                    return _hklmRegistryManager;
                }
                // Any scope other than the two hives gets no instance and throws.
                throw new InvalidOperationException("No valid RegistryManager can be returned given requested scoping");
            }
        }

        /// <summary>
        /// Each access goes through GetRegistryManager, so it takes the lock even after the
        /// instance exists.
        /// </summary>
        public static RegistryManager HklmRegistryManager
        {
            get { return GetRegistryManager(RegistryScope.LocalMachine); }
        }

        public static RegistryManager HkcuRegistryManager
        {
            get { return GetRegistryManager(RegistryScope.CurrentUser); }
        }
    }
}
