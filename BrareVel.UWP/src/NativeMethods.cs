using System;
using System.Runtime.InteropServices;

namespace BrareVel.UWP
{
    /// <summary>
    /// P/Invoke declarations for kernel32; available to the app only where the platform permits
    /// this import.
    /// </summary>
    internal static class NativeMethods
    {
        private const string Kernel32 = "kernel32.dll";

        /// <summary>
        /// GetNativeSystemInfo reports the real hardware architecture even when the process runs
        /// under WOW64, unlike GetSystemInfo.
        /// </summary>
        [DllImport(Kernel32, EntryPoint = "GetNativeSystemInfo")]
        public static extern void GetNativeSystemInfo(ref SystemInfo systemInfo);

        /// <summary>
        /// Values are matched against wProcessorArchitecture, so they must keep their exact numbers
        /// and the ushort base type.
        /// </summary>
        public enum ProcessorArchitecture : ushort
        {
            /// <summary>
            /// x86
            /// </summary>
            X86 = 0,

            /// <summary>
            /// MIPS
            /// </summary>
            Mips = 1,

            /// <summary>
            /// Alpha
            /// </summary>
            Alpha = 2,

            /// <summary>
            /// PowerPC
            /// </summary>
            Ppc = 3,

            /// <summary>
            /// SH (new for 8 and CE)
            /// </summary>
            Shx = 4,

            /// <summary>
            /// ARM
            /// </summary>
            Arm = 5,

            /// <summary>
            /// Intel Itanium-based
            /// </summary>
            Ia64 = 6,

            /// <summary>
            /// Alpha64
            /// </summary>
            Alpha64 = 7,

            /// <summary>
            /// Microsoft Intermediate Language
            /// </summary>
            Msil = 8,

            /// <summary>
            /// x64
            /// </summary>
            X64 = 9,

            /// <summary>
            /// WOW64
            /// </summary>
            Ia32OnWin64 = 10,

            /// <summary>
            /// Neutral
            /// </summary>
            Neutral = 11,

            /// <summary>
            /// The PROCESSOR_ARCHITECTURE_UNKNOWN value represents an unknown or unspecified architecture.
            /// </summary>
            Unknown = 0xFFFF
        }

        /// <summary>
        /// Field order and types must match the native SYSTEM_INFO layout exactly, because the
        /// struct is filled by reference through sequential marshalling; reordering or resizing a
        /// field shifts every field after it.
        /// </summary>
        public struct SystemInfo
        {
            // ReSharper disable once InconsistentNaming (This is intentional. See http://blogs.msdn.com/b/oldnewthing/archive/2003/09/24/54875.aspx.)
            internal readonly ushort wProcessorArchitecture;

            // ReSharper disable once InconsistentNaming (This is intentional. See http://blogs.msdn.com/b/oldnewthing/archive/2003/09/24/54875.aspx.)
            internal readonly ushort wReserved;

            // ReSharper disable once InconsistentNaming (This is intentional. See http://blogs.msdn.com/b/oldnewthing/archive/2003/09/24/54875.aspx.)
            internal readonly uint dwPageSize;

            // ReSharper disable once InconsistentNaming (This is intentional. See http://blogs.msdn.com/b/oldnewthing/archive/2003/09/24/54875.aspx.)
            internal readonly IntPtr lpMinimumApplicationAddress;

            // ReSharper disable once InconsistentNaming (This is intentional. See http://blogs.msdn.com/b/oldnewthing/archive/2003/09/24/54875.aspx.)
            internal readonly IntPtr lpMaximumApplicationAddress;

            // ReSharper disable once InconsistentNaming (This is intentional. See http://blogs.msdn.com/b/oldnewthing/archive/2003/09/24/54875.aspx.)
            internal readonly UIntPtr dwActiveProcessorMask;

            // ReSharper disable once InconsistentNaming (This is intentional. See http://blogs.msdn.com/b/oldnewthing/archive/2003/09/24/54875.aspx.)
            internal readonly uint dwNumberOfProcessors;

            // ReSharper disable once InconsistentNaming (This is intentional. See http://blogs.msdn.com/b/oldnewthing/archive/2003/09/24/54875.aspx.)
            [System.Obsolete]
            internal readonly uint dwProcessorType;

            // ReSharper disable once InconsistentNaming (This is intentional. See http://blogs.msdn.com/b/oldnewthing/archive/2003/09/24/54875.aspx.)
            internal readonly uint dwAllocationGranularity;

            // ReSharper disable once InconsistentNaming (This is intentional. See http://blogs.msdn.com/b/oldnewthing/archive/2003/09/24/54875.aspx.)
            internal readonly ushort wProcessorLevel;

            // ReSharper disable once InconsistentNaming (This is intentional. See http://blogs.msdn.com/b/oldnewthing/archive/2003/09/24/54875.aspx.)
            internal readonly ushort wProcessorRevision;
        }
    }
}
