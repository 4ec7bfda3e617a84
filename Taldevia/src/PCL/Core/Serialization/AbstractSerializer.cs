using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using Taldevia.PCL.Common;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Properties;

namespace Taldevia.PCL.Core.Serialization
{
    /// <summary>
    /// Base class for serializing a dictionary of key-value pairs that manages a shared session ID.
    /// </summary>
    internal abstract class AbstractSerializer
    {
        #region Private Member Variables

        /// <summary>
        /// Interface for writing log entries.
        /// </summary>
        private static readonly LogHelper Log = new LogHelper(typeof(AbstractSerializer).FullName);


        /// <summary>
        /// Default value of this.SessionIdTimeoutMsec.
        /// </summary>
        private const double DefaultSessionIdTimeout = 1800000;

        /// <summary>
        /// Name of the TaldeviaDictionary key containing the session ID.
        /// </summary>
        private const string SessionIdKey = "app_session_uuid";

        /// <summary>
        /// Minimum allowed value of this.SessionIdTimeoutMsec.
        /// </summary>
        private const int SessionIdTimeoutMsecMin = 0;


        /// <summary>
        /// Field for property CollisionOption.
        /// </summary>
        private KeyCollisionOption _collisionOption;

        /// <summary>
        /// Collection of common key-value pairs that are output into every serialized dictionary.
        /// </summary>
        private readonly IDictionary<string, object> _commonKvps = new Dictionary<string, object>();

        /// <summary>
        /// Field for property LastAccess.
        /// </summary>
        private DateTime _lastAccess = DateTime.UtcNow;

        /// <summary>
        /// Field for property ManageSessionId.
        /// </summary>
        private bool _manageSessionId;

        /// <summary>
        /// Backing field for property SessionIdTimeoutMsec.
        /// </summary>
        private double _sessionIdTimeoutMsec = DefaultSessionIdTimeout;

        /// <summary>
        /// Current state of the shared session ID.
        /// </summary>
        private SessionState _sessionState;

        #endregion

        #region Public & Protected Methods and Constructors

        /// <summary>
        /// Initializes a new instance of the AbstractSerializer class.
        /// </summary>
        protected AbstractSerializer(bool manageSessionId = true)
        {
            // The log text uses String.Format without a culture, so a bool renders as "True" or
            // "False" here in any culture.
            using (Log.DebugMethod(String.Format("manageSessionId={0}", manageSessionId), ".ctor"))
            {
                // Per-instance collisions default to failing; Serialize(IList) is the only
                // overload that reads this option, the others always fail on a duplicate.
                _collisionOption = KeyCollisionOption.FailIfExists;
                // Set through the property before the state is Initialized: with a false backing
                // field and true passed in, the setter forces a refresh, which starts the session
                // early.
                this.ManageSessionId = manageSessionId;
                // Reset to Initialized after the setter ran, so the first Serialize call starts
                // the session again and raises Started.
                _sessionState = SessionState.Initialized;

                // Add automatic kvps.
                if (manageSessionId)
                {
                    // The ID is created here as well as in RefreshSessionId, so it is present even
                    // before the first refresh.
                    _commonKvps[SessionIdKey] = Guid.NewGuid().ToString();
                }
            }
        }

        /// <summary>
        /// Adds a common key-value pair that is output into every serialized dictionary.
        /// </summary>
        /// <param name="key"> Key of the key-value pair to add. </param>
        /// <param name="value"> Value associated with the key to add. </param>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. -or- value is null. </exception>
        /// <exception cref="ArgumentException" accessor="get"> key is invalid. -or- value is invalid. </exception>
        public void AddCommonKvp(string key, string value)
        {
            // Logged before the null checks, so a null key or value appears as empty text in the
            // log rather than failing.
            using (Log.DebugMethod("key=" + key + ", value=" + value, "AddCommonKvp"))
            {
                ThrowIf.ParamNull(key, "key");
                // IsValidKey and IsValidValue currently accept every string, so only the null
                // checks can reject input.
                if (!IsValidKey(key))
                {
                    throw new ArgumentException(
                        String.Format(
                            CultureInfo.CurrentCulture,
                            Resources.Arg1IsNotValidKey,
                            key),
                        "key");
                }
                ThrowIf.ParamNull(value, "value");
                if (!IsValidValue(value))
                {
                    throw new ArgumentException(
                        String.Format(
                            CultureInfo.CurrentCulture,
                            Resources.Arg1IsNotValidValue,
                            value),
                        "value");
                }

                // The indexer overwrites an existing key, including the session ID key, without an
                // exception.
                _commonKvps[key] = value;
            }
        }

