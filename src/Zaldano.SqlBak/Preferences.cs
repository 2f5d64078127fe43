#region namespace declarations

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Reflection;
using ZALDANO;

#endregion

namespace Zaldano.SqlBak
{
    /// <summary>
    /// Process-wide settings object reached through Instance; the values below are the defaults
    /// used when a key is absent from the loaded XML.
    /// </summary>
    public class Preferences:IDisposable
    {
        #region Private Declarations
        private const int MAXRETRIES = 3;
        private const int SECONDSBETWEENFAILURES = 5;
        private const int MAXFAILURES = 1;

        private int _maxRetries = MAXRETRIES;
        private int _secondsBetweenRetries = SECONDSBETWEENFAILURES;
        private int _maxFailures = MAXFAILURES;
        private int _sqlCommandTimeout = 600;
        private bool _useSpecifiedTimeout = true;
        private bool _allowRetryOnFailure;
        private bool _allowTemporarySuspend;
        private string _emailAddress = string.Empty;
        private string _outgoingMailServer = string.Empty;
        private bool _allowEmailOnFailure;
        private int _smtpPortNumber = 25;
        #endregion

        /// <summary>
        /// Preferences is a singleton, private constructor
        /// </summary>
        private Preferences()
        {
        }

        /// <summary>
        /// The PreferencesUpdated event occurs whenenever the preferences
        /// are updated.  This is a thread-safe delegate.
        /// </summary>
        public event EventHandler PreferencesUpdated;

        /// <summary>
        /// Retrieves or stores whether the service should attempt to retry a
        /// backup or restore operation on failure.
        /// </summary>
        [PersistenceKey("ARF")]
        public bool AllowRetryOnFailure
        {
            get { return _allowRetryOnFailure; }
            set
            {
                // Turning retries off puts MaxRetries back to 3, so a later re-enable starts from
                // the default rather than a stale count.
                if (!value) _maxRetries = MAXRETRIES;
                _allowRetryOnFailure = value;
            }
        }

        /// <summary>
        /// Retrieves or stores whether the service should temporarily suspend a
        /// backup or restore operation on failure.
        /// </summary>
        [PersistenceKey("ATS")]
        public bool AllowTemporySuspend
        {
            get { return _allowTemporarySuspend; }
            set
            {
                // Same rule as retries: disabling suspend resets the failure threshold to 1.
                if (!value) _maxFailures = MAXFAILURES;
                _allowTemporarySuspend = value;
            }
        }

        /// <summary>
        /// Retrieves or stores the maximum number of retries that should take
        /// place during a failure.
        /// </summary>
        [PersistenceKey("MaxRetries")]
        public int MaxRetries
        {
            get { return _maxRetries; }
            set
            {
                _maxRetries = value;
            }
        }

        /// <summary>
        /// Retrieves or stores the number of seconds to wait between a failure
        /// and retry operation.
        /// </summary>
        [PersistenceKey("SBR")]
        public int SecondsBetweenRetries
        {
            get { return _secondsBetweenRetries; }
            set
            {
                _secondsBetweenRetries = value;
            }
        }

        /// <summary>
        /// Retrieves or stores the number of failures which the service can
        /// tolerate before suspending all jobs.
        /// </summary>
        [PersistenceKey("MFS")]
        public int MaxFailuresForSuspend
        {
            get { return _maxFailures; }
            set
            {
                _maxFailures = value;
            }
        }

        /// <summary>
        /// Retrieves or stores the email address to notify when a job has failed.
        /// </summary>
        [PersistenceKey("EM")]
        public string EmailAddress
        {
            get { return _emailAddress; }
            set { _emailAddress = value; }
        }

        /// <summary>
        /// Retrieves or stores the SMTP server to use to send email.
        /// </summary>
        [PersistenceKey("MS")]
        public string OutgoingMailServer
        {
            get { return _outgoingMailServer; }
            set { _outgoingMailServer = value; }
        }

        /// <summary>
        /// Retrieves or stores whether the service should send mail on job failures.
        /// </summary>
        [PersistenceKey("AMF")]
        public bool AllowEmailOnFailure
        {
            get { return _allowEmailOnFailure; }
            set { _allowEmailOnFailure = value; }
        }

