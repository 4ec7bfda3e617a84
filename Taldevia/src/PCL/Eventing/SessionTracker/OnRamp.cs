using System;

namespace Taldevia.PCL.Eventing.SessionTracker
{
    /// <summary>
    /// Describes how an application's running instance was started.
    /// 
    /// See the Enum's fields for documentation of how it affects the analytics.
    /// </summary>
    internal sealed class OnRamp
    {

        /// <summary>
        /// The way an application instance was started.
        /// </summary>
        public HowType How { get; }

        /// <summary>
        /// The reason why an app instance was started.
        /// </summary>
        public WhyType Why { get; }

        /// <summary>
        /// Initializes a new instance of the OnRamp class.
        /// </summary>
        public OnRamp()
        {
            // The default instance describes an unknown launch and serializes as
            // "/unknown/unknown".
            this.Why = WhyType.Unknown;
            this.How = HowType.Unknown;
        }

        /// <summary>
        /// Initializes an OnRamp from a serialized schema
        /// </summary>
        /// <param name="schemaString">the serialized schema string, of the form /{why}/{how}</param>
        public OnRamp(string schemaString)
        {
            // Expects "/why/how"; empty segments are dropped, so "why/how" and "//why//how" parse
            // the same way.
            Common.ThrowIf.ParamNull(schemaString, nameof(schemaString));

            var splitArray = schemaString.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // Exactly two non-empty segments are required; anything else is rejected before either
            // part is mapped.
            if (splitArray.Length != 2)
            {
                throw new ArgumentException("Unparseable schema string", "schemaString");
            }

            try
            {
                // The second segment is the how and the first is the why, matching the order that
                // ToString writes.
                this.How = ToHowType(splitArray[1]);
                this.Why = ToWhyType(splitArray[0]);
            }
            catch (ArgumentOutOfRangeException e)
            {
                // Mapping failures are rethrown as ArgumentException, so callers only need to
                // handle one exception type for bad input.
                throw new ArgumentException("Unparseable schema string", "schemaString", e);
            }
        }

        /// <summary>
        /// Initializes a new instance of the OnRamp class.
        /// </summary>
        /// <param name="how">The way an application was launched.</param>
        /// <param name="why">The reason why an application was launched.</param>
        public OnRamp(HowType how, WhyType why)
        {
            this.How = how;
            this.Why = why;
        }

        /// <summary>
        /// Returns the schema string of the OnRamp.
        /// </summary>
        /// <returns>The schema string, of the form /{why}/{how}.</returns>
        public override string ToString()
        {
            return $"/{Why.ToSchemaString()}/{How.ToSchemaString()}";
        }

        /// <summary>
        /// Exact, case-sensitive inverse of HowTypeExtensions.ToSchemaString; a new HowType needs
        /// an entry in both places.
        /// </summary>
        private HowType ToHowType(string value)
        {
            switch (value)
            {
                case "cd_exe":
                    return HowType.CdExe;

                case "desktop_shortcut":
                    return HowType.DesktopShortcut;

                case "desktop_toast":
                    return HowType.DesktopToast;

                case "dxp_link":
                    return HowType.DxpLink;

                case "folder_exe":
                    return HowType.FolderExe;

                case "pnp_inf":
                    return HowType.PnpInf;

                case "smv_link":
                    return HowType.SmvLink;

                case "startmenu_shortcut":
                    return HowType.StartMenuShortcut;

                case "udc_tile":
                    return HowType.UdcTile;

                case "hp123":
                    return HowType.HP123;

                case "unknown":
                    return HowType.Unknown;

                default:
                    throw new ArgumentOutOfRangeException(nameof(value), $"'{value}' is not a valid HowType");
            }
        }

        /// <summary>
        /// Exact, case-sensitive inverse of WhyTypeExtensions.ToSchemaString; the two must change
        /// together.
        /// </summary>
        private WhyType ToWhyType(string value)
        {
            switch (value)
            {
                case "unknown":
                    return WhyType.Unknown;

                case "add_device":
                    return WhyType.AddDevice;

                case "add_software":
                    return WhyType.AddSoftware;

                case "reconfigure_device":
                    return WhyType.ReconfigureDevice;

                case "start_app":
                    return WhyType.StartApp;

                case "view_device":
                    return WhyType.ViewDevice;

                case "view_device_error":
                    return WhyType.ViewDeviceError;

                case "view_device_supplies":
                    return WhyType.ViewDeviceSupplies;

                default:
                    throw new ArgumentOutOfRangeException(nameof(value), $"'{value}' is not a valid WhyType");
            }
        }

        /// <summary>
        /// Numeric values are implicit from Unknown = 0, so inserting a member renumbers every
        /// member after it.
        /// </summary>
        public enum WhyType
        {
            /// <summary>
            /// Indicates that the cause of running is Not Known.
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// Indicates that the cause of running is to connect a new printer.
            /// Mapped to by WIA "Add Device" app.
            /// </summary>
            AddDevice,

            /// <summary>
            /// Indicates that the cause of running is because the
            /// user is adding software after the printer has already been added.
            /// </summary>
            AddSoftware,

            /// <summary>
            /// Indicates that the cause of running is to re-connect a printer that
            /// is not currently in the system.
            /// 
            /// Mapped to by WIA "Reconfigure" app.
            /// </summary>
            ReconfigureDevice,

