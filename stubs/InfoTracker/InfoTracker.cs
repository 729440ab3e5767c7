// Stand-in for the maker's InfoTracker library (not available here): logging and the few Win32 helpers
// the library calls, answered from managed code only (no user32/kernel32/winmm calls).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;

namespace InfoTracker
{
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public static class CAVerDebug
    {
        private static readonly object m_objLock = new object();
        private static readonly string m_strLogFile = Path.Combine(Path.GetTempPath(), "Controllayer.log");

        public static void Log(string strFormat, params object[] objArgs)
        {
            WriteLine("", strFormat, objArgs);
        }

        public static void Log(object objValue)
        {
            WriteLine("", Convert.ToString(objValue), null);
        }

        public static void ExceptionLog(string strFormat, params object[] objArgs)
        {
            WriteLine("[Exception] ", strFormat, objArgs);
        }

        private static void WriteLine(string strPrefix, string strFormat, object[] objArgs)
        {
            string strText = strFormat;
            if (objArgs != null && objArgs.Length > 0)
            {
                try
                {
                    strText = string.Format(strFormat, objArgs);
                }
                catch (FormatException)
                {
                    strText = strFormat + " " + string.Join(", ", objArgs);
                }
            }

            string strLine = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, strPrefix, strText);
            lock (m_objLock)
            {
                try
                {
                    File.AppendAllText(m_strLogFile, strLine + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }
    }

    public static class CPlusHelp
    {
        private static readonly Dictionary<string, uint> m_dicWindowMessage = new Dictionary<string, uint>();

        // Registered window messages live in 0xC000 - 0xFFFF; the same name always gets the same id.
        public static uint RegisterWindowMessage(string strName)
        {
            if (string.IsNullOrEmpty(strName))
            {
                return 0;
            }

            // Names are matched case-sensitively and an id holds only within this process, whereas
            // Win32 matches names ignoring case and gives every process the same id for a name.
            lock (m_dicWindowMessage)
            {
                uint unId;
                if (!m_dicWindowMessage.TryGetValue(strName, out unId))
                {
                    unId = (uint)(0xC000 + m_dicWindowMessage.Count);
                    if (unId > 0xFFFF)
                    {
                        return 0;
                    }
                    m_dicWindowMessage.Add(strName, unId);
                }
                return unId;
            }
        }

        // Milliseconds since the system started; wraps like the Win32 one.
        public static uint timeGetTime()
        {
            return unchecked((uint)Environment.TickCount);
        }

        public static bool GetDiskFreeSpaceEx(string strDirectoryName, ref ulong unFreeBytesAvailable, ref ulong unTotalNumberOfBytes, ref ulong unTotalNumberOfFreeBytes)
        {
            try
            {
                DriveInfo objDrive = FindDrive(strDirectoryName);
                if (objDrive == null || !objDrive.IsReady)
                {
                    return false;
                }

                unFreeBytesAvailable = (ulong)objDrive.AvailableFreeSpace;
                unTotalNumberOfBytes = (ulong)objDrive.TotalSize;
                unTotalNumberOfFreeBytes = (ulong)objDrive.TotalFreeSpace;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // The drive whose root is the longest prefix of the full path (a mount point on Linux).
        private static DriveInfo FindDrive(string strDirectoryName)
        {
            if (string.IsNullOrEmpty(strDirectoryName))
            {
                return null;
            }

            string strFullPath = Path.GetFullPath(strDirectoryName.Replace('\\', Path.DirectorySeparatorChar));
            DriveInfo objFound = null;
            foreach (DriveInfo objDrive in DriveInfo.GetDrives())
            {
                string strRoot = objDrive.RootDirectory.FullName;
                if (strFullPath.StartsWith(strRoot, StringComparison.OrdinalIgnoreCase) &&
                    (objFound == null || strRoot.Length > objFound.RootDirectory.FullName.Length))
                {
                    objFound = objDrive;
                }
            }
            return objFound;
        }

        // Screen rectangle of a WinForms window/control handle; false for any other handle.
        public static bool GetWindowRect(IntPtr hWnd, ref RECT rect)
        {
            if (hWnd == IntPtr.Zero)
            {
                return false;
            }

            System.Windows.Forms.Control objControl = System.Windows.Forms.Control.FromHandle(hWnd);
            if (objControl == null)
            {
                return false;
            }

            System.Drawing.Rectangle rcBounds = (objControl.Parent != null) ? objControl.Parent.RectangleToScreen(objControl.Bounds) : objControl.Bounds;
            rect.Left = rcBounds.Left;
            rect.Top = rcBounds.Top;
            rect.Right = rcBounds.Right;
            rect.Bottom = rcBounds.Bottom;
            return true;
        }

        // Answers for the current process: a 32-bit process on a 64-bit OS runs under WOW64.
        public static bool IsWow64Process(IntPtr hProcess, out bool bIsWow64)
        {
            bIsWow64 = Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess;
            return true;
        }
    }

    public static class EnumHelper
    {
        public static string GetDescription(this Enum eValue)
        {
            string strName = eValue.ToString();
            FieldInfo objField = eValue.GetType().GetField(strName);
            if (objField != null)
            {
                DescriptionAttribute objAttr = Attribute.GetCustomAttribute(objField, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (objAttr != null)
                {
                    return objAttr.Description;
                }
            }
            return strName;
        }
    }
}
