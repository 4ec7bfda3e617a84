/*
 * Checks the system-information and print-queue dictionaries that the platform layer returns
 * through OsSpecificGlobal. The print-queue tests point the Windows layer at a JSON file of PnP
 * objects through Host.WithPnpFile, which sets the environment variable only while the job runs
 * and clears it afterwards. The sample file yields two printers; the last test edits a copy of it
 * to show which malformed entries are dropped and which are kept.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Taldevia.PCL;
using Xunit;

namespace Taldevia.Tests
{
    /// <summary>
    /// The platform part's system and print-queue information, through the Factory's OsSpecific,
    /// on printers made up in the Windows stand-in's data file.
    /// </summary>
    public class PlatformTests
    {
        /// <summary>
        /// Touching Host.Api runs Host's setup, which also clears the PnP file variable, before any
        /// platform call.
        /// </summary>
        static PlatformTests()
        {
            Assert.NotNull(Host.Api);
        }

        static Task<System.Collections.Generic.IList<System.Collections.Generic.IDictionary<string, string>>> PrintQueues(string file)
        {
            // The listing is produced while the given file is active; null serves no objects.
            return Host.WithPnpFile(file, () => OsSpecificGlobal.Instance.GetPcSysPrintQueueInfoAsync());
        }

        [Fact]
        public async Task SystemInformationHasThisMachinesValues()
        {
            var info = await OsSpecificGlobal.Instance.GetPcSysInfoAsync();
            var version = Environment.OSVersion.Version;
            Assert.Equal("sys_info_base/1.2.1", info["schema"]);
            // Only major.minor is compared, followed by a dot, so the reported os_version must
            // carry at least a third component.
            Assert.StartsWith($"{version.Major}.{version.Minor}.", info["os_version"]);
            Assert.Equal("false", info["pc_touchenabled"]);
            Assert.Equal("unknown", info["os_screenresolution"]);
            // MapPCCategory turns a null category into "unknown", the same placeholder used for
            // the screen resolution above.
            Assert.Equal("unknown", OSSpecificHelper.MapPCCategory(null));
        }

        [Fact]
        public async Task PrintQueueInformationOnePerPrinter()
        {
            // With no file the listing is empty.
            Assert.Empty(await PrintQueues(null));

            var queues = await PrintQueues(Host.SamplePrinters());
            Assert.Equal(2, queues.Count);
            Assert.All(queues, q => Assert.Equal("sys_printer_queueinfo/1.1.0", q["schema"]));
            // Each printer is picked by connection type with Single, which also fails if more than
            // one queue has that type.
            var usb = queues.Single(q => q["sys_printer_queue_connectiontype"] == "usb");
            Assert.Equal(("Acme LaserJet 100", "Acme", "10.0.19041.1", "true", "unknown"), (usb["sys_printer_queue_modelname"],
                usb["sys_printer_queue_manufacturer"], usb["sys_printer_queue_driverversion"], usb["sys_printer_queue_online"], usb["dev_biid"]));
            var network = queues.Single(q => q["sys_printer_queue_connectiontype"] == "network");
            Assert.Equal(("Contoso OfficeJet 200", "false", "wsd"), (network["sys_printer_queue_modelname"],
                network["sys_printer_queue_online"], network["sys_printer_queue_portmon"]));
            // The network printer's dev_biid is 64 lowercase hex characters, whereas the USB
            // printer's is "unknown".
            Assert.Matches("^[a-f0-9]{64}$", network["dev_biid"]);
        }

        [Fact]
        public async Task PrinterWhoseLookupFailsIsDroppedOneWithEmptyListsIsKept()
        {
            var objects = JArray.Parse(File.ReadAllText(Host.SamplePrinters()));
            // Two list-valued properties become empty arrays, and a copy of the first object is
            // added with a changed id and a ContainerId that no other object uses.
            objects[1]["properties"]["System.Devices.AppPackageFamilyName"] = new JArray();
            objects[3]["properties"]["{A8B865DD-2E3D-4094-AD97-E593A70C75D6},11"] = new JArray();
            var orphan = (JObject)objects[0].DeepClone();
            orphan["id"] = orphan["id"].ToString().Replace("0001-4000", "0009-4000");
            orphan["properties"]["System.Devices.ContainerId"] = "{99999999-1d2e-4f50-8a9b-0c1d2e3f4a5b}";
            objects.Add(orphan);
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, objects.ToString());
                var queues = await PrintQueues(file);
                // Only the two original model names remain: the orphan copy, which would repeat
                // the first name, is gone, and the objects with emptied lists still give their
                // printers; sorting makes the check independent of listing order.
                Assert.Equal(new[] { "Acme LaserJet 100", "Contoso OfficeJet 200" },
                    queues.Select(q => q["sys_printer_queue_modelname"]).OrderBy(m => m));
            }
            finally
            {
                // The temporary copy is removed even if an assertion fails.
                File.Delete(file);
            }
        }
    }
}
