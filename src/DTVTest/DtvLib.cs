/*
 * Declares P/Invoke bindings to DTVLib.dll, a native library that exports a C++ class's member
 * functions under their decorated names. CreateDtv returns a native object pointer, and every
 * other call takes that pointer as pClassObject. MonitorInfo mirrors a native struct that the
 * monitor queries fill through ref parameters, exposing its fixed name buffer as a UTF-8 string.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DTVTest
{
    public class DtvLib
    {
        [DllImport("DTVLib.dll", EntryPoint = "CreateDtv", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateDtv();

        [DllImport("DTVLib.dll", EntryPoint = "DisposeDtv")]
        public static extern void DisposeDtv(IntPtr pObject);

        /// <summary>
        /// ThisCall passes the first IntPtr as the C++ this pointer, and the EntryPoint must match
        /// the exported decorated symbol exactly or the call fails at bind time.
        /// </summary>
        [DllImport("DTVLib.dll", EntryPoint = "?InitDTV@CDtvClass@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public static extern int InitDTV(IntPtr pClassObject);

        [DllImport("DTVLib.dll", EntryPoint = "?UninitDTV@CDtvClass@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public static extern int UninitDTV(IntPtr pClassObject);

        [DllImport("DTVLib.dll", EntryPoint = "?GetMainMonitorsInfo@CDtvClass@@QAEHPAU_MonitorInfo@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public static extern int GetMainMonitorsInfo(IntPtr pClassObject, ref MonitorInfo oMonitorInfo);

        [DllImport("DTVLib.dll", EntryPoint = "?GetMonitorsInfoByIndex@CDtvClass@@QAEHHPAU_MonitorInfo@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public static extern int GetMonitorsInfoByIndex(IntPtr pClassObject, int nIndex, ref MonitorInfo oMonitorInfo);

        /// <summary>
        /// The native side writes the monitor count back through the ref int.
        /// </summary>
        [DllImport("DTVLib.dll", EntryPoint = "?RefreshMonitorsInfo@CDtvClass@@QAEHPAH@Z", CallingConvention = CallingConvention.ThisCall)]
        public static extern int RefreshMonitorsInfo(IntPtr pClassObject, ref int nMonitorsCount);

        [DllImport("DTVLib.dll", EntryPoint = "?GetDtvVideoOutputInfo@CDtvClass@@QAEHPAU_VideoSetting@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public static extern int GetDtvVideoOutputInfo(IntPtr pClassObject, ref DesktopVideoSetting oDtvSetting);

        /// <summary>
        /// The StringBuilder is marshaled as a character buffer for the device name, while the
        /// setting struct is passed by value to match the decorated signature.
        /// </summary>
        [DllImport("DTVLib.dll", EntryPoint = "?SetCaptureMonitorByDeviceName@CDtvClass@@QAEHPADU_VideoSetting@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public static extern int SetCaptureMonitorByDeviceName(IntPtr pClassObject, System.Text.StringBuilder strDeviceName, DesktopVideoSetting oDtvSetting);

        [DllImport("DTVLib.dll", EntryPoint = "?SetCaptureMonitorByIndex@CDtvClass@@QAEHHU_VideoSetting@@@Z", CallingConvention = CallingConvention.ThisCall)]
        public static extern int SetCaptureMonitorByIndex(IntPtr pClassObject, int nIndex, DesktopVideoSetting oDtvSetting);

        [DllImport("DTVLib.dll", EntryPoint = "?EnableCaptureCursor@CDtvClass@@QAEHH@Z", CallingConvention = CallingConvention.ThisCall)]
        public static extern int EnableCaptureCursor(IntPtr pClassObject, int nOnOff);

        /// <summary>
        /// The delegate is turned into a native function pointer, so the managed delegate must be
        /// kept referenced for as long as native code may call it, or it can be garbage collected.
        /// </summary>
        [DllImport("DTVLib.dll", EntryPoint = "?SetCallback@CDtvClass@@QAEHP6GHU_vCallback@@PAEJ_JH@ZH@Z", CallingConvention = CallingConvention.ThisCall)]
        public static extern int SetCallback(IntPtr pClassObject,
            VideoCallback oHandler,
            int nId);

        [DllImport("DTVLib.dll", EntryPoint = "?Start@CDtvClass@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public static extern int Start(IntPtr pClassObject);

        [DllImport("DTVLib.dll", EntryPoint = "?Stop@CDtvClass@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
        public static extern int Stop(IntPtr pClassObject);

        /// <summary>
        /// Per the decorated SetCallback signature, nHandle is a byte pointer, lLength a 32-bit
        /// long (hence int) and tRefTime a 64-bit integer (hence long).
        /// </summary>
        public delegate int VideoCallback(VideoCaptureCallback VideoInfo, IntPtr nHandle, int lLength, long tRefTime, int nId);
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MonitorInfo
    {
        /// <summary>
        /// ByValArray lays out 256 bytes inline in the struct, so the array must hold exactly 256
        /// elements when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        private byte[] cDeviceName;

        public int nIndex;
        public int nWidth;
        public int nHeight;
        public RECTArea oRECTArea;

        /// <summary>
        /// The name accessors need this buffer to exist, and a default MonitorInfo has it null.
        /// </summary>
        public void InitString()
        {
            cDeviceName = new byte[256];
        }

        public string strDeviceName
        {
            // All 256 bytes are decoded, and Trim strips the zero padding.
            get { return System.Text.Encoding.UTF8.GetString(cDeviceName).Trim('\0'); }
            set
            {
                // Clearing first means a shorter name is zero-padded: "ABC" fills bytes 0 to 2 and
                // leaves 253 zeros, which also terminate it for native code.
                Array.Clear(cDeviceName, 0, 256);
                var byteValue = System.Text.Encoding.UTF8.GetBytes(value);
                // A name encoding to more than 256 bytes makes Array.Copy throw. One of exactly
                // 256 bytes leaves no terminating zero.
                Array.Copy(byteValue, cDeviceName, byteValue.Length);
            }
        }
    }
}
