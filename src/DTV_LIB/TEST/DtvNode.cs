/*
 * Drives one desktop-video capture instance from DtvLib for a single stream ID and feeds its
 * frames into the CControllayer singleton's picture-in-picture merge. The constructor creates the
 * native handle; Init then initializes it, lists the monitors and registers the frame callback,
 * and Start picks a monitor and begins capture. Each frame arrives in VideoCallBackFunction, which
 * copies the frame's size and timing into objInfo and hands it to the merge calls. objInfo is
 * shared state written by Start, SetRect, Remove and the callback. Remove stops merging and shuts
 * capture down on a worker thread, and DiposeObject releases the handle.
 */
using DTVLIB;
using GraphManagerLib;
using InfoTracker;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Threading;

namespace Controllayer.DTV_LIB.TEST
{
    public class DtvNode
    {
        /// <summary>
        /// Storing the delegate in a field keeps it reachable for as long as this node lives, so
        /// DtvLib can keep calling it.
        /// </summary>
        private DtvLib.VideoCallback m_CallbackInstance = null;
        private IntPtr m_DtvHandle = IntPtr.Zero;
        private int nCurrentMonitorIndex = -1;
        private int nCurrentMonitorNumber = 0;
        private List<MonitorInfo> MonitorInfoList = new List<MonitorInfo>();
        public DesktopVideoSetting VideoOutputSetting = new DesktopVideoSetting();
        public string strCurrentMonitorName = "";

        public Rectangle Rect = new Rectangle();
        private AV_VIDEO_STREAM objInfoPop = new AV_VIDEO_STREAM();
        private AV_VIDEO_STREAM objInfo = new AV_VIDEO_STREAM();
        /// <summary>
        /// Set to false after the first frame, so later frames take the per-frame merge path in
        /// VideoCallBackFunction.
        /// </summary>
        bool m_bIsFirstMergeVideo = true;

        private uint m_unCurrentID;

        public uint unCurrentID
        {
            get { return m_unCurrentID; }
        }

        public DtvNode(uint _unCurrentID)
        {
            m_DtvHandle = DtvLib.CreateDtv();
            m_unCurrentID = _unCurrentID;
        }


        #region Main

        /// <summary>
        /// The steps run in order and stop at the first failure, because monitor enumeration and
        /// callback registration need an initialized handle.
        /// </summary>
        public bool Init()
        {
            try
            {
                if (!InitDTV()) return false;
                if (!RefreshMonitorList()) return false;
                if (!SetCallback()) return false;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
                return false;
            } // catch

            return true;
        }

