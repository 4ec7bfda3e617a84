/*
 * Runs each job of the Api against the shared Host and reads back what its server stored, parsing
 * each queued message as JSON and checking its schema, actor, action, object, label, context and
 * details. PostedAnywhere and Host.Posted note what the queues held before a job, so only the
 * job's own messages are checked even though all tests share one server; PostedAnywhere also
 * flushes the Api before reading. Tests that need printers run under WithSamplePrinters, and
 * TaskDetails drives each pair of Initiated and Completed calls joined by a task handle. Every
 * test first awaits Host.StartAsync.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Taldevia.PCL;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.Utils;
using Taldevia.PCL.Extra.Collection;
using Xunit;

namespace Taldevia.Tests
{
    /// <summary>
    /// The jobs of Taldevia.Api, each from the Factory's Api through AutoTracker to what the
    /// stand-in server stored.
    /// </summary>
    public class ApiJobTests
    {
        /// <summary>
        /// Queue that user, app and task events land in, and the schema prefix AssertEvent expects;
        /// other queues are read by name from PostedAnywhere's result.
        /// </summary>
        const string Events = "app_eventinfo";
        /// <summary>
        /// Fed to Api.ToBiid in DataJobsPostToTheirQueues, whose result must match the biid on one
        /// of the sample printers' queue records.
        /// </summary>
        const string PrinterUuid = "5d4c3b2a-1f0e-4d9c-8b7a-6f5e4d3c2b1a";

        /// <summary>
        /// Local context given to the event and task calls; each such event must echo it back as
        /// context_local.tab equal to "2".
        /// </summary>
        static readonly Dictionary<string, string> Local = new Dictionary<string, string> { { "tab", "2" } };

        /// <summary>
        /// A button click with only the screen "home" and control "ok" set, used as a probe: one
        /// posted event means posting is on, none means it is paused or opted out.
        /// </summary>
        static Task Click() => Host.Api.ButtonClickedAsync(null, null, "home", null, "ok", null, null);

        /// <summary>
        /// What the server stored in every queue while the job ran and the Api flushed.
        /// </summary>
        static async Task<Dictionary<string, List<JObject>>> PostedAnywhere(Func<Task> job)
        {
            // Counts first because earlier tests leave messages in the shared server;
            // Skip(before[q]) below then keeps only what was added, e.g. 5 before and 7 after
            // leaves the last 2.
            var before = Host.Queues.ToDictionary(q => q, q => Host.Server.GetMessages(Host.Project, q).Count);
            await job();
            // Flushes with a 10000 timeout so events still held by the Api reach the server before
            // it is read; without this a job's messages could be missed.
            await Host.Api.FlushAsync(10000);
            return Host.Queues.ToDictionary(q => q, q => Host.Server.GetMessages(Host.Project, q)
                .Skip(before[q]).Select(m => JObject.Parse(m.Text)).ToList());
        }

        static Task WithSamplePrinters(Func<Task> job)
        {
            // The lambda returns true only so the job fits the result-returning function
            // WithPnpFile takes.
            return Host.WithPnpFile(Host.SamplePrinters(), async () => { await job(); return true; });
        }

        static void AssertEvent(JObject evt, string actor, string action, string obj, string label)
        {
            // Compares the five fields as one tuple, so a failure shows them all; the schema is
            // fixed, so every event checked here must be app_eventinfo/2.0.1.
            Assert.Equal(("app_eventinfo/2.0.1", actor, action, obj, label), ((string)evt["schema"], (string)evt["app_event_actor"],
                (string)evt["app_event_action"], (string)evt["app_event_object"], (string)evt["app_event_object_label"]));
        }

        /// <summary>
        /// The model name passed as global context, read from
        /// app_event_context.context_global._dev_modelname.
        /// </summary>
        static string ModelName(JObject evt) => (string)evt["app_event_context"]["context_global"]["_dev_modelname"];

        [Fact]
        public async Task StartupPostsTheStartAndTheMachineInfoFlushDeliversShutdownPostsTheStop()
        {
            await Host.StartAsync();
            Dictionary<string, List<JObject>> posted = null;
            await WithSamplePrinters(async () => posted = await PostedAnywhere(async () =>
            {
                // The shutdown's stop event lands in the captured window before the new start's,
                // so index 0 is "stopped" and index 1 "started".
                await Host.Api.ShutdownAsync(10000);
                // The first argument becomes the subsession label and the why and how values the
                // event label; startup also posts one sys_info_base record and two
                // sys_printer_queueinfo records, checked below.
                await Host.Api.StartupAsync("ApiJobs", Api.WhyType.ViewDeviceSupplies, Api.HowType.HP123, true, true);
            }));
            Assert.Equal(2, posted[Events].Count);
            Assert.Equal("stopped", (string)posted[Events][0]["app_event_action"]);
            var started = posted[Events][1];
            AssertEvent(started, "app", "started", "session", "/view_device_supplies/hp123");
            // The first start after a shutdown has subsession seqnum "0".
            Assert.Equal(("ApiJobs", "0"), ((string)started["app_event_subsession_label"], (string)started["app_event_subsession_seqnum"]));
            Assert.Equal("sys_info_base/1.2.1", (string)Assert.Single(posted["sys_info_base"])["schema"]);
            Assert.Equal(2, posted["sys_printer_queueinfo"].Count);

            // Baseline taken after the flush above, so the click plus this flush must add exactly
            // one message.
            var count = Host.Server.GetMessages(Host.Project, Events).Count;
            await Click();
            // A timeout of 0 waits without limit.
            await Host.Api.FlushAsync(0);
            Assert.Equal(count + 1, Host.Server.GetMessages(Host.Project, Events).Count);

            // ShutdownAsync delivers the stop event itself: the server is read right after it,
            // with no FlushAsync, and must hold exactly one message past the click, at index count
            // + 1.
            await Host.Api.ShutdownAsync(10000);
            var stopped = JObject.Parse(Host.Server.GetMessages(Host.Project, Events).Skip(count + 1).Single().Text);
            AssertEvent(stopped, "app", "stopped", "session", "/view_device_supplies/hp123");
            // The stop repeats the startup's subsession label; its seqnum is not checked.
            Assert.Equal("ApiJobs", (string)stopped["app_event_subsession_label"]);
        }

        [Fact]
        public async Task PauseAndOptOutStopPostingResumeAndOptInRestartIt()
        {
            await Host.StartAsync();
            // While paused the probe click posts nothing; after resuming each click posts exactly
            // one event.
            await Host.Api.PauseAsync();
            Assert.Empty(await Host.Posted(Events, Click));
            await Host.Api.ResumeAsync();
            Assert.Single(await Host.Posted(Events, Click));

            // Opting out both stops posting and is reported back by GetUserOptInAsync; the test
            // ends resumed and opted in.
            await Host.Api.SetUserOptInAsync(false);
            Assert.False(await Host.Api.GetUserOptInAsync());
            Assert.Empty(await Host.Posted(Events, Click));
            await Host.Api.SetUserOptInAsync(true);
            Assert.True(await Host.Api.GetUserOptInAsync());
            Assert.Single(await Host.Posted(Events, Click));
        }

        [Fact]
        public async Task GlobalContextReachesLaterEventsAndTheSubfolderIsFixedOnceLoaded()
        {
            await Host.StartAsync();
            Host.Api.SetGlobalContext("Acme LaserJet 100");
            // An empty global context after a model name leaves that name in place: the click
            // still carries the first one.
            Host.Api.SetGlobalContext("");
            Assert.Equal("Acme LaserJet 100", ModelName(Assert.Single(await Host.Posted(Events, Click))));

            var log = await Host.Logged(() =>
            {
                // Once StartAsync has run the subfolder is fixed; the call logs an
                // InvalidOperationException instead of throwing, and the subfolder keeps its
                // earlier value.
                Host.Api.SetLocalSubfolderPath("Another.App");
                return Task.CompletedTask;
            });
            Assert.Contains("Exception in SetLocalSubfolderPath: System.InvalidOperationException: Too late to change the subfolder", log);
            Assert.Equal("Taldevia.Tests", Settings.LocalSettingsSubfolder);
        }

        [Fact]
        public async Task DataJobsPostToTheirQueues()
        {
            await Host.StartAsync();
            // ToBiid turns the Guid into a biid of 64 lowercase hex characters.
            var biid = Api.ToBiid(new Guid(PrinterUuid));
            Assert.Matches("^[a-f0-9]{64}$", biid);
            Dictionary<string, List<JObject>> posted = null;
            await WithSamplePrinters(async () => posted = await PostedAnywhere(async () =>
            {
                await Host.Api.TrackSystemInformationAsync();
                await Host.Api.TrackPrintQueueInfoAsync();
                // The entry with the id "not-a-biid" yields no record: only one discovery-list
                // record comes back, the one with the 64-hex biid.
                await Host.Api.TrackDiscoveredPrintersAsync(new[]
                {
                    new DiscoveredDeviceInfo("not-a-biid"),
                    new DiscoveredDeviceInfo(biid, "Contoso OfficeJet 200", "Contoso",
                        DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network, DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Wsd),
                });
                // The LEDM dictionary's keys become top-level fields of the dev_usage_ledm record,
                // so "pages" comes back as "12".
                await Host.Api.TrackLedmDetailsAsync(new Dictionary<string, string> { { "pages", "12" } }, null);
            }));

            // Data jobs post only to their own queues, never to the event queue.
            Assert.Empty(posted[Events]);
            var sys = Assert.Single(posted["sys_info_base"]);
            Assert.Equal("sys_info_base/1.2.1", (string)sys["schema"]);
            Assert.NotNull((string)sys["app_session_uuid"]);
            var queues = posted["sys_printer_queueinfo"];
            Assert.Equal(2, queues.Count);
            Assert.All(queues, q => Assert.Equal("sys_printer_queueinfo/1.1.0", (string)q["schema"]));
            // The queue record whose port monitor is "wsd" must carry the biid that ToBiid gives
            // for PrinterUuid.
            Assert.Equal(biid, (string)queues.Single(q => (string)q["sys_printer_queue_portmon"] == "wsd")["dev_biid"]);
            var found = Assert.Single(posted["sys_printer_discoverylist"]);
            // Enum arguments come out as lowercase names: Network becomes "network", Wsd "wsd".
            Assert.Equal(("sys_printer_discoverylist/1.1.1", biid, "Contoso OfficeJet 200", "Contoso", "network", "wsd"),
                ((string)found["schema"], (string)found["dev_biid"], (string)found["sys_printer_discovery_modelname"],
                (string)found["sys_printer_discovery_manufacturer"], (string)found["sys_printer_discovery_connectiontype"],
                (string)found["sys_printer_discovery_discoverymethod"]));
            Assert.Equal("12", (string)Assert.Single(posted["dev_usage_ledm"])["pages"]);
        }

        /// <summary>
        /// One theory row; details left null means the event's app_event_details must be JSON null.
        /// </summary>
        static object[] Row(Func<Task> run, string actor, string action, string obj, string label, string details = null)
        {
            return new object[] { run, actor, action, obj, label, details };
        }

        /// <summary>
        /// Each row's label joins flow, path, screen, subscreen and control: in the first, flow
        /// "intake" becomes "/intake.flow", the path "vitals/bp" follows, then "entry" and "-edit",
        /// then "#save". Null parts are left out, as in "/home#close". Only the detail keys a row
        /// lists are checked.
        /// </summary>
        public static IEnumerable<object[]> UserAndAppEvents()
        {
            const string G = "Contoso OfficeJet 200";
            yield return Row(() => Host.Api.AdClickedAsync(Api.AdType.Banner, "Ink", "Spring", "b", "intake", "vitals/bp", "entry", "edit", "save", Local, G),
                "user", "clicked", "ad", "/intake.flow/vitals/bp/entry-edit#save",
                "{schema:'generic/1.0.0',moniker:'x-cscr_ad_basic/1.0',campaign_type:'banner',campaign_product:'Ink',campaign_name:'Spring',campaign_variant:'b'}");
            // An empty campaign name is posted as "unknown".
            yield return Row(() => Host.Api.AdClosedAsync(Api.AdType.Tile, "Ink", "", "a", null, null, "home", null, "close", Local, G),
                "user", "closed", "ad", "/home#close", "{campaign_type:'tile',campaign_name:'unknown'}");
            yield return Row(() => Host.Api.AdDisplayedAsync(Api.AdType.VirtualAlert, "Ink", "Fall", "a", null, null, "home", "banner", "ad1", Local, G),
                "app", "displayed", "ad", "/home-banner#ad1", "{campaign_type:'virtualalert'}");
            yield return Row(() => Host.Api.AdViewedAsync(Api.AdType.Hyperlink, "Ink", "Fall", "a", "signup", null, "home", null, "ad2", Local, G),
                "user", "viewed", "ad", "/signup.flow/home#ad2", "{campaign_type:'hyperlink'}");
            yield return Row(() => Host.Api.ButtonClickedAsync("setup", null, "home", "wizard", "btn-ok_1", Local, G),
                "user", "clicked", "button", "/setup.flow/home-wizard#btn-ok_1");
            // The bool picks the action: true gives "checked", false "unchecked"; both rows share
            // the label.
            yield return Row(() => Api.CheckboxChangedAsync(true, null, null, "home", null, "agree", Local, G),
                "user", "checked", "checkbox", "/home#agree");
            yield return Row(() => Api.CheckboxChangedAsync(false, null, null, "home", null, "agree", Local, G),
                "user", "unchecked", "checkbox", "/home#agree");
            // Forms and reports get a fixed object label; the moniker is "x-", the first two
            // strings and the kind ("form" or "report") and the third string joined by
            // underscores, then "/" and the version, e.g. "x-acme_hr_form_leave/1.0". The
            // dictionary's pairs join the details.
            yield return Row(() => Api.FormSubmittedAsync("acme", "hr", "leave", "1.0", new Dictionary<string, string> { { "days", "3" } }, Local, G),
                "user", "submitted", "form", "form_generic", "{schema:'app_event_form_generic/1.0.0',moniker:'x-acme_hr_form_leave/1.0',days:'3'}");
            // A hyperlink's control gets the prefix "url_", giving "#url_more", and "help/faq",
            // given as the path, takes no ".flow" suffix.
            yield return Row(() => Api.HyperlinkClickedAsync(null, "help/faq", "home", null, "more", Local, G),
                "user", "clicked", "hyperlink", "/help/faq/home#url_more");
            yield return Row(() => Api.ReportGeneratedAsync("acme", "hr", "usage_month", "2.1", new Dictionary<string, string> { { "rows", "7" } }, Local, G),
                "app", "generated", "report", "report_generic", "{schema:'app_event_report_generic/1.0.0',moniker:'x-acme_hr_report_usage_month/2.1',rows:'7'}");
            yield return Row(() => Api.ScreenDisplayedAsync("signup", null, "home", "edit", Local, G),
                "app", "displayed", "screen", "/signup.flow/home-edit");
            // The subscreen keeps its case: "Sheet" stays "Sheet".
            yield return Row(() => Host.Api.TileClickedAsync(null, null, "home", "Sheet", "t1", Local, G),
                "user", "clicked", "tile", "/home-Sheet#t1");
            // URL events post the URL without its query and fragment; the web-control one has the
            // actor "device".
            yield return Row(() => Host.Api.UrlLaunchedAsync(new Uri("https://example.com/a?q=1#top"), Local, G),
                "app", "launched", "url", "https://example.com/a");
            yield return Row(() => Host.Api.UrlLoadedInWebControlAsync(new Uri("https://example.com/b?id=9"), Local, G),
                "device", "displayed", "url", "https://example.com/b");
        }

        /// <summary>
        /// Discovery enumeration is off because the rows hold delegates, which xUnit cannot
        /// serialize into separate test cases.
        /// </summary>
        [Theory]
        [MemberData(nameof(UserAndAppEvents), DisableDiscoveryEnumeration = true)]
        public async Task UserAndAppEventsCarryTheirActorActionObjectAndContext(Func<Task> run, string actor, string action, string obj, string label, string details)
        {
            await Host.StartAsync();
            var evt = Assert.Single(await Host.Posted(Events, run));
            AssertEvent(evt, actor, action, obj, label);
            // Every row passes Local and the model name G, so both must come back in the event's
            // context.
            Assert.Equal(("Contoso OfficeJet 200", "2"), (ModelName(evt), (string)evt["app_event_context"]["context_local"]["tab"]));
            // A row without details expects the field to be present and JSON null.
            if (details == null)
                Assert.Equal(JTokenType.Null, evt["app_event_details"].Type);
            else
                AssertDetails((JObject)evt["app_event_details"], details);
        }

        /// <summary>
        /// Runs a task's Initiated and Completed jobs; checks the initiated event, that the
        /// completed one belongs to the same task and carries the result, and returns its details.
        /// </summary>
        static async Task<JObject> TaskDetails<THandle>(string label, Func<Task<THandle>> initiate, Func<THandle, Task> complete)
        {
            await Host.StartAsync();
            // Holds the handle from initiate so that complete, run in the second capture, can use
            // it; it is default until the first capture runs.
            var handle = default(THandle);
            var initiated = Assert.Single(await Host.Posted(Events, async () => handle = await initiate()));
            // Each capture must hold exactly one event: the initiate call posts only the initiated
            // event and the complete call only the completed one.
            var completed = Assert.Single(await Host.Posted(Events, () => complete(handle)));
            AssertEvent(initiated, "self", "initiated", "task", label);
            AssertEvent(completed, "self", "completed", "task", label);
            Assert.Equal(("Contoso OfficeJet 200", "2"), (ModelName(initiated), (string)initiated["app_event_context"]["context_local"]["tab"]));
            Assert.Equal(JTokenType.Null, initiated["app_event_details"].Type);
            // Both events carry the same task GUID in context_local, which ties the completion to
            // its initiation.
            var guid = (string)initiated["app_event_context"]["context_local"]["_app_event_task_guid"];
            Assert.True(Guid.TryParse(guid, out _));
            Assert.Equal(guid, (string)completed["app_event_context"]["context_local"]["_app_event_task_guid"]);
            var details = (JObject)completed["app_event_details"];
            Assert.Equal("success", (string)details["task_result"]);
            // The duration must be integer text no smaller than 0; long.Parse throws on anything
            // else.
            Assert.True(long.Parse((string)details["task_duration"]) >= 0);
            return details;
        }

        static void AssertDetails(JObject details, string expected)
        {
            // Only the expected keys are checked, so extra fields in the details pass; values are
            // compared as the strings a JToken cast gives, and the expected text may use single
            // quotes and bare names, which JObject.Parse accepts.
            foreach (var pair in JObject.Parse(expected).Properties())
                Assert.Equal((string)pair.Value, (string)details[pair.Name]);
        }

        [Fact]
        public async Task DeviceConfigTaskIsInitiatedThenCompleted()
        {
            // Enum values map to snake-case strings: WebServicesRegistration becomes
            // "webservices_registration".
            AssertDetails(await TaskDetails("task_device_config",
                () => Host.Api.DeviceConfigInitiatedAsync(Local, "Contoso OfficeJet 200"),
                h => Host.Api.DeviceConfigCompletedAsync(h, "success", Api.ConfigurationSettingType.WebServicesRegistration)),
                "{schema:'app_event_task_device_config/1.0.0',config_setting:'webservices_registration'}");
        }

        [Fact]
        public async Task DeviceConnectTaskIsInitiatedThenCompleted()
        {
            AssertDetails(await TaskDetails("task_device_connect",
                () => Host.Api.DeviceConnectInitiatedAsync(Local, "Contoso OfficeJet 200"),
                h => Host.Api.DeviceConnectCompletedAsync(h, "success", Api.ConnectionScenarioType.Convert, Api.ConnectionMethodType.FrontPanelSetupOfWireless)),
                "{schema:'app_event_task_device_connect/1.0.0',connect_scenario:'convert',connect_method:'frontpanel_setup_of_wireless'}");
        }

        [Fact]
        public async Task FileSendToTaskIsInitiatedThenCompleted()
        {
            // ApplicationPdfSearchable comes out as "application/pdfsearchable", and the page
            // count 4 as "4".
            AssertDetails(await TaskDetails("task_file_sendto",
                () => Host.Api.FileSendToInitiatedAsync(Local, "Contoso OfficeJet 200"),
                h => Host.Api.FileSendToCompletedAsync(h, "success", Api.FileShortcutType.EmailPdf, Api.FileShortcutVarianceType.ModifiedOneOff,
                    Api.FileMimeType.ApplicationPdfSearchable, Api.FileDestinationType.CloudGoogleDrive, 4)),
                "{schema:'app_event_task_file_sendto/1.0.0',scan_sendto_shortcut:'email_pdf',scan_sendto_shortcut_variance:'modified_one_off'," +
                "scan_sendto_mimetype:'application/pdfsearchable',scan_sendto_destination:'cloud_googledrive',scan_sendto_pages:'4'}");
        }

        [Fact]
        public async Task PrintBasicTaskIsInitiatedThenCompleted()
        {
            // Every argument but the paper size is shared by the refused call and the accepted
            // one.
            static Task Complete(Api.PrintBasicTaskHandle h, string paperSize) => Host.Api.PrintBasicCompletedAsync(h, "success",
                Api.PrintSubsystemType.Ipp, Api.PrintItemType.PhotoSingle, Api.PrintMimeType.Image, Api.PrintPageSizeType.Size4x6, paperSize, 3);
            AssertDetails(await TaskDetails("task_print_basic",
                () => Host.Api.PrintBasicInitiatedAsync(Local, "Contoso OfficeJet 200"),
                async h =>
                {
                    // A paper size that ends in a control character is refused at once, and the
                    // task still completes.
                    var refused = Task.Run(() => Complete(h, "Custom.210x297mm.Borderless.Glossy.Photo.Paper\t"));
                    // WhenAny returns the refused task only if it ends within 5000 ms; since the
                    // completed capture must hold a single event, the refused call must post
                    // nothing, and the "Letter" call posts the one checked below.
                    Assert.Same(refused, await Task.WhenAny(refused, Task.Delay(5000)));
                    await Complete(h, "Letter");
                }),
                "{schema:'app_event_task_print_basic/1.0.0',print_basic_subsystem:'ipp',print_basic_type:'photo/single'," +
                "print_basic_mimetype:'image/*',print_basic_size:'size_4x6',print_basic_papersize:'Letter',print_basic_pages:'3'}");
        }

        [Fact]
        public async Task ScanAcquireTaskIsInitiatedThenCompleted()
        {
            // Grayscale comes out as "gray", and the features dictionary as a nested object
            // checked separately below.
            var details = await TaskDetails("task_scan_acquire",
                () => Host.Api.ScanAcquireInitiatedAsync(Local, "Contoso OfficeJet 200"),
                h => Host.Api.ScanAcquireCompletedAsync(h, "success", Api.ScanShortcutType.EveryDayScan, Api.ScanShortcutVarianceType.UserOneOff,
                    Api.ScanItemType.Photo, Api.ScanResolutionType.Dpi1200, Api.ScanColorModeType.Grayscale, Api.ScanPageSizeType.Size5x7,
                    Api.ScanSourceType.AdfDuplexTablet, Api.ScanMimeType.TextUtf8, new Dictionary<string, bool> { { "crop", true }, { "deskew", false } }, 2));
            AssertDetails(details, "{schema:'app_event_task_scan_acquire/1.0.0',scan_acquire_shortcut:'every_day_scan',scan_acquire_shortcut_variance:'user_one_off'," +
                "scan_acquire_itemtype:'photo',scan_acquire_resolution:'dpi_1200',scan_acquire_colormode:'gray',scan_acquire_pagesize:'size_5x7'," +
                "scan_acquire_source:'adf_duplex_tablet',scan_acquire_mimetype:'text/utf8',scan_acquire_pages:'2'}");
            // The bools read back as "True" and "False", the text a string cast gives for them.
            AssertDetails((JObject)details["scan_acquire_features"], "{crop:'True',deskew:'False'}");
        }

        [Fact]
        public async Task SoftwareInstallTaskIsInitiatedThenCompleted()
        {
            AssertDetails(await TaskDetails("task_sw_install",
                () => Api.SoftwareInstallInitiatedAsync(Local, "Contoso OfficeJet 200"),
                h => Api.SoftwareInstallCompletedAsync(h, "success", Api.SoftwareInstallType.Exe, "setup.exe", "1.2.3.4")),
                "{schema:'app_event_task_sw_install/1.0.0',install_type:'exe',install_name:'setup.exe',install_version:'1.2.3.4'}");
        }

        [Fact]
        public async Task FileDownloadTaskIsInitiatedThenCompleted()
        {
            // The size 1024 reads back as "1024".
            AssertDetails(await TaskDetails("task_file_download",
                () => Api.FileDownloadInitiatedAsync(Local, "Contoso OfficeJet 200"),
                h => Api.FileDownloadCompletedAsync(h, "success", "driver.zip", "https://example.com/driver.zip", 1024)),
                "{schema:'app_event_task_file_download/1.0.0',download_name:'driver.zip',download_url:'https://example.com/driver.zip',download_size:'1024'}");
        }

        [Fact]
        public async Task ImageAcquireTaskIsInitiatedThenCompleted()
        {
            // The megapixels keep their dot where the culture writes a decimal comma.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // ImageAcquireCompletedAsync takes the result last, after the page count, where the
            // other Completed calls take it second.
            AssertDetails(await TaskDetails("task_image_acquire",
                () => Api.ImageAcquireInitiatedAsync(Local, "Contoso OfficeJet 200"),
                h => Api.ImageAcquireCompletedAsync(h, Api.ImageItemType.Photo, 2.5f, Api.ImageSource.Camera, Api.ImageMimeType.ImagePng, 1, "success")),
                "{schema:'app_event_task_image_acquire/1.0.0',image_acquire_itemtype:'photo',image_acquire_megapixels:'2.5'," +
                "image_acquire_source:'camera',image_acquire_mimetype:'image/png',image_acquire_pages:'1'}");
        }

        [Fact]
        public async Task InvalidArgumentsAreReportedAndNothingIsPosted()
        {
            await Host.StartAsync();
            Dictionary<string, List<JObject>> posted = null;
            var log = await Host.Logged(async () => posted = await PostedAnywhere(async () =>
            {
                // An empty required screen name fails validation; the call still returns normally
                // and only logs the reason.
                await Api.ScreenDisplayedAsync(null, null, "", null, Local, null);
                // A default handle, not one returned by an Initiated call, is refused the same
                // way.
                await Host.Api.DeviceConfigCompletedAsync(default(Api.DeviceConfigTaskHandle), "success", Api.ConfigurationSettingType.Unknown);
            }));
            // Neither call reaches any queue.
            Assert.All(posted.Values, Assert.Empty);
            Assert.Contains("Validation failed in ScreenDisplayedAsync: invalid [REQUIRED] screenName arg: \"\"", log);
            Assert.Contains("Validation failed in DeviceConfigCompletedAsync: null or invalid taskHandle arg", log);
        }
    }
}
