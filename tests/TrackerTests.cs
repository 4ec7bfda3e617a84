/*
 * Drives AutoTracker end to end against the in-process message-queue server that Host starts,
 * checking what actually lands in each queue. Most tests call Host.StartAsync first, which opts
 * in, resumes, and starts tracking only if it is not already on, so the tests share one tracker
 * and one session in whatever order they run. Host.Posted counts a queue's messages before the job
 * and returns only those added after a flush, which keeps earlier tests' messages out of each
 * assertion. Tests that opt out, pause or shorten the session timeout put the setting back so that
 * later tests still see tracking on.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Taldevia.PCL;
using Taldevia.PCL.Core.RestApi;
using Taldevia.PCL.Core.RestApi.Exceptions;
using Taldevia.PCL.Core.Serialization;
using Taldevia.PCL.Eventing.EventingActors;
using Taldevia.PCL.Eventing.EventingObjects;
using Taldevia.PCL.Tracking;
using Xunit;

namespace Taldevia.Tests
{
    /// <summary>
    /// AutoTracker through the real client and the stand-in server.
    /// </summary>
    public class TrackerTests
    {
        static AutoTracker Tracker => AutoTracker.Instance;

        static Task PostButtonEvent()
        {
            // The tests recognise this event in app_eventinfo by its actor, its clicked action and
            // its ok label.
            return Tracker.PostEventAsync(EventingUser.Clicked(new EventingButton("ok")));
        }

        [Fact]
        public async Task EventAndDataReachTheirQueuesWithTheSessionFields()
        {
            await Host.StartAsync();
            // Both posts go through the same tracker, so the event and the data record must carry
            // the same app_session_uuid.
            var events = await Host.Posted("app_eventinfo", PostButtonEvent);
            var data = await Host.Posted("dev_usage_ledm", () => Tracker.PostDataAsync(
                new System.Collections.Generic.Dictionary<string, string> { { "pages", "12" } }, "dev_usage_ledm"));

            var evt = Assert.Single(events);
            Assert.Equal("user", (string)evt["app_event_actor"]);
            Assert.Equal("clicked", (string)evt["app_event_action"]);
            Assert.Equal("ok", (string)evt["app_event_object_label"]);
            // The subsession label is the app name given to StartupAsync in Host.StartAsync.
            Assert.Equal("TestApp", (string)evt["app_event_subsession_label"]);
            Assert.NotNull((string)evt["app_event_subsession_seqnum"]);
            Assert.Equal("12", (string)Assert.Single(data)["pages"]);
            Assert.Equal((string)evt["app_session_uuid"], (string)data[0]["app_session_uuid"]);
        }

        [Fact]
        public async Task OptInIsSavedAndOptedOutNothingIsSent()
        {
            await Host.StartAsync();
            await Tracker.SetUserOptInAsync(false);
            try
            {
                var file = Path.Combine(OsSpecificGlobal.Instance.GetLocalSettingsFolder(), "IXVEVO", "Taldevia.Tests", "TALDEVIA", "TaldeviaLocalSettings.xml");
                // Opting out is written to the local settings file under the subfolder Host chose,
                // and is read back here from disk as the string False.
                Assert.Equal("False", XDocument.Load(file).Root.Element("UserHasOptedIn").Value);
                Assert.False(await Tracker.GetUserOptInAsync());
                Assert.Empty(await Host.Posted("app_eventinfo", PostButtonEvent));
            }
            finally
            {
                // Opt-in is restored in finally so a failed assertion cannot leave the shared
                // tracker silent for later tests.
                await Tracker.SetUserOptInAsync(true);
            }
            // After opting back in the same post reaches the queue again, so the empty result
            // above came from the opt-out and not from a broken connection.
            Assert.Single(await Host.Posted("app_eventinfo", PostButtonEvent));
        }

        [Fact]
        public async Task PausedNothingIsSent()
        {
            await Host.StartAsync();
            await Tracker.PauseAsync();
            Assert.False(Tracker.IsTrackingEnabled);
            Assert.Empty(await Host.Posted("app_eventinfo", PostButtonEvent));
            await Tracker.ResumeAsync();
            // Only one message arrives after resuming, so the click posted while paused is not
            // delivered later; a held event would make this two.
            Assert.Single(await Host.Posted("app_eventinfo", PostButtonEvent));
        }

        [Fact]
        public async Task AnExpiredSessionIsPostedWithTheOldSessionId()
        {
            await Host.StartAsync();
            // The serializer field is private, so reflection reaches it; a 10 ms timeout with a 50
            // ms wait makes the current session stale before the next post.
            var serializer = (JsonSerializer)typeof(AutoTracker).GetField("_serializer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Tracker);
            var session = (string)Assert.Single(await Host.Posted("app_eventinfo", PostButtonEvent))["app_session_uuid"];
            serializer.SessionIdTimeoutMsec = 10;
            await Task.Delay(50);
            var events = await Host.Posted("app_eventinfo", PostButtonEvent);
            // The normal timeout is put back before the assertions so a failure cannot leave later
            // tests expiring sessions.
            serializer.SessionIdTimeoutMsec = 1800000;

            // The expiry is posted as its own event first, under the old session id, and the click
            // follows under a new id.
            Assert.Equal(new[] { "expired", "clicked" }, events.Select(e => (string)e["app_event_action"]));
            Assert.Equal(session, (string)events[0]["app_session_uuid"]);
            Assert.NotEqual(session, (string)events[1]["app_session_uuid"]);
        }

        [Fact]
        public async Task ServerErrorsMapToTheirExceptions()
        {
            // A separate TaldeviaRestApi bypasses the tracker, so the server's error replies
            // surface directly as exceptions.
            var api = new TaldeviaRestApi(Host.Server.BaseUrl, "local-token");
            var message = new Message("{}", null);
            await Assert.ThrowsAsync<QueueNotFoundException>(() => api.PostMessagesAsync(Host.Project, "no_such_queue", new[] { message }));
            // The server's reply body is kept on the message as LastFailedResponse; the
            // empty-string fallback makes a missing reply fail as a mismatch.
            Assert.Contains("106", message.LastFailedResponse ?? "");
            await Assert.ThrowsAsync<AccessDeniedException>(() => new TaldeviaRestApi(Host.Server.BaseUrl, "wrong-token").BindAsync());
        }

        [Fact]
        public async Task ABaseUrlWithAPathKeepsTheEndpoint()
        {
            // A base URL with a path segment checks that the bind endpoint is appended after /mq/
            // rather than replacing it; an HttpListener on a free port records the request.
            var baseUrl = new Uri($"http://127.0.0.1:{Host.FreePort()}/mq/");
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(baseUrl.ToString());
                listener.Start();
                var bind = new TaldeviaRestApi(baseUrl, "local-token").BindAsync();
                // Bind is started before waiting for the request, and the response is closed
                // before awaiting the bind, so the call can complete.
                var context = await listener.GetContextAsync();
                context.Response.Close();
                await bind;
                Assert.Equal("/mq/service/bind", context.Request.RawUrl);
            }
        }

        [Fact]
        public async Task ABatchTheServerRefusedIsPostedAfterResume()
        {
            await Host.StartAsync();
            // late_queue does not exist yet, so the server refuses this batch on the first flush.
            await Tracker.PostDataAsync(new System.Collections.Generic.Dictionary<string, string> { { "pages", "3" } }, "late_queue");
            await Tracker.FlushAsync();
            await new TaldeviaRestApi(Host.Server.BaseUrl, "local-token").CreateQueueAsync(Host.Project, "late_queue");
            // Once the queue exists, ResumeAsync and a flush send the held batch, which must
            // appear exactly once.
            await Tracker.ResumeAsync();
            await Tracker.FlushAsync();
            Assert.Contains("\"pages\":\"3\"", Assert.Single(Host.Server.GetMessages(Host.Project, "late_queue")).Text);
        }

        [Fact]
        public async Task ShutdownDeliversWhatWasQueuedAndThePostsTheStop()
        {
            await Host.StartAsync();
            // Counting first isolates this test's messages; ShutdownAsync must deliver the pending
            // click and then post a stopped event, in that order.
            var before = Host.Server.GetMessages(Host.Project, "app_eventinfo").Count;
            await PostButtonEvent();
            await Tracker.ShutdownAsync();
            Assert.True(Tracker.IsStopped);
            var stored = Host.Server.GetMessages(Host.Project, "app_eventinfo").Skip(before).Select(m => m.Text).ToList();
            Assert.Equal(2, stored.Count);
            Assert.Contains("\"app_event_action\":\"clicked\"", stored[0]);
            Assert.Contains("\"app_event_action\":\"stopped\"", stored[1]);
        }
    }
}
