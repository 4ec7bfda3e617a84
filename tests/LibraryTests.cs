/*
 * Exercises portable-library pieces on their own: settings lookup order and the config-file
 * version check, the logger's file output, the HTTP retry policy's transient-error rule, the
 * serializer's session-id handling, and the batch timer. Each test class touches Host.Api in its
 * static constructor, so the shared setup (local settings cleared, message-queue server started,
 * ServerUrl overridden locally) has run before any assertion reads global settings. The tests
 * share the process-wide SettingsGlobal and OsSpecificGlobal instances, and one of them rewrites
 * the config file on disk; the assembly-level attribute that turns off parallel tests keeps that
 * rewrite from racing the others.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Taldevia.PCL;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.RestApi.Exceptions;
using Taldevia.PCL.Core.RestApi.TransientFaultHandling;
using Taldevia.PCL.Core.Serialization;
using Taldevia.PCL.Core.Utils;
using Xunit;

namespace Taldevia.Tests
{
    /// <summary>
    /// The rules the portable library's parts carry: settings, logger, retry policy, serializer.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>
        /// Reading Host.Api forces Host's static constructor to run, which starts the server and
        /// writes the local ServerUrl that the settings test compares against.
        /// </summary>
        static LibraryTests()
        {
            Assert.NotNull(Host.Api);
        }

        [Fact]
        public void SettingsPreferLocalOverFactoryAndFallBackToTheDefault()
        {
            var settings = SettingsGlobal.Instance;
            // GetFactoryValue reads only the config file's value, while GetValue returns the local
            // override that Host wrote from the server's BaseUrl, so the same key gives two
            // different answers.
            Assert.Equal("http://127.0.0.1:5780/", settings.GetFactoryValue("ServerUrl"));
            Assert.Equal(Host.Server.BaseUrl.ToString(), settings.GetValue("ServerUrl"));
            // Host writes no local ValidationToken, so this value comes from beyond the local
            // layer, and it must equal the token Host gave the server.
            Assert.Equal("local-token", settings.GetValue("ValidationToken"));
            // A key found in no layer yields the supplied default.
            Assert.Equal("fallback", settings.GetValue("NoSuchKey", "fallback"));
        }

        [Fact]
        public void SettingsRefuseAFactoryFileOfAnotherVersion()
        {
            var path = Path.Combine(OsSpecificGlobal.Instance.GetConfigFilePath(), "TaldeviaConfig.xml");
            var original = File.ReadAllText(path);
            try
            {
                // Only the version attribute is changed, so the exception from the Settings
                // constructor comes from the version check and not from some other parse error.
                File.WriteAllText(path, original.Replace("version=\"4.0\"", "version=\"3.0\""));
                var ex = Assert.Throws<FileFormatException>(() => new Settings());
                Assert.Contains("actual: '3.0'", ex.Message);
            }
            finally
            {
                // Restoring in finally matters because the config file is read by every later test
                // in the process, and any Settings built while it says 3.0 throws.
                File.WriteAllText(path, original);
            }
        }

        [Fact]
        public async Task LoggerEnabledByItsConfigWritesToItsFile()
        {
            // A fresh GUID makes the text unique, so finding it proves it was written during this
            // job, since Host.Logged returns only what was appended after the job started.
            var text = "logged " + Guid.NewGuid();
            Assert.Contains(text, await Host.Logged(() =>
            {
                new LogHelper(typeof(LibraryTests).FullName).Warn(text);
                return Task.CompletedTask;
            }));
        }

        [Fact]
        public async Task RetryPolicyRetriesTransientErrorsOnly()
        {
            // Two retries at zero interval: one first call plus two retries gives the three calls
            // asserted below, with no waiting between them.
            var policy = new HttpRetryPolicy(new HttpTransientErrorClassifier(), new FixedIntervalStrategy(2, TimeSpan.Zero));
            var retries = 0;
            policy.Retrying += (sender, e) => retries++;

            var calls = 0;
            await Assert.ThrowsAsync<HttpRequestExceptionWithStatus>(() => policy.ExecuteAsync<string>(() =>
            {
                calls++;
                throw new HttpRequestExceptionWithStatus(HttpStatusCode.ServiceUnavailable, "busy");
            }, CancellationToken.None));
            // A 503 is treated as transient, so the policy retries until its count runs out and
            // then lets the last exception escape: calls = 1 + 2 = 3, and Retrying fired once per
            // retry, 2 times.
            Assert.Equal(3, calls);
            Assert.Equal(2, retries);

            calls = 0;
            // A single 502 followed by success: the policy retries once and returns the second
            // call's result instead of throwing.
            Assert.Equal("ok", await policy.ExecuteAsync(() => ++calls == 1
                ? throw new HttpRequestExceptionWithStatus(HttpStatusCode.BadGateway, "once")
                : Task.FromResult("ok"), CancellationToken.None));

            // ServerErrorException and a 401 are not retried, so each is thrown after one call;
            // the counter is not reset between them, so the two cases sum to 2.
            calls = 0;
            await Assert.ThrowsAsync<ServerErrorException>(() => policy.ExecuteAsync<string>(() =>
            {
                calls++;
                throw new ServerErrorException(ServerError.QueueNameNotFound);
            }, CancellationToken.None));
            await Assert.ThrowsAsync<HttpRequestExceptionWithStatus>(() => policy.ExecuteAsync<string>(() =>
            {
                calls++;
                throw new HttpRequestExceptionWithStatus(HttpStatusCode.Unauthorized, "no");
            }, CancellationToken.None));
            Assert.Equal(2, calls);
        }

        [Fact]
        public async Task SerializerKeepsTheSessionIdUntilItExpires()
        {
            // With manageSessionId the serializer adds app_session_uuid to each payload and raises
            // SessionStateChanged when it starts or expires a session.
            var serializer = new JsonSerializer(manageSessionId: true);
            var changes = "";
            serializer.SessionStateChanged += (sender, e) => changes += e.ChangeType + " ";
            var data = new System.Collections.Generic.Dictionary<string, string> { { "k", "v" } };

            var first = JObject.Parse(serializer.Serialize(data));
            var second = JObject.Parse(serializer.Serialize(data));
            Assert.Equal("v", (string)first["k"]);
            Assert.Equal((string)first["app_session_uuid"], (string)second["app_session_uuid"]);

            // A zero timeout plus a 20 ms wait makes the current id stale, so the next Serialize
            // expires it and starts a new one, which gives the event sequence Started, Expired,
            // Started.
            serializer.SessionIdTimeoutMsec = 0;
            await Task.Delay(20);
            var third = JObject.Parse(serializer.Serialize(data));
            Assert.NotEqual((string)first["app_session_uuid"], (string)third["app_session_uuid"]);
            Assert.Equal("Started Expired Started ", changes);

            serializer.SessionIdTimeoutMsec = 1800000;
            // Switching ManageSessionId off and on again must still leave a session id on the next
            // payload.
            serializer.ManageSessionId = false;
            serializer.ManageSessionId = true;
            Assert.NotNull((string)JObject.Parse(serializer.Serialize(data))["app_session_uuid"]);
        }

        [Fact]
        public void SerializerRefusesAKeyThatCollidesWithTheSessionId()
        {
            var serializer = new JsonSerializer(manageSessionId: true);
            var data = new System.Collections.Generic.Dictionary<string, string> { { "app_session_uuid", "mine" } };
            // A payload that already carries app_session_uuid is rejected, and the exception names
            // that key.
            Assert.Equal("app_session_uuid", Assert.Throws<DuplicateKeyException>(() => serializer.Serialize(data)).Key);
        }

        [Fact]
        public async Task BatchTimerWaitsItsTimeoutAndCancelStopsIt()
        {
            var fired = new TaskCompletionSource<bool>();
            using (new Taldevia.PCL.Core.Client.Buffered.Timer(() => fired.TrySetResult(true), 1000))
            {
                await Task.Delay(300);
                Assert.False(fired.Task.IsCompleted);
                // The 1000 ms timer must not have fired by 300 ms yet must fire within 5 s;
                // WhenAny returns the fired task only if the callback ran first.
                Assert.Same(fired.Task, await Task.WhenAny(fired.Task, Task.Delay(5000)));
            }

            var late = false;
            using (var timer = new Taldevia.PCL.Core.Client.Buffered.Timer(() => late = true, 200))
            {
                // Cancelling before the 200 ms timeout and then waiting 400 ms checks that Cancel
                // stops the callback outright.
                timer.Cancel();
                await Task.Delay(400);
                Assert.False(late);
            }
        }
    }
}
