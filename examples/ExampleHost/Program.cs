using System.Threading.Tasks;
using IXVEVO.Taldevia;
using Taldevia;

namespace ExampleHost
{
    /// <summary>
    /// A host app's part: get the Api, opt in, start a session, report a few events and one print
    /// task, and shut down. ExampleHost.TaldeviaConfig.xml points it at the stand-in server.
    /// </summary>
    internal static class Program
    {
        private static async Task Main()
        {
            var api = Factory.CreateUniqueInstance();
            await api.SetUserOptInAsync(true);
            await api.StartupAsync("ExampleHost", Api.WhyType.StartApp, Api.HowType.DesktopShortcut, true, true);

            await Api.ScreenDisplayedAsync("print", "home", "welcome", null, null, null);
            await api.ButtonClickedAsync("print", "home", "welcome", null, "print_button", null, null);

            var print = await api.PrintBasicInitiatedAsync(null, null);
            await api.PrintBasicCompletedAsync(print, "success", Api.PrintSubsystemType.Ipp, Api.PrintItemType.Document,
                Api.PrintMimeType.ApplicationPdf, Api.PrintPageSizeType.Full, "A4", 2);

            await api.ShutdownAsync(10000);
        }
    }
}