        /// <summary>
        /// Fills the mix settings in objInfo and then selects the monitor. DtvLib.Start is called
        /// only if SetMonitorByName succeeds, because &amp;&amp; short-circuits.
        /// </summary>
        public bool Start()
        {
            bool bRes = false;
            try
            {
                objInfoPop.dwStreamID = m_unCurrentID;
                objInfo.dwStreamID = m_unCurrentID;
                objInfo.dwTransparency = 0;
                // Convert.ToInt32(true) is 1, the value VideoCallBackFunction checks before it
                // merges each frame.
                objInfo.bEnableMix = Convert.ToInt32(true);
                // Rectangle.Right and Bottom are X+Width and Y+Height, so a Rect of (10, 20, 300,
                // 200) gives left 10, top 20, right 310 and bottom 220.
                objInfo.rcMixPosition.lleft = Rect.Left;
                objInfo.rcMixPosition.ltop = Rect.Top;
                objInfo.rcMixPosition.lright = Rect.Right;
                objInfo.rcMixPosition.lbottom = Rect.Bottom;
                string strType = "YUY2";
                // Packs the four ASCII bytes into a FourCC. BitConverter reads them in machine
                // byte order, so on a little-endian machine 'Y' ends up in the lowest byte.
                objInfo.dwPixelFormat = BitConverter.ToUInt32(Encoding.UTF8.GetBytes(strType), 0);

                // These values are set before SetMonitorByName, which passes VideoOutputSetting to
                // SetCaptureMonitorByDeviceName.
                VideoOutputSetting.nPixelFormat = 0;
                VideoOutputSetting.nVersion = 1;

                bRes = SetMonitorByName() && (DtvLib.Start(m_DtvHandle) == (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK));
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return bRes;
        }

        public bool Stop()
        {
            bool bRes = true;
            try
            {
                bRes = (DtvLib.Stop(m_DtvHandle) == (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK));
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return bRes;
        }

        /// <summary>
        /// Returns true at once; the teardown runs on a new thread, so the result does not show
        /// whether it succeeded. Exceptions thrown inside that thread are not caught by this catch.
        /// </summary>
        public bool Remove()
        {
            bool bRes = true;
            try
            {
                // With bEnableMix at 0, any frame that arrives after this skips the
                // MergePIPWeb_Dtv call in VideoCallBackFunction.
                objInfo.bEnableMix = Convert.ToInt32(false);
                objInfo.bEnableMix = Convert.ToInt32(false);
                Thread threadwork = new Thread((o) =>
                {

                    #region Stop Graph
                    // Both merges are detached before the device is stopped and uninitialized.
                    CControllayer.Singleton.MergePIPWebDevice(objInfo, false);
                    CControllayer.Singleton.MergePIPWeb_Dtv(objInfo, IntPtr.Zero, false);
                    #endregion Stop Graph

                    #region Stop DTV then Dispose it.
                    DtvLib.Stop(m_DtvHandle);//close dtv
                    DtvLib.UninitDTV(m_DtvHandle);
                    #endregion Stop DTV then Dispose it.
                });
                threadwork.Start();
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return bRes;
        }

        public bool DiposeObject()
        {
            bool bRes = false;
            try
            {
                DtvLib.DisposeDtv(m_DtvHandle);
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return bRes;
        }

        /// <summary>
        /// Changes only the stored Rect and the mix position in objInfo. The new position is used
        /// by the next merge call in VideoCallBackFunction.
        /// </summary>
        public bool SetRect(Rectangle Rect)
        {
            bool bRes = false;
            try
            {
                this.Rect = Rect;
                objInfo.rcMixPosition.lleft = Rect.Left;
                objInfo.rcMixPosition.ltop = Rect.Top;
                objInfo.rcMixPosition.lright = Rect.Right;
                objInfo.rcMixPosition.lbottom = Rect.Bottom;
                bRes = true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return bRes;
        }
        #endregion Main

        #region Function
        /// <summary>
        /// VideoOutputSetting.nVersion is set before the ref call, which fills VideoOutputSetting.
        /// The call's return value is not checked.
        /// </summary>
        private bool InitDTV()
        {
            try
            {
                int tmpInt = -1;

                if ((tmpInt = DtvLib.InitDTV(m_DtvHandle)) != (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK))
                {
                    CAVerDebug.Log("InitDTV Fail, Result: " + tmpInt);
                    return false;
                }

                VideoOutputSetting.nVersion = 1;
                DtvLib.GetDtvVideoOutputInfo(m_DtvHandle, ref VideoOutputSetting);
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
                return false;
            } // catch

            return true;
        }

        private bool SetCallback()
        {
            try
            {
                int tmpInt = -1;

                m_CallbackInstance = new DtvLib.VideoCallback(VideoCallBackFunction);
                if ((tmpInt = DtvLib.SetCallback(m_DtvHandle, m_CallbackInstance, 0)) != (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK))
                {
                    CAVerDebug.Log("SetCallback Fail, Result: " + tmpInt);
                    return false;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
                return false;
            } // catch

            return true;
        }

        /// <summary>
        /// Clears the list first, so repeated calls do not add monitors twice. A monitor whose
        /// GetMonitorsInfoByIndex call fails is skipped, so the list can hold fewer entries than
        /// nCurrentMonitorNumber.
        /// </summary>
        private bool RefreshMonitorList()
        {
            try
            {
                int tmpInt = -1;
                MonitorInfo monitorinfo;
                MonitorInfoList.Clear();
                if ((tmpInt = DtvLib.RefreshMonitorsInfo(m_DtvHandle, ref nCurrentMonitorNumber)) != (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK))
                {
                    CAVerDebug.Log("InitDTV Fail, Result: " + tmpInt);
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
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
                return false;
            } // catch

            return true;
        }

        /// <summary>
        /// Refreshes the list, then passes each monitor whose name matches strCurrentMonitorName to
        /// SetCaptureMonitorByDeviceName. If several match, the last call's result decides the
        /// outcome.
        /// </summary>
        private bool SetMonitorByName()
        {
            int tmpInt = -1;
            try
            {
                if (!RefreshMonitorList()) return false;

                // An empty or whitespace name falls back to the main monitor's name, but only when
                // at least one monitor was listed.
                if (MonitorInfoList.Count > 0 && string.IsNullOrWhiteSpace(strCurrentMonitorName))
                {
                    MonitorInfo mainmonitorinfo;
                    mainmonitorinfo = new MonitorInfo();
                    mainmonitorinfo.InitString();
                    if (DtvLib.GetMainMonitorsInfo(m_DtvHandle, ref mainmonitorinfo) == (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK))
                    {
                        strCurrentMonitorName = mainmonitorinfo.strDeviceName;
                    }
                }

                foreach (MonitorInfo monitorinfo in MonitorInfoList)
                {
                    // The comparison ignores case, so a stored name matches even if its letter
                    // case differs from the enumerated name.
                    if (monitorinfo.strDeviceName.Equals(strCurrentMonitorName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        StringBuilder devicename = new StringBuilder(monitorinfo.strDeviceName);
                        tmpInt = DtvLib.SetCaptureMonitorByDeviceName(m_DtvHandle, devicename, VideoOutputSetting);
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            // If no monitor matched, tmpInt keeps its starting value of -1, and the result is
            // decided by comparing -1 with OK.
            if (tmpInt != (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK)) return false;

            return true;
        }

        /// <summary>
        /// Runs once per captured frame. It updates the frame fields of objInfo, enables and starts
        /// the merge on the first frame, and refreshes the merge on every later frame.
        /// </summary>
        public int VideoCallBackFunction(VideoCaptureCallback VideoInfo, IntPtr nHandle, int lLength, long tRefTime, int nId)
        {
            #region Init AV_VIDEO_STREAM

            objInfo.dwWidth = (uint)VideoInfo.nWidth;
            objInfo.dwHeight = (uint)VideoInfo.nHeight;
            objInfo.dwStride = (uint)VideoInfo.nStride;
            objInfo.lLength = lLength;
            objInfo.llRefTime = tRefTime;

            #endregion

            if (m_bIsFirstMergeVideo == true)
            {
                CControllayer.Singleton.EnableToMergePIPWeb_Dtv(objInfo);
                CControllayer.Singleton.MergePIPWeb_Dtv(objInfo, nHandle, true);
                m_bIsFirstMergeVideo = false;

            }
            else
            {
                // On later frames the device merge is always refreshed with false. The DTV merge
                // runs only while Start or Remove has left bEnableMix at 1.
                CControllayer.Singleton.MergePIPWebDevice(objInfo, false);

                if (objInfo.bEnableMix == 1)
                {
                    CControllayer.Singleton.MergePIPWeb_Dtv(objInfo, nHandle, false);
                }
            }

            return (int)(DtvLib.SetVideoOutputInfo_ErrorCode.OK);
        }

        #endregion Function
    }
}
