/*
 * Wraps one DtvLib capture handle for a named monitor and passes its video buffers to the users
 * attached to that monitor. Init runs InitDTV, RefreshMonitorList and SetCallback in that order
 * and stops at the first failure. Start then picks the monitor by name and starts capture. When
 * DtvLib calls VideoCallBackFunction with a buffer, it copies UserList under m_objUserLock,
 * computes each user's clip rectangle and hands the buffer to CControllayer for merging, but only
 * while m_bCanMerge is set. The owner sets m_bCanMerge and adds users from outside, and
 * SafeRemoveUser removes them under the lock.
 */
using DTVLIB;
using GraphManagerLib;
using InfoTracker;
using System;
using System.Collections.Generic;
using System.Text;

namespace Controllayer.DTV_LIB
{
    /// <summary>
    /// Edge-based rectangle. Width and Height use absolute differences, so swapped edges still give
    /// a positive size: Left 10 with Right 4 gives Width 6.
    /// </summary>
    internal struct RECT
    {
        internal int Left;
        internal int Top;
        internal int Right;
        internal int Bottom;

        public override string ToString()
        {
            string log = string.Format("Left = {0}, Top = {1}, Right = {2}, Bottom ={3}",
                                       Left, Top, Right, Bottom);
            return log;
        }


        internal int Width
        {
            get { return Math.Abs(Right - Left); }
        }

        internal int Height
        {
            get { return Math.Abs(Bottom - Top); }
        }
    }

    public class DtvScreenNode
    {
        /// <summary>
        /// Held in a field so the delegate passed to DtvLib.SetCallback stays referenced by this
        /// node, not only by a local in SetCallback.
        /// </summary>
        private DtvLib.VideoCallback m_CallbackInstance = null;
        /// <summary>
        /// Created in the constructor and zeroed only by DiposeObject. Every DtvLib call in this
        /// class passes it.
        /// </summary>
        private IntPtr m_DtvHandle = IntPtr.Zero;
        /// <summary>
        /// Filled by DtvLib.RefreshMonitorsInfo with the number of monitors that RefreshMonitorList
        /// then queries by index.
        /// </summary>
        private int nCurrentMonitorNumber = 0;
        private List<MonitorInfo> MonitorInfoList = new List<MonitorInfo>();
        private DesktopVideoSetting VideoOutputSetting = new DesktopVideoSetting();
        private object m_objUserLock = new object();

        /// <summary>
        /// Matched case-insensitively against monitor device names. If it is empty or whitespace at
        /// Start, SetMonitorByName replaces it with the main monitor's device name.
        /// </summary>
        public string strCurrentMonitorName = "";
        /// <summary>
        /// Gate read by VideoCallBackFunction: while false, buffers are answered with OK but no
        /// user is merged.
        /// </summary>
        public bool m_bCanMerge = false;
        public bool m_bIsStart = false;
        /// <summary>
        /// Users whose clips are cut from this screen's buffers. VideoCallBackFunction copies this
        /// list under m_objUserLock before walking it.
        /// </summary>
        public List<DtvUserNode> UserList = new List<DtvUserNode>();

        public DtvScreenNode(string strScreenName)
        {
            m_DtvHandle = DtvLib.CreateDtv();
            strCurrentMonitorName = strScreenName;
        }

        #region Main

