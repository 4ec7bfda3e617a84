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
using Taldevia.PCL.Core.Logging;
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

        const string PnpFile = "WINDOWS_STUB_PNP_FILE";

        public static readonly string[] Queues =
            { "app_eventinfo", "sys_info_base", "sys_printer_queueinfo", "sys_printer_discoverylist", "dev_usage_ledm" };

        public static readonly Api Api;

        public static readonly MessageQueueServer Server;

        static Host()
        {
            Environment.SetEnvironmentVariable(PnpFile, null);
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

        public static string SamplePrinters()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Taldevia.slnx")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs", "Windows", "printers.sample.json");
        }

        /// <summary>
        /// Runs the job with the Windows stand-in serving the PnP objects of the file (none for null).
        /// </summary>
        public static async Task<T> WithPnpFile<T>(string file, Func<Task<T>> job)
        {
            Environment.SetEnvironmentVariable(PnpFile, file);
            try
            {
                return await job();
            }
            finally
            {
                Environment.SetEnvironmentVariable(PnpFile, null);
            }
        }

        /// <summary>
        /// What the logger wrote to its file while the job ran.
        /// </summary>
        public static async Task<string> Logged(Func<Task> job)
        {
            var file = Path.Combine(OsSpecificGlobal.Instance.GetTempFolder(), OsSpecificGlobal.Instance.GetExecutableName() + ".Taldevia.log");
            Logger.Flush();
            var start = File.Exists(file) ? new FileInfo(file).Length : 0;
            await job();
            Logger.Flush();
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(start, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
