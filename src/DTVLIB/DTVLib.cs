/*
 * Declares the P/Invoke surface of a native desktop-capture library and the MonitorInfo struct it
 * fills. A native object is created with CreateDtv, and its pointer is then passed as the first
 * argument to every ThisCall import, because those entry points are exported C++ member functions
 * that take the object as their implicit this pointer. The int-returning imports report 0 on
 * success, the only value SetVideoOutputInfo_ErrorCode names. DisposeDtv releases the object that
 * CreateDtv made.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DTVLIB
{
    /// <summary>
    /// Static holder for the imports that keeps no state of its own, so callers must hold the
    /// IntPtr from CreateDtv and pass it to each call.
    /// </summary>
    public class DtvLib
    {
        /// <summary>
        /// Copies count bytes from src to dest through kernel32's RtlMoveMemory, which tolerates
        /// overlapping ranges; nothing here checks that either pointer really covers count bytes.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);

        /// <summary>
        /// Returns the native object pointer that every other DTVLib import takes; the result is
        /// not checked against IntPtr.Zero here.
        /// </summary>
        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true,
                   EntryPoint = "CreateDtv")]
        public static extern IntPtr CreateDtv();

        [DllImport("DTVLib.dll",
                   EntryPoint = "DisposeDtv")]
        public static extern void DisposeDtv(IntPtr pObject);

        /// <summary>
        /// ThisCall with the object pointer first matches the C++ member export named in
        /// EntryPoint; a different convention or argument order would break the call.
        /// </summary>
        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.ThisCall,
                   EntryPoint = "?InitDTV@CDtvClass@@QEAAHXZ")]
        public static extern int InitDTV(IntPtr pClassObject);

        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.ThisCall,
                   EntryPoint = "?UninitDTV@CDtvClass@@QEAAHXZ")]
        public static extern int UninitDTV(IntPtr pClassObject);

        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.ThisCall,
                   EntryPoint = "?GetMainMonitorsInfo@CDtvClass@@QEAAHPEAU_MonitorInfo@@@Z")]
        public static extern int GetMainMonitorsInfo(IntPtr pClassObject, ref MonitorInfo oMonitorInfo);

        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.ThisCall,
                   EntryPoint = "?GetMonitorsInfoByIndex@CDtvClass@@QEAAHHPEAU_MonitorInfo@@@Z")]
        public static extern int GetMonitorsInfoByIndex(IntPtr pClassObject, int nIndex, ref MonitorInfo oMonitorInfo);

        /// <summary>
        /// nMonitorsCount is written back by reference, and DtvNode uses it as the bound for
        /// GetMonitorsInfoByIndex indices 0 to count-1.
        /// </summary>
        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.ThisCall,
                   EntryPoint = "?RefreshMonitorsInfo@CDtvClass@@QEAAHPEAH@Z")]
        public static extern int RefreshMonitorsInfo(IntPtr pClassObject, ref int nMonitorsCount);

        /// <summary>
        /// Fills oDtvSetting by reference, whereas the two SetCaptureMonitor imports below take the
        /// struct by value, so the native side gets a copy.
        /// </summary>
        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.ThisCall,
            EntryPoint = "?GetDtvVideoOutputInfo@CDtvClass@@QEAAHPEAU_VideoSetting@@@Z")]
        public static extern int GetDtvVideoOutputInfo(IntPtr pClassObject, ref DesktopVideoSetting oDtvSetting);

        /// <summary>
        /// The StringBuilder is marshaled as a null-terminated ANSI buffer, since no CharSet is
        /// given on this import.
        /// </summary>
        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.ThisCall,
            EntryPoint = "?SetCaptureMonitorByDeviceName@CDtvClass@@QEAAHPEADU_VideoSetting@@@Z")]
        public static extern int SetCaptureMonitorByDeviceName(IntPtr pClassObject, StringBuilder strDeviceName, DesktopVideoSetting oDtvSetting);

        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.ThisCall,
            EntryPoint = "?SetCaptureMonitorByIndex@CDtvClass@@QEAAHHU_VideoSetting@@@Z")]
        public static extern int SetCaptureMonitorByIndex(IntPtr pClassObject, int nIndex, DesktopVideoSetting oDtvSetting);

        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.ThisCall,
            EntryPoint = "?EnableCaptureCursor@CDtvClass@@QEAAHH@Z")]
        public static extern int EnableCaptureCursor(IntPtr pClassObject, int nOnOff);

        /// <summary>
        /// Native code keeps a function pointer made from oHandler, so the caller must keep the
        /// delegate referenced for as long as capture may invoke it.
        /// </summary>
        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.ThisCall,
                EntryPoint = "?SetCallback@CDtvClass@@QEAAHP6AHU_AVM_VIDEO_SAMPLEINFO@@PEAEJ_JH@ZH@Z")]
        public static extern int SetCallback(IntPtr pClassObject, VideoCallback oHandler, int nId);

        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.ThisCall,
                EntryPoint = "?Start@CDtvClass@@QEAAHXZ")]
        public static extern int Start(IntPtr pClassObject);

        [DllImport("DTVLib.dll", CallingConvention = CallingConvention.ThisCall,
                EntryPoint = "?Stop@CDtvClass@@QEAAHXZ")]
        public static extern int Stop(IntPtr pClassObject);

        /// <summary>
        /// video callback
        /// </summary>
        /// <param name="nHandle">data</param>
        /// <param name="lLength">data length</param>
        /// <param name="tRefTime">presentation timestamp</param>
        public delegate int VideoCallback(VideoCaptureCallback VideoInfo, IntPtr nHandle, int lLength, Int64 tRefTime, int nId);

        /// <summary>
        /// Names only the success code 0; any other value returned by the imports is a failure code
        /// that the shown callers just log.
        /// </summary>
        public enum SetVideoOutputInfo_ErrorCode
        {
            OK = 0,
        }
        
    }

    /// <summary>
    /// Sequential layout marshals the fields in declaration order: a 256-byte inline name buffer,
    /// three ints, then the RECTArea.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MonitorInfo
    {
        /// <summary>
        /// ByValArray with SizeConst 256 embeds exactly 256 bytes inline; InitString allocates the
        /// array at that size.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
        byte[] cDeviceName;

        public int nIndex;
        public int nWidth;
        public int nHeight;
        public RECTArea oRECTArea;

        /// <summary>
        /// Must be called after new MonitorInfo(), because a default struct leaves cDeviceName null
        /// and strDeviceName's getter and setter would then throw.
        /// </summary>
        public void InitString()
        {
            cDeviceName = new byte[256];
        }

        public string strDeviceName
        {
            // Decodes all 256 bytes as UTF-8 and trims NUL characters from both ends, so "ABC"
            // followed by 253 zero bytes yields "ABC".
            get { return Encoding.UTF8.GetString(cDeviceName).Trim('\0'); }
            set
            {
                // Clearing the whole buffer first keeps a shorter new name from leaving a tail of
                // the old one; a value encoding to more than 256 bytes makes Array.Copy throw, and
                // exactly 256 leaves no terminating zero.
                System.Array.Clear(cDeviceName, 0, 256);
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                System.Array.Copy(bytes, cDeviceName, bytes.Length);
            }
        }
    }
}