        /// <summary>
        /// Removes all common key-value pairs from this AbstractSerializer.
        /// </summary>
        public void ClearCommonKvps()
        {
            using (Log.DebugMethod(null, "ClearCommonKvps"))
            {
                // This also removes the session ID; it comes back only when RefreshSessionId next
                // writes it (on expiry or ForceRefresh).
                _commonKvps.Clear();
            }
        }

        /// <summary>
        /// Removes the common key-value pair from this AbstractSerializer instance was added with AddCommonKvp().
        /// </summary>
        /// <param name="key"> Key of the key-value pair to be removed. </param>
        /// <returns> true if the item is successfully removed; otherwise, false.
        /// This method also returns false if item was not found in this AbstractSerializer. </returns>
        /// <exception cref="ArgumentNullException" accessor="get"> key is null. </exception>
        /// <exception cref="ArgumentException" accessor="get"> key is invalid. </exception>
        public bool RemoveCommonKvp(string key)
        {
            using (Log.DebugMethod("key=" + key, "RemoveCommonKvp"))
            {
                ThrowIf.ParamNull(key, "key");
                if (!IsValidKey(key))
                {
                    throw new ArgumentException(Resources.Arg1IsNotValidKey, "key");
                }

                // Returns false for an unknown key instead of throwing.
                return _commonKvps.Remove(key);
            }
        }

        /// <summary>
        /// Refreshes the session ID that will be shared by this and all other serializer instances.
        /// </summary>
        /// <param name="sessionStateForceAction"> Forces the session state to be stopped or refreshed.
        /// Do not force the session state unless you really understand what you are doing. </param>
        public void RefreshSessionId(SessionStateRefreshActions sessionStateForceAction = SessionStateRefreshActions.Default)
        {
            // With session management off, even ForceStop and ForceRefresh do nothing.
            if (!this.ManageSessionId)
            {
                return;
            }

            // Expiry is measured before _lastAccess is updated, so the gap is since the previous
            // refresh; with the default 1,800,000 ms, a call 31 minutes after the last one expires
            // the session (1,860,000 > 1,800,000). A timeout of 0 expires on any later call with a
            // positive gap.
            bool sessionExpired =
                (DateTime.UtcNow - _lastAccess).TotalMilliseconds > this.SessionIdTimeoutMsec;
            // Every refresh, including ForceStop, resets the idle clock.
            _lastAccess = DateTime.UtcNow;
            // ForceStop returns before the start branch, so it neither changes the ID nor raises
            // Started.
            if (sessionStateForceAction == SessionStateRefreshActions.ForceStop)
            {
                _sessionState = SessionState.Stopped;
                RaiseSessionStateChangedEvent(SessionStateChangedEventArgs.StateChangeType.Stopped);
                return;
            }
            // A Stopped session is restarted here only by expiry or ForceRefresh; Serialize never
            // calls this once Stopped.
            if (_sessionState == SessionState.Initialized ||
                sessionExpired ||
                sessionStateForceAction == SessionStateRefreshActions.ForceRefresh)
            {
                _sessionState = SessionState.Started;

                // ForceRefresh takes priority over expiry, so handlers see Stopped rather than
                // Expired, then Started.
                if (sessionStateForceAction == SessionStateRefreshActions.ForceRefresh)
                {
                    RaiseSessionStateChangedEvent(SessionStateChangedEventArgs.StateChangeType.Stopped);

                    // The new ID replaces the old value after handlers have seen Stopped, so a
                    // handler reading the kvps then still sees the old ID.
                    _commonKvps[SessionIdKey] = Guid.NewGuid().ToString();
                }
                else if (sessionExpired)
                {
                    RaiseSessionStateChangedEvent(SessionStateChangedEventArgs.StateChangeType.Expired);

                    _commonKvps[SessionIdKey] = Guid.NewGuid().ToString();
                }

                // Raised on every start, including the first from Initialized, which changes no
                // ID.
                RaiseSessionStateChangedEvent(SessionStateChangedEventArgs.StateChangeType.Started);
            }
        }

