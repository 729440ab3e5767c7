/*
 * Declares three structs with sequential layout, so their int fields keep the declared order when
 * marshalled to and from native code. They describe a monitor rectangle, the format of a captured
 * video frame, and the output settings for desktop video. The field order must match the native
 * structures these are exchanged with.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using GraphManagerLib;
using Newtonsoft.Json;
using System.Windows.Interop;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.TextFormatting;

namespace DTVLIB
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct RECTArea
    {
        /// <summary>
        /// The fields run top, right, bottom, left, and with sequential layout this order is the
        /// memory order the native side reads.
        /// </summary>
        public int nMonitorRectTop;
        public int nMonitorRectRight;
        public int nMonitorRectBottom;
        public int nMonitorRectLeft;
    }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct VideoCaptureCallback
    {
        public int nWidth;
        public int nHeight;
        public int nStride;
        public int nPixelFormat;
    }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct DesktopVideoSetting
    {
        /// <summary>
        /// A version field comes first in the layout, ahead of the output size, pixel format and
        /// frame rate.
        /// </summary>
        public int nVersion;
        public int nOutputWidth;
        public int nOutputHeight;
        public int nPixelFormat;
        public int nFramerate;
    }
}
