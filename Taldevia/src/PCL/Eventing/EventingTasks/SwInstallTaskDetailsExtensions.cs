/*
 * Maps SwInstallTaskDetails.InstallType to "unknown", "exe" or "msi", and any other value throws
 * ArgumentOutOfRangeException. The method is public, but the internal class limits its reach to
 * the assembly.
 */
using System;
using Taldevia.PCL.Core.Serialization;

namespace Taldevia.PCL.Eventing.EventingTasks
{
	using Properties;

    internal static class SwInstallTaskDetailsExtensions
	{
		public static string ToSchemaString(this SwInstallTaskDetails.InstallType value)
		{
			switch (value)
			{
				case SwInstallTaskDetails.InstallType.Unknown:
					return "unknown";
				case SwInstallTaskDetails.InstallType.Exe:
					return "exe";
				case SwInstallTaskDetails.InstallType.Msi:
					return "msi";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}
	}
}