        /// <summary>
        /// Serializes the user-supplied key-value pairs that, together with the common key-value pairs
        /// supplied in calls to AddCommonKvp(), are output into the serialized NameValuePair object.
        /// </summary>
        /// <param name="kvps"> User-supplied key-value pairs. </param>
        public string Serialize(IDictionary<string, string> kvps)
        {
            // Logging tolerates a null argument; the null check follows on the next line.
            using (Log.DebugMethod("kvps=" + (kvps == null ? "(null)" : String.Format("[Count: {0}]", kvps.Count)), "Serialize"))
            {
                kvps = ThrowIf.ParamNull(kvps, "kvps");

                // A stopped session is not refreshed, so the last session ID, if still present,
                // keeps being sent unchanged.
                if (_sessionState != SessionState.Stopped)
                {
                    RefreshSessionId();
                }

                // Copied into an object-valued dictionary because MergeDictionaries takes
                // IDictionary<string, object>.
                var keyValuePairs = new Dictionary<string, object>(kvps.Count);
                foreach (string key in kvps.Keys)
                {
                    keyValuePairs.Add(key, kvps[key]);
                }
                // User keys always fail on collision with common keys here, whatever
                // CollisionOption is; a user key named app_session_uuid throws
                // DuplicateKeyException.
                return OnSerialize(MergeDictionaries(new[] { keyValuePairs, _commonKvps }, KeyCollisionOption.FailIfExists));
            }
        }

        /// <summary>
        /// Serializes the user-supplied key-value pairs that, together with the common key-value pairs
        /// supplied in calls to AddCommonKvp(), are output into the serialized NameValuePair object.
        /// </summary>
        /// <param name="dictionary"> User-supplied key-value pairs. </param>
        public string Serialize(TaldeviaDictionary dictionary)
        {
            using (Log.DebugMethod("kvps=" + (dictionary == null ? "(null)" : String.Format("[Count: {0}]", dictionary.Count)), "Serialize"))
            {
                dictionary = ThrowIf.ParamNull(dictionary, "dictionary");

                if (_sessionState != SessionState.Stopped)
                {
                    RefreshSessionId();
                }

                // If no common kvps exist, MergeDictionaries returns the caller's own underlying
                // dictionary rather than a copy.
                return OnSerialize(MergeDictionaries(new[] { dictionary.Dictionary, _commonKvps }, KeyCollisionOption.FailIfExists));
            }
        }

