/*
 * Connects to a background service through a COM login object and a native callback library, then
 * passes native notifications on to the application's event and command singletons. Init logs in
 * through CAVerREC_AVerLogin to get an ID and a port, then starts a 2000 ms timer.
 * CreateConnection builds a native callback handle, registers the click, plug and alive delegates
 * on it, and opens the port. UnInit stops the timer and releases that handle. Static callbacks
 * turn native event codes into PostEvent or SetCommand calls, and the timer together with the
 * bLockPostEvent flag limits how often resolution-change events are posted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Controllayer;
using Controllayer.ComInterop;
using System.Runtime.InteropServices;
using InfoTracker;


namespace Controllayer
{
    /// <summary>
    /// Instance state holds the login object, the ID and the port, while the callback delegates,
    /// the lock and the throttle timer are static and shared by every instance.
    /// </summary>
    class RECentralServiceManager
    {
        /// <summary>
        /// Signatures the native library calls back into; the calling convention on each must match
        /// how the DLL invokes it, StdCall here and Cdecl for the two IntPtr-based signatures
        /// below.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate bool ClickCallBack(string strUnID, string strPnpID, string strReserved);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate bool PlugCallBack([MarshalAs(UnmanagedType.LPStr)] string strUnID, [MarshalAs(UnmanagedType.LPStr)] string strPnpID, bool bIsPlug, [MarshalAs(UnmanagedType.LPStr)] string strReserved);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate bool SeviceIsAliveCallBack([MarshalAs(UnmanagedType.LPStr)] string strUnID, [MarshalAs(UnmanagedType.LPStr)] string strReserved);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate bool GraphCallback(string sUnID, int nMainEventType, long lSubEventType, int nFlagType, string sReserved);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int SBEGraphCallback(int nMainEventType, int nSubEventType, IntPtr pReserved, IntPtr pData);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int ScreenCaptureCallback(int nMainEventType, int nSubEventType, IntPtr pReserved, IntPtr pData);

        /// <summary>
        /// Native entry points, used in this order: generate a handle, attach callbacks to it, open
        /// the connection with it, and release it at the end.
        /// </summary>
        [DllImport("IAverCallback.dll", EntryPoint = "GenerateCallbackHandler", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr FGenCallbackHandler();
        [DllImport("IAverCallback.dll", EntryPoint = "SetClickCallback", CallingConvention = CallingConvention.StdCall)]
        public static extern bool FClickCallback(IntPtr callbackHandler, ClickCallBack clickCallBack);
        [DllImport("IAverCallback.dll", EntryPoint = "SetPlugCallback", CallingConvention = CallingConvention.StdCall)]
        public static extern bool FPlugCallback(IntPtr callbackHandler, PlugCallBack plugCallBack);
        [DllImport("IAverCallback.dll", EntryPoint = "SetServiceIsAliveCallback", CallingConvention = CallingConvention.StdCall)]
        public static extern bool FServiceIsAliveCallback(IntPtr callbackHandler, SeviceIsAliveCallBack serviceIsAliveCallBack);
        [DllImport("IAverCallback.dll", EntryPoint = "CreateConnectionCSharp", CallingConvention = CallingConvention.StdCall)]
        public static extern bool FCreateCon(int nPort, IntPtr callbackHandler);
        [DllImport("IAverCallback.dll", EntryPoint = "ReleaseCallbackHandler", CallingConvention = CallingConvention.StdCall)]
        public static extern bool FReleaseCallbackHandler(IntPtr callbackHandler);

        public string UnID
        {
            get { return m_strunID; }
        }

        /// <summary>
        /// Creates the login COM object and logs in, retrying up to 10 times while the returned
        /// port is not positive; ID, key, m_strunID and m_nPort are passed by ref, so the login
        /// call can overwrite them.
        /// </summary>
        public bool Init(string strID, string strKey)
        {
            bool bResult = false;
            CAVerDebug.Log("+[Init]");
            // On a second call m_iLogin already exists, so bResult stays false and the method
            // returns false without logging in again.
            if (m_iLogin == null)
            {
                m_iLogin = new CAVerREC_AVerLogin();
                bResult = m_iLogin.CoCreateInstance();
            }

            if (!bResult)
            {
                CAVerDebug.Log("CAVerREC_AVerLogin CoCreateInstance is false.");
                return bResult;
            }
            int i = 0;

            // For example, if the first login gives port -1 and the second gives 5000, the loop
            // stops with i = 2; if all ten attempts leave the port at zero or below, it exits with
            // i = 10.
            do
            {
                bResult = m_iLogin.Login(ref strID, ref strKey, ref m_strunID, ref m_nPort);
                i++;
            } while (m_nPort <= 0 && i < 10);

            // A failed login returns early only when fewer than 10 attempts were used; after ten
            // attempts the timer is still started and the failed result is returned.
            if (!bResult && i < 10)
            {
                return bResult;
            }
            FiredLimitPostEventTimer(true);
            CAVerDebug.Log("-[Init] return = {0}", bResult);
            return bResult;
        }

        /// <summary>
        /// Stops the throttle timer before releasing the native handle that CreateConnection
        /// stored; the returned value is false on both paths.
        /// </summary>
        public bool UnInit()
        {
            bool bResult = false;
            CAVerDebug.Log("+[UnInit]");
            FiredLimitPostEventTimer(false);

            try
            {
                FReleaseCallbackHandler(m_pDllhandler);
            }
            catch(Exception ex)
            {
                CAVerDebug.Log("Call Dll Function [FReleaseCallbackHandler] is Exception : {0}", ex);
                return false;
            }
            CAVerDebug.Log("-[UnInit] return = {0}", bResult);
            return bResult;
        }

        #region UvcPool

        /// <summary>
        /// Forwards to the login object and returns false without calling it when Init has not
        /// created one.
        /// </summary>
        public bool EnableUvcPooling(bool bEnable)
        {
            bool bRet = false;
            CAVerDebug.Log("+");
            if (m_iLogin != null)
            {
                bRet = m_iLogin.EnableUvcPooling(bEnable);
            }
            CAVerDebug.Log("- return = {0}", bRet);
            return bRet;
        }

        #endregion

        /// <summary>
        /// The login object may update the ID and the port by ref, so a later CreateConnection uses
        /// whatever port this call leaves in m_nPort.
        /// </summary>
        public bool FinishCreatingCommunication()
        {
            bool bRet = false;
            CAVerDebug.Log("+");
            if (m_iLogin != null)
            {
                bRet = m_iLogin.FinishCreatingCommunication(ref m_strunID, ref m_nPort);
            }
            CAVerDebug.Log("- return = {0}", bRet);
            return bRet;
        }

        private IntPtr m_pDllhandler = IntPtr.Zero;

        /// <summary>
        /// Requires a positive port from Init or FinishCreatingCommunication; the handle is stored
        /// in m_pDllhandler before registration, so UnInit can release it even if a later step
        /// fails.
        /// </summary>
        public bool CreateConnection()
        {
            bool bRet = false;
            CAVerDebug.Log("+");
            if (m_nPort <= 0)
            {
                return bRet;
            }

            IntPtr pDllhandler= IntPtr.Zero;
            try
            {
                pDllhandler = FGenCallbackHandler();
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Call Dll Function[FGenCallbackHandler] is Exception : {0}", ex);
                return false;
            }

            m_pDllhandler = pDllhandler;
            try
            {
                // A registration failure is only logged, and the port is still opened without that
                // callback.
                if (FClickCallback(pDllhandler, delegateClickCallback) == false)
                {
                    CAVerDebug.Log("Error when registering click callback function\n");
                }

                if (FPlugCallback(pDllhandler, delegatePlugCallback) == false)
                {
                    CAVerDebug.Log("Error when registering plug callback function\n");
                }
                if (FServiceIsAliveCallback(pDllhandler, delegateServiceIsAliveCallback) == false)
                {
                    CAVerDebug.Log("Error when registering service is alive callback function\n");
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("registering callback functions is Exception : {0}", ex);
                return false;
            }
            CAVerDebug.Log("Opening port " + m_nPort + "\n");
            // Opens the port with the same handle the callbacks were attached to.
            if (FCreateCon(m_nPort, pDllhandler) == false)
            {
                CAVerDebug.Log("FAILED Opening port " + m_nPort + "\n");
                return false;
            }

            CAVerDebug.Log("-");
            return true;
        }

        public int port
        {
            get { return m_nPort; }
        }

        /// <summary>
        /// The delegates live in static fields so they stay reachable for the life of the process;
        /// native code holds only function pointers to them, and those would become invalid if the
        /// delegates were garbage collected.
        /// </summary>
        private static RECentralServiceManager.ClickCallBack delegateClickCallback = new RECentralServiceManager.ClickCallBack(DeviceClickCallback);
        private static RECentralServiceManager.PlugCallBack delegatePlugCallback = new RECentralServiceManager.PlugCallBack(DevicePlugCallback);
        private static RECentralServiceManager.SeviceIsAliveCallBack delegateServiceIsAliveCallback = new RECentralServiceManager.SeviceIsAliveCallBack(RECentralServiceIsAliveCallback);
        public  static RECentralServiceManager.GraphCallback delegateAVerGraphCallback = new RECentralServiceManager.GraphCallback(AVerGraphCallback);
        /// <summary>
        /// Serializes the click and plug callbacks, which native code may invoke on its own
        /// threads.
        /// </summary>
        private static object m_objLock = new object();
        public static RECentralServiceManager.SBEGraphCallback delegateSBEGraphCallback = new RECentralServiceManager.SBEGraphCallback(AVerSBEGraphCallback);
        private string m_strunID = string.Empty;
        private int m_nPort = -1;
        /// <summary>
        /// Shared throttle state: the flag is set when a resolution change is posted and cleared on
        /// each timer tick, every nLimitTime milliseconds.
        /// </summary>
        private static System.Threading.Timer m_timerLimitPostEvent = null;
        private static bool m_bLockPostEvent = false;
        public static RECentralServiceManager.ScreenCaptureCallback delegateScreenCaptureCallback = new RECentralServiceManager.ScreenCaptureCallback(AVerScreenCaptureCallback);

        private CAVerREC_AVerLogin m_iLogin;
        private const int nLimitTime = 2000;

        /// <summary>
        /// Posts HOT_BUTTON with a one-entry dictionary that maps the PnP ID to the reserved
        /// string, and returns false to the native caller; a null PnP ID would make Dictionary.Add
        /// throw.
        /// </summary>
        public static bool DeviceClickCallback(string strUnID, string strPnpID, string strReserved)
        {
            lock (m_objLock)
            {
                bool bResult = false;
                CAVerDebug.Log("+");
                Dictionary<string, string> dicInfo = new Dictionary<string, string>();
                dicInfo.Add(strPnpID, strReserved);
                CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.HOT_BUTTON, dicInfo);
                CAVerDebug.Log("- DeviceDisplayName = {0} , return {1}", strPnpID, bResult);
                return bResult;
            }
        }
        /// <summary>
        /// Asks the control layer to refresh devices for the PnP ID on both plug and unplug;
        /// bIsPlug is only logged.
        /// </summary>
        public static bool DevicePlugCallback(string strUnID, string strPnpID, bool bIsPlug, string strReserved)
        {
            lock (m_objLock)
            {
                bool bResult = false;
                CAVerDebug.Log("+");
                CControllayer.Singleton.SetCommand(CTRL_CMD.REFLASH_DEVICE, strPnpID);
                CAVerDebug.Log("- DeviceDisplayName = {0} , IsPlug = {1}", strPnpID, bIsPlug);
                return bResult;
            }
        }

        /// <summary>
        /// Only logs, and returns false.
        /// </summary>
        public static bool RECentralServiceIsAliveCallback(string strUnID, string strReserved)
        {
            bool bResult = false;
            CAVerDebug.Log("+");
            CAVerDebug.Log("-");
            return bResult;
        }

        /// <summary>
        /// A finished recording posts LIVEEDIT_TS_FINISH after 500 ms. RINGBUFFER_TO_LIVEEDITING
        /// sends SET_SBE_CALLBACK with {false: 0}, and LIVEEDITING_TO_RINGBUFFER sends it with
        /// {true: sub-event}. Other codes are only logged.
        /// </summary>
        public static bool AVerGraphCallback(string sUnID, int nMainEventType, long lSubEventType, int nFlagType, string sReserved)
        {
            bool bRESULT_SUCCESS = false;
            CAVerDebug.Log("+");
            GraphManagerParam.AVER_SBE_EVENT eEventType = (GraphManagerParam.AVER_SBE_EVENT)nMainEventType;
            switch (eEventType)
            {
                case GraphManagerParam.AVER_SBE_EVENT.AVER_SBE_RECORD_FINISHED:
                    {
                        CAVerDebug.Log("Get AverGraphCallback: Timesfhit/LiveEdit record ts finished.");                        
                        // Blocks the native thread that delivered the callback for 500 ms before
                        // the event is posted.
                        System.Threading.Thread.Sleep(500);
                        CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.LIVEEDIT_TS_FINISH, null);
                        break;
                    }
                case GraphManagerParam.AVER_SBE_EVENT.AVER_SBE_RINGBUFFER_TO_LIVEEDITING:
                    {
                        CAVerDebug.Log("Get AverGraphCallback: Timesfhit/LiveEdit duration changed: ring buffer to live editing.");
                        Dictionary<bool, long> dicdata_NO = new Dictionary<bool, long>();
                        dicdata_NO.Add(false, 0);
                        CControllayer.Singleton.SetCommand(CTRL_CMD.SET_SBE_CALLBACK, dicdata_NO);
                        break;
                    }
                case GraphManagerParam.AVER_SBE_EVENT.AVER_SBE_LIVEEDITING_TO_RINGBUFFER:
                    {
                        // The sub-event value is sent as the duration; for example, sub-event 600
                        // sends {true: 600}.
                        long lDuration = (long)lSubEventType;
                        CAVerDebug.Log("Get AverGraphCallback: Timesfhit/LiveEdit duration changed: live editing to ring buffer, duration : {0}", lSubEventType.ToString());
                        Dictionary<bool, long> dicdata_YES = new Dictionary<bool, long>();
                        dicdata_YES.Add(true, lDuration);
                        CControllayer.Singleton.SetCommand(CTRL_CMD.SET_SBE_CALLBACK, dicdata_YES);
                        break;
                    }
                case GraphManagerParam.AVER_SBE_EVENT.AVER_SBE_TEMPFILE_FAILED:
                    CAVerDebug.Log("Get AverGraphCallback: Timesfhit/LiveEdit unable to generate temp file.");
                    break;
            }
            CAVerDebug.Log("- MainEventType = {0} , SubEventType = {1} , nFlagType = {2}", nMainEventType, lSubEventType, nFlagType);
            return bRESULT_SUCCESS;
        }
        /// <summary>
        /// Uses the same mapping as AVerGraphCallback for the Cdecl signature, with two
        /// differences: the sub-event arrives as an int and is widened to long, and a temp-file
        /// failure also posts NO_ENOUGH_SPACE. pReserved and pData are not read, and the false
        /// result reaches the native caller as 0.
        /// </summary>
        public static int AVerSBEGraphCallback(int nMainEventType, int lSubEventType, IntPtr pReserved, IntPtr pData)
        {
            bool bRESULT_SUCCESS = false;
            CAVerDebug.Log("+");

            GraphManagerParam.AVER_SBE_EVENT eEventType = (GraphManagerParam.AVER_SBE_EVENT)nMainEventType;
            switch (eEventType)
            {
                case GraphManagerParam.AVER_SBE_EVENT.AVER_SBE_RECORD_FINISHED:
                    {
                        CAVerDebug.Log("Get AverGraphCallback: Timesfhit/LiveEdit record ts finished.");
                        System.Threading.Thread.Sleep(500);
                        CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.LIVEEDIT_TS_FINISH, null);
                        break;
                    }
                case GraphManagerParam.AVER_SBE_EVENT.AVER_SBE_RINGBUFFER_TO_LIVEEDITING:
                    {
                        CAVerDebug.Log("Get AverGraphCallback: Timesfhit/LiveEdit duration changed: ring buffer to live editing.");
                        Dictionary<bool, long> dicdata_NO = new Dictionary<bool, long>();
                        dicdata_NO.Add(false, 0);
                        CControllayer.Singleton.SetCommand(CTRL_CMD.SET_SBE_CALLBACK, dicdata_NO);
                        break;
                    }
                case GraphManagerParam.AVER_SBE_EVENT.AVER_SBE_LIVEEDITING_TO_RINGBUFFER:
                    {
                        long lDuration = (long)lSubEventType;
                        CAVerDebug.Log("Get AverGraphCallback: Timesfhit/LiveEdit duration changed: live editing to ring buffer, duration : {0}", lSubEventType.ToString());
                        Dictionary<bool, long> dicdata_YES = new Dictionary<bool, long>();
                        dicdata_YES.Add(true, lDuration);
                        CControllayer.Singleton.SetCommand(CTRL_CMD.SET_SBE_CALLBACK, dicdata_YES);
                        break;
                    }
                case GraphManagerParam.AVER_SBE_EVENT.AVER_SBE_TEMPFILE_FAILED:
                    CAVerDebug.Log("Get AverGraphCallback: Timesfhit/LiveEdit unable to generate temp file.");
                    //post event
                    CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.NO_ENOUGH_SPACE, GraphManagerParam.AVER_SBE_EVENT.AVER_SBE_TEMPFILE_FAILED);
                    break;
            }
            return Convert.ToInt32(bRESULT_SUCCESS);
        }

        /// <summary>
        /// A value of true means a resolution change has been posted since the last timer tick.
        /// </summary>
        public static bool bLockPostEvent
        {
            get { return m_bLockPostEvent; }
            set { m_bLockPostEvent = value; }
        }

        /// <summary>
        /// Runs on a thread-pool thread every nLimitTime ms and clears the flag, so the next
        /// resolution change can be posted.
        /// </summary>
        private static void TimerLimitPostEvent_Tick(object sender)
        {
            if (bLockPostEvent)
            {
                bLockPostEvent = false;
            }
        }

        /// <summary>
        /// Disposes any existing timer first, so at most one timer exists. With true it creates a
        /// new timer whose first tick fires at once (due time 0) and then repeats every 2000 ms;
        /// with false no timer is left running.
        /// </summary>
        private void FiredLimitPostEventTimer(bool _bFired)
        {
            if (m_timerLimitPostEvent != null)
            {
                m_timerLimitPostEvent.Dispose();
                m_timerLimitPostEvent = null;
            }

            if (!_bFired)
            {
                return;
            }

            m_timerLimitPostEvent = new System.Threading.Timer(TimerLimitPostEvent_Tick, null, 0, nLimitTime);
        }

        /// <summary>
        /// Starts the timer only when none is running and leaves an active timer untouched.
        /// </summary>
        private void CheckLimitPostEventTimer()
        {
            if (m_timerLimitPostEvent == null)
            {
                FiredLimitPostEventTimer(true);
            }
        }

        /// <summary>
        /// Posts SCREEN_CAPTURE_INFO with the event code for a resolution change only while the
        /// flag is clear, so a burst of changes within one timer period gives one post. If no timer
        /// is running, the flag stays set after the first post. A process removal posts
        /// SCREEN_CAPTURE_INFO with null every time, and the method returns 0.
        /// </summary>
        public static int AVerScreenCaptureCallback(int nMainEventType, int nSubEventType, IntPtr pReserved, IntPtr pData)
        {
            int nRESULT_SUCCESS = Convert.ToInt32(false);
            CAVerDebug.Log("+");
            switch ((GraphManagerParam.AVER_DTVCAP_EVENT)nMainEventType)
            {
                case GraphManagerParam.AVER_DTVCAP_EVENT.AVER_DTVCAP_RESOLUTION_CHANGED:
                    CAVerDebug.Log("Get AVerScreenCaptureCallback: AVER_DTVCAP_RESOLUTION_CHANGED.");
                    if (!bLockPostEvent)
                    {
                        CAVerDebug.Log(" bLockPostEvent");
                        bLockPostEvent = true;
                        CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.SCREEN_CAPTURE_INFO, nMainEventType);
                    }
                    break;
                case GraphManagerParam.AVER_DTVCAP_EVENT.AVER_DTVCAP_PROCESS_REMOVED:
                    CAVerDebug.Log("Get AVerScreenCaptureCallback: AVER_DTVCAP_PROCESS_REMOVED.");
                    CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.SCREEN_CAPTURE_INFO, null);
                    break;
            }
            return nRESULT_SUCCESS;
        }
    }
}
