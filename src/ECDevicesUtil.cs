/*
 * Builds a machine identifier from the processor fields that GetSystemInfo reports and the
 * hardware address of the first Ethernet adapter, and can also return the volume serial number of
 * a drive. GetMachineId sizes a buffer with one GetAdaptersInfo call, fills it with a second call,
 * and then walks the adapter records as a linked list through their Next pointers. IP_ADAPTER_INFO
 * and IP_ADDR_STRING decode each record at fixed byte offsets, using MarshalPtr to copy bytes out
 * of the unmanaged buffer. ECWin32Lib holds the platform imports and pairs LocalAlloc with
 * LocalFree, so the buffer is released in a finally block.
 */
using System;
using System.Text; 

namespace CyreZo
{
    class ECDevicesUtil
    {
        /// <summary>
        /// Returns the drive's volume serial number as decimal text, or an empty string when
        /// GetVolumeInformation returns false or throws. strDrive is passed as the root path.
        /// sbRootPathName goes into the volume-name slot of the import and sbVolumeName into the
        /// file-system-name slot, and this method reads neither afterwards.
        /// </summary>
        public static string getVolumeSerialNumber(string strDrive)
        {
            StringBuilder sbRootPathName, sbVolumeName;
            uint unVolumeSerial, unMaxCompLen, unFileSysFlags;
            string strVolumeSerial = "";

            sbRootPathName = new StringBuilder(256);
            sbVolumeName = new StringBuilder(256);

            try
            {
                // Each buffer's Capacity, which is 256 here, is passed as its size.
                if (ECWin32Lib.GetVolumeInformation(strDrive, sbRootPathName, sbRootPathName.Capacity, out unVolumeSerial, out unMaxCompLen, out unFileSysFlags, sbVolumeName, sbVolumeName.Capacity))
                    strVolumeSerial = unVolumeSerial.ToString();
            }
            catch { }

            return strVolumeSerial;
        }

        /// <summary>
        /// Joins the processor type, revision and level as decimal digits with no separator, so
        /// type 586, revision 1 and level 6 give "58616". If GetSystemInfo throws, the assignment
        /// is skipped and the result stays empty.
        /// </summary>
        public static string getProcessorString()
        {
            string strProcessString = "";
            SYSTEM_INFO sysInfo = new SYSTEM_INFO();

            try
            {
                ECWin32Lib.GetSystemInfo(ref sysInfo);
                strProcessString = sysInfo.dwProcessorType.ToString()
                    + sysInfo.dwProcessorRevision.ToString()
                    + sysInfo.dwProcessorLevel.ToString();
            }
            catch { }

            return strProcessString;
        }

        /// <summary>
        /// Formats the first uintLen bytes as upper-case two-digit hex joined by colons, so the
        /// bytes 0x0A and 0x1B with uintLen 2 give "0A:1B". PadLeft restores the leading zero that
        /// ToString("X") drops for values below 16. A uintLen of zero gives an empty string.
        /// </summary>
        private static string getMACString(byte[] arrMacAddr, uint uintLen)
        {
            string strMacAddress = "";

            try
            {
                for (int i = 0; i < uintLen; i++)
                    strMacAddress += arrMacAddr[i].ToString("X").PadLeft(2, '0').ToUpper() + ":";

                // Removes the single trailing colon that the loop leaves after the last byte.
                if ((strMacAddress.EndsWith(":")) && (strMacAddress.Length > 1))
                    strMacAddress = strMacAddress.Substring(0, strMacAddress.Length - 1);
            }
            catch { }

            return strMacAddress;
        }