            /// <summary>
            /// Indicates that the cause of running is an increased adoption of
            /// the application without authentication to the device being required.
            /// </summary>
            StartApp,

            /// <summary>
            /// Indicates that the cause of running is to view a status of a printer that
            /// is not currently in the system.
            /// 
            /// Mapped to by WIA "Execute Method from Status" app.
            /// </summary>
            ViewDevice,

            /// <summary>
            /// Indicates that the cause of running is to view an error alert of a printer that
            /// is not currently in the system.
            /// 
            /// Mapped to by WIA "Execute Method from Error Alert" app.
            /// </summary>
            ViewDeviceError,

            /// <summary>
            /// Indicates that the cause of running is to view a supply alert of a printer that
            /// is not currently in the system.
            /// 
            /// Mapped to by WIA "Execute Method from Supply Alert" app.
            /// </summary>
            ViewDeviceSupplies,
        }

        /// <summary>
        /// Only the names reach the schema, through ToSchemaString, but the numeric values still
        /// shift if a member is inserted.
        /// </summary>
        public enum HowType
        {
            /// <summary>
            /// Indicates that the method a user started running Printer Tools is not Known.
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// Indicates that the user started an application from searching for the CD.exe
            /// </summary>
            CdExe,

            /// <summary>
            /// Indicates that the user started an application from the desktop's shortcut
            /// </summary>
            DesktopShortcut,

            /// <summary>
            /// Indicates that the user started an application from Clicking on a toast on the desktop (from within Shortcut. eg, Low Ink, SUW complete).
            /// </summary>
            DesktopToast,

            /// <summary>
            /// Indicates that the user started an application from clicking an URL within the Device Experience widget on First Run UI (FRUI)
            /// </summary>
            DxpLink,

            /// <summary>
            /// Indicates that the user started an application from clicking Launch Printer Software option within Device (Folder) context menu under Printer Folder UI
            /// </summary>
            FolderExe,

            /// <summary>
            /// Indicates that the user started an application via INF file.
            /// </summary>
            PnpInf,

            /// <summary>
            /// indicates that the user started an application by cicking a "Get up and Running" link that leads to the URL within another app.
            /// </summary>
            SmvLink,

            /// <summary>
            /// indicates that the user started an application from searching for and clicking the app's Shortcut.
            /// </summary>
            StartMenuShortcut,

            /// <summary>
            /// Indicates that the user started an application via clicking on links from within the Unified Device Client (UDC)
            /// </summary>
            UdcTile,

            /// <summary>
            /// Indicates that the user started an application by clicking "Find out more"/Open Tools from Ink Alert's Website or an URL in Email sent
            /// </summary>
            HP123
        }
    }

    /// <summary>
    /// Contains extensions for OnRamp enumerations
    /// </summary>
    internal static class HowTypeExtensions
    {
        /// <summary>
        /// Returns the schema value of the object.
        /// </summary>
        /// <param name="value">the object on which the schema string is computed</param>
        /// <returns>The schema string.</returns>
        public static string ToSchemaString(this OnRamp.HowType value)
        {
            // A cast value outside the defined members reaches the default branch and throws.
            switch (value)
            {
                case OnRamp.HowType.CdExe:
                    return "cd_exe";

                case OnRamp.HowType.DesktopShortcut:
                    return "desktop_shortcut";

                case OnRamp.HowType.DesktopToast:
                    return "desktop_toast";

                case OnRamp.HowType.DxpLink:
                    return "dxp_link";

                case OnRamp.HowType.FolderExe:
                    return "folder_exe";

                case OnRamp.HowType.PnpInf:
                    return "pnp_inf";

                case OnRamp.HowType.SmvLink:
                    return "smv_link";

                case OnRamp.HowType.StartMenuShortcut:
                    return "startmenu_shortcut";

                case OnRamp.HowType.UdcTile:
                    return "udc_tile";

                case OnRamp.HowType.HP123:
                    return "hp123";

                case OnRamp.HowType.Unknown:
                    return "unknown";

                default:
                    throw new ArgumentOutOfRangeException(nameof(value), "Code is out of date");
            }
        }
    }

    /// <summary>
    /// Contains extensions for OnRamp enumerations
    /// </summary>
    internal static class WhyTypeExtensions
    {
        /// <summary>
        /// Returns the schema value of the object.
        /// </summary>
        /// <param name="value">the object on which the schema string is computed</param>
        /// <returns>The schema string.</returns>
        public static string ToSchemaString(this OnRamp.WhyType value)
        {
            // A cast value outside the defined members reaches the default branch and throws.
            switch (value)
            {
                case OnRamp.WhyType.Unknown:
                    return "unknown";

                case OnRamp.WhyType.AddDevice:
                    return "add_device";

                case OnRamp.WhyType.AddSoftware:
                    return "add_software";

                case OnRamp.WhyType.ReconfigureDevice:
                    return "reconfigure_device";

                case OnRamp.WhyType.StartApp:
                    return "start_app";

                case OnRamp.WhyType.ViewDevice:
                    return "view_device";

                case OnRamp.WhyType.ViewDeviceError:
                    return "view_device_error";

                case OnRamp.WhyType.ViewDeviceSupplies:
                    return "view_device_supplies";

                default:
                    throw new ArgumentOutOfRangeException(nameof(value), "Code is out of date");
            }
        }
    }
}
