/*
 * Holds the settings a client is built from: application identity, the account token, batch limits
 * for count, size and time, the retry policy, the server address and whether pending messages are
 * flushed on dispose. Both constructors and data-contract deserialization start from the defaults
 * set in OnDeserializing and then overwrite them. Setters of the range-limited and required
 * properties reject bad values through ThrowIf, and OnDeserialized refuses a deserialized instance
 * whose values escaped those checks. Equality compares every setting, while the hash code uses
 * only the three identity strings, so equal instances still hash alike.
 */
namespace Taldevia.PCL.Core.Client
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Taldevia.PCL.Common;
    using Taldevia.PCL.Core.Logging;
    using Taldevia.PCL.Core.RestApi.TransientFaultHandling;

    /// <summary>
    /// Client configuration options.
    /// </summary>
    [DataContract(IsReference = true)]
    internal sealed class ClientOptions : IEquatable<ClientOptions>
    {
        #region Fields

        /// <summary>
        /// Default retry policy.
        /// </summary>
        public static readonly HttpRetryPolicy RetryPolicyDefault = HttpRetryPolicy.DefaultProgressive;

        /// <summary>
        /// Default Cloud server.
        /// </summary>
        public static readonly Uri ServerUriDefault = new Uri("https://mq.dataservices.example", UriKind.Absolute);

        /// <summary>
        /// Shared logger; each constructor and serialization callback wraps its body in a
        /// DebugMethod scope from it.
        /// </summary>
        private static readonly LogHelper Log = new LogHelper(typeof(ClientOptions).FullName);

        /// <summary>
        /// Minimum number of messages per batch.
        /// </summary>
        public const int BatchCountLow = 1;

        /// <summary>
        /// Default number of messages per batch.
        /// </summary>
        public const int BatchCountDefault = 100;

        /// <summary>
        /// Maximum number of messages per batch.
        /// </summary>
        public const int BatchCountHigh = 500;

        /// <summary>
        /// Minimum batch size (in KB).
        /// </summary>
        public const int BatchSizeKbLow = 1;

        /// <summary>
        /// Default batch size (in KB).
        /// </summary>
        public const int BatchSizeKbDefault = 100;

        /// <summary>
        /// Maximum batch size (in KB).
        /// </summary>
        public const int BatchSizeKbHigh = 2*1024;

        /// <summary>
        /// Minimum batch time (in milliseconds).
        /// </summary>
        public const int BatchTimeMsecLow = 20;

        /// <summary>
        /// Default batch time (in milliseconds).
        /// </summary>
        public const int BatchTimeMsecDefault = 5*1000; // 5 seconds

        /// <summary>
        /// Maximum batch time (in milliseconds).
        /// </summary>
        public const int BatchTimeMsecHigh = 300*1000; // 5 minutes
        
        /// <summary>
        /// Minimum timer interval.
        /// </summary>
        internal const int MinimumTimerInterval = 20; // milliseconds

        /// <summary>
        /// Substituted for a null application name, version or deployment identifier in the first
        /// constructor, so those three properties are non-null after construction, which
        /// OnDeserialized and GetHashCode rely on.
        /// </summary>
        private const string Unknown = "unknown";
        /// <summary>
        /// Backing fields for the range-checked batch limits. The copy constructor and
        /// OnDeserializing write them directly, bypassing the setter checks, so only in-range
        /// values belong here; for example BatchSizeKb accepts 1 through 2048, since its upper
        /// bound is 2*1024.
        /// </summary>
        private int _batchCount;
        private int _batchSizeKb;
        private int _batchTimeMsec;
        /// <summary>
        /// Required references: the retry policy and server setters reject null, and
        /// OnDeserializing seeds both with the static defaults, so a fresh instance starts with
        /// neither null.
        /// </summary>
        private HttpRetryPolicy _retryPolicy;
        private Uri _serverUri;
        /// <summary>
        /// Account token; it is required, and both the constructor's debug log and ToString print
        /// it as *** rather than its value.
        /// </summary>
        private string _validationToken;

        #endregion

        #region Properties

        /// <summary>
        /// Application name.  We'll use <see cref="Unknown"/> if set to null.
        /// </summary>
        [DataMember]
        public string AppName { get; private set; }

        /// <summary>
        /// Application version.  We'll use <see cref="Unknown"/> if set to null.
        /// </summary>
        [DataMember]
        public string AppVersion { get; private set; }

        /// <summary>
        /// Optional identifier for current deployment environment.  Can be used as part of application metrics.  <see cref="Unknown"/> if set to null.
        /// </summary>
        [DataMember]
        public string AppDeployedId { get; private set; }

        /// <summary>
        /// Maximum number of messages per batch, ranging from (inclusively) <see cref="BatchCountLow"/> to <see cref="BatchCountHigh"/>.
        /// </summary>
        /// <exception cref="InvalidPropertyValueException">Thrown when value is out of range.</exception>
        [DataMember]
        public int BatchCount
        {
            get { return _batchCount; }
            // Accepts 1 to 500 inclusive and stores what ThrowIf.PropOutOfRange returns; 0 or 501
            // throws InvalidPropertyValueException before the assignment, so the previous value
            // stays in place.
            set { _batchCount = ThrowIf.PropOutOfRange(value, BatchCountLow, BatchCountHigh, nameof(BatchCount)); }
        }

        /// <summary>
        /// Maximum batch size (in KB), ranging from (inclusively) <see cref="BatchSizeKbLow"/> to <see cref="BatchSizeKbHigh"/>.
        /// </summary>
        /// <exception cref="InvalidPropertyValueException">Thrown when value is out of range.</exception>
        [DataMember]
        public int BatchSizeKb
        {
            get { return _batchSizeKb; }
            set { _batchSizeKb = ThrowIf.PropOutOfRange(value, BatchSizeKbLow, BatchSizeKbHigh, nameof(BatchSizeKb)); }
        }

        /// <summary>
        /// Maximum batch time (in milliseconds), ranging from (inclusively) <see cref="BatchTimeMsecLow"/> to <see cref="BatchTimeMsecHigh"/>.
        /// </summary>
        /// <exception cref="InvalidPropertyValueException">Thrown when value is out of range.</exception>
        [DataMember]
        public int BatchTimeMsec
        {
            get { return _batchTimeMsec; }
            // Range is 20 ms to 300,000 ms (five minutes); the lower bound equals
            // MinimumTimerInterval.
            set { _batchTimeMsec = ThrowIf.PropOutOfRange(value, BatchTimeMsecLow, BatchTimeMsecHigh, nameof(BatchTimeMsec)); }
        }

        /// <summary>
        /// If true, flush messages when the client is disposed.  Otherwise, discard the messages that didn't reach the server.
        /// </summary>
        [DataMember]
        public bool FlushOnDispose { get; set; }

        /// <summary>
        /// Retry policy.
        /// </summary>
        /// <exception cref="InvalidPropertyValueException">Thrown when value is null.</exception>
        [DataMember]
        public HttpRetryPolicy RetryPolicy
        {
            get { return _retryPolicy; }
            // Null is rejected; any other value is kept as the same reference, which matters
            // because Equals compares retry policies by reference rather than by value.
            set { _retryPolicy = ThrowIf.PropNull(value, nameof(RetryPolicy)); }
        }

        /// <summary>
        /// Cloud or local server.
        /// </summary>
        /// <exception cref="InvalidPropertyValueException">Thrown when value is null.</exception>
        [DataMember]
        public Uri ServerUrl
        {
            get { return _serverUri; }
            set { _serverUri = ThrowIf.PropInvalid(value, nameof(ServerUrl)); }
        }

        /// <summary>
        /// In cloud, this is the value of Account Key of the associated user.
        /// </summary>
        /// <exception cref="InvalidPropertyValueException">Thrown when value is null.</exception>
        [DataMember]
        public string ValidationToken
        {
            get { return _validationToken; }
            set { _validationToken = ThrowIf.PropNull(value, nameof(ValidationToken)); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Construct a <see cref="ClientOptions"/> instance.
        /// </summary>
        /// <param name="appName">Arbitrary application name.</param>
        /// <param name="appVersion">Arbitrary application version.</param>
        /// <param name="validationToken">API key associated with an account.</param>
        /// <param name="appDeployedId">Optional identifier of deployment environment/location, e.g., "Production", "test-us-7", etc.</param>
        public ClientOptions(string appName, string appVersion, string validationToken, string appDeployedId = null)
        {
            // Debug scope around construction; the token is logged as *** while the other
            // arguments appear verbatim.
            using (Log.DebugMethod($"{nameof(appName)}={appName}, {nameof(appVersion)}={appVersion}, {nameof(validationToken)}=***, {nameof(appDeployedId)}={appDeployedId}"))
            {
                // Make sure everything has been initialized properly.
                OnDeserializing(default(StreamingContext));

                // Defaults are already in place from OnDeserializing, so only identity and token
                // are assigned here; a null name, version or deployment id becomes "unknown"
                // instead of failing.
                AppName = appName ?? Unknown;
                AppVersion = appVersion ?? Unknown;
                // The token is the only argument checked by ThrowIf.ParamNull; a null token stops
                // construction here, before AppDeployedId is assigned.
                ValidationToken = ThrowIf.ParamNull(validationToken, nameof(validationToken));
                AppDeployedId = appDeployedId ?? Unknown;
            }
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">Options to copy from.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="other"/> is null.</exception>
        public ClientOptions(ClientOptions other)
        {
            // other is interpolated into the log before the null check; a null reference
            // interpolates as empty text, so this line does not throw.
            using (Log.DebugMethod($"{nameof(other)}={other}"))
            {
                // Make sure everything has been initialized properly.
                OnDeserializing(default(StreamingContext));

                // Checked only after the defaults are set; a null other throws before any value is
                // copied.
                ThrowIf.ParamNull(other, nameof(other));
                AppName = other.AppName;
                AppVersion = other.AppVersion;
                FlushOnDispose = other.FlushOnDispose;
                // Batch limits, policy and server go straight into the backing fields without
                // re-running the setter checks, because they come from an instance that already
                // holds them; the retry policy reference is shared, not cloned.
                _batchCount = other.BatchCount;
                _batchSizeKb = other.BatchSizeKb;
                _batchTimeMsec = other.BatchTimeMsec;
                _retryPolicy = other.RetryPolicy;
                _serverUri = other.ServerUrl;
                // The token goes through its setter, so it is null-checked again.
                ValidationToken = other.ValidationToken;
                AppDeployedId = other.AppDeployedId;
            }
        }

        /// <summary>
        /// Test for reference and value equality.
        /// </summary>
        public bool Equals(ClientOptions other)
        {
            // This == is the overloaded operator, which calls static object.Equals; that method
            // handles a null side itself before calling any override, so this check does not
            // recurse.
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Every setting takes part: strings compare ordinally, the retry policy only by
            // reference and the server through RefersToSameServerAs. Two separately built
            // instances with the same identity and default policy are equal, because
            // OnDeserializing gives both the same RetryPolicyDefault reference.
            return string.Equals(AppName, other.AppName) &&
                   string.Equals(AppVersion, other.AppVersion) &&
                   FlushOnDispose == other.FlushOnDispose &&
                   _batchCount == other.BatchCount &&
                   _batchSizeKb == other.BatchSizeKb &&
                   _batchTimeMsec == other.BatchTimeMsec &&
                   ReferenceEquals(_retryPolicy, other.RetryPolicy) &&
                   _serverUri.RefersToSameServerAs(other.ServerUrl) &&
                   ValidationToken == other.ValidationToken &&
                   string.Equals(AppDeployedId, other.AppDeployedId);
        }

        /// <summary>
        /// Compare instances.
        /// </summary>
        /// <param name="left">Left side.</param>
        /// <param name="right">Right side.</param>
        /// <returns>True if objects are equal, false if not.</returns>
        public static bool operator ==(ClientOptions left, ClientOptions right) => Equals(left, right);

        /// <summary>
        /// Compare instances.
        /// </summary>
        /// <param name="left">Left side.</param>
        /// <param name="right">Right side.</param>
        /// <returns>True if objects are not equal, false if they are.</returns>
        public static bool operator !=(ClientOptions left, ClientOptions right) => !Equals(left, right);

        /// <summary>
        /// Test if this instance refers to the same Message Queue server as the specified instance.
        /// </summary>
        /// <param name="other">Other instance to check.</param>
        /// <returns>True if both instances refer to the same Message Queue server, false otherwise.</returns>
        public bool HasSameServerUrl(ClientOptions other) =>
            other != null && string.Equals(ServerUrl.ToString(), other.ServerUrl.ToString(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Test for reference and value equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            // A null or a non-ClientOptions object ends in false: the as cast yields null, which
            // Equals(ClientOptions) rejects.
            if (obj == null) return false;
            return ReferenceEquals(this, obj) || Equals(obj as ClientOptions);
        }

        /// <summary>
        /// Get has code for this instance.
        /// </summary>
        public override int GetHashCode() => (((AppName.GetHashCode()*397) ^ AppVersion.GetHashCode()) * 397) ^ ValidationToken.GetHashCode();

        /// <summary>
        /// Convert to a useful string.
        /// </summary>
        public override string ToString() =>
            $"{{{nameof(ClientOptions)}: {nameof(AppName)}={AppName}, " +
            $"{nameof(AppVersion)}={AppVersion}, " +
            $"{nameof(BatchCount)}={BatchCount.ToString("#,0", CultureInfo.CurrentCulture)}, " +
            $"{nameof(BatchSizeKb)}={BatchSizeKb.ToString("#,0", CultureInfo.CurrentCulture)}, " +
            $"{nameof(BatchTimeMsec)}={BatchTimeMsec.ToString("#,0", CultureInfo.CurrentCulture)}, " +
            $"{nameof(FlushOnDispose)}: {FlushOnDispose}, " +
            $"{nameof(RetryPolicy)}={RetryPolicy}, " +
            $"{nameof(ServerUrl)}={ServerUrl}, " +
            $"{nameof(ValidationToken)}=***, " +
            $"{nameof(AppDeployedId)}={AppDeployedId}}}";

        #endregion

        #region OnDeserializing and OnDeserialized

        /// <summary>
        /// Initialize things prior to deserialization.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // DataContractSerializer does not run constructors, so this callback is where defaults
            // come from for deserialized instances; both constructors also call it first. Any
            // member absent from the data keeps 100 messages, 100 KB, 5,000 ms, the default retry
            // policy and server, and flush-on-dispose.
            using (Log.DebugMethod($"{nameof(context)}={context}"))
            {
                // Fields are written directly because the default constants lie inside their
                // ranges, so the setter checks would add nothing.
                _batchCount = BatchCountDefault;
                _batchSizeKb = BatchSizeKbDefault;
                _batchTimeMsec = BatchTimeMsecDefault;
                _retryPolicy = RetryPolicyDefault;
                _serverUri = ServerUriDefault;
                // Flushing on dispose is on unless a caller or the serialized data turns it off.
                FlushOnDispose = true;
            }
        }

        /// <summary>
        /// Verify things post-deserialization.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            using (Log.DebugMethod($"{nameof(context)}={context}"))
            {
                // Catches instances whose identity strings or token were absent from the data
                // (OnDeserializing sets no defaults for them) or whose batch values lie outside
                // their ranges; any such case throws InvalidOperationException rather than leaving
                // a half-valid object.
                if (AppName == null ||
                    AppVersion == null ||
                    BatchCount < BatchCountLow || BatchCount > BatchCountHigh ||
                    BatchSizeKb < BatchSizeKbLow || BatchSizeKb > BatchSizeKbHigh ||
                    BatchTimeMsec < BatchTimeMsecLow || BatchTimeMsec > BatchTimeMsecHigh ||
                    RetryPolicy == null ||
                    ServerUrl == null ||
                    ValidationToken == null ||
                    AppDeployedId == null)
                {
                    throw new InvalidOperationException("Invalid object state after deserialization");
                }
            }
        }

        #endregion
    }
}
