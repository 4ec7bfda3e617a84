/*
 * Printer property keys; numbering starts at 1, so default(PrinterInfo), 0, names no member.
 */
namespace BrareVel.UWP
{
    internal enum PrinterInfo
    {
        ModelName = 0x1,
        Manufacturer,
        Enumerator,
        DriverVersion,
        CoInstaller,
        Count,
        Connected,
        Uuid,
        AppPackageFamilyName

    }
}
