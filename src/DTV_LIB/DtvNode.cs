/*
 * Wraps one native capture object behind a bool-returning lifecycle: the constructor creates the
 * native handle, Init initializes it, reads output settings into VideoOutputSetting, loads the
 * monitor list and registers the frame callback, then Start selects the monitor and begins capture
 * and Stop ends it. Failures from native calls are logged through CAVerDebug and turned into false
 * rather than thrown. MonitorInfoList, nCurrentMonitorNumber and strCurrentMonitorName are shared
 * between the refresh and monitor-selection steps, and each Start re-reads the monitor list.
 * DiposeObject releases the native handle.
 */
using DTVLIB;
using InfoTracker;
using System;
using System.Collections.Generic;
using System.Text;

namespace Controllayer.DTV_LIB
{
    /// <summary>
    /// Each instance owns one native object from CreateDtv, and DiposeObject is the call here that
    /// releases it.
    /// </summary>
    public class DtvNode
    {
        /// <summary>
        /// Held in a field so the delegate passed to native SetCallback is not garbage-collected
        /// while native code can still call it.
        /// </summary>
        DTVLIB.DtvLib.VideoCallback m_CallbackInstance;

        /// <summary>
        /// Pointer returned by CreateDtv and passed as the object argument to every DtvLib call
        /// made by this node.
        /// </summary>
        IntPtr m_DtvHandle;

        /// <summary>
        /// 存储Monitor的相关信息
        /// </summary>
        List<MonitorInfo> MonitorInfoList = new List<MonitorInfo>();

        int nCurrentMonitorIndex = -1;

        /// <summary>
        /// Written by RefreshMonitorsInfo; it can exceed MonitorInfoList.Count when some per-index
        /// lookups fail.
        /// </summary>
        int nCurrentMonitorNumber;

        /// <summary>
        /// Identifier fixed at construction and exposed read-only through unCurrentID; nothing else
        /// in this class reads it.
        /// </summary>
        uint m_unCurrentID;

        public uint unCurrentID
        {
            get { return m_unCurrentID; }
        }

        /// <summary>
        /// DTV的输出设置
        /// </summary>
        public DTVLIB.DesktopVideoSetting VideoOutputSetting = new DesktopVideoSetting();

        /// <summary>
        /// Device name of the monitor to capture, matched case-insensitively against the refreshed
        /// list; when empty or whitespace it is replaced by the primary monitor's name on the next
        /// Start.
        /// </summary>
        public string strCurrentMonitorName = "";

        /// <summary>
        /// The native object is created here, so a node holds native resources even if Init is
        /// never called.
        /// </summary>
        public DtvNode(uint _unCurrentID)
        {
            m_DtvHandle = DtvLib.CreateDtv();
            m_unCurrentID = _unCurrentID;
        }

