/*
 * Every post passes through IsTrackingEnabled, which combines startup and stop state, the user's
 * pause and the client's opt-in flag; when it is false, the post is dropped and gives a null
 * Message. StartupAsync must run first: it builds the client, serializer and subsession under
 * _lock, then posts the started event. Posting, pausing, opt-in changes and the dispose in
 * ShutdownAsync all take _lock, so none of them runs while another is half done. Post binds the
 * topic for each send and forwards each newly seen topic's StatusChanged to this object's event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Taldevia.PCL.Common;
using Taldevia.PCL.Core.Client;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.RestApi;
using Taldevia.PCL.Core.Serialization;
using Taldevia.PCL.Core.Utils;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Eventing.EventingActors;
using Taldevia.PCL.Eventing.SessionTracker;

namespace Taldevia.PCL.Tracking
{
    /// <summary>
    /// Joins the client, the serializer and the session tracker: events are stamped with the
    /// default subsession, serialized with the session id and posted to the app_eventinfo queue;
    /// data dictionaries go to their own queue. The server, token and project come from the
    /// settings; the user's opt-in is kept in the local settings.
    /// </summary>
    internal sealed class AutoTracker : IAutoTracker
    {
        private const string EventQueueName = "app_eventinfo";
        private const string KeyProjectId = "ProjectId";
        private const string KeyServerUrl = "ServerUrl";
        /// <summary>
        /// This is the only key kept in the local settings; it is written with bool.ToString(),
        /// giving "True" or "False", and read back with bool.TryParse.
        /// </summary>
        private const string KeyUserHasOptedIn = "UserHasOptedIn";
        private const string KeyValidationToken = "ValidationToken";

        private static readonly LogHelper Log = new LogHelper(typeof(AutoTracker).FullName);

        /// <summary>
        /// Guards the client, the serializer and the default subsession.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Topics already given the StatusChanged forwarder; HashSet.Add returning false stops a
        /// second handler for the same topic. ShutdownAsync empties it.
        /// </summary>
        private readonly HashSet<AbstractTopic> _topics = new HashSet<AbstractTopic>();
        private AbstractClient _client;
        private OnRamp _onRamp;
        private string _projectId;
        private JsonSerializer _serializer;
        private Subsession _subsession;
        /// <summary>
        /// Set only by PauseAsync and cleared only by ResumeAsync, apart from opt-in, so opting in
        /// again does not undo a pause the user asked for.
        /// </summary>
        private bool _userPaused;

        public static AutoTracker Instance => Singleton<AutoTracker>.GetInstance();

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public bool IsStarted { get; private set; }

        public bool IsStopped { get; private set; }

        /// <summary>
        /// The order of the checks matters: _client is null until StartupAsync, and IsStarted being
        /// false stops the &amp;&amp; chain before _client is read.
        /// </summary>
        public bool IsTrackingEnabled => IsStarted && !IsStopped && !_userPaused && _client.UserHasOptedIn;

        public Task<bool> FlushAsync(int timeoutMsec = Constants.DefaultApiTimeout, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod($"timeoutMsec={timeoutMsec}"))
            {
                // Before startup there is no client, and the flush reports success at once.
                return _client?.FlushAsync(timeoutMsec, cancellationToken) ?? Task.FromResult(true);
            }
        }

        public Task<bool> GetUserOptInAsync()
        {
            bool userHasOptedIn;
            // A missing or unparsable value counts as not opted in; for example, "True" gives
            // true, while "yes" fails TryParse and gives false.
            return Task.FromResult(bool.TryParse(SettingsGlobal.Instance.GetLocalValue(KeyUserHasOptedIn), out userHasOptedIn) && userHasOptedIn);
        }

        public Task<Message> PostDataAsync(IDictionary<string, string> data, string queueName, Dictionary<string, string> userDefined = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod($"queueName={queueName}"))
            {
                lock (_lock)
                {
                    // Checked under the same lock in which ShutdownAsync disposes the client and
                    // sets IsStopped, so no post can fall between those two steps.
                    if (!IsTrackingEnabled)
                    {
                        Log.Debug("Tracking is not enabled; data for '{0}' dropped", queueName);
                        return Task.FromResult<Message>(null);
                    }
                    // Serialize may first raise SessionStateChanged, so an expired event can be
                    // handed to its topic ahead of this data.
                    return Post(_serializer.Serialize(data), queueName, userDefined, cancellationToken);
                }
            }
        }

        public Task<Message> PostEventAsync(EventingEvent @event, Subsession subsession = null, Dictionary<string, string> userDefined = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod())
            {
                lock (_lock)
                {
                    if (!IsTrackingEnabled)
                    {
                        Log.Debug("Tracking is not enabled; event dropped");
                        return Task.FromResult<Message>(null);
                    }
                    // A subsession from the caller replaces the default one made at startup; the
                    // stamped dictionary is serialized and sent to the event queue.
                    var json = _serializer.Serialize(@event.StampEvent(subsession ?? _subsession).Dictionary);
                    return Post(json, EventQueueName, userDefined, cancellationToken);
                }
            }
        }

        public Task SetUserOptInAsync(bool userHasOptedIn)
        {
            using (Log.DebugMethod($"userHasOptedIn={userHasOptedIn}"))
            {
                var settings = SettingsGlobal.Instance;
                // Saved even before startup, and the next StartupAsync reads it back through
                // GetUserOptInAsync.
                settings.SetLocalValue(KeyUserHasOptedIn, userHasOptedIn.ToString());
                settings.SaveLocalSettings();
                lock (_lock)
                {
                    // With no client yet, the stored value takes effect only at startup.
                    if (_client != null)
                        ApplyUserOptIn(userHasOptedIn);
                }
                return Task.CompletedTask;
            }
        }

        public async Task ShutdownAsync(int timeoutMsec = Constants.DefaultApiTimeout, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod($"timeoutMsec={timeoutMsec}"))
            {
                // Calling this before startup, or a second time, does nothing.
                if (!IsStarted || IsStopped)
                    return;
                // The stopped event goes through the usual check, so it is dropped when the user
                // is paused or opted out; the flush then sends what is queued before the client is
                // disposed.
                await PostEventAsync(EventingApp.Stopped(_onRamp), cancellationToken: cancellationToken);
                await _client.FlushAsync(timeoutMsec, cancellationToken);
                lock (_lock)
                {
                    _client.Dispose(timeoutMsec);
                    // Clearing the set lets topics bound by a client from a later startup get
                    // their forwarders again.
                    _topics.Clear();
                    IsStopped = true;
                }
            }
        }

        public Task StartupAsync(string appName, OnRamp onRamp, StartupDetails details = null, PostStartupEventHandler postStartupTasks = null, object postStartupEventContext = null, CancellationToken cancellationToken = default(CancellationToken), string nativeVersion = null)
        {
            // Only the argument order changes: nativeVersion moves to second place.
            return StartupAsync(appName, nativeVersion, onRamp, details, postStartupTasks, postStartupEventContext, cancellationToken);
        }

        public async Task StartupAsync(string appName, string nativeVersion, OnRamp onRamp, StartupDetails details = null, PostStartupEventHandler postStartupTasks = null, object postStartupEventContext = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod($"appName={appName}, nativeVersion={nativeVersion}, onRamp={onRamp}"))
            {
                var settings = SettingsGlobal.Instance;
                // With no nativeVersion, the app version reported by the OS-specific layer is
                // used.
                var options = new ClientOptions(appName, nativeVersion ?? OsSpecificGlobal.Instance.GetAppVersion(),
                    settings.GetValue(KeyValidationToken))
                {
                    ServerUrl = new Uri(settings.GetValue(KeyServerUrl, ClientOptions.ServerUriDefault.ToString()))
                };
                // Read before the lock, since C# does not allow await inside a lock block.
                var userHasOptedIn = await GetUserOptInAsync();
                lock (_lock)
                {
                    _projectId = settings.GetValue(KeyProjectId);
                    _client = ClientFactory.CreateClient(options);
                    // This has to follow CreateClient because it writes to _client. A pause made
                    // before startup still holds, since _userPaused is kept.
                    ApplyUserOptIn(userHasOptedIn);
                    _serializer = new JsonSerializer(manageSessionId: true);
                    // Subscribing before the first Serialize call means the first session expiry
                    // is not missed.
                    _serializer.SessionStateChanged += OnSessionStateChanged;
                    _subsession = new Subsession(appName, DateTime.UtcNow);
                    _onRamp = onRamp;
                    IsStarted = true;
                    // Resetting IsStopped lets a tracker that was shut down be started again.
                    IsStopped = false;
                }
                // The started event is dropped if the user has not opted in; postStartupTasks runs
                // only after this post has finished.
                await PostEventAsync(EventingApp.Started(onRamp, null, details), cancellationToken: cancellationToken);
                postStartupTasks?.Invoke(this, new PostStartupEventArgs(postStartupEventContext));
            }
        }

        public Task PauseAsync()
        {
            lock (_lock)
            {
                _userPaused = true;
                // Before startup, _client is null, so only the flag is set.
                _client?.Pause();
            }
            return Task.CompletedTask;
        }

        public Task ResumeAsync()
        {
            lock (_lock)
            {
                _userPaused = false;
                _client?.Resume();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opting out pauses the client; opting in resumes it unless the user paused tracking.
        /// </summary>
        private void ApplyUserOptIn(bool userHasOptedIn)
        {
            _client.UserHasOptedIn = userHasOptedIn;
            // Opting out only clears the client's flag. Resume is called only when opting in while
            // unpaused: true with no pause resumes the client, while true after PauseAsync leaves
            // it paused.
            if (userHasOptedIn && !_userPaused)
                _client.Resume();
        }

        /// <summary>
        /// An expired session is reported with the old session id, before the new one is made.
        /// The serializer raises this inside Serialize, under the lock.
        /// </summary>
        private void OnSessionStateChanged(object sender, SessionStateChangedEventArgs e)
        {
            // The serializer calls this while a post holds _lock. The expired event always carries
            // the default subsession, and its post task is not awaited.
            if (e.IsExpired)
                Post(_serializer.Serialize(EventingApp.Expired(_onRamp).StampEvent(_subsession).Dictionary), EventQueueName, null, CancellationToken.None);
        }

        private Task<Message> Post(string json, string queueName, Dictionary<string, string> userDefined, CancellationToken cancellationToken)
        {
            // The topic is bound again for every message, using the project id read from the
            // settings at startup.
            var topic = _client.BindTopic(_projectId, queueName);
            if (_topics.Add(topic))
                topic.StatusChanged += (sender, e) => StatusChanged?.Invoke(this, e);
            return topic.PostMessageAsync(json, userDefined, cancellationToken);
        }
    }
}
