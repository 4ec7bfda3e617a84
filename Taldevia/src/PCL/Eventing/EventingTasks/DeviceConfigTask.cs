using System;
using Taldevia.PCL.Properties;

namespace Taldevia.PCL.Eventing.EventingTasks
{
    /// <summary>
    /// Defines the details object created with a DeviceConfigTask.
    /// </summary>
    internal sealed class DeviceConfigTaskDetails : EventDetails
    {
        // ReSharper disable once InconsistentNaming
        private const string SchemaNameAndVersion = "app_event_task_device_config/1.0.0";

        /// <summary>
        /// Initializes a new instance of the DeviceConfigTaskDetails class.
        /// </summary>
        /// <param name="other">The DeviceConfigTaskDetails object to be copied to this one.</param>
        public DeviceConfigTaskDetails(DeviceConfigTaskDetails other)
            : base(other)
        {
        }

        /// <summary>
        /// The schema entry is added after config_setting; the order does not affect lookups.
        /// </summary>
        public DeviceConfigTaskDetails(ConfigurationSetting configSetting)
        {
            this.Dictionary.Add("config_setting", configSetting.ToSchemaString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }

        /// <summary>
        /// Serialized through ToSchemaString; a new member needs a case there or serialization
        /// throws.
        /// </summary>
        public enum ConfigurationSetting
        {
            Unknown = 0,

            // The user's running an app that wants to make this reg change.
            PbutConsentEnable,

            // Web services registration.
            WebServicesRegistration
        }
    }

    internal static class DeviceConfigTaskDetailsExtensions
    {
        /// <summary>
        /// Serializes the enumeration to schema format.
        /// </summary>
        public static string ToSchemaString(this DeviceConfigTaskDetails.ConfigurationSetting value)
        {
            // Any undefined value, for example a cast integer, falls to the default branch and
            // throws.
            switch (value)
            {
                case DeviceConfigTaskDetails.ConfigurationSetting.Unknown:
                    return "unknown";
                case DeviceConfigTaskDetails.ConfigurationSetting.PbutConsentEnable:
                    return "pbut_consent_enable";
                case DeviceConfigTaskDetails.ConfigurationSetting.WebServicesRegistration:
                    return "webservices_registration";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), String.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }

    /// <summary>
    /// Describes a task that configures the system for a new device.
    /// </summary>
    /// <remarks>
    /// EventContext should include the following data:
    /// local.config_setting: describes the config we are trying to set. e.g. pbut_consent_enable
    /// 
    /// local.timeout_seconds: length of attempt 
    /// local.retry_number: what attempt 
    /// local.prev_unsuccessful_outcome: what went wrong with our previous attempt 
    /// </remarks>
    internal sealed class DeviceConfigTask : EventingTask
    {
        /// <summary>
        /// Actor and object type are shared by every task; the label names this kind of task.
        /// </summary>
        public DeviceConfigTask(EventContext eventContext = null)
            : base("task", "task_device_config", eventContext)
        {
        }

        /// <summary>
        /// Restricts the details to the device-config type and then uses the base validation of
        /// taskResult.
        /// </summary>
        public CompletionEvent Completed(string taskResult, DeviceConfigTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }
}