        /// <summary>
        /// Retrieves or stores SMTP port number.
        /// </summary>
        [PersistenceKey("SPN")]
        public int SmtpPort
        {
            get { return _smtpPortNumber; }
            set { _smtpPortNumber = value; }
        }

        [PersistenceKey("UQT")]
        public bool UseSpecifiedTimeout
        {
            get { return _useSpecifiedTimeout; }
            set { _useSpecifiedTimeout = value; }
        }

        [PersistenceKey("QTO")]
        public int SqlCommandTimeout
        {
            get { return _sqlCommandTimeout; }
            set
            {
                _sqlCommandTimeout = value;
            }
        }

        /// <summary>
        /// Invokes the PreferencesUpdated event.
        /// </summary>
        protected void OnPreferencedUpdated()
        {
            if (PreferencesUpdated != null)
            {
                PreferencesUpdated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Tells the Preferences object that bulk updates will be 
        /// performed.
        /// </summary>
        public void BeginUpdate()
        {
        }

        /// <summary>
        /// Tells the Prefereces object that bulk updates are done
        /// and raises the PreferencesUpdated event.
        /// </summary>
        public void EndUpdate()
        {
            OnPreferencedUpdated();
        }

        /// <summary>
        /// Loads the preferences from an Xml node.
        /// </summary>
        /// <param name="node">Configuration node, found either
        /// at the system or user level.</param>
        public void LoadFromXml(XmlNode node)
        {
            try
            {
                // The persistence-key maps are rebuilt whenever they were already built once or
                // either map is missing, so every load builds fresh maps.
                if (_loadedReflection || _mutators == null ||
                    _accessors == null) LoadReflectionObjects();

                // Order matters: AllowRetryOnFailure and AllowTemporySuspend are set before
                // MaxRetries and MaxFailuresForSuspend, so a false flag cannot wipe a count read
                // just after it.
                AllowRetryOnFailure = XmlPersistence.GetXmlValue(node, "ARF") != null ?
                    bool.Parse(XmlPersistence.GetXmlValue(node, "ARF").ToString()) : _allowRetryOnFailure;
                AllowTemporySuspend = XmlPersistence.GetXmlValue(node, "ATS") != null ?
                    bool.Parse(XmlPersistence.GetXmlValue(node, "ATS").ToString()) : _allowTemporarySuspend;
                // Missing counts fall back to the constants (3, 5, 1), not to the current value,
                // unlike the other keys, which keep what the object already holds.
                MaxRetries = XmlPersistence.GetXmlValue(node, "MaxRetries") != null ?
                    int.Parse(XmlPersistence.GetXmlValue(node, "MaxRetries").ToString()) : MAXRETRIES;
                SecondsBetweenRetries = XmlPersistence.GetXmlValue(node, "SBR") != null ?
                    int.Parse(XmlPersistence.GetXmlValue(node, "SBR").ToString()) : SECONDSBETWEENFAILURES;
                MaxFailuresForSuspend = XmlPersistence.GetXmlValue(node, "MFS") != null ?
                    int.Parse(XmlPersistence.GetXmlValue(node, "MFS").ToString()) : MAXFAILURES;
                EmailAddress = XmlPersistence.GetXmlValue(node, "EM") != null ? XmlPersistence.GetXmlValue(node, "EM").ToString() : _emailAddress;
                OutgoingMailServer = XmlPersistence.GetXmlValue(node, "MS") != null ? XmlPersistence.GetXmlValue(node, "MS").ToString() : _outgoingMailServer;
                AllowEmailOnFailure = XmlPersistence.GetXmlValue(node, "AMF") != null ? bool.Parse(XmlPersistence.GetXmlValue(node, "AMF").ToString()) : _allowEmailOnFailure;
                SmtpPort = XmlPersistence.GetXmlValue(node, "SPN") != null ? int.Parse(XmlPersistence.GetXmlValue(node, "SPN").ToString()) : _smtpPortNumber;
                UseSpecifiedTimeout = XmlPersistence.GetXmlValue(node, "UQT") != null ?
                    bool.Parse(XmlPersistence.GetXmlValue(node, "UQT").ToString()) : _useSpecifiedTimeout;
                SqlCommandTimeout = XmlPersistence.GetXmlValue(node, "QTO") != null ?
                    int.Parse(XmlPersistence.GetXmlValue(node, "QTO").ToString()) : _sqlCommandTimeout;

            }
            catch (Exception exc)
            {
                // Any parse failure is only logged; keys set before the bad one keep their new
                // values, the rest keep their old ones, and PreferencesUpdated is not raised here.
                Logger.Log(exc);
            }
        }

        /// <summary>
        /// Writes one property element per PersistenceKey, named by the key, so the names match
        /// what LoadFromXml reads. Needs LoadFromXml to have run first, because _accessors is null
        /// until then.
        /// </summary>
        public XmlNode ToXml(XmlElement parent)
        {
            // The element is created in the parent's document but not appended; the caller must
            // attach the returned node.
            XmlElement preferences = parent.OwnerDocument.CreateElement("Configuration");

            foreach (KeyValuePair<string, AccessorDelegate> _accessor in _accessors)
            {
                XmlElement property = parent.OwnerDocument.CreateElement("property");
                property.SetAttribute("name", _accessor.Key);
                // Values are written with ToString, so booleans come out as "True"/"False", which
                // bool.Parse accepts on reload.
                property.SetAttribute("value",_accessor.Value(this).ToString());
                preferences.AppendChild(property);
            }

            return preferences;
        }

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {

        }

        #region Private static members

        /// <summary>
        /// The Type object is shared process-wide, so any other code locking on typeof(Preferences)
        /// contends with this lock.
        /// </summary>
        private static Object _lock = typeof(Preferences);

        /// <summary>
        /// Returns the singleton instance of the Preferences object.
        /// </summary>
        /// <remarks>
        /// Preferences is a singleton object, and the instance property
        /// always returns the same singleton instance.
        /// </remarks>
        /// <returns>Singleton instance of Preferences.</returns>
        public static Preferences Instance
        {
            get
            {
                // Creation and the check happen under one lock, so concurrent first calls still
                // get a single instance.
                lock (_lock)
                {
                    if (_preferences == null)
                        _preferences = new Preferences();

                    return _preferences;
                }
            }
        }

        public static void DisposeInstance()
        {
            //Dispose and release the singleton instance
            lock (_lock)
            {
                if (_preferences != null)
                {
                    _preferences.Dispose();
                    // After this, the next Instance call creates a new object holding the
                    // defaults, not the loaded values.
                    _preferences = null;
                }
            }
        }

        /// <summary>
        /// Maps each PersistenceKey to compiled get/set delegates for the public instance property
        /// carrying it. Only the first attribute on a property is used; two properties sharing one
        /// key make Add throw.
        /// </summary>
        private static void LoadReflectionObjects()
        {
            _mutators = new Dictionary<string, MutatorDelegate>();
            _accessors = new Dictionary<string, AccessorDelegate>();
            Type type = typeof(Preferences);
            foreach (PropertyInfo Property in type.GetProperties(BindingFlags.Instance |
                                                                 BindingFlags.Public))
            {
                object[] p = Property.GetCustomAttributes(typeof(PersistenceKeyAttribute), true);
                for (int i = 0; i < p.Length; i++)
                {
                    PersistenceKeyAttribute persistAttribute = (PersistenceKeyAttribute)p[i];
                    _accessors.Add(persistAttribute.Key, DynamicMethodFactory.CreateAccessorDelegate(Property));
                    _mutators.Add(persistAttribute.Key, DynamicMethodFactory.CreateMutatorDelegate(Property));
                    break;
                }
            }
            _loadedReflection = true;
        }

        private static Dictionary<string, MutatorDelegate> _mutators = null;

        private static Dictionary<string, AccessorDelegate> _accessors = null;

        private static volatile Preferences _preferences;
        private static bool _loadedReflection = false;

        #endregion
    }
}
