namespace Taldevia.PCL.Extra.Collection.DeviceMgmt
{
    /// <summary>
    /// Settable properties so a platform collector can fill each field as it reads printer details.
    /// </summary>
    internal interface IDevice
    {
        /// <summary>Print queue biid.</summary>
        string Biid { get; set; }

        /// <summary>
        /// Unknown when the connection cannot be detected.
        /// </summary>
        ConnectionType ConnectionType { get; set; }

        /// <summary>Identifies whether the print queue is default or not.</summary>
        Status DefaultPrinter { get; set; }

        string DriverVersion { get; set; }

        string Manufacturer { get; set; }

        string ModelName { get; set; }

        /// <summary>Identifies whether the print queue is online or offline.</summary>
        Status Online { get; set; }

        Port PortMonitor { get; set; }
    }
}
