using System;
using Taldevia.PCL.Properties;

namespace Taldevia.PCL.Eventing.EventingTasks
{
    /// <summary>
    /// Defines the details object created with a DeviceConnectTask.
    /// </summary>
    /// <remarks>
    /// EventContext should include the following data:
    /// local.connect_method: method of connection (from list).
    /// local.connect_scenario: type of connect operation.
    /// local.timeout_seconds: length of attempt 
    /// local.retry_number: what attempt 
    /// local.prev_unsuccessful_outcome: what went wrong with our previous attempt 
    /// </remarks>
    internal sealed class DeviceConnectTaskDetails : EventDetails
    {
        // ReSharper disable once InconsistentNaming
        private const string SchemaNameAndVersion = "app_event_task_device_connect/1.0.0";

        /// <summary>
        /// Private, so copies can only be made from inside this class.
        /// </summary>
        private DeviceConnectTaskDetails(DeviceConnectTaskDetails other)
            : base(other)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceConnectTaskDetails class.
        /// </summary>
        /// <param name="scenario">relevant connection scenario</param>
        /// <param name="method">the connection method used</param>
        public DeviceConnectTaskDetails(ConnectionScenario scenario, ConnectionMethod method)
        {
            // Both enums are converted before anything is stored, so an unknown value throws and
            // leaves no partial instance behind.
            this.Dictionary.Add("connect_method", method.ToSchemaString());
            this.Dictionary.Add("connect_scenario", scenario.ToSchemaString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }

        /// <summary>
        /// The method of connection used in a connect scenario.
        /// </summary>
        public enum ConnectionMethod
        {
            /// <summary>
            /// Values are implicit starting at 0, so inserting a member renumbers every member
            /// after it.
            /// </summary>
            Unknown,

            // Client to USB Device (includes SSW).
            Usb,

            // Client to Ethernet Device (includes SSW).
            Ethernet,

            // Client becomes aware of Network Device that is already in desired state.
            AlreadyOnNetwork,

            // Client auto launches due to the printer's Wifi Button.
            AutoWirelessConnect,

            // Client connects using USB to configure a device that will later be network connected.
            UsbSetupOfWireless,

            // Client connects using the front panel to configure a device that will later be network connected.
            FrontPanelSetupOfWireless,

            // Client connects wifi direct after being connected via USB.
            WifiDirect,

            // Client connects to a Wifi device that is also connected via USB.
            UsbPlusWifi,

            // Client moves a device from USB to network connect via wifi or wired.
            UsbToWifi,

            // Client never connects to the device while app is running. 
            Later,

            // Client physically connected to the wireless network via the front panel of the device (some pairing id workflows,like WSP DeviceAvailability event,instead of using seccode).
            PressWirelessButton
        }

        /// <summary>
        /// The scenario of a connect task.
        /// </summary>
        public enum ConnectionScenario
        {
            /// <summary>
            /// Values are implicit starting at 0, so inserting a member renumbers every member
            /// after it.
            /// </summary>
            Unknown,

            // Client connecting to printer that is already on the system.
            Connect,

            // Client adding a new printer to the system.
            Add,

            // Client reconfiguring a printer to accept a different form of connection
            //    e.g. from Serial/Parallel Port to USB.
            Reconfigure,

            // Client converting from USB to Network connection, but the printer is already on the system.
            Convert
        }
    }

    internal static class DeviceConnectTaskDetailsExtensions
    {
        /// <summary>
        /// Serializes the enumeration to schema format.
        /// </summary>
        public static string ToSchemaString(this DeviceConnectTaskDetails.ConnectionScenario value)
        {
            // Each member maps to a fixed lowercase schema string; the default branch throws for
            // cast values that are not defined.
            switch (value)
            {
                case DeviceConnectTaskDetails.ConnectionScenario.Unknown:
                    return "unknown";
                case DeviceConnectTaskDetails.ConnectionScenario.Connect:
                    return "connect";
                case DeviceConnectTaskDetails.ConnectionScenario.Add:
                    return "add";
                case DeviceConnectTaskDetails.ConnectionScenario.Reconfigure:
                    return "reconfigure";
                case DeviceConnectTaskDetails.ConnectionScenario.Convert:
                    return "convert";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), String.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Serializes the enumeration to schema format.
        /// </summary>
        public static string ToSchemaString(this DeviceConnectTaskDetails.ConnectionMethod value)
        {
            // A ConnectionMethod member added without a case here throws at serialization time.
            switch (value)
            {
                case DeviceConnectTaskDetails.ConnectionMethod.Unknown:
                    return "unknown";

                case DeviceConnectTaskDetails.ConnectionMethod.Usb:
                    return "usb";

                case DeviceConnectTaskDetails.ConnectionMethod.Ethernet:
                    return "ethernet";

                case DeviceConnectTaskDetails.ConnectionMethod.AlreadyOnNetwork:
                    return "already_on_network";

                case DeviceConnectTaskDetails.ConnectionMethod.AutoWirelessConnect:
                    return "auto_wireless_connect";

                case DeviceConnectTaskDetails.ConnectionMethod.UsbSetupOfWireless:
                    return "usb_setup_of_wireless";

                case DeviceConnectTaskDetails.ConnectionMethod.FrontPanelSetupOfWireless:
                    return "frontpanel_setup_of_wireless";

                case DeviceConnectTaskDetails.ConnectionMethod.WifiDirect:
                    return "wifi_direct";

                case DeviceConnectTaskDetails.ConnectionMethod.UsbPlusWifi:
                    return "usb_plus_wifi";

                case DeviceConnectTaskDetails.ConnectionMethod.UsbToWifi:
                    return "usb_to_wifi";

                case DeviceConnectTaskDetails.ConnectionMethod.Later:
                    return "later";

                case DeviceConnectTaskDetails.ConnectionMethod.PressWirelessButton:
                    return "press_wireless_button";

                default:
                    throw new ArgumentOutOfRangeException(nameof(value), String.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }

    /// <summary>
    /// Describes a task that clients used to connect to a given device.
    /// </summary>
    /// <remarks>
    /// EventContext should include the following data:
    /// local.connect_method: method of connection (from list).
    /// local.connect_scenario: type of connect operation.
    /// local.timeout_seconds: length of attempt 
    /// local.retry_number: what attempt 
    /// local.prev_unsuccessful_outcome: what went wrong with our previous attempt 
    /// </remarks>
    internal sealed class DeviceConnectTask : EventingTask
    {
        /// <summary>
        /// Same "task" type as the other tasks; the label tells them apart.
        /// </summary>
        public DeviceConnectTask(EventContext eventContext = null)
            : base("task", "task_device_connect", eventContext)
        {
        }

        /// <summary>
        /// Narrows the details type and then uses the base result validation.
        /// </summary>
        public CompletionEvent Completed(string taskResult, DeviceConnectTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }
}