        /// <summary>
        /// Serializes the user-supplied key-value pairs that, together with the common key-value pairs
        /// supplied in calls to AddCommonKvp(), are output into the serialized NameValuePair object.
        /// </summary>
        /// <param name="dictionaryList"> List of user-supplied key-value pairs. </param>
        /// <exception cref="ArgumentNullException"> dictionaryList is null. </exception>
        /// <exception cref="ArgumentException"> dictionaryList is empty. </exception>
        public string Serialize(IList<TaldeviaDictionary> dictionaryList)
        {
            // Counts a null list as 0 only for the log message.
            using (Log.DebugMethod(String.Format("dictionaryList=[Count: {0}]", dictionaryList != null ? dictionaryList.Count : 0), "Serialize"))
            {
                dictionaryList = ThrowIf.ParamNull(dictionaryList, "dictionaryList");

                // An empty list is rejected because MergeDictionaries would index dictionaries[0]
                // on an empty list.
                if (!dictionaryList.Any())
                {
                    throw new ArgumentException(Resources.ListMustContainAtLeastOneDictionary, "dictionaryList");
                }

                var dictionariesTemp = new List<IDictionary<string, object>>(dictionaryList.Count);
                dictionariesTemp.AddRange(dictionaryList.Select(dictionary => dictionary.Dictionary));
                // The list is merged with CollisionOption before the session refresh, so a
                // collision here throws without touching the idle clock or session state.
                IDictionary<string, object> mergedDictionary = MergeDictionaries(dictionariesTemp, this.CollisionOption);

                if (_sessionState != SessionState.Stopped)
                {
                    RefreshSessionId();
                }

                // The merged result always fails on a collision with the common kvps, regardless
                // of CollisionOption.
                return OnSerialize(MergeDictionaries(new[] { mergedDictionary, _commonKvps }, KeyCollisionOption.FailIfExists));
            }
        }

        #endregion Public & Protected Methods and Constructors

        #region Public & Protected Properties and Events

        /// <summary>
        /// Occurs when the shared session ID state changes.
        /// </summary>
        public event EventHandler<SessionStateChangedEventArgs> SessionStateChanged;

        /// <summary>
        /// Specifies what to do when an attempt is made to insert a key with a duplicate name
        /// in the serialized dictionary.
        /// </summary>
        public KeyCollisionOption CollisionOption
        {
            get { return _collisionOption; }
            set { _collisionOption = value; }
        }

