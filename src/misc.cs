/*
 * Data structures. ProfileCollection pairs a profile path with its loaded profile, while
 * SYSTEM_INFO and its union follow the layout of the Win32 SYSTEM_INFO structure used in interop
 * calls.
 */
using System;
using System.Runtime.InteropServices;

namespace CyreZo
{
    public struct ProfileCollection
    {
        public string profilePath;
        public ZMCfgLib.Profile storedProfiles;
    }

    struct SYSTEM_INFO
    {
        internal _PROCESSOR_INFO_UNION uProcessorInfo;
        public UInt32 dwPageSize;
        public IntPtr lpMinimumApplicationAddress;
        public IntPtr lpMaximumApplicationAddress;
        public UIntPtr dwActiveProcessorMask;
        public UInt32 dwNumberOfProcessors;
        public UInt32 dwProcessorType;
        public UInt32 dwAllocationGranularity;
        public UInt16 dwProcessorLevel;
        public UInt16 dwProcessorRevision;
    }

    /// <summary>
    /// The explicit offsets lay dwOemId over wProcessorArchitecture and wReserved, so the 32-bit
    /// value and its two 16-bit halves share the same four bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct _PROCESSOR_INFO_UNION
    {
        [FieldOffset(0)]
        internal UInt32 dwOemId;
        [FieldOffset(0)]
        internal UInt16 wProcessorArchitecture;
        [FieldOffset(2)]
        internal UInt16 wReserved;
    }
}
