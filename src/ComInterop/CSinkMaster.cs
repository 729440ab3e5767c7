/*
 * Wraps one native sink-graph COM object behind methods that return a success flag instead of
 * throwing. CoCreateInstance must run first. It packs the constructor strings into a device
 * description, creates the SinkControl object, gets a second interface on that same object,
 * initializes it, and stores the hardware capability bits it reports. Most later methods forward
 * to one of those two shared interface fields, turning int flags into bool and pointers into Int64
 * and back. Exceptions from the native calls are logged and reported as false, or as zero for the
 * capture buffer size query.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using InfoTracker;

namespace Controllayer.ComInterop
{
    /// <summary>
    /// One instance stands for one device, named by the three constructor strings. Once
    /// CoCreateInstance has succeeded, both interface fields refer to the same native object, so
    /// the two sets of methods act on one graph.
    /// </summary>
    public sealed class CSinkMaster
    {
        /// <summary>
        /// Set by casting m_iSinkGraph, so it points at the same native object. The pipe,
        /// parameter, mute, capture, data-rate and source-list methods test this field instead of
        /// m_iSinkGraph.
        /// </summary>
        protected GraphManagerLib.ISinkManager m_iSinkManager;
        /// <summary>
        /// Stays null until CoCreateInstance assigns it. Nothing in this class sets it back to
        /// null, not even UnInitialize or CloseGraph.
        /// </summary>
        protected GraphManagerLib.ISinkGraph m_iSinkGraph;
        /// <summary>
        /// Raw bits of the AVER_DEVICE_CAP value that Initialize returns. Stays 0 until
        /// CoCreateInstance gets past Initialize.
        /// </summary>
        protected UInt32 m_unHWInfo;
        public UInt32 HWInfo
        {
            get { return m_unHWInfo; }
        }

        /// <summary>
        /// Win32 child-window style bit. SetParentWindow passes it as the style argument.
        /// </summary>
        public static int WS_CHILD = unchecked((int)0x40000000);
        public static int WS_CLIPCHILDREN = 0x02000000;

        /// <summary>
        /// These three strings are copied into the AVDeviceInfo that CoCreateInstance passes to
        /// Initialize. Only the display name is checked for being empty.
        /// </summary>
        protected string m_strDisplayName = string.Empty;
        protected string m_strDeviceName = string.Empty;
        protected string m_strPnpID = string.Empty;

        /// <summary>
        /// Only stores the strings. No native object exists until CoCreateInstance, so methods
        /// called earlier fail their null checks and return false.
        /// </summary>
        public CSinkMaster(string strDeviceName, string strDisplayName, string strPnpID)
        {
            m_strDisplayName = strDisplayName;
            m_strDeviceName = strDeviceName;
            m_strPnpID = strPnpID;
        }

        /// <summary>
        /// Returns true only when creation, the interface cast and Initialize all succeed, in that
        /// order. Initialize failures get their own log line. Any other exception is logged by the
        /// outer catch. In both cases the result is false and HWInfo keeps its previous value.
        /// </summary>
        public bool CoCreateInstance()
        {
            bool bRtn = false;
            // A null or empty display name stops here, before any COM work. An empty device name
            // or PnP ID is passed on unchanged.
            if (String.IsNullOrEmpty(m_strDisplayName))
            {
                return bRtn;
            }

            try
            {
                // The struct carries the three strings as BSTR fields. Its only consumer is the
                // Initialize call below.
                GraphManagerLib.AVDeviceInfo pDevInfo = new GraphManagerLib.AVDeviceInfo();
                pDevInfo.bstrDeviceName = m_strDeviceName;
                pDevInfo.bstrDisplayName = m_strDisplayName;
                pDevInfo.bstrPnpID = m_strPnpID;

                m_iSinkGraph = new GraphManagerLib.SinkControl();

                if (m_iSinkGraph == null)
                {
                    CAVerDebug.Log("Create Interface ISinkGraph is Fail.");
                    return false;
                }
                else
                {
                    // An explicit cast on a COM object queries the object for the interface. If
                    // the interface is missing, the cast throws InvalidCastException, which the
                    // outer catch logs and turns into false.
                    m_iSinkManager = (GraphManagerLib.ISinkManager)m_iSinkGraph;
                    if (m_iSinkManager == null)
                    {
                        CAVerDebug.Log("Create Interface ISinkManager is Fail.");
                        return false;
                    }
                }

                GraphManagerLib.AVER_DEVICE_CAP objDevSupport;
                // This inner try gives an Initialize failure its own log message. Returning inside
                // the catch also means objDevSupport is read only after Initialize has assigned
                // it.
                try
                {
                    m_iSinkGraph.Initialize(pDevInfo, out objDevSupport);
                }
                catch (Exception)
                {
                    CAVerDebug.Log("Initialize ISinkGraph is Fail.");
                    return false;
                }

                // The enum is kept as a plain UInt32 so HWInfo can expose the bits without the
                // interop type.
                m_unHWInfo = (UInt32)objDevSupport;
                bRtn = true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// There is no null check here. Before CoCreateInstance, the call throws
        /// NullReferenceException, which is caught. pSourceGraph is then IntPtr.Zero and the result
        /// is false. On success, the Int64 address from the native side is wrapped as an IntPtr.
        /// </summary>
        public bool GetSourceGraphInstance(out IntPtr pSourceGraph)
        {
            bool bRtn = false;
            try
            {
                Int64 nPtr = 0;
                m_iSinkGraph.GetSbeSourceGraphInstance(out nPtr);
                pSourceGraph = new IntPtr(nPtr);
                bRtn = true;
            }
            catch (Exception ex)
            {
                bRtn = false;
                pSourceGraph = new IntPtr();
                CAVerDebug.Log("GetSbeSourceGraphInstance fail!", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Returns false when the graph was never created or the call throws. Both interface fields
        /// stay assigned afterwards, so later methods still reach the native object.
        /// </summary>
        public bool UnInitialize()
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.UnInitialize();
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// On success rlErrCode is set to 0. On an exception it gets that exception's HResult. If
        /// the graph was never created, it is left as the caller passed it, so callers should
        /// preset it. A COMException from the native side carries the native HRESULT, which is
        /// widened into the long. The mode is passed on as a signed int.
        /// </summary>
        public bool CreateGraph(int nGraphMode, GraphManagerLib.AVGraphParam objGraphParam, ref long rlErrCode)
        {
            bool bRtn = false;
            CAVerDebug.Log("[AlexXXX] +");
            try
            {
                CAVerDebug.Log("[AlexXXX] - m_objSinkCtrl.CreateGraph");
                if (m_iSinkGraph != null)
                {
                    CAVerDebug.Log("[AlexXXX] + m_iSinkGraph.CreateGraph");
                    m_iSinkGraph.CreateGraph(nGraphMode, objGraphParam);
                    CAVerDebug.Log("[AlexXXX] - m_iSinkGraph.CreateGraph");
                    bRtn = true;
                    rlErrCode = 0;
                }
            }
            catch (Exception ex)
            {
                rlErrCode = ex.HResult;
                CAVerDebug.Log("[AlexXXX] +:{0}", ex);
            }
            CAVerDebug.Log("[AlexXXX] - ");
            return bRtn;
        }

        /// <summary>
        /// rlErrCode follows the same rules as in CreateGraph. The mode is cast to uint in the
        /// default unchecked context, so a negative mode wraps; for example, -1 becomes 4294967295.
        /// </summary>
        public bool CreateSubGraphRecord(int nGraphMode, GraphManagerLib.AVGraphParam objGraphParam, ref long rlErrCode)
        {
            bool bRtn = false;
            CAVerDebug.Log("+");
            try
            {
                CAVerDebug.Log("- m_objSinkCtrl.CreateGraph");
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.CreateSubGraphRecord((uint)nGraphMode, objGraphParam);
                    bRtn = true;
                    rlErrCode = 0;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(" +:{0}", ex);
                rlErrCode = ex.HResult;
            }
            CAVerDebug.Log(" - ");
            return bRtn;
        }

        /// <summary>
        /// 關閉SubGraph。
        /// </summary>
        /// <param name="nGraphMode">預計查看狀態的GraphMode</param>
        /// <param name="nNumberOfStreamEncoder">Dual stream有幾個subgraph，台灣規格有dualstream的選擇，要送2，一般幾個stream送幾個，預設為1</param>
        /// <returns>執行結果</returns>
        public bool CloseSubGraphRecord(int nGraphMode, int nNumberOfStreamEncoder = 1)
        {
            // The result only says the graph existed and the close loop ran. Failures inside the
            // multi-stream loop are logged but do not change it.
            bool bRtn = false;
            CAVerDebug.Log(" +");
            try
            {
                if (m_iSinkGraph != null)
                {
                    // A count of 1 or less, including 0 and negative values, closes only subgraph
                    // index 0. Any larger count closes indexes 0 to count-1; for example, 2 closes
                    // 0 and then 1.
                    if (nNumberOfStreamEncoder <= 1)
                        m_iSinkGraph.CloseSubGraphRecord(0, (UInt32)nGraphMode);
                    else if (nNumberOfStreamEncoder < 1)
                        m_iSinkGraph.CloseSubGraphRecord(0, (UInt32)nGraphMode);
                    else
                    {
                        for (uint i = 0; i < nNumberOfStreamEncoder; i++)
                        {
                            // Each index has its own try, so a failing close is logged and the
                            // remaining indexes are still closed.
                            try { m_iSinkGraph.CloseSubGraphRecord(i, (UInt32)nGraphMode); }
                            catch (Exception ex) { CAVerDebug.Log(" +:{0}", ex); }
                        }
                    }
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(" +:{0}", ex);
            }
            CAVerDebug.Log(" - ");
            return bRtn;
        }

        /// <summary>
        /// Returns false when the graph was never created or the native CloseGraph throws. The
        /// interface fields are kept, so a new CreateGraph can follow.
        /// </summary>
        public bool CloseGraph()
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.CloseGraph();
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// rlErrCode is written only when the call throws, and then it holds the exception's
        /// HResult. Unlike CreateGraph, success does not reset it to 0, so a caller reusing the
        /// variable should clear it first.
        /// </summary>
        public bool RunGraph(ref long rlErrCode)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.RunGraph();
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                rlErrCode = ex.HResult;
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRtn;
        }

        /// <summary>
        /// Returns true when the native StopGraph returns normally. Returns false when the graph
        /// was never created or the call throws.
        /// </summary>
        public bool StopGraph()
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.StopGraph();
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The result reflects only whether the sink graph has been created.
        /// </summary>
        public bool RepaintEVRVideo()
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[EVRRepaintVideo]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The readiness value itself becomes the return value. A false result can mean not
        /// created, call failed, or not ready, and the caller cannot tell these apart.
        /// Convert.ToBoolean treats any nonzero int as true, so 1 and -1 both count as ready.
        /// </summary>
        public bool IsSinkGraphReady()
        {
            bool bRtn = false;
            try
            {
                int nReady = 0;
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.IsSinkGraphReady(out nReady);
                    if (Convert.ToBoolean(nReady))
                    {
                        bRtn = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// bIsDrop starts as true and stays true when the graph is missing or the call throws, so a
        /// failed query reads as frames dropped. The return value says whether bIsDrop came from
        /// the native side. The graph ID is cast to UInt32.
        /// </summary>
        public bool IsFrameDropDuringRecord(int nGraphID, out bool bIsDrop)
        {
            bool bRtn = false;
            bIsDrop = true;

            CAVerDebug.Log(" +");
            try
            {
                if (m_iSinkGraph != null)
                {
                    int nIsDrop = -1;
                    m_iSinkGraph.IsFrameDropDuringRecord((UInt32)nGraphID, out nIsDrop);
                    bIsDrop = Convert.ToBoolean(nIsDrop);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(" +:{0}", ex);
                bIsDrop = true;
            }
            CAVerDebug.Log(" - ");
            return bRtn;
        }

        /// <summary>
        /// bIsRecording is written only after a successful native call. Otherwise it keeps the
        /// caller's value, and the false return marks it as not refreshed.
        /// </summary>
        public bool IsRecording(ref bool bIsRecording)
        {
            bool bRtn = false;
            try
            {
                int nReady = 0;
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.IsRecording(out nReady);
                    bRtn = true;
                    bIsRecording = Convert.ToBoolean(nReady);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Follows the same pattern as IsRecording. bIsStreaming changes only when the native query
        /// succeeds, and a nonzero reply becomes true.
        /// </summary>
        public bool IsLiveStreaming(ref bool bIsStreaming)
        {
            bool bRtn = false;
            try
            {
                int nReady = 0;
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.IsLiveStreaming(out nReady);
                    bRtn = true;
                    bIsStreaming = Convert.ToBoolean(nReady);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The ref struct is handed to the native side as an out argument, so on success it is
        /// replaced completely. Both IDs default to 0 when omitted.
        /// </summary>
        public bool GetTransportInfo(ref GraphManagerLib.STREAM_TRANSPORT_INFO_AP pTransportInfo, uint GraphId = 0, uint SenderId = 0)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.GetTransportInfo(GraphId, SenderId, out pTransportInfo);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Fills the transport statistics from the FTL-specific native query for the given graph
        /// ID. Return value and overwrite rules are the same as in GetTransportInfo.
        /// </summary>
        public bool GetTransportInfoFtl(ref GraphManagerLib.STREAM_TRANSPORT_INFO_AP pTransportInfo, uint GraphId = 0, uint SenderId = 0)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.GetFtlTransportInfo(GraphId, out pTransportInfo);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// bUsed changes only when the native query succeeds. Any nonzero reply means desktop audio
        /// is used.
        /// </summary>
        public bool IsDesktopAudioUsed(ref bool bUsed)
        {
            bool bRtn = false;
            try
            {
                int nUsed = 0;
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.IsDesktopAudioUsed(out nUsed);
                    bRtn = true;
                    bUsed = Convert.ToBoolean(nUsed);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// On success the whole struct is replaced by the native data. On failure the caller's
        /// struct is left as it was.
        /// </summary>
        public bool GetAVerSBEReceiveDataInfo(ref GraphManagerLib.AVSbeReceiveDataInfo pSbeDataInfo)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.GetAVerSBEReceiveDataInfo(out pSbeDataInfo);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// On success the backing file information replaces the caller's struct completely.
        /// </summary>
        public bool GetSbeBackingFileInfo(ref GraphManagerLib.AVSbeBackingInfo pBackingInfo)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.GetSbeBackingFileInfo(out pBackingInfo);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Both names come back from the native side as out strings. They are written only on
        /// success, otherwise the caller's strings stay unchanged.
        /// </summary>
        public bool GetShareMemInfo(ref string strMemName, ref string strMutexName)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.GetShareMemInfo(out strMemName, out strMutexName);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The file name and the parameter struct are passed through without any checks.
        /// </summary>
        public bool StartSbeTsRecord(string strFileName, GraphManagerLib.AVMSBE_TSFILE_INFO objSbeTsRecParam)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.StartSbeTsRecord(strFileName, objSbeTsRecParam);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// There is no null check here. Before CoCreateInstance, the NullReferenceException is
        /// caught and logged, so the result is false, just as in the guarded methods.
        /// </summary>
        public bool StopSbeTsRecord(GraphManagerLib.AVMSBE_TSFILE_INFO objSbeTsRecParam)
        {
            bool bRtn = false;
            try
            {
                m_iSinkGraph.StopSbeTsRecord(objSbeTsRecParam);
                bRtn = true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// unNowProgress is overwritten only when the native query succeeds.
        /// </summary>
        public bool GetSbeRecordProgress(ref uint unNowProgress)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.GetSbeRecordProgress(out unNowProgress);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Passes the static delegate's native function pointer as the callback. The native side
        /// keeps only the raw address, so that delegate must stay reachable for as long as the
        /// callback can fire. Convert.ToInt64 of a null string returns 0, so the user parameter is
        /// zero.
        /// </summary>
        public bool SetSbeSinkCallback()
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    GraphManagerLib.AV_CB_SETTING objCB_SETTING = new GraphManagerLib.AV_CB_SETTING();
                    objCB_SETTING.lFunctionPointer = Marshal.GetFunctionPointerForDelegate(RECentralServiceManager.delegateSBEGraphCallback).ToInt64();
                    objCB_SETTING.lUserParam = Convert.ToInt64((string)null);
                    m_iSinkGraph.SetSbeSinkCallback(objCB_SETTING);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        //-----------Start for iCap-2nd------------
        public bool SetDtvCallback()
        {
            // The result depends only on whether the sink graph exists and whether the
            // delegate-to-pointer conversion succeeds. A null delegate makes that conversion
            // throw, which is logged and returns false.
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    GraphManagerLib.AV_CB_SETTING objCB_SETTING = new GraphManagerLib.AV_CB_SETTING();
                    objCB_SETTING.lFunctionPointer = Marshal.GetFunctionPointerForDelegate(RECentralServiceManager.delegateScreenCaptureCallback).ToInt64();
                    objCB_SETTING.lUserParam = Convert.ToInt64((string)null);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        public bool ResetDesktopVideoParam(GraphManagerLib.AVM_DTVCAP_PRCSINFO DtvPrcsInfo, GraphManagerLib.AVM_DTVCAP_OUTPUTSETTINGS DtvVideoFormat)
        {
            // The result reflects only whether the sink graph has been created.
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        public bool ResetDesktopAudioParam(GraphManagerLib.AVM_DTACAP_DEVICEINFO DtaSpeakerInfo, GraphManagerLib.AVM_DTACAP_DEVICEINFO DtaMicInfo, GraphManagerLib.AVM_DTACAP_OUTPUTSETTINGS DtaAudioFormat)
        {
            // The result reflects only whether the sink graph has been created.
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }
        //-----------End for iCap-2nd----------

        /// <summary>
        /// Sets the notify window.
        /// </summary>
        /// <param name="lhwnd">The lhwnd.</param>
        /// <param name="nEvent">The n event.</param>
        /// <returns>System.Boolean</returns>
        public bool SetNotifyWnd(int lhwnd, int nEvent = 0x00000612)/*AV_WM_MSG_NOTIFY=1554*/
        {
            // The window handle travels as a 32-bit int, so callers convert their handle before
            // calling. The default event value is used when none is given.
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.SetNotifyWnd(lhwnd, nEvent);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetNotifyWnd]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Sets the parent window.
        /// </summary>
        /// <param name="lhwnd">The lhwnd.</param>
        /// <returns>System.Boolean</returns>
        public bool SetParentWindow(int lhwnd)
        {
            CAVerDebug.Log("SetParentWindow = {0}", lhwnd);
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    // Passes -1 as the middle argument and WS_CHILD as the style, whatever handle
                    // is given.
                    m_iSinkGraph.SetParentWindow(lhwnd, -1, WS_CHILD);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetParentWindow]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The rectangle struct is passed by value; the native side decides how to apply it.
        /// </summary>
        public bool SetVideoRect(GraphManagerLib.AV_RECT objRECT)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.SetVideoRect(objRECT);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetVideoRect]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Sends the stream description by value. GetMergeVideoInfo reads the same kind of data
        /// back.
        /// </summary>
        public bool SetMergeVideoInfo(GraphManagerLib.AV_VIDEO_STREAM objVideoInfo)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.SetMergeVideoInfo(objVideoInfo);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[AlexXXX] +:[SetMergeVideoInfo]:{0}", ex);
            }
            return bRtn;
        }

        public bool GetMergeVideoInfo(ref GraphManagerLib.AV_VIDEO_STREAM objVideoInfo)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    // The struct goes by ref, so fields the caller fills in reach the native side,
                    // and what it writes comes back into objVideoInfo.
                    m_iSinkGraph.GetMergeVideoInfo(ref objVideoInfo);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetMergeVideoInfo]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The data address is passed as an Int64. The memory behind pbData must stay valid at
        /// least until the native call returns.
        /// </summary>
        public bool MergeVideoSample(GraphManagerLib.AV_VIDEO_STREAM objVideoInfo, IntPtr pbData)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.MergeVideoSample(objVideoInfo, pbData.ToInt64());
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[MergeVideoSample]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Unlike MergeVideoSample, no data pointer is passed. Only the stream description struct
        /// goes to the native side.
        /// </summary>
        public bool MergeImageSample(GraphManagerLib.AV_VIDEO_STREAM objVideoInfo)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.MergeImageSample(objVideoInfo);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[MergeImageSample]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The measured width and height are written only when the native call succeeds. Otherwise
        /// the caller's values are kept.
        /// </summary>
        public bool GetTextFontSize(Int64 hFont, string strText, ref UInt32 unWidth, ref UInt32 unHeight)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.GetTextFontSize(hFont, strText, out unWidth, out unHeight);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[MergeTextMarquee]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// bDeleteFont reaches the native side as 1 for true and 0 for false.
        /// </summary>
        public bool MergeTextMarquee(GraphManagerLib.AV_MARQUEEINFO MarqueeInfo, bool bDeleteFont)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.MergeTextMarquee(MarqueeInfo, Convert.ToInt32(bDeleteFont));
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[MergeTextMarquee]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The native side reports the mixer address as Int64, which is wrapped into an IntPtr. On
        /// failure the caller's IntPtr is left unchanged.
        /// </summary>
        public bool GetPipAudioMixrInstance(ref IntPtr nPipGraphInstance)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    Int64 nPtr = 0;
                    m_iSinkGraph.GetPipAudioMixrInstance(out nPtr);
                    nPipGraphInstance = new IntPtr(nPtr);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetPipAudioMixrInstance]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Works like GetPipAudioMixrInstance but asks for the video mixer address.
        /// </summary>
        public bool GetPipVideoMixrInstance(ref IntPtr nPipGraphInstance)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    Int64 nPtr = 0;
                    m_iSinkGraph.GetPipVideoMixrInstance(out nPtr);
                    nPipGraphInstance = new IntPtr(nPtr);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetPipVideoMixrInstance]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The explicit IntPtr-to-Int32 conversion throws OverflowException in a 64-bit process
        /// when the handle value does not fit. That exception is logged here and the result is
        /// false.
        /// </summary>
        public bool OpenWebcamOutputProp(IntPtr pHandle)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.OpenWebcamOutputProp((Int32)pHandle);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[OpenWebcamOutputProp]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The handle is narrowed to Int32 in the same way as in OpenWebcamOutputProp, with the
        /// same overflow behaviour.
        /// </summary>
        public bool OpenWebcamFilterProp(IntPtr pHandle)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.OpenWebcamFilterProp((Int32)pHandle);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[OpenWebcamFilterProp]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// pCallback must already be a native function pointer; it is passed on as Int64. The
        /// display name is copied into newly allocated unmanaged memory, whose address becomes the
        /// user parameter.
        /// </summary>
        public bool SetVideoSampleCallback(string strDisplayName, IntPtr pCallback)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    GraphManagerLib.AV_CB_SETTING CB_SETTING = new GraphManagerLib.AV_CB_SETTING();
                    CB_SETTING.lFunctionPointer = pCallback.ToInt64();
                    CB_SETTING.lUserParam = Marshal.StringToHGlobalAuto(strDisplayName).ToInt64();
                    m_iSinkGraph.SetVideoProcessorCallback(CB_SETTING);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetVideoSampleCallback]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Maps to the native StartVideoSampleEvent. CloseVideoSampleEvent maps to the matching
        /// stop call.
        /// </summary>
        public bool CreateVideoSampleEvent()
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.StartVideoSampleEvent();
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[CreateVideoSampleEvent]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Maps to StopVideoSampleEvent. Returns false when the graph was never created.
        /// </summary>
        public bool CloseVideoSampleEvent()
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.StopVideoSampleEvent();
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[CloseVideoSampleEvent]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Both outputs are written only when the native call succeeds. A nonzero native flag means
        /// an error device is present.
        /// </summary>
        public bool GetErrorAudioDeviceInfo(ref GraphManagerLib.AV_AUDIO_DATA objAudioData, ref bool bHasErrorDev)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    int iHasErrorDev = 0;
                    m_iSinkGraph.GetErrorAudioDevice(out objAudioData, out iHasErrorDev);
                    bHasErrorDev = Convert.ToBoolean(iHasErrorDev);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetMergeAudioInfo]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// bFixAudioPtsJump reaches the native side as 1 or 0.
        /// </summary>
        public bool SetMergeAudioInfo(GraphManagerLib.AV_AUDIO_DATA objAudioData, bool bFixAudioPtsJump)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    Int32 nFixPts = Convert.ToInt32(bFixAudioPtsJump);
                    m_iSinkGraph.SetMergeAudioInfo(objAudioData, nFixPts);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetMergeAudioInfo]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Passes the same kind of audio description used by SetMergeAudioInfo, so the native side
        /// can find the entry to remove.
        /// </summary>
        public bool RemoveMergeAudioInfo(GraphManagerLib.AV_AUDIO_DATA objAudioData)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.RemoveMergeAudioInfo(objAudioData);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[RemoveMergeAudioInfo]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The whole audio stream struct is passed by value on each call.
        /// </summary>
        public bool MergeAudioSample(GraphManagerLib.AV_AUDIO_STREAM objAudioInfo)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.MergeAudioSample(objAudioInfo);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[MergeAudioSample]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// bIsImage is converted to 1 or 0 before the call. The stream and priority IDs pass
        /// through unchanged.
        /// </summary>
        public bool SetVideoStreamPriority(UInt32 unStreamID, UInt32 unPriorityID, bool bIsImage)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.SetVideoStreamPriority(unStreamID, unPriorityID, Convert.ToInt32(bIsImage));
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetVideoStreamPriority]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// unPriorityID is replaced only when the native query succeeds.
        /// </summary>
        public bool GetVideoStreamPriority(UInt32 unStreamID, ref UInt32 unPriorityID)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.GetVideoStreamPriority(unStreamID, out unPriorityID);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetVideoStreamPriority]:{0}", ex);
            }
            return bRtn;
        }

        #region Redmine#2144    Can't show the correct information under "Check Recording Setting" menu.

        /// <summary>
        /// 改變錄影中使用的參數。
        /// </summary>
        /// <param name="param">按照object佈局的結構，計畫支援兩種結構，REC_PARAM_V1 與REC_PARAM_V2，這次要佈署的product需要在這次更動之後，增加V2的功能，會新增schedule recording給HQ使用，摩羯座使用V2。</param>
        /// <returns>執行成功</returns>
        public bool ChangeRecordingParam(GraphManagerLib.REC_PARAM param)
        {
            // The REC_PARAM struct goes to the native side unchanged. The result is false when the
            // graph is missing or the call throws.
            bool bRtn = false;

            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.ChangeRecordingParam(param);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }


            return bRtn;
        }

        #endregion

        public bool SetPipeSinkID(UInt32 unPipeID)
        {
            // The ID is logged before the null check, so the log shows it even when the call
            // cannot be made.
            CAVerDebug.Log("SetPipeSinkID = {0}", unPipeID);
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.SetPipeSinkID(unPipeID);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// unPipeID is written only on success. Otherwise it keeps the caller's value.
        /// </summary>
        public bool GetPipeSinkID(ref UInt32 unPipeID)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.GetPipeSinkID(out unPipeID);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// pSinkParam is passed by ref, so the caller's struct is sent in and the native side's
        /// changes come back. unParamType selects which parameter is meant.
        /// </summary>
        public bool GetSinkManagerParam(UInt32 unParamType, ref GraphManagerLib.AVSinkManagerParam pSinkParam)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.GetSinkManagerParam(unParamType, ref pSinkParam);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Passes the parameter struct by value, selected by unParamType. Checks the manager
        /// interface, not the graph.
        /// </summary>
        public bool SetSinkManagerParam(UInt32 unParamType, GraphManagerLib.AVSinkManagerParam objSinkParam)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.SetSinkManagerParam(unParamType, objSinkParam);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// bSupport is set only on success, with any nonzero reply meaning supported.
        /// </summary>
        public bool QuerySinkFuncSupported(UInt32 dwParamType, ref bool bSupport)
        {
            bool bRtn = false;
            try
            {
                int nSupport = 0;
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.QuerySinkFuncSupported(dwParamType, out nSupport);
                    bSupport = Convert.ToBoolean(nSupport);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// bEnable is updated only when the native query succeeds.
        /// </summary>
        public bool GetWaveMute(ref bool bEnable)
        {
            bool bRtn = false;
            try
            {
                int nEnable = 0;
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.GetWaveMute(out nEnable);
                    bEnable = Convert.ToBoolean(nEnable);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The flag reaches the native side as 1 for true and 0 for false.
        /// </summary>
        public bool SetWaveMute(bool bEnable)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.SetWaveMute(Convert.ToInt32(bEnable));
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        public bool CaptureImage(string strFileName)
        {
            bool bRtn = false;
            // This null check sits outside the try, so a missing manager returns false without a
            // log line.
            if (m_iSinkManager == null)
            {
                return bRtn;
            }
            try
            {
                m_iSinkManager.CaptureImage(strFileName);
                bRtn = true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[CaptureImage]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// 設置對應影像的color key。
        /// </summary>
        /// <param name="bEnable">是否啟用colo key</param>
        /// <param name="unStreamID">設置哪個stream ID</param>
        /// <param name="unTransparency">透明度 0~100</param>
        /// <param name="unKeyColor">綠幕顏色</param>
        /// <param name="unOffset">color key 偏移</param>
        /// <returns>true 成功; false 失敗</returns>
        public bool SetChromaKeyParam(bool bEnable, uint unStreamID, uint unTransparency, uint unKeyColor, uint unOffset)
        {
            // A call with exactly five arguments resolves to this overload, not the
            // seven-parameter one, because C# prefers a candidate that needs no default arguments.
            // Such calls therefore always use the older VMR path, whatever the Windows version.
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    Int32 nEnable = Convert.ToInt32(bEnable);

                    m_iSinkGraph.SetChromaKeyParamByAVerVMR(unStreamID, nEnable, unTransparency, unKeyColor, unOffset);

                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[AlexXXX] +:[SetChromaKeyParam]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// 設定特定stream的美顏設定，僅win10適用。
        /// </summary>
        /// <param name="unStreamID">指定想要設定的stream ID</param>
        /// <param name="bEnable"> true enable，false disable face skin smooth effect</param>
        /// <param name="unMode">0 original mode, 1 mosaic, 2 blur</param>
        /// <param name="unLevel">0-100, value large then smooth more strange</param>
        /// <returns>true 成功; false 失敗</returns>
        public bool SetFaceBeautyParamByAVerVMR12(uint unStreamID, bool bEnable, uint unMode, uint unLevel)
        {
            // bEnable is converted to 1 or 0. The mode and level values are passed through without
            // range checks.
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.SetFaceBeautyParamByAVerVMR12(unStreamID, Convert.ToInt32(bEnable), unMode, unLevel);

                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[AlexXXX] +:[SetFaceBeautyParamByAVerVMR12]:{0}", ex);
            }
            return bRtn;
        }

        public bool SetCropVideoRectByAVerVMR12(uint unStreamID, RECT rect, int nWidth, int nHeight)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    GraphManagerLib.tagRECT crop;

                    // Copies the four edges field by field into the interop rectangle. The width
                    // and height are passed alongside it unchanged.
                    crop.right = rect.Right;
                    crop.left = rect.Left;
                    crop.top = rect.Top;
                    crop.bottom = rect.Bottom;

                    m_iSinkGraph.SetCropVideoRectByAVerVMR12(unStreamID, crop, nWidth, nHeight);

                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[AlexXXX] +:[SetCropVideoRectByAVerVMR12]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// 設置對應影像的color key，並提供更細節的調整。
        /// </summary>
        /// <param name="bEnable">是否啟用colo key</param>
        /// <param name="unStreamID">設置哪個stream ID</param>
        /// <param name="unTransparency">透明度 0~100</param>
        /// <param name="unKeyColor">綠幕顏色</param>
        /// <param name="unOffset">color key 偏移</param>
        /// <param name="unSmoothRange">Smooths color range, the value is 1~100, default 20，僅於VMR12之後有用</param>
        /// <param name="unSpill">Spill value, the value is 1~100, default 10，僅於VMR12之後有用</param>
        /// <returns>true 成功; false 失敗</returns>
        public bool SetChromaKeyParam(bool bEnable, uint unStreamID, uint unTransparency, uint unKeyColor, uint unOffset, uint unSmoothRange = 20, uint unSpill = 10)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    // The Windows version chooses the native call. Below WIN_10, the older call
                    // gets no smoothing or spill values. From Windows 10 on, the VMR12 call
                    // receives them. For example, a six-argument call on Windows 10 with smoothing
                    // 30 sends smoothing 30 and spill 10.
                    Int32 nEnable = Convert.ToInt32(bEnable);

                    //----VMR9------
                    if (CControllayer.Singleton.GetWindowsVersion() < WindowsVersion.WIN_10)
                        m_iSinkGraph.SetChromaKeyParamByAVerVMR(unStreamID, nEnable, unTransparency, unKeyColor, unOffset);
                    //----VMR12------
                    else
                        m_iSinkGraph.SetChromaKeyParamByAVerVMR12(unStreamID, nEnable, unTransparency, unKeyColor, unOffset, unSmoothRange, unSpill);

                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[AlexXXX] +:[SetChromaKeyParam]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// 設置 SDK 對應影像的鏡像狀態
        /// </summary>
        /// <param name="unStreamID">設置哪個stream ID</param>
        /// <param name="rectVideoPos">影像的座標</param>
        /// <param name="eStatus">操作的項目</param>
        /// <returns>true 成功; false 失敗</returns>
        public bool SetMirrorStatusByAVerVMR(uint unStreamID, GraphManagerLib.AV_RECT rectVideoPos, GraphManagerLib.AVER_VIDEO_MIRROR_STATUS eStatus)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    // The video position and the mirror item are passed through unchanged for the
                    // given stream.
                    m_iSinkGraph.SetMirrorStatusByAVerVMR(unStreamID, rectVideoPos, eStatus);

                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[AlexXXX] +:[SetMirrorStatusByAVerVMR]:{0}", ex);
            }
            return bRtn;
        }



        /// <summary>
        /// The data rate goes to the manager interface unchanged.
        /// </summary>
        public bool SetSbeDataRate(UInt32 unDataRate)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.SetSbeDataRate(unDataRate);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// unRemaingTime is written only when the native query succeeds.
        /// </summary>
        public bool GetSbeRemainingTime(ref UInt32 unRemaingTime)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.GetSbeRemainingTime(out unRemaingTime);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        //-----------Start for iCap----------
        public bool GetCapSourceListLen(ref UInt32 unLength)
        {
            // Reports the length of the list that GetCapSourceByIndex reads by index. The length
            // is written only on success.
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.GetCapSourceListLen(out unLength);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// The process information struct is replaced only when the native lookup for unIndex
        /// succeeds.
        /// </summary>
        public bool GetCapSourceByIndex(UInt32 unIndex, ref GraphManagerLib.AVM_DTVCAP_PRCSINFO objProcessInfo)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.GetCapSourceByIndex(unIndex, out objProcessInfo);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Pairs with GetMicByIndex in the same way the capture-source length pairs with its
        /// by-index query.
        /// </summary>
        public bool GetMicListLen(ref UInt32 unLength)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.GetMicListLen(out unLength);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// objDeviceInfo is replaced only on success. Otherwise it keeps the caller's value.
        /// </summary>
        public bool GetMicByIndex(UInt32 unIndex, ref GraphManagerLib.AVM_DTACAP_DEVICEINFO objDeviceInfo)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.GetMicByIndex(unIndex, out objDeviceInfo);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Pairs with GetSpeakerByIndex. unLength is written only on success.
        /// </summary>
        public bool GetSpeakerListLen(ref UInt32 unLength)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.GetSpeakerListLen(out unLength);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Same contract as GetMicByIndex, but reads the speaker list.
        /// </summary>
        public bool GetSpeakerByIndex(UInt32 unIndex, ref GraphManagerLib.AVM_DTACAP_DEVICEINFO objDeviceInfo)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkManager != null)
                {
                    m_iSinkManager.GetSpeakerByIndex(unIndex, out objDeviceInfo);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// There is no null check here. Before CoCreateInstance, the NullReferenceException is
        /// caught and 0 is returned. A size of 0 can therefore mean either a failed query or an
        /// empty image.
        /// </summary>
        public uint GetCapImageBufferSize()
        {
            uint unSize = 0;
            try
            {
                m_iSinkManager.GetCapImageSize(out unSize);
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[CaptureImage]:{0}", ex);
            }
            return unSize;
        }

        public bool GetCapImageBuffer(byte[] ImgByteArray)
        {
            bool bRtn = false;
            try
            {
                // Pinning stops the garbage collector from moving the array while the native side
                // works with its address. The handle is freed in the finally block, even when the
                // native call throws.
                GCHandle pByteData = GCHandle.Alloc(ImgByteArray, GCHandleType.Pinned);
                try
                {
                    IntPtr iptrByteData = pByteData.AddrOfPinnedObject();
                    long lByteData = iptrByteData.ToInt64();
                    // Only the start address is passed, with no length, so the array's length is
                    // not checked against anything here. A missing manager raises
                    // NullReferenceException, which is caught and returns false after the handle
                    // is freed.
                    m_iSinkManager.CapSingleImageBuffer(lByteData);
                    bRtn = true;
                }
                finally
                {
                    if (pByteData.IsAllocated)
                        pByteData.Free();
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[CaptureImage]:{0}", ex);
            }
            return bRtn;
        }
        //-----------End for iCap----------
        public bool GetCallbackFrameRate(ref float fFps)
        {
            // fFps is written only when the native query succeeds.
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.GetCallbackFrameRate(out fFps);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetCallbackFrameRate]:{0}", ex);
            }
            return bRtn;
        }

        public bool IsDiskBufferFullWhenRecording(out bool bIsBufferFull)
        {
            bool bRtn = false;
            // bIsBufferFull starts as false and is set back to false on an exception, so a failed
            // query reads as not full. That default is the opposite of the one in
            // IsFrameDropDuringRecord.
            bIsBufferFull = false;
            CAVerDebug.Log(" +");
            try
            {
                if (m_iSinkGraph != null)
                {
                    int nIsBufferFull = -1;
                    m_iSinkGraph.IsDiskBufferFullWhenRecording(out nIsBufferFull);
                    bIsBufferFull = Convert.ToBoolean(nIsBufferFull);
                    bRtn = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(" +:{0}", ex);
                bIsBufferFull = false;
            }
            CAVerDebug.Log(" - ");
            return bRtn;
        }

        /// <summary>
        /// bRtn becomes true even when the graph was never created. Only an exception from the
        /// native call gives false.
        /// </summary>
        public bool ReRunSubAudioPreviewGraph()
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    m_iSinkGraph.ReRunSubAudioPreviewGraph();
                }
                bRtn = true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[ReRunSubAudioPreviewGraph]:{0}", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Like ReRunSubAudioPreviewGraph, this returns true when the graph is missing. bStop
        /// reaches the native side as 1 or 0.
        /// </summary>
        public bool StopVideoRenderPresent(bool bStop)
        {
            bool bRtn = false;
            try
            {
                if (m_iSinkGraph != null)
                {
                    Int32 bFlag = Convert.ToInt32(bStop);
                    m_iSinkGraph.StopVideoRenderPresent(bFlag);
                }
                bRtn = true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[StopVideoRenderPresent]:{0}", ex);
            }
            return bRtn;
        }
    }
}