        /// <summary>
        /// Returns the processor string, a hyphen and the first Ethernet address, for example
        /// "58616-0A:1B:2C:3D:4E:5F". When no Ethernet adapter is found, the result ends with the
        /// hyphen. An exception while reading the adapters is rethrown as ApplicationException. A
        /// nonzero return code from GetAdaptersInfo only leaves the address empty.
        /// </summary>
        public static string GetMachineId()
        {
            IntPtr ptrPointer, ptrBuffer;
            int intRetval, intSize;
            IP_ADAPTER_INFO adapterInfo;
            string strMacAddress, strMachineId;

            strMacAddress = strMachineId = "";

            // ptrBuffer keeps the start of the allocation because ptrPointer moves along the list,
            // and only ptrBuffer is freed.
            ptrPointer = ptrBuffer = IntPtr.Zero;

            try
            {
                //first call of get adapter...
                //returns 111 --> buffer is small
                intSize = 0;
                // With a zero buffer and a size of 0, the call writes the needed byte count into
                // intSize for the allocation below.
                intRetval = ECWin32Lib.GetAdaptersInfo(ptrPointer, ref intSize);

                //allocate memory...
                ptrPointer = ptrBuffer = ECWin32Lib.AllocateMemory((uint)intSize);

                //second call of get adapter info...
                intRetval = ECWin32Lib.GetAdaptersInfo(ptrPointer, ref intSize);

                //if call is successful, then get the Adapter Information.. 
                if ((intRetval == 0) && (ptrPointer != IntPtr.Zero))
                {
                    while (ptrPointer != IntPtr.Zero)
                    {
                        adapterInfo = new IP_ADAPTER_INFO(ptrPointer);

                        // Only the first Ethernet adapter is used: once strMacAddress is filled,
                        // later adapters are decoded but skipped.
                        if ((strMacAddress.Length == 0) && (adapterInfo.Type == ECWin32Lib.MIB_IF_TYPE_ETHERNET))
                        {
                            strMacAddress = ECDevicesUtil.getMACString(adapterInfo.Address, adapterInfo.AddressLength);
                        }

                        // The walk stops on a null Next and also when a record points to itself,
                        // so it cannot revisit that record without end.
                        if (ptrPointer != adapterInfo.Next)
                            ptrPointer = adapterInfo.Next;
                        else
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new ApplicationException("Unable to retrieve machine Id.", ex);
            }
            finally
            {
                // DeallocateMemory ignores IntPtr.Zero, so this call has no effect when the
                // allocation was never reached.
                ECWin32Lib.DeallocateMemory(ptrBuffer);
            }

            // The processor part is read after the buffer is freed. getProcessorString catches its
            // own errors, so a failure there gives an empty prefix rather than an exception.
            strMachineId = ECDevicesUtil.getProcessorString();
            strMachineId = strMachineId + "-" + strMacAddress;

            return strMachineId;
        }
    }

    /// <summary>
    /// Holds one address text read from a 16-character field at the given offset of an unmanaged
    /// record.
    /// </summary>
    class IP_ADDRESS_STRING
    {
        public string String;

        public IP_ADDRESS_STRING(IntPtr ptrSource, int intOffset)
        {
            String = MarshalPtr.getASCIIString(ptrSource, intOffset, 16);
        }
    }

    /// <summary>
    /// Decodes one 40-byte address entry: the Next pointer at 0, the address text at 4, the mask
    /// text at 20 and an int Context at 36. Next is stored but not followed here, so only the first
    /// entry of each list is decoded.
    /// </summary>
    class IP_ADDR_STRING
    {
        public IntPtr Next;
        public IP_ADDRESS_STRING IPAddress;
        public IP_ADDRESS_STRING IPMask;
        public int Context;
        public IP_ADDR_STRING(IntPtr ptrSource)
        {
            Next = MarshalPtr.getIntPtr(ptrSource, 0);
            IPAddress = new IP_ADDRESS_STRING(ptrSource, 4);
            IPMask = new IP_ADDRESS_STRING(ptrSource, 20);
            Context = MarshalPtr.getInt(ptrSource, 36);
        }
    }

    /// <summary>
    /// Copies one adapter record out of unmanaged memory at fixed byte offsets. The layout assumes
    /// 4-byte pointers, since Next at offset 0 is followed directly by ComboIndex at 4.
    /// </summary>
    class IP_ADAPTER_INFO
    {
        public IntPtr Next;
        public uint ComboIndex;
        public string AdapterName;
        public string Description;
        public uint AddressLength;
        public byte[] Address;
        public uint Index;
        public uint Type;
        public uint DhcpEnabled;
        public IP_ADDR_STRING CurrentIpAddress;
        public IP_ADDR_STRING IpAddressList;
        public IP_ADDR_STRING GatewayList;
        public IP_ADDR_STRING DhcpServer;
        public uint HaveWins;
        public IP_ADDR_STRING PrimaryWinsServer;
        public IP_ADDR_STRING SecondaryWinsServer;
        public int LeaseObtained;
        public int LeaseExpires;

        public IP_ADAPTER_INFO(IntPtr ptrSource)
        {
            Next = MarshalPtr.getIntPtr(ptrSource, 0);
            ComboIndex = MarshalPtr.getUInt(ptrSource, 4);
            AdapterName = MarshalPtr.getASCIIString(ptrSource, 8, 256);
            Description = MarshalPtr.getASCIIString(ptrSource, 268, 128);
            AddressLength = MarshalPtr.getUInt(ptrSource, 400);
            // Address always holds MAXLEN_PHYSADDR bytes. AddressLength says how many of them are
            // meaningful, and getMACString formats only that many.
            Address = MarshalPtr.getByteArray(ptrSource, 404, ECWin32Lib.MAXLEN_PHYSADDR);
            Index = MarshalPtr.getUInt(ptrSource, 412);
            Type = MarshalPtr.getUInt(ptrSource, 416);
            DhcpEnabled = MarshalPtr.getUInt(ptrSource, 420);

            // The address entries are stored inline, 40 bytes apart at 428, 468 and 508, which
            // matches the 40 bytes that IP_ADDR_STRING reads. The pointer is moved to the start of
            // each entry so that its offsets count from zero.
            IpAddressList = new IP_ADDR_STRING(new IntPtr((int)ptrSource + 428));
            GatewayList = new IP_ADDR_STRING(new IntPtr((int)ptrSource + 468));
            DhcpServer = new IP_ADDR_STRING(new IntPtr((int)ptrSource + 508));

            // HaveWins follows the last inline entry: 508 + 40 = 548.
            HaveWins = MarshalPtr.getUInt(ptrSource, 548);

            PrimaryWinsServer = new IP_ADDR_STRING(new IntPtr((int)ptrSource + 552));
            SecondaryWinsServer = new IP_ADDR_STRING(new IntPtr((int)ptrSource + 592));

            LeaseObtained = MarshalPtr.getInt(ptrSource, 632);
            LeaseExpires = MarshalPtr.getInt(ptrSource, 636);
        }
    }

    /// <summary>
    /// Reads typed values from unmanaged memory at ptrSource plus a byte offset. When ptrSource is
    /// IntPtr.Zero, each reader returns zero, an empty string or a zero-filled array without
    /// touching memory. BitConverter decodes multi-byte numbers in the machine's byte order.
    /// </summary>
    class MarshalPtr
    {
        public static char getChar(IntPtr ptrSource, int intOffset)
        {
            byte[] arrBuffer;
            char chrRetVal = '\0';

            arrBuffer = new byte[2];

            if (ptrSource != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Copy(new System.IntPtr((int)ptrSource + intOffset), arrBuffer, 0, 2);

                //Conveting byte array to char
                chrRetVal = BitConverter.ToChar(arrBuffer, 0);
            }

            return chrRetVal;
        }

        public static byte[] getByteArray(IntPtr ptrSource, int intOffset, int intLen)
        {
            byte[] arrBuffer = new byte[intLen];

            if (ptrSource != IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.Copy(new System.IntPtr((int)ptrSource + intOffset), arrBuffer, 0, intLen);

            return arrBuffer;
        }

        public static short getShortInt(IntPtr ptrSource, int intOffset)
        {
            byte[] arrBuffer;
            short shrRetVal = 0;

            arrBuffer = new byte[2];

            if (ptrSource != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Copy(new System.IntPtr((int)ptrSource + intOffset), arrBuffer, 0, 2);

                //Conveting byte array to short
                shrRetVal = BitConverter.ToInt16(arrBuffer, 0);
            }

            return shrRetVal;
        }

        public static ushort getUShortInt(IntPtr ptrSource, int intOffset)
        {
            byte[] arrBuffer;
            ushort ushrRetVal = 0;

            arrBuffer = new byte[2];

            if (ptrSource != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Copy(new System.IntPtr((int)ptrSource + intOffset), arrBuffer, 0, 2);

                //Conveting byte array to short
                ushrRetVal = BitConverter.ToUInt16(arrBuffer, 0);
            }

            return ushrRetVal;
        }

        public static int getInt(IntPtr ptrSource, int intOffset)
        {
            byte[] arrBuffer;
            int intRetVal = 0;

            arrBuffer = new byte[4];

            if (ptrSource != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Copy(new System.IntPtr((int)ptrSource + intOffset), arrBuffer, 0, 4);

                //Conveting byte array to int
                intRetVal = BitConverter.ToInt32(arrBuffer, 0);
            }

            return intRetVal;
        }

        public static long getLong(IntPtr ptrSource, int intOffset)
        {
            byte[] arrBuffer;
            long longRetVal = 0;

            arrBuffer = new byte[8];

            if (ptrSource != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Copy(new System.IntPtr((int)ptrSource + intOffset), arrBuffer, 0, 8);

                //Conveting byte array to long
                longRetVal = BitConverter.ToInt64(arrBuffer, 0);
            }

            return longRetVal;
        }

        public static uint getUInt(IntPtr ptrSource, int intOffset)
        {
            byte[] arrBuffer;
            uint uintRetVal = 0;

            arrBuffer = new byte[4];

            if (ptrSource != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Copy(new System.IntPtr((int)ptrSource + intOffset), arrBuffer, 0, 4);

                //Conveting byte array to uint
                uintRetVal = BitConverter.ToUInt32(arrBuffer, 0);
            }

            return uintRetVal;
        }

        /// <summary>
        /// Copies intCharsToGet UTF-16 characters, two bytes each, and keeps the text before the
        /// first NUL, so 4 characters means 8 bytes. The field must contain a NUL, because IndexOf
        /// returning -1 makes Substring throw.
        /// </summary>
        public static string getUnicodeString(IntPtr ptrSource, int intOffset, int intCharsToGet)
        {
            int intBytesToGet = intCharsToGet * 2;
            byte[] arrBuffer = new byte[intBytesToGet];
            string strRetVal = "";

            if (ptrSource != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Copy(new System.IntPtr((int)ptrSource + intOffset), arrBuffer, 0, intBytesToGet);

                strRetVal = Encoding.Unicode.GetString(arrBuffer, 0, arrBuffer.Length);
            }

            if (strRetVal.Length > 0)
                strRetVal = strRetVal.Substring(0, strRetVal.IndexOf('\0'));

            return strRetVal;
        }

        /// <summary>
        /// Copies twice intCharsToGet bytes, decodes them as ASCII and keeps the text before the
        /// first NUL, so a call with 16 copies 32 bytes. As with the Unicode reader, a buffer
        /// without a NUL makes Substring throw.
        /// </summary>
        public static string getASCIIString(IntPtr ptrSource, int intOffset, int intCharsToGet)
        {
            int intBytesToGet = intCharsToGet * 2;
            byte[] arrBuffer = new byte[intBytesToGet];
            string strRetVal = "";

            if (ptrSource != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Copy(new System.IntPtr((int)ptrSource + intOffset), arrBuffer, 0, intBytesToGet);

                strRetVal = Encoding.ASCII.GetString(arrBuffer, 0, arrBuffer.Length);
            }

            if (strRetVal.Length > 0)
                strRetVal = strRetVal.Substring(0, strRetVal.IndexOf('\0'));

            return strRetVal;
        }

        /// <summary>
        /// Marshal.ReadIntPtr reads a value of the process's pointer size at the offset.
        /// </summary>
        public static IntPtr getIntPtr(IntPtr ptrSource, int intOffset)
        {
            IntPtr ptrRetVal = IntPtr.Zero;

            if (ptrSource != IntPtr.Zero)
                ptrRetVal = System.Runtime.InteropServices.Marshal.ReadIntPtr(ptrSource, intOffset);

            return ptrRetVal;
        }
    }

    class ECWin32Lib
    {
        public const uint LMEM_FIXED = 0x00;	//0x0000; 
        public const uint LMEM_ZEROINIT = 0x40;	//0x0040;
        public const uint LPTR = 0x40;	//(LMEM_FIXED | LMEM_ZEROINIT)

        /// <summary>
        /// The number of address bytes that IP_ADAPTER_INFO copies for each adapter.
        /// </summary>
        public const int MAXLEN_PHYSADDR = 8;
        public const int MAXLEN_IFDESCR = 256;

        public const int MAX_INTERFACE_NAME_LEN = 256;

        /// <summary>
        /// The adapter Type value that GetMachineId accepts as the source of the address.
        /// </summary>
        public const int MIB_IF_TYPE_ETHERNET = 6;

        [System.Runtime.InteropServices.DllImport("Kernel32.dll", EntryPoint = "GetVolumeInformation", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        public static extern bool GetVolumeInformation(string RootPathName, StringBuilder VolumeNameBuffer, int VolumeNameSize, out uint VolumeSerialNumber, out uint MaximumComponentLength, out uint FileSystemFlags, StringBuilder FileSystemNameBuffer, int nFileSystemNameSize);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern void GetSystemInfo([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref SYSTEM_INFO lpSystemInfo);

        [System.Runtime.InteropServices.DllImport("iphlpapi.dll")]
        public static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref int pOutBufLen);

        [System.Runtime.InteropServices.DllImport("IPHlpApi.dll")]
        public static extern uint GetIfTable(IntPtr pIfTable, ref uint pdwSize, bool bOrder);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern IntPtr LocalAlloc(uint uFlags, uint Bytes);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern IntPtr LocalFree(IntPtr hMem);

        /// <summary>
        /// Allocates a fixed, zero-filled block through LocalAlloc, and the block must be released
        /// with DeallocateMemory.
        /// </summary>
        public static IntPtr AllocateMemory(uint uintSize)
        {
            return LocalAlloc(LPTR, uintSize);
        }

        public static void DeallocateMemory(IntPtr ptrSource)
        {
            if (ptrSource != IntPtr.Zero)
                LocalFree(ptrSource);
        }
    }
}