        /// <summary>
        /// Gets or sets a value of whether to automatically add and refresh the shared session ID in the serialized dictionary.
        /// Changing this property to true forces the session to refresh.
        /// </summary>
        public bool ManageSessionId
        {
            get
            {
                return _manageSessionId;
            }
            set
            {
                // Repeating the current value does nothing, so setting true twice does not force a
                // second refresh.
                if (_manageSessionId == value)
                {
                    return;
                }

                // Stored before calling RefreshSessionId, which returns early unless
                // ManageSessionId is already true.
                _manageSessionId = value;
                if (value)
                {
                    this.RefreshSessionId(SessionStateRefreshActions.ForceRefresh);
                }
                else
                {
                    // Turning management off deletes the session ID kvp; turning it back on forces
                    // a refresh, which restores it with a new ID.
                    this.RemoveCommonKvp(SessionIdKey);
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum time to reuse the current session ID before expiring it
        /// and allocating a new one.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"> value is less than 0. </exception>
        public double SessionIdTimeoutMsec
        {
            get
            {
                return _sessionIdTimeoutMsec;
            }

            set
            {
                // Only negative values are rejected; 0 and positive infinity are accepted. NaN
                // passes too, and then no expiry comparison is ever true.
                if (value < SessionIdTimeoutMsecMin)
                {
                    throw new ArgumentOutOfRangeException(
                        "SessionIdTimeoutMsec",
                        String.Format(
                            CultureInfo.CurrentCulture,
                            Resources.Arg1IsLessThanTheMinimumValueOfArg2,
                            value,
                            SessionIdTimeoutMsecMin));
                }

                _sessionIdTimeoutMsec = value;
            }
        }

        #endregion Public & Protected Properties and Events

        #region Debug Info

        /// <summary>
        /// Returns a culture-independent string representation of this AbstractSerializer instance.
        /// </summary>
        public override string ToString()
        {
            string elementDelimiter = String.Empty;
            var dictionaryStr = new StringBuilder();
            // Append takes no format, so the braces are single here; only AppendFormat doubles
            // them.
            dictionaryStr.Append("{Dictionary<string, object>: [");
            foreach (string key in _commonKvps.Keys)
            {
                dictionaryStr.AppendFormat(
                    "{0}{{\"{1}\", \"{2}\"}}", elementDelimiter, key, _commonKvps[key]);
                elementDelimiter = ", ";
            }
            dictionaryStr.Append("]}");

            return String.Format(
                        "{{AbstractSerializer: CollisionOption={0}, LastAccess={1:HH:mm:ss ffff}, ManageSessionId={2}, " +
                        "SessionIdTimeoutMsec={3:#,0} msec ({4:#,0} minutes), CommonKvps={5}}}",
                        this.CollisionOption,
                        _lastAccess,
                        this.ManageSessionId,
                        this.SessionIdTimeoutMsec,
                        this.SessionIdTimeoutMsec / 60000,
                        dictionaryStr);

        }

        #endregion Debug Info

        #region Non-public Methods

        /// <summary>
        /// Serializes the specified key-value pairs into a string based on the data format
        /// supported by the derived serializer class.
        /// </summary>
        protected abstract string OnSerialize(IDictionary<string, object> keyValuePairs);

        #endregion Non-public Methods

        #region Private Helpers

        private static bool IsValidKey(string key)
        {
            return true;
        }

        private static bool IsValidValue(string value)
        {
            return true;
        }

        /// <summary>
        /// Dictionaries are merged in list order; a later duplicate is written over with
        /// ReplaceIfExists, skipped with IgnoreIfExists, or throws with FailIfExists.
        /// </summary>
        private static IDictionary<string, object> MergeDictionaries(
            IList<IDictionary<string, object>> dictionaries,
            KeyCollisionOption collisionOption)
        {
            // Optimization.
            if (dictionaries.Count == 1 ||
                dictionaries.Count == 2 && !dictionaries[1].Any())
            {
                // This shortcut hands back the first dictionary itself; the result must not be
                // modified, since it may be a caller's or a TaldeviaDictionary's storage.
                return dictionaries[0];
            }

            var mergedDictionary = new Dictionary<string, object>();

            foreach (IDictionary<string, object> dictionary in dictionaries)
            {
                foreach (string key in dictionary.Keys)
                {
                    // IgnoreIfExists falls through both branches, so the first value seen wins.
                    if (!mergedDictionary.ContainsKey(key) || collisionOption == KeyCollisionOption.ReplaceIfExists)
                    {
                        mergedDictionary[key] = dictionary[key];
                    }
                    else if (collisionOption == KeyCollisionOption.FailIfExists)
                    {
                        throw new DuplicateKeyException(key);
                    }
                }
            }
            return mergedDictionary;
        }

        private void RaiseSessionStateChangedEvent(SessionStateChangedEventArgs.StateChangeType changeType)
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call does not cause a null invocation.
            var sessionStateChanged = SessionStateChanged;
            if (sessionStateChanged != null)
            {
                sessionStateChanged(this, new SessionStateChangedEventArgs(changeType));
            }
        }

        #endregion Private Helpers

        #region Public & Protected Types

        /// <summary>
        /// Specifies what to do when an attempt is made to insert a key with a duplicate name
        /// in the serialized NameValuePair dictionary.
        /// </summary>
        public enum KeyCollisionOption
        {
            /// <summary>
            /// Throws DuplicateKeyException if a duplicate key is found.
            /// </summary>
            FailIfExists = 0,

            /// <summary>
            /// Ignores a duplicate key if it is found.
            /// </summary>
            IgnoreIfExists = 1,

            /// <summary>
            /// Replaces an existing value with a duplicate value if a dupicate key is found.
            /// </summary>
            ReplaceIfExists = 2
        }

        /// <summary>
        /// Specifies the current state of a shared session.
        /// </summary>
        public enum SessionState
        {
            /// <summary>
            /// The session is initialized.
            /// </summary>
            Initialized,

            /// <summary>
            /// The session is started.
            /// </summary>
            Started,

            /// <summary>
            /// The session is stopped.
            /// </summary>
            Stopped
        }

        #endregion Public & Protected Types
    }
}
