/*
 * Plain settable record of a printer's identifiers, driver version, port and connection facts.
 */
namespace Taldevia.PCL.Extra.Collection.DeviceMgmt
{
    class Device : IDevice
    {
        /// <summary>
        /// The three Status properties start as Unknown, so any that callers never set read as
        /// Unknown.
        /// </summary>
        public Device()
        {
            DefaultPrinter = Status.Unknown;
            Online = Status.Unknown;
            QueueReachable = Status.Unknown;
        }

        public string Biid { get; set; }
        public ConnectionType ConnectionType { get; set; }
        public Status DefaultPrinter { get; set; }
        public string DriverVersion { get; set; }
        public string Manufacturer { get; set; }
        public string ModelName { get; set; }
        public Status Online { get; set; }
        public Port PortMonitor { get; set; }
        public Status QueueReachable { get; set; }
        public string Uuid { get; set; }
    }
}
