using System;
using Microsoft.Win32;
using System.Reflection;
using ZALDANO.Utility;
using ZALDANO.Common;
using ZALDANO.Data.CurrentApp;

namespace ZALDANO.Utility {
	/// <summary>
	/// Registry manager handles getting and setting registry entries on two primary branches
	/// HKEY_CURRENT_USER and HKEY_LOCAL_MACHINE.
	/// 
	/// Provides a common location for NORTANEX to store information related to it in the Windows
	/// registry for persistant storage apart from configuration.  The difference here with
	/// these settings and configuration is that these values would likely never be
	/// altered by an end user normally, or if they were it could not be harmful in any way.
	/// 
	/// ie. Location of Epic system connection file, documents, running state, etc
	/// </summary>
    public sealed class RegistryManager {
        //Singleton pattern !!
		private RegistryManager(RegistryScope rs) {
			_registryScope = rs;
		}

		/// <summary>
		/// Maps the instance's scope to a hive; an unknown scope value throws on every access.
		/// </summary>
		private Microsoft.Win32.RegistryKey CurrentKey {
			get {
				if ( _registryScope == RegistryScope.CurrentUser ) return Registry.CurrentUser;
				else if ( _registryScope == RegistryScope.LocalMachine ) return Registry.LocalMachine;
				else throw new InvalidOperationException("Can't return current key for current object state");
			}
		}

		private string CurrentRoot {
			get {
				return EnumConfiguration.CurrentRootKey;
			}
		}

		private string GetSubKey(RegistryKeys rk) {
			return String.Format("{0}{1}",CurrentRoot,StringEnum.GetStringValue(rk) );
		}

		/// <summary>
		/// Joins root, application and key strings directly, so each part must carry its own
		/// separators.
		/// </summary>
		private string GetSubKey(NortanexApplication ba, RegistryKeys rk) {
			return String.Format("{0}{1}{2}",CurrentRoot, StringEnum.GetStringValue(ba), StringEnum.GetStringValue(rk) );
		}

		/// <summary>
		/// Always throws, so the overloads that take only a key name fail before any registry
		/// access.
		/// </summary>
		private string GetSubKey(System.Reflection.Assembly a) {
			throw new ArgumentException("No valid sub key specified for calling assembly");
		}

		public void SetValue(string key, object value) {
			SetValue(GetSubKey(Assembly.GetCallingAssembly()),key,value);
		}

		/// <summary>
		/// Creates sk when it does not exist yet, closing the key CreateSubKey returns, then
		/// reopens it writable.
		/// </summary>
		public void SetValue(string sk, string key, object value) {
			lock( _lock ) {
				RegistryKey rk = CurrentKey.OpenSubKey(sk,true);
				if( rk == null ) {
					CurrentKey.CreateSubKey(sk).Close();
					rk = CurrentKey.OpenSubKey(sk,true);
				}
				try {
					rk.SetValue(key, value);
				} finally {
					if ( rk != null ) rk.Close();
				}
			}
		}

		public void SetValue(RegistryKeys rk, string key, object value) {
			SetValue(GetSubKey(rk),key,value);
		}

		public void SetValue(NortanexApplication ba, RegistryKeys rk, string key, object value) {
			SetValue(GetSubKey(ba, rk),key,value);
		}

		public object GetValue(string key) {
			return GetValue(GetSubKey(Assembly.GetCallingAssembly()), key);
		}

		public object GetValue(string sk, string key) {
			lock ( _lock ) {
				// Opens read-only; a missing subkey yields null rather than an exception.
				RegistryKey rk = CurrentKey.OpenSubKey(sk,false);
				try {
					if ( rk == null )
						return null;
					else
						return rk.GetValue(key);
				}
				finally {
					if ( rk != null ) rk.Close();
				}
			}
		}

		public object GetValue(RegistryKeys rK, string key) {
			return GetValue(GetSubKey(rK),key);
		}
	
		public object GetValue(NortanexApplication ba, RegistryKeys rK, string key) {
			return GetValue(GetSubKey(ba, rK),key);
		}

		/// <summary>
		/// Reads under sk and writes key with defaultValue when the subkey or the value is absent,
		/// so the first read persists the default. Holds _lock while calling SetValue, which takes
		/// it again; this relies on Monitor locks being re-entrant on the same thread.
		/// </summary>
		public object GetValue(string sk, string key, object defaultValue) {
			lock( _lock ) {
				RegistryKey rk = CurrentKey.OpenSubKey(sk,false);
				try {
					if( rk == null ) {
						// With no subkey, SetValue creates it, and the default is returned without
						// reading it back.
						SetValue(sk, key, defaultValue);
						return defaultValue;
					}
					else {
						//if no key, we create one with default value sent in
						if( rk.GetValue(key) == null )
							SetValue(sk, key, defaultValue);

						// rk was opened before the write above but reads the same registry key, so
						// this returns the value just stored; defaultValue covers a value that is
						// still absent.
						return rk.GetValue(key, defaultValue);
					}
				}
				finally {
					if ( rk != null ) rk.Close();
				}
			}
		}

		public object GetValue(RegistryKeys rk, string key, object defaultValue) {
			return GetValue(GetSubKey(rk), key, defaultValue);
		}

		public object GetValue(NortanexApplication ba, RegistryKeys rk, string key, object defaultValue) {
			return GetValue(GetSubKey(ba, rk), key, defaultValue);
		}

		private RegistryScope _registryScope;

		// All singleton assignment and class members that support it must be held by
		// the same instance.  We chose to put the member singleton variables here.
		// This is because initialization using a static constructor.  Initialization
		// using the constructors via singleton pattern for instance occurs atomically
		// but there is no way to guarantee that another instance isn't created in the
		// period from class non initialization and when the constructor is finished.
		// We could do static initialization, but concurrency is handled better using
		// the control lock method if there is a condition exists for single thread 
		// initialization (field not set).
		private static volatile RegistryManager _hklmRegistryManager = null;
		private static volatile RegistryManager _hkcuRegistryManager = null;
		/// <summary>
		/// The same lock guards both singleton creation and every registry read and write, so all
		/// registry access through this class is serialized across both scopes.
		/// </summary>
		private static object _lock = typeof(RegistryManager);

		/// <summary>
		/// Return the local machine registry manager
		/// </summary>
		public static RegistryManager HklmRegistryManager {
			get {
				return GetRegistryManager(RegistryScope.LocalMachine);
			}
		}

		/// <summary>
		/// Get the current user registry manager
		/// </summary>
		public static RegistryManager HkcuRegistryManager {
			get {
				return GetRegistryManager(RegistryScope.CurrentUser);
			}
		}

		/// <summary>
		/// Creates each scope's instance lazily under _lock, so concurrent first calls share one
		/// instance per scope.
		/// </summary>
		private static RegistryManager GetRegistryManager( RegistryScope rs ) {
			lock( _lock ) { 
				if ( rs == RegistryScope.CurrentUser ) {
					if ( _hkcuRegistryManager == null ) _hkcuRegistryManager = new RegistryManager(rs);
					return _hkcuRegistryManager;
				}
				else if ( rs == RegistryScope.LocalMachine ) {
					if ( _hklmRegistryManager == null ) _hklmRegistryManager = new RegistryManager(rs);
					return _hklmRegistryManager;
				}
				else {
					throw new InvalidOperationException("No valid RegistryManager can be returned given requested scoping");
				}
			}
		}
    }

    public enum RegistryScope {
        LocalMachine = 1,
        CurrentUser = 2,
    }
}