        /// <summary>
        /// Monitors and the callback are set up only after DtvLib.InitDTV has succeeded. Any
        /// failure or exception yields false, and steps already done are not undone here.
        /// </summary>
        public bool Init()
        {
            try
            {
                if (!InitDTV()) return false;
                if (!RefreshMonitorList()) return false;
                if (!SetCallback()) return false;
                return true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        public bool Start()
        {
            try
            {
                VideoOutputSetting.nVersion = 1;
                VideoOutputSetting.nPixelFormat = (int)PixelFormat.GARVIDEX_NV12;
                // DtvResourceController fills nFramerate as nFPS * 100, so 6000 is 60 on that
                // scale.
                VideoOutputSetting.nFramerate = 6000;

                // SetMonitorByName runs first and short-circuits, so DtvLib.Start is reached only
                // after a monitor was selected with VideoOutputSetting.
                m_bIsStart = SetMonitorByName() && (DtvLib.Start(m_DtvHandle) == (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK));
            }
            catch (Exception ex)
            {
                m_bIsStart = false;
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            CAVerDebug.Log("DtvScreenNode Start {0}: {1}", strCurrentMonitorName, m_bIsStart);
            return m_bIsStart;
        }

        public bool Stop()
        {
            bool bRes = true;
            try
            {
                bRes = (DtvLib.Stop(m_DtvHandle) == (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK));
                // m_bIsStart is cleared whatever DtvLib.Stop returns, so a failed stop shows up
                // only in the return value.
                m_bIsStart = false;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            CAVerDebug.Log("DtvScreenNode Stop {0}: {1}", strCurrentMonitorName, bRes);
            return bRes;
        }

        /// <summary>
        /// Stops capture if running, then uninitialises and disposes the handle in that order and
        /// zeroes it. Later DtvLib calls from this node therefore pass IntPtr.Zero.
        /// </summary>
        public bool DiposeObject()
        {
            bool bRes = false;
            try
            {
                if (m_bIsStart)
                {
                    Stop();
                }
                DtvLib.UninitDTV(m_DtvHandle);
                DtvLib.DisposeDtv(m_DtvHandle);
                m_DtvHandle = IntPtr.Zero;
                bRes = true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return bRes;
        }

        public void SafeRemoveUser(int nIndex)
        {
            // The range check and the removal run under m_objUserLock, so they cannot interleave
            // with the copy taken in VideoCallBackFunction. An out-of-range index is ignored.
            lock (m_objUserLock)
            {
                if (nIndex < 0 || nIndex >= UserList.Count)
                {
                    return;
                }
                UserList.RemoveAt(nIndex);
            }
        }
        #endregion Main

        #region Function
        private bool InitDTV()
        {
            int tmpInt = -1;

            // Assigning inside the condition keeps the error code for the log line.
            if ((tmpInt = DtvLib.InitDTV(m_DtvHandle)) != (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK))
            {
                CAVerDebug.Log("InitDTV Fail, Result: " + tmpInt);
                return false;
            }

            // nVersion is set before the ref call so DtvLib receives it in the struct.
            VideoOutputSetting.nVersion = 1;
            DtvLib.GetDtvVideoOutputInfo(m_DtvHandle, ref VideoOutputSetting);
            return true;
        }

        private bool SetCallback()
        {
            int tmpInt = -1;

            m_CallbackInstance = new DtvLib.VideoCallback(VideoCallBackFunction);
            if ((tmpInt = DtvLib.SetCallback(m_DtvHandle, m_CallbackInstance, 0)) != (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK))
            {
                CAVerDebug.Log("SetCallback Fail, Result: " + tmpInt);
                return false;
            }
            return true;
        }

        private bool RefreshMonitorList()
        {
            int tmpInt = -1;
            MonitorInfo monitorinfo;
            // Cleared first, so after a failed refresh the list is empty. Entries whose
            // GetMonitorsInfoByIndex call fails are skipped, so the list can be shorter than
            // nCurrentMonitorNumber.
            MonitorInfoList.Clear();
            if ((tmpInt = DtvLib.RefreshMonitorsInfo(m_DtvHandle, ref nCurrentMonitorNumber)) != (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK))
            {
                CAVerDebug.Log("RefreshMonitorsInfo Fail, Result: " + tmpInt);
                return false;
            }

            for (int nCount = 0; nCount < nCurrentMonitorNumber; nCount++)
            {
                monitorinfo = new MonitorInfo();
                monitorinfo.InitString();
                if (DtvLib.GetMonitorsInfoByIndex(m_DtvHandle, nCount, ref monitorinfo) == (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK))
                {
                    MonitorInfoList.Add(monitorinfo);
                }
            }
            return true;
        }

        private bool SetMonitorByName()
        {
            int tmpInt = -1;
            // The monitor list is re-read on every Start, so monitors added or removed since Init
            // are seen.
            if (!RefreshMonitorList()) return false;

            // An empty name selects the main monitor. Its device name is written back into
            // strCurrentMonitorName, which DtvScreenResourceControll also uses as the lookup key.
            if (MonitorInfoList.Count > 0 && string.IsNullOrWhiteSpace(strCurrentMonitorName))
            {
                MonitorInfo mainmonitorinfo = new MonitorInfo();
                mainmonitorinfo.InitString();
                if (DtvLib.GetMainMonitorsInfo(m_DtvHandle, ref mainmonitorinfo) == (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK))
                {
                    strCurrentMonitorName = mainmonitorinfo.strDeviceName;
                }
            }

            // Every case-insensitive match calls SetCaptureMonitorByDeviceName. tmpInt keeps the
            // last call's result, and with no match it stays at its starting -1.
            foreach (MonitorInfo monitorinfo in MonitorInfoList)
            {
                if (monitorinfo.strDeviceName.Equals(strCurrentMonitorName, StringComparison.InvariantCultureIgnoreCase))
                {
                    StringBuilder devicename = new StringBuilder(monitorinfo.strDeviceName);
                    tmpInt = DtvLib.SetCaptureMonitorByDeviceName(m_DtvHandle, devicename, VideoOutputSetting);
                }
            }

            return tmpInt == (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK);
        }

        public int VideoCallBackFunction(VideoCaptureCallback VideoInfo, IntPtr nHandle, int lLength, long tRefTime, int nId)
        {
            // The list is copied under the lock and walked outside it, so SafeRemoveUser can run
            // while buffers are merged. A user removed mid-loop still gets this buffer.
            List<DtvUserNode> listUser = null;
            lock (m_objUserLock)
            {
                listUser = new List<DtvUserNode>(UserList);
            }

            // The copy is taken before this check. While merging is off, the buffer is
            // acknowledged and not passed on.
            if (!m_bCanMerge)
            {
                return (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK);
            }

            foreach (DtvUserNode UserNode in listUser)
            {
                if (UserNode == null)
                {
                    continue;
                }

                #region Init AV_VIDEO_STREAM
                // Each user's objInfo carries this buffer's geometry and timing to the merge
                // calls.
                UserNode.objInfo.dwWidth = (uint)VideoInfo.nWidth;
                UserNode.objInfo.dwHeight = (uint)VideoInfo.nHeight;
                UserNode.objInfo.dwStride = (uint)VideoInfo.nStride;
                UserNode.objInfo.lLength = lLength;
                UserNode.objInfo.llRefTime = tRefTime;

                // the part of the screen this user shows
                if (UserNode.bIsFullScreen)
                {
                    UserNode.objInfo.rcClipRect.lleft = 0;
                    UserNode.objInfo.rcClipRect.ltop = 0;
                    UserNode.objInfo.rcClipRect.lright = VideoInfo.nWidth;
                    UserNode.objInfo.rcClipRect.lbottom = VideoInfo.nHeight;
                }
                else
                {
                    // Ratios are fractions of the frame and the casts truncate. With
                    // StartPointRatio (0.25, 0.5), WidthHeightRatio (0.5, 0.5) and a 1920x1080
                    // frame, the clip is left 480, top 540, right 1440, bottom 1080.
                    UserNode.objInfo.rcClipRect.lleft = (int)(UserNode.StartPointRatio.X * VideoInfo.nWidth);
                    UserNode.objInfo.rcClipRect.ltop = (int)(UserNode.StartPointRatio.Y * VideoInfo.nHeight);
                    UserNode.objInfo.rcClipRect.lright = (int)((UserNode.StartPointRatio.X + UserNode.WidthHeightRatio.X) * VideoInfo.nWidth);
                    UserNode.objInfo.rcClipRect.lbottom = (int)((UserNode.StartPointRatio.Y + UserNode.WidthHeightRatio.Y) * VideoInfo.nHeight);
                }
                #endregion

                // The first-buffer flag is read before CheckIsNeedUpdate, so a user's first buffer
                // always enables merging and is passed as first to MergePIPWeb_Dtv. The flag is
                // cleared afterwards even when bEnableMix is not 1.
                bool bIsFirst = UserNode.m_bIsFirstMergeVideo;
                if (UserNode.CheckIsNeedUpdate() || bIsFirst)
                {
                    CControllayer.Singleton.EnableToMergePIPWeb_Dtv(UserNode.objInfo);
                }

                // Only users whose bEnableMix equals 1 receive the buffer handle.
                if (UserNode.objInfo.bEnableMix == 1)
                {
                    CControllayer.Singleton.MergePIPWeb_Dtv(UserNode.objInfo, nHandle, bIsFirst);
                }
                UserNode.m_bIsFirstMergeVideo = false;
            }

            return (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK);
        }
        #endregion Function
    }
}
