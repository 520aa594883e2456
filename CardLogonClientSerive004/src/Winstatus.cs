/*
 * Reports whether the interactive console session is unlocked by asking Terminal Services for the
 * session's extended information and reading its session flags. The enums and structs mirror the
 * native declarations field for field, so PtrToStructure can copy the returned buffer; their order
 * and sizes must match the native layout. Watch calls GetWinStatusUnLocked before any check and
 * stops when it returns false.
 */
using System;
using System.Runtime.InteropServices;

namespace CardLogonClientSerive
{
    class Winstatus
    {
        // https://msdn.microsoft.com/en-us/library/windows/desktop/ee621019(v=vs.85).aspx

        public enum WTS_CONNECTSTATE_CLASS
        {
            WTSActive = 0,
            WTSConnected,
            WTSConnectQuery,
            WTSShadow,
            WTSDisconnected,
            WTSIdle,
            WTSListen,
            WTSReset,
            WTSDown,
            WTSInit
        }

        /// <summary>
        /// Values are implicit and positional. WTSSessionInfoEx is 25 only because of the entries
        /// before it, so nothing may be inserted or reordered.
        /// </summary>
        public enum WTS_INFO_CLASS
        {
            WTSInitialProgram,
            WTSApplicationName,
            WTSWorkingDirectory,
            WTSOEMId,
            WTSSessionId,
            WTSUserName,
            WTSWinStationName,
            WTSDomainName,
            WTSConnectState,
            WTSClientBuildNumber,
            WTSClientName,
            WTSClientDirectory,
            WTSClientProductId,
            WTSClientHardwareId,
            WTSClientAddress,
            WTSClientDisplay,
            WTSClientProtocolType,
            WTSIdleTime,
            WTSLogonTime,
            WTSIncomingBytes,
            WTSOutgoingBytes,
            WTSIncomingFrames,
            WTSOutgoingFrames,
            WTSClientInfo,
            WTSSessionInfo,
            WTSSessionInfoEx,
            WTSConfigInfo,
            WTSValidationInfo,
            WTSSessionAddressV4,
            WTSIsRemoteSession
        }

        /// <summary>
        /// The fields overlap: LowPart and HighPart are the low and high halves of the eight-byte
        /// QuadPart.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct LARGE_INTEGER
        {
            [FieldOffset(0)]
            private uint LowPart;
            [FieldOffset(4)]
            private Int32 HighPart;
            [FieldOffset(0)]
            private Int64 QuadPart;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WTSINFOEX_LEVEL1_W
        {
            public int SessionId;
            public WTS_CONNECTSTATE_CLASS SessionState;
            public int SessionFlags;

            /// <summary>
            /// These character arrays are fixed at 33, 21 and 18 characters, including the
            /// terminator; changing a size shifts every later field.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string WinStationName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string UserName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public string DomainName;

            public LARGE_INTEGER LogonTime;
            public LARGE_INTEGER ConnectTime;
            public LARGE_INTEGER DisconnectTime;
            public LARGE_INTEGER LastInputTime;
            public LARGE_INTEGER CurrentTime;
            public UInt32 IncomingBytes;
            public UInt32 OutgoingBytes;
            public UInt32 IncomingFrames;
            public UInt32 OutgoingFrames;
            public UInt32 IncomingCompressedBytes;
            public UInt32 OutgoingCompressedBytes;
        }
        /// <summary>
        /// Holds the level-one struct at the position of the native union member.
        /// </summary>
        public struct WTSINFOEX_LEVEL_W
        {
            public WTSINFOEX_LEVEL1_W WTSInfoExLevel1;
        }

        public struct WTSINFOEXW
        {
            public int Level;
            public WTSINFOEX_LEVEL_W Data;
        }
        [DllImport("Wtsapi32.dll", CharSet = CharSet.Unicode)]
        public static extern bool WTSQuerySessionInformationW(IntPtr hServer, uint SessionId,
          WTS_INFO_CLASS WTSInfoClass, ref IntPtr ppBuffer, ref UInt32 pBytesReturned);
        [DllImport("Wtsapi32.dll", CharSet = CharSet.Unicode)]
        public static extern void WTSFreeMemory(IntPtr pMemory);
        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern UInt32 WTSGetActiveConsoleSessionId();

        public static bool GetWinStatusUnLocked()
        {
            uint active_session_id = WTSGetActiveConsoleSessionId();
            uint bytesReturned = 0;
            IntPtr value = IntPtr.Zero;
            // IntPtr.Zero selects the local server. The returned buffer is allocated by Windows
            // and is released with WTSFreeMemory.
            WTSQuerySessionInformationW(System.IntPtr.Zero, active_session_id,
                WTS_INFO_CLASS.WTSSessionInfoEx, ref value, ref bytesReturned);

            // A failed query leaves no buffer: the session cannot be shown to be unlocked.
            if (value == IntPtr.Zero)
                return false;
            // The struct is copied out before the buffer is freed, because PtrToStructure reads
            // that native memory.
            WTSINFOEXW wts_session_info_extended =
                (WTSINFOEXW)Marshal.PtrToStructure(value, typeof(WTSINFOEXW));
            WTSFreeMemory(value);

            lg.Add(string.Format("Level={0}",wts_session_info_extended.Level));
            if (wts_session_info_extended.Level == 1)
            {
                Version required = new Version("6.2");
                // Windows 6.2 and later treat SessionFlags 1 as unlocked, and earlier versions
                // treat 0 as unlocked, so the version decides which value is accepted.
                Boolean osIs20 = Environment.OSVersion.Version.CompareTo(required)>=0;
                lg.Add(string.Format("SessionFlags={0}", wts_session_info_extended.Data.WTSInfoExLevel1.SessionFlags));
                if(osIs20)
                {
                    return (wts_session_info_extended.Data.WTSInfoExLevel1.SessionFlags == 1);
                }
                else
                {
                    return (wts_session_info_extended.Data.WTSInfoExLevel1.SessionFlags == 0);
                }
            }
            // Any level other than 1 is reported as unlocked, so watching goes ahead.
            return true;
        }
    }
}