        /// <summary>
        /// Order matters: InitDTV must fill VideoOutputSetting before Start hands it to the native
        /// monitor setter, and the callback is registered last on an initialized object. The first
        /// step returning false ends the sequence but leaves earlier steps in effect.
        /// </summary>
        public bool Init()
        {
            try
            {
                // Step 1 : Init DTV processing class
                if (InitDTV() == false)
                    return false;

                // Step 2 : refresh monitor list.
                if (RefreshMonitorList() == false)
                    return false;

                // Step 3 : set callback
                if (SetCallback() == false)
                    return false;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("Error occur: " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Start Video Capture
        /// </summary>
        /// <returns></returns>
        public bool Start()
        {
            // bRes stays false on every early return and on exception, so true means both monitor
            // selection and native Start returned 0.
            bool bRes = false;

            try
            {
                // Step 1 : Set right Monitor of current GPU.
                if (SetMonitorByName()==false)
                    return false;

                // Step 2 : start capture desktop.
                if (DtvLib.Start(m_DtvHandle) != 0)
                    return false;
                bRes = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("Error occur: " + e.Message);
            }      

            return bRes;
        }

        /// <summary>
        /// Pause Video Capture
        /// </summary>
        /// <returns></returns>
        public bool Stop()
        {
            // As in Start, true only when native Stop returns 0.
            bool bRes = false;

            try
            {                
                // Step  1: stop capture desktop.
                if (DtvLib.Stop(m_DtvHandle) != 0)
                    return false;
                bRes = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("Error occur: " + e.Message);
            }

            return bRes;
        }

        public bool DiposeObject()
        {
            bool bRes = false;

            try
            {
                // The handle field is not cleared afterwards, so the node must not be used after
                // this call.
                DtvLib.DisposeDtv(m_DtvHandle);
            }
            catch (Exception e)
            {
                CAVerDebug.Log("Error occur: " + e.Message);
            }

            return bRes;
        }

        private bool InitDTV()
        {
            try
            {
                int nResult = -1;
                // Initialization must succeed before the output settings can be read; both
                // failures are logged with the same prefix.
                if ((nResult = DtvLib.InitDTV(m_DtvHandle)) != 0)
                {
                    CAVerDebug.Log("InitDTV Fail, Result: " + nResult);
                    return false;
                }

                if ((nResult = DtvLib.GetDtvVideoOutputInfo(m_DtvHandle, ref VideoOutputSetting)) != 0)
                {
                    CAVerDebug.Log("InitDTV Fail, Result: " + nResult);
                    return false;
                }
            }
            catch (Exception e)
            {
                CAVerDebug.Log("Error occur: " + e.Message);
                return false;
            }

            return true;
        }

        private bool SetCallback()
        {
            try
            {
                int nResult = -1;
                m_CallbackInstance = new DtvLib.VideoCallback(this.VideoCallBackFunction);
                // Registers the delegate with id 0; a nonzero result leaves no callback registered
                // by this call.
                if ((nResult = DtvLib.SetCallback(m_DtvHandle, m_CallbackInstance, 0)) != 0)
                {
                    CAVerDebug.Log("SetCallback Fail, Result: " + nResult);
                    return false;
                }
            }
            catch (Exception e)
            {
                CAVerDebug.Log("Error occur: " + e.Message);
                return false;
            }

            return true;
        }

        private bool RefreshMonitorList()
        {
            try
            {
                int nResult = -1;
                // Clearing first means a failed refresh leaves the list empty rather than stale.
                MonitorInfoList.Clear();

                if ((nResult = DtvLib.RefreshMonitorsInfo(m_DtvHandle, ref nCurrentMonitorNumber)) != 0)
                {
                    CAVerDebug.Log("InitDTV Fail, Result: " + nResult);
                    return false;
                }

                // Indices whose lookup fails are skipped, so list positions need not match native
                // indices: with 3 monitors and index 1 failing, the list holds native indices 0
                // and 2 at positions 0 and 1.
                for (int nIndex = 0; nIndex < nCurrentMonitorNumber; nIndex++)
                {
                    MonitorInfo oInfo = new MonitorInfo();
                    // Allocates the 256-byte name buffer before the struct is marshaled by
                    // reference.
                    oInfo.InitString();
                    if (DtvLib.GetMonitorsInfoByIndex(m_DtvHandle, nIndex, ref oInfo) == 0)
                    {
                        MonitorInfoList.Add(oInfo);
                    }
                }
            }
            catch (Exception e)
            {
                CAVerDebug.Log("Error occur: " + e.Message);
                return false;
            }

            return true;
        }

        private bool SetMonitorByName()
        {
            int nResult = -1;

            try
            {
                // Refreshing here picks up monitors attached or removed since Init.
                if (RefreshMonitorList() == false)
                    return false;

                //　strCurrentMonitorNameに値がなければ、プライマリーモニタを設定する
                if ((MonitorInfoList.Count > 0) && string.IsNullOrWhiteSpace(strCurrentMonitorName))
                {
                    // The primary monitor is queried only when no name is set and the list has
                    // entries; if that query fails, the name stays empty.
                    MonitorInfo oInfo = new MonitorInfo();
                    oInfo.InitString();
                    if (DtvLib.GetMainMonitorsInfo(m_DtvHandle, ref oInfo) == 0)
                    {
                        strCurrentMonitorName = oInfo.strDeviceName;
                    }
                }

                foreach (var item in MonitorInfoList)
                {
                    // Every matching entry triggers a native call and only the last result is
                    // kept; with no match nResult stays -1, so an unknown name makes Start return
                    // false.
                    if (item.strDeviceName.Equals(strCurrentMonitorName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        StringBuilder oString = new StringBuilder(item.strDeviceName);
                        // VideoOutputSetting goes by value, carrying the settings read in InitDTV.
                        nResult = DtvLib.SetCaptureMonitorByDeviceName(m_DtvHandle, oString, VideoOutputSetting);
                    }
                }
            }
            catch (Exception e)
            {
                CAVerDebug.Log("Error occur: " + e.Message);
            }

            // After an exception nResult keeps whatever value it last held, so a throw before any
            // native call yields false.
            if (nResult != 0)
                return false;
            return true;
        }

        /// <summary>
        /// if SDK user don't want Image Enhance feature please return immediate.
        /// </summary>
        /// <param name="VideoInfo"></param>
        /// <param name="nHandle"></param>
        /// <param name="lLength"></param>
        /// <param name="tRefTime"></param>
        /// <param name="nId"></param>
        /// <returns></returns>
        public int VideoCallBackFunction(VideoCaptureCallback VideoInfo, IntPtr nHandle, int lLength, Int64 tRefTime, int nId)
        {
            // Returns 0 without reading the lLength bytes at nHandle.
            return 0;
        }



    }


}
