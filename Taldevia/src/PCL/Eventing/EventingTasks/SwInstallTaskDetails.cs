/*
 * Records a software install event with name, type and version. Versions that are not three or
 * four dot-separated numbers are rejected.
 */
using System;
using System.Text.RegularExpressions;
using Taldevia.PCL.Core.Serialization;

namespace Taldevia.PCL.Eventing.EventingTasks
{
    internal sealed class SwInstallTaskDetails : EventDetails
    {
        private static readonly Regex InstallVersionRegex = new Regex(@"^[0-9]+\.[0-9]+\.[0-9]+(\.[0-9]+)?$");

        private const string SchemaNameAndVersion = "app_event_task_sw_install/1.0.0";

        public enum InstallType
        {
            Unknown,
            Exe,
            Msi,
        }


        public SwInstallTaskDetails(InstallType installType, string installName, string installVersion)
        {
            // A null version makes Regex.IsMatch throw ArgumentNullException before this check.
            // The install name is stored without any check.
            if (!InstallVersionRegex.IsMatch(installVersion))
            {
                throw new ArgumentException(
                    @"Install version is not formatted correctly. Must be of form version-3dots (MSI version or EXE file version)",
                    nameof(installVersion));
            }

            Dictionary.Add("install_name", installName);
            Dictionary.Add("install_type", installType.ToSchemaString());
            Dictionary.Add("install_version", installVersion);
            Dictionary.Add("schema", SchemaNameAndVersion);
        }
    }
}
