/*
 * Runs a background task that drains buffered topics by posting batches of messages to the REST
 * API. The constructor creates the signaling events and starts ThreadRun, which waits on one of
 * two handle arrays depending on Paused and posts each topic whose count, size or age threshold is
 * reached through PostIfThresholdReachedAsync. After each pass it arms a timer for when the oldest
 * remaining message reaches the batch time. The Paused setter, flush requests, new-message signals
 * and the timer all wake the task through shared events, and _lock guards the pause state and the
 * timer. Dispose signals exit and waits for the task before disposing the handles.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.RestApi;
using Taldevia.PCL.Core.RestApi.Exceptions;
using Taldevia.PCL.Core.RestApi.TransientFaultHandling;

namespace Taldevia.PCL.Core.Client.Buffered
{
    internal sealed class MessageConsumer : IDisposable
    {
        /// <summary>
        /// These are the indexes that WaitHandle.WaitAny returns, so PausedEvents and RunningEvents
        /// must both list their handles in exactly this order.
        /// </summary>
        private const int IdxFlushRequested = 0;
        private const int IdxNewMessages = 1;
        private const int IdxPauseChanged = 2;
        private const int IdxThreadExit = 3;
        private const int IdxBufferPeriodExpired = 4;

        private static readonly LogHelper Log = new LogHelper(typeof(MessageConsumer).FullName);
        private readonly Task _consumerThread;
        /// <summary>
        /// Neither dummy event is set anywhere in this class; they fill the new-message and
        /// buffer-period slots of PausedEvents, which keeps the indexes aligned while paused and
        /// leaves those two signals pending until the consumer runs again.
        /// </summary>
        private readonly AutoResetEvent _eventDummy1;
        private readonly AutoResetEvent _eventDummy2;
        private readonly ITaldeviaRestApi _taldeviaRestApi;
        private readonly TopicDictionary _topicDictionary;

        private readonly object _lock = new object();
        /// <summary>
        /// Armed by StartBatchTimeTimer and cleared by StopBatchTimeTimer, both under _lock; it is
        /// null whenever no age timer is pending.
        /// </summary>
        private Timer _batchTimeTimer;
        private EventWaitHandle EventBufferPeriodExpired { get; }

        /// <summary>
        /// A flush while paused discards every queued message; a flush while running posts every
        /// non-empty topic, and EventFlushComplete is set once either is done.
        /// </summary>
        internal EventWaitHandle EventFlushRequested { get; }
        internal EventWaitHandle EventFlushComplete { get; }

        private EventWaitHandle EventPauseChanged { get; }

        /// <summary>
        /// Only RunningEvents includes this auto-reset event, so a signal that arrives while paused
        /// stays set and is handled after a resume.
        /// </summary>
        internal EventWaitHandle EventNewMessages { get; }
        private EventWaitHandle EventThreadExit { get; }

        /// <summary>
        /// The loop waits on this array while paused, which leaves only flush, pause-change and
        /// exit able to wake it.
        /// </summary>
        private WaitHandle[] PausedEvents { get; }

        private WaitHandle[] RunningEvents { get; }

        private bool _isDisposed;

        private ClientOptions Options { get; }

        /// <summary>
        /// The constructor writes this field directly; every other write goes through the Paused
        /// setter under _lock.
        /// </summary>
        private volatile bool _isPaused;

        /// <summary>
        /// Setting the same value again does nothing; a real change wakes the consumer task so it
        /// switches between the paused and running handle arrays.
        /// </summary>
        internal bool Paused
        {
            get
            {
                lock (_lock)
                {
                    return _isPaused;
                }
            }
            set
            {
                lock (_lock)
                {
                    if (_isPaused == value)
                    {
                        return;
                    }

                    _isPaused = value;
                    Log.Debug("+++++ Message consumer is now in the " + (_isPaused
                                  ? "PAUSED"
                                  : "RUNNING") + " state +++++");

                    Log.Debug("Setting signal ==| PAUSE CHANGED |==");
                    // Without this signal the task would stay blocked on the old handle array and
                    // never notice the change.
                    EventPauseChanged.Set();
                    if (_isPaused)
                    {
                        // No age-based posting can happen while paused, so the pending timer is
                        // dropped.
                        StopBatchTimeTimer();
                    }
                    else if (!AllTopicsAreEmpty())
                    {
                        // A resume with messages already queued signals new messages, so they are
                        // reconsidered at once instead of waiting for the next enqueue.
                        EventNewMessages.Set();
                    }
                }
            }
        }

        /// <summary>
        /// The consumer starts paused, so nothing is posted until some caller sets Paused to false.
        /// </summary>
        internal
        MessageConsumer(
            ClientOptions options,
            TopicDictionary topicDictionary,
            ITaldeviaRestApi pdsRestApi
        )
        {
            using (Log.DebugMethod($"options={options}, topicDictionary={topicDictionary}, pdsRestApi={pdsRestApi}"))
            {
                EventBufferPeriodExpired = new AutoResetEvent(false);
                _eventDummy1 = new AutoResetEvent(false);
                _eventDummy2 = new AutoResetEvent(false);
                EventFlushRequested = new AutoResetEvent(false);
                EventNewMessages = new AutoResetEvent(false);
                EventPauseChanged = new AutoResetEvent(false);
                // This is a manual-reset event, so once set it stays set and every later
                // WaitOne(0) check in the loop sees the exit request.
                EventThreadExit = new ManualResetEvent(false);
                PausedEvents = new WaitHandle[]
                {
                    EventFlushRequested, _eventDummy1, EventPauseChanged, EventThreadExit, _eventDummy2
                };
                RunningEvents = new WaitHandle[]
                {
                    EventFlushRequested, EventNewMessages, EventPauseChanged, EventThreadExit, EventBufferPeriodExpired
                };
                EventFlushComplete = new AutoResetEvent(false);
                Options = options;
                // This field is assigned directly rather than through Paused, so the constructor
                // raises no pause-change signal.
                _isPaused = true;
                _taldeviaRestApi = pdsRestApi;
                _topicDictionary = topicDictionary;

                // The task starts only after every field is assigned, because ThreadRun reads them
                // as soon as it runs.
                _consumerThread = new Task(ThreadRun);
                _consumerThread.Start();
            }
        }

        /// <summary>
        /// Repeated calls return at once. The handles are disposed only if the task ends within
        /// timeoutMsec; otherwise they are left in place because the task may still be using them.
        /// </summary>
        public void Dispose(int timeoutMsec)
        {
            using (Log.DebugMethod($"{timeoutMsec}"))
            {
                lock (_lock)
                {
                    if (_isDisposed)
                    {
                        return;
                    }

                    StopBatchTimeTimer();
                    Log.Debug("Setting signal ==| THREAD EXIT |==");
                    EventThreadExit.Set();
                    Log.Debug($"Consumer thread IsCompleted={_consumerThread.IsCompleted}");
                    Log.Debug($"Waiting (max {timeoutMsec} ms) for consumer thread to exit...");
                }

                // The wait happens outside _lock because the consumer task takes that lock through
                // Paused and the timer methods, and holding it here could block the task from ever
                // finishing.
                if (_consumerThread.Wait(timeoutMsec))
                {
                    Log.Debug("...terminated ok.");

                    // only dispose of thread-signaling handles if the thread has stopped
                    EventBufferPeriodExpired.Dispose();
                    _eventDummy1.Dispose();
                    _eventDummy2.Dispose();
                    EventFlushComplete.Dispose();
                    EventFlushRequested.Dispose();
                    EventNewMessages.Dispose();
                    EventPauseChanged.Dispose();
                    EventThreadExit.Dispose();
                }
                else
                {
                    Log.Error("*** TIMED OUT! ***");
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                }

                // The object is marked disposed even after a timeout, so a later call does not
                // wait again.
                _isDisposed = true;
            }
        }

        /// <summary>
        /// The timer callback only raises the signal; the consumer task does the posting on its own
        /// loop.
        /// </summary>
        private void OnBatchTimeTimerElapsed()
        {
            using (Log.DebugMethod())
            {
                Log.Debug("Setting signal ==| MAX MESSAGE AGE |==");
                EventBufferPeriodExpired.Set();
            }
        }

        /// <summary>
        /// Every topic is cast to BufferedTopic, and the check returns true when there are no
        /// topics at all.
        /// </summary>
        private bool AllTopicsAreEmpty()
        {
            return _topicDictionary.Topics.Cast<BufferedTopic>().All(bufferedTopic => bufferedTopic.QueuedCount <= 0);
        }

        /// <summary>
        /// The method returns true when the caller should make another pass: after a successful
        /// post that still leaves a threshold reached, or after a timeout. For example, with
        /// countThreshold 100, 250 queued and a BatchCount of 100, it posts 100, leaves 150 and
        /// returns true.
        /// </summary>
        private async Task<bool>
        PostIfThresholdReachedAsync(
            BufferedTopic topic,
            uint ageThresholdMsec,
            uint countThreshold,
            uint sizeThreshold
        )
        {
            using (Log.DebugMethod($"topic={topic}, ageThreshold={ageThresholdMsec:#,0} msec, countThreshold={countThreshold:#,0} msg(s), sizeThreshold={sizeThreshold:#,0} bytes"))
            {
                // Any one threshold is enough to post. For example, with ageThresholdMsec 5000 and
                // the oldest message queued 6000 ms ago, a topic holding a single message is
                // posted.
                if (topic.QueuedCount >= countThreshold || topic.QueuedBytes >= sizeThreshold ||
                    (DateTime.UtcNow - topic.OldestTimestamp).TotalMilliseconds >= ageThresholdMsec)
                {
                    Log.Debug("Threshold(s) reached/exceeded:");
                    Log.Debug(topic.QueuedCount >= countThreshold,
                              $"...COUNT: {topic.QueuedCount:#,0} >= {countThreshold:#,0}");
                    Log.Debug(topic.QueuedBytes >= sizeThreshold,
                              $"...SIZE: {topic.QueuedBytes:#,0} bytes >= {sizeThreshold:#,0} bytes");
                    Log.Debug((DateTime.UtcNow - topic.OldestTimestamp).TotalMilliseconds > ageThresholdMsec,
                              $"...AGE: {(DateTime.UtcNow - topic.OldestTimestamp).TotalMilliseconds:#,0} msec >= {ageThresholdMsec:#,0} msec");

                    // try a batch
                    var messages = topic.Dequeue(Options.BatchCount).ToList();
                    // The finally block reads this flag to decide whether the dequeued batch needs
                    // requeuing.
                    var posted = false;
                    try
                    {
                        // ThreadRun blocks on .Result for this call, so ConfigureAwait(false)
                        // keeps the continuation off the blocked context.
                        await _taldeviaRestApi.PostMessagesAsync(topic.ProjectId, topic.QueueName, messages,
                                                      topic.Headers, topic.MessageFormat).ConfigureAwait(false);
                        posted = true;
                    }
                    catch (AccessDeniedException e)
                    {
                        Log.Error("Authentication token is invalid or doesn't grant sufficient access to post messages:");
                        Log.Error(e);
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }

                        // Every non-timeout failure pauses the consumer; posting stays stopped
                        // until something sets Paused to false again, and the batch then goes out
                        // again.
                        Paused = true;
                        // Returning false here, together with the pause, makes ThreadRun stop
                        // posting.
                        return false;
                    }
                    catch (InvalidNameException e)
                    {
                        Log.Error("Object name is invalid (blank, too long, or contains illegal characters, etc):");
                        Log.Error(e);
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }

                        Paused = true;
                        return false;
                    }
                    catch (ProjectNotFoundException e)
                    {
                        Log.Error("Attempt was made to access a project (by ID) that doesn't exist on the server:");
                        Log.Error(e);
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }

                        Paused = true;
                        return false;
                    }
                    catch (QueueNotFoundException e)
                    {
                        Log.Error("Attempt was made to access a queue (by name) that doesn't exist on the server:");
                        Log.Error(e);
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }

                        Paused = true;
                        return false;
                    }
                    catch (ServerErrorException e)
                    {
                        Log.Error($"{e.ErrorCode} error from the PDS MQ server:");
                        Log.Error(e);
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }

                        Paused = true;
                        return false;
                    }
                    catch (HttpRequestExceptionWithStatus e)
                    {
                        Log.Error($"HTTP request exception occurred posting {messages.Count:#,0} message(s) to {topic.Id}:");
                        Log.Error(e);

                        Paused = true;
                        return false;
                    }
                    catch (TaskCanceledException e)
                    {
                        Log.Data($"HTTP RESULT=timeout {messages.Count:#,0} message(s) to {topic.Id}:");
                        Log.Warn($"HTTP timeout {messages.Count:#,0} message(s) to {topic.Id}:");
                        Log.Warn(e);
                        return true;
                    }
                    catch (OperationCanceledException e)
                    {
                        Log.Data($"HTTP RESULT=timeout {messages.Count:#,0} message(s) to {topic.Id}:");
                        Log.Warn($"HTTP timeout {messages.Count:#,0} message(s) to {topic.Id}:");
                        Log.Warn(e);
                        return true;
                    }
                    catch (Exception e)
                    {
                        Log.Error($"UNEXPECTED EXCEPTION occurred posting {messages.Count:#,0} message(s) to {topic.Id}:");
                        Log.Error(e);

                        Paused = true;
                        return false;
                    }
                    finally
                    {
                        // The messages of a request that failed are marked failed; they go back
                        // into the topic to be posted again on a later pass or after a resume.
                        if (!posted) topic.Enqueue(messages.Where(message => message.Status == Message.StatusType.Failed).ToList());
                    }

                    // --------------------------------------------------------------------------
                    // BEYOND THIS POINT, WE HAVE SUCCESSFULLY WRITTEN MESSAGE(S) TO REST SERVICE
                    // --------------------------------------------------------------------------

                    if (EventThreadExit.WaitOne(0))
                    {
                        // Exit was signaled while the post was running, so status events are
                        // skipped and ThreadRun sees the exit right after this returns.
                        return false;
                    }

                    // Listeners are told about the batch only after the server accepted it.
                    topic.RaiseStatusChangedEvent(messages);
                    // The thresholds are checked again for the messages still queued, so a large
                    // backlog is drained over consecutive passes.
                    return topic.QueuedCount >= countThreshold || topic.QueuedBytes >= sizeThreshold ||
                           (DateTime.UtcNow - topic.OldestTimestamp).TotalMilliseconds > ageThresholdMsec;
                }

                // When no threshold is reached, nothing is dequeued or posted.
                return false;
            }
        }

        /// <summary>
        /// Any existing timer is replaced, so at most one age timer is pending at a time.
        /// </summary>
        private void StartBatchTimeTimer(double delayMsec)
        {
            lock (_lock)
            {
                StopBatchTimeTimer();
                // Dispose may have stopped the timer and set the exit signal since the consumer
                // last checked it; no new timer is started then.
                if (EventThreadExit.WaitOne(0)) return;
                Log.Debug($"Starting Max-Message-Age timer for {DateTime.UtcNow.AddMilliseconds(delayMsec):HH:mm:ss.ffff}; {TimeSpan.FromMilliseconds(delayMsec).ToString(@"hh\:mm\:ss\.ffff")} ({delayMsec:#,0} msec) from now");
                // The cast drops fractional milliseconds; for example, a delay of 1800.7 becomes
                // 1800.
                _batchTimeTimer = new Timer(OnBatchTimeTimerElapsed, (int)delayMsec);
            }
        }

        /// <summary>
        /// The method returns at once when no timer is armed. An OperationCanceledException from
        /// Cancel is ignored and any other exception is logged, so the consumer loop and Dispose
        /// are not interrupted.
        /// </summary>
        private void StopBatchTimeTimer()
        {
            lock (_lock)
            {
                try
                {
                    if (_batchTimeTimer == null)
                    {
                        return;
                    }

                    Log.Debug("Canceling Max-Message-Age timer");
                    try
                    {
                        _batchTimeTimer.Cancel();
                    }
                    catch (OperationCanceledException)
                    {
                        // ignore
                    }

                    _batchTimeTimer.Dispose();
                    // Clearing the field makes later stop calls return early.
                    _batchTimeTimer = null;
                }
                catch (Exception e)
                {
                    Log.Error("UNEXPECTED EXCEPTION in StopBatchTimeTimer");
                    Log.Error(e);
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                }
            }
        }

        /// <summary>
        /// This is the body of the consumer task. It sleeps until a signal arrives, posts or
        /// discards messages, rearms the age timer, and repeats until exit is signaled or an
        /// exception escapes.
        /// </summary>
        private void
        ThreadRun()
        {
            try
            {
                using (Log.DebugMethod())
                {
                    Log.Trace("Thread loop starts");
                    while (true)
                    {
                        // When several handles are signaled, WaitAny returns the lowest index. A
                        // flush request therefore wins over the others, and the other auto-reset
                        // events stay set for later passes.
                        var evt = Paused
                                      ? WaitHandle.WaitAny(PausedEvents)
                                      : WaitHandle.WaitAny(RunningEvents);
                        if (evt == IdxThreadExit)
                        {
                            break;
                        }

                        Log.Debug("Paused={0}", Paused);

                        Log.Debug(evt == IdxBufferPeriodExpired, "Wake up: ==| MAX MESSAGE AGE |==");
                        Log.Debug(evt == IdxFlushRequested, "Wake up: ==| FLUSH REQUESTED |==");
                        Log.Debug(evt == IdxNewMessages, "Wake up: ==| NEW MESSAGES |==");
                        Log.Debug(evt == IdxPauseChanged, "Wake up: ==| PAUSE CHANGED |==");

                        // The options are read again on every wake-up. For example, a BatchSizeKb
                        // of 64 gives a threshold of 65,536 bytes.
                        var batchTimeMsec = (uint) Options.BatchTimeMsec;
                        var batchCount = (uint) Options.BatchCount;
                        // This starts at the current time and is lowered to the oldest message
                        // timestamp of any topic visited, which then sets the timer delay.
                        var oldestTimestamp = DateTime.UtcNow;
                        var batchSizeBytes = (uint)(Options.BatchSizeKb * 1024);

                        if (evt == IdxFlushRequested)
                        {
                            if (Paused)
                            {
                                // discard everything
                                foreach (var topic in _topicDictionary.Topics.Cast<BufferedTopic>()
                                                                       .Where(topic => topic.QueuedCount > 0))
                                {
                                    // While paused, a flush throws queued messages away instead of
                                    // posting them.
                                    topic.Clear();
                                }

                                Log.Debug("Setting signal ==| FLUSHED |==");
                                // The flush is acknowledged right away, and continue skips the
                                // posting and timer logic.
                                EventFlushComplete.Set();
                                Log.Debug("Going back to sleep after discarding messages");
                                continue;
                            }

                            // A count threshold of 1 makes every non-empty topic qualify, so a
                            // flush posts whatever is queued.
                            batchCount = 1;
                            StopBatchTimeTimer();
                        }

                        if (!Paused)
                        {
                            bool anySuccessfulPosts;
                            bool tryAgain;
                            do
                            {
                                // A flush seeds this with true, so its loop repeats until the
                                // topics are empty, a post pauses the consumer, or exit is
                                // signaled.
                                anySuccessfulPosts = evt == IdxFlushRequested;
                                foreach (var topic in _topicDictionary.Topics.Cast<BufferedTopic>()
                                                                       .Where(topic => topic.QueuedCount > 0))
                                {
                                    // The post is evaluated before the ||, so an earlier success
                                    // never short-circuits the posting of later topics.
                                    anySuccessfulPosts =
                                        PostIfThresholdReachedAsync(topic, batchTimeMsec, batchCount, batchSizeBytes
                                        ).Result || anySuccessfulPosts;
                                    // A failed post sets Paused, so the remaining topics are left
                                    // untouched until a resume.
                                    if (Paused || EventThreadExit.WaitOne(0))
                                    {
                                        break;
                                    }

                                    // This is read after the post, so it reflects the messages
                                    // that are still queued.
                                    if (topic.OldestTimestamp < oldestTimestamp)
                                    {
                                        oldestTimestamp = topic.OldestTimestamp;
                                    }
                                }

                                // try again if interrupted by a flush request, but at least one post was successful
                                tryAgain = !EventThreadExit.WaitOne(0) && !Paused && !AllTopicsAreEmpty();
                            } while (tryAgain && anySuccessfulPosts);
                        }

                        // The exit is checked after posting, so exit wins even when more messages
                        // remain queued.
                        if (EventThreadExit.WaitOne(0))
                        {
                            // exit thread loop
                            Log.Debug("Exiting the thread loop");
                            break;
                        }

                        // A flush's loop ends only on exit, a pause or empty topics, so a flush
                        // ends up either here or on the exit path, and both set
                        // EventFlushComplete.
                        if (Paused || AllTopicsAreEmpty())
                        {
                            StopBatchTimeTimer();
                            if (evt == IdxFlushRequested)
                            {
                                Log.Debug("Setting signal ==| FLUSHED |==");
                                EventFlushComplete.Set();
                            }
                        }
                        else
                        {
                            StopBatchTimeTimer();
                            // For example, with BatchTimeMsec 5000 and the oldest message queued
                            // 3200 ms ago, the delay is 1800 ms. An overdue message gives a
                            // negative value, which is raised to MinimumTimerInterval.
                            var delayMsec = Math.Max(ClientOptions.MinimumTimerInterval,
                                                     Options.BatchTimeMsec -
                                                     (DateTime.UtcNow - oldestTimestamp).TotalMilliseconds);
                            StartBatchTimeTimer(delayMsec);
                        }

                        Log.Debug("Going back to sleep");
                    }

                    // Setting this on exit keeps anyone waiting for a flush from blocking after
                    // the task ends.
                    EventFlushComplete.Set();
                    Log.Debug("Thread EXIT");
                    Log.Flush();
                }
            }
            catch (Exception e)
            {
                // An unexpected exception ends the task. It signals flush complete so waiters are
                // released, and it sets Paused, which stops the age timer.
                Log.Error("UNEXPECTED EXCEPTION in consumer thread");
                Log.Error(e);
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }

                EventFlushComplete.Set();
                Paused = true;
            }
        }

        /// <summary>
        /// This overload waits without a time limit for the consumer task to finish.
        /// </summary>
        public void Dispose()
        {
            Dispose(Timeout.Infinite);
        }
    }
}
