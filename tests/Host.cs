using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using IXVEVO.Taldevia;
using MessageQueueStub;
using Newtonsoft.Json.Linq;
using Taldevia;
using Taldevia.PCL;
using Taldevia.PCL.Core.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Taldevia.Tests
{
    /// <summary>
    /// The host app's part, once per test run: the Api from the Factory, fresh local settings in a
    /// subfolder of their own, and the stand-in server on a free loopback port, which a local
    /// setting points the client at.
    /// </summary>
    internal static class Host
    {
        public const string Project = "local-project";

        public static readonly string[] Queues =
            { "app_eventinfo", "sys_info_base", "sys_printer_queueinfo", "sys_printer_discoverylist", "dev_usage_ledm" };

        public static readonly Api Api;

        public static readonly MessageQueueServer Server;

        static Host()
        {
            Environment.SetEnvironmentVariable("WINDOWS_STUB_PNP_FILE", null);
            Api = Factory.CreateUniqueInstance();
            var localFolder = Path.Combine(OsSpecificGlobal.Instance.GetLocalSettingsFolder(), "IXVEVO", "Taldevia.Tests");
            if (Directory.Exists(localFolder))
                Directory.Delete(localFolder, true);
            Api.SetLocalSubfolderPath("Taldevia.Tests");
            Server = new MessageQueueServer(FreePort(), "local-token", Project, Queues);
            Server.Start();
            SettingsGlobal.Instance.SetLocalValue("ServerUrl", Server.BaseUrl.ToString());
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Opts in and starts the Api unless it is already tracking.
        /// </summary>
        public static async Task StartAsync()
        {
            await Api.SetUserOptInAsync(true);
            await Api.ResumeAsync();
            if (Taldevia.PCL.Tracking.AutoTracker.Instance.IsTrackingEnabled)
                return;
            await Api.StartupAsync("TestApp", Api.WhyType.StartApp, Api.HowType.DesktopShortcut, false, false);
            await Api.FlushAsync(10000);
        }

        /// <summary>
        /// What the server stored in a queue while the job ran and the Api flushed.
        /// </summary>
        public static async Task<List<JObject>> Posted(string queue, Func<Task> job)
        {
            var before = Server.GetMessages(Project, queue).Count;
            await job();
            await Api.FlushAsync(10000);
            return Server.GetMessages(Project, queue).Skip(before).Select(m => JObject.Parse(m.Text)).ToList();
        }
    }
}
