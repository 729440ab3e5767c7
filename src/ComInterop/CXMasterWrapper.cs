/*
 * Wraps one capture device's native graph component behind methods that return a success flag or a
 * default value, so COM failures become log entries instead of exceptions. CoCreateInstance
 * creates a SingleControl object, stores it through three interface fields (graph, device and
 * filter control) and initializes it with the device's name, display name and PnP ID. Every other
 * method reads one of those fields and returns false or a default while it is null. Graph
 * lifecycle calls (CreateGraph, RunGraph, PauseGraph, StopGraph, CloseGraph, UnInitialize) go
 * through the graph interface, and the remaining calls are split among the three interfaces.
 * Nearly every wrapper follows the same shape: a default result, a null check, one forwarded call,
 * the success flag, and a catch that logs through CAVerDebug.Log. Native integer flags become bool
 * through Convert.ToBoolean, so any nonzero value is true, and bools are sent as 1 or 0.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using GraphManagerLib;
using System.Windows.Forms;
using System.Windows;
using InfoTracker;
namespace Controllayer.ComInterop
{
    public sealed class CSingleMaster
    {
        public enum LED_STATE : uint
        {
            STREAM_PREVIEW = 0x400,
        }

        /// <summary>
        /// m_iGraphCtrl, m_iDeviceCtrl and m_iFilterCtrl are all assigned in CoCreateInstance from
        /// the same SingleControl object, so they are three interface views of one native instance.
        /// Each stays null until CoCreateInstance reaches its assignment, and nothing in this class
        /// sets them back to null.
        /// </summary>
        protected ISingleDeviceControl m_iDeviceCtrl;
        protected ISingleFilterControl m_iFilterCtrl;
        protected ISingleGraphControl m_iGraphCtrl;
        /// <summary>
        /// Holds the device capability value that Initialize reports, cast to UInt32; it keeps its
        /// field default of 0 until a CoCreateInstance call gets past Initialize.
        /// </summary>
        protected UInt32 m_unHWInfo;
        /// <summary>
        /// Defaults to false; the constructor sets it from its last argument.
        /// </summary>
        protected Boolean m_bIsAudioDevice;
        /// <summary>
        /// Read-only from outside; only CoCreateInstance writes the backing field.
        /// </summary>
        public UInt32 HWInfo
        {
            get
            {
                return m_unHWInfo;
            }
        }


        /// <summary>
        /// Inside this class the flag is read only by CoCreateInstance, where it chooses the graph
        /// type. Changing it after that call has no effect on the graph already initialized.
        /// </summary>
        public Boolean IsAudioDevice
        {
            get
            {
                return m_bIsAudioDevice;
            }
            set
            {
                m_bIsAudioDevice = value;
            }
        }

        /// <summary>
        /// The three strings are copied into an AVDeviceInfo when CoCreateInstance runs. Only the
        /// display name is checked there: if it is null or empty, creation stops before any COM
        /// object is made.
        /// </summary>
        protected string m_strDisplayName = string.Empty;
        protected string m_strDeviceName = string.Empty;
        protected string m_strPnpID = string.Empty;

        /// <summary>
        /// Only stores the identifiers and the audio flag, with no COM work, so the object is inert
        /// until CoCreateInstance is called.
        /// </summary>
        public CSingleMaster(string strDeviceName, string strDisplayName, string strPnpID, Boolean bIsAudioDevice)
        {
            m_strDisplayName = strDisplayName;
            m_strDeviceName = strDeviceName;
            m_strPnpID = strPnpID;
            this.IsAudioDevice = bIsAudioDevice;
        }

        /// <summary>
        /// Must return true before the other wrappers can do anything, because they check or
        /// dereference the interface fields set here. Example: with IsAudioDevice true the graph
        /// type passed to Initialize is GRAPH_TYPE_AUDIO_CAPTURE; with it false the type stays
        /// GRAPH_TYPE_AUTO.
        /// </summary>
        public Boolean CoCreateInstance()
        {
            Boolean bRet = false;

            // Returning here leaves the interface fields as they were, so a later call with a
            // display name set can still create the object.
            if (string.IsNullOrEmpty(m_strDisplayName))
                return bRet;

            try
            {
                AVDeviceInfo objDeviceDesc = new AVDeviceInfo();
                objDeviceDesc.bstrDeviceName = m_strDeviceName;
                objDeviceDesc.bstrDisplayName = m_strDisplayName;
                objDeviceDesc.bstrPnpID =m_strPnpID;
                // The casts below ask the same object for the device and filter interfaces. If the
                // object does not support one of them, the cast throws instead of yielding null,
                // and the outer catch logs it and returns false with m_iGraphCtrl already set.
                m_iGraphCtrl = new SingleControl();
                if (m_iGraphCtrl == null)
                {
                    CAVerDebug.Log("Create Interface ISingleGraph is Fail.");
                    return false;
                }

                m_iDeviceCtrl = (ISingleDeviceControl)m_iGraphCtrl;
                if (m_iDeviceCtrl == null)
                {
                    CAVerDebug.Log("Create Interface ISingleDevice is Fail.");
                    return false;
                }

                //Filter
                m_iFilterCtrl = (ISingleFilterControl)m_iGraphCtrl;
                if (m_iFilterCtrl == null)
                {
                    CAVerDebug.Log("Create Interface ISingleFilter is Fail.");
                    return false;
                }

                AVER_DEVICE_CAP eDevType;
                GraphManagerLib.GRAPH_TYPE eGraphType=GraphManagerLib.GRAPH_TYPE.GRAPH_TYPE_AUTO;

                // This inner handler gives an Initialize failure its own log message. Failures in
                // object creation or the interface casts are caught by the outer handler instead.
                try
                {
                    eGraphType = GraphManagerLib.GRAPH_TYPE.GRAPH_TYPE_AUTO;
                    if (IsAudioDevice)
                        eGraphType = GraphManagerLib.GRAPH_TYPE.GRAPH_TYPE_AUDIO_CAPTURE;

                    // Initialize fills eDevType, which becomes HWInfo below. If Initialize throws,
                    // the method returns false, m_unHWInfo keeps its previous value and the three
                    // interface fields stay assigned.
                    m_iGraphCtrl.Initialize(objDeviceDesc, eGraphType, out eDevType);

                }
                catch (Exception)
                {
                    CAVerDebug.Log("Initialize ISingleGraph is Fail.");
                    return false;
                }
                m_unHWInfo = (UInt32)eDevType;


                bRet = true;
            }
            catch (Exception ex)
            {
                // Object creation and interface cast failures land here, and the method falls
                // through to return false.
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// This method has no null check. If CoCreateInstance has not set m_iGraphCtrl, the call
        /// throws NullReferenceException, and the catch returns false with pSourceGraph set to
        /// IntPtr.Zero.
        /// </summary>
        public Boolean GetSourceGraphInstance(out IntPtr pSourceGraph)
        {
            
            Boolean bRet = false;
            try
            {
                Int64 nSourceGraph = 0;
                m_iGraphCtrl.GetSbeSourceGraphInstance(out nSourceGraph);
                // The native side returns the instance as a 64-bit integer. In a 32-bit process
                // the explicit cast to IntPtr throws OverflowException when the value does not
                // fit, and that case also ends in the catch.
                pSourceGraph = (IntPtr)nSourceGraph;
                bRet = true;
            }
            catch (Exception ex)
            {
                bRet = false;
                // An out parameter must be assigned on every path, so the failure path returns a
                // zero pointer along with false.
                pSourceGraph = new IntPtr();
                CAVerDebug.Log("GetSbeSourceGraphInstance fail!", ex);
            }
            return bRet;
        }

        /// <summary>
        /// Forwards to the native UnInitialize but keeps all three interface fields, so later
        /// wrappers still pass their null checks and reach the same object. Returns false only when
        /// m_iGraphCtrl was never set or the call threw.
        /// </summary>
        public Boolean UnInitialize()
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.UnInitialize();
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// rlErrCode becomes 0 on success and the exception's HResult on failure. When m_iGraphCtrl
        /// is null, rlErrCode is left as the caller passed it and the method returns false.
        /// </summary>
        public Boolean CreateGraph(uint unGraphMode, AVGraphParam objGraphParam, ref Int64 rlErrCode)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.CreateGraph(unGraphMode, objGraphParam);
                    bRet = true;
                    rlErrCode = 0;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
                rlErrCode = ex.HResult;
            }

            return bRet;
        }

        /// <summary>
        ///  Create sub graph for recording.
        /// </summary>
        public Boolean CreateSubGraphRecord(int nGraphMode, AVGraphParam objGraphParam, ref Int64 rlErrCode)
        {
            // rlErrCode follows the same rule as in CreateGraph: 0 on success, the exception's
            // HResult on failure, and unchanged when m_iGraphCtrl is null.
            Boolean bRet = false;
            CAVerDebug.Log("+");
            try
            {
                // This log line reads the H.264 audio channel and encode value from objGraphParam
                // before the null check, so they are logged even when no graph interface exists.
                CAVerDebug.Log("CreateSubGraphRecord audio channel = {0} bitrate = {1}", objGraphParam.recParam.h264.nAudio_Channel, objGraphParam.recParam.h264.nAudio_EncodeValue);
                if (m_iGraphCtrl != null)
                {
                    // The signed graph mode is cast to uint. In the default unchecked context a
                    // negative value such as -1 reaches the native call as 4294967295.
                    m_iGraphCtrl.CreateSubGraphRecord((uint)nGraphMode, objGraphParam);
                    bRet = true;
                    rlErrCode = 0;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(" +:{0}", ex);
                rlErrCode = ex.HResult;
            }
            CAVerDebug.Log(" - ");
            return bRet;
        }

        /// <summary>
        /// Closes one recording sub graph per stream encoder, passing the encoder index and the
        /// graph mode to the native call. Returns true whenever m_iGraphCtrl is non-null, even if
        /// some individual closes failed, because those failures are caught and logged inside the
        /// loop.
        /// </summary>
        public bool CloseSubGraphRecord(int nGraphMode, int nNumberOfStreamEncoder = 1)
        {
            bool bRet = false;
            CAVerDebug.Log(" +");
            try
            {
                if (m_iGraphCtrl != null)
                {
                    // A count below 1, whether 0 or negative, still closes encoder index 0 once,
                    // the same as the default count of 1.
                    if(nNumberOfStreamEncoder < 1)
                        m_iGraphCtrl.CloseSubGraphRecord(0, (uint)nGraphMode);
                    else
                    {
                        // Example: nNumberOfStreamEncoder = 3 closes indices 0, 1 and 2. Because
                        // each close has its own try, index 2 is still closed after index 1
                        // throws.
                        for (uint i = 0; i < nNumberOfStreamEncoder; ++i)
                        {
                            try
                            {
                                m_iGraphCtrl.CloseSubGraphRecord(i, (uint)nGraphMode);
                            }
                            catch (Exception ex)
                            {
                                CAVerDebug.Log(" +:{0}", ex);
                            }
                        }
                    }
                    
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(" +:{0}", ex);
            }
            CAVerDebug.Log(" - ");
            return bRet;
        }
        /// <summary>
        /// bIsDrop starts as true and is set back to true on exception. A null interface or a
        /// throwing call therefore reports a drop, and only a successful call that returns 0 yields
        /// false.
        /// </summary>
        public bool IsFrameDropDuringRecord(int nGraphID, out bool bIsDrop)
        {
            bool bRet = false;
            bIsDrop = true;
            CAVerDebug.Log(" +");
            try
            {
                if (m_iGraphCtrl != null)
                {
                    // The -1 start value is replaced by the out parameter. Convert.ToBoolean maps
                    // 0 to false and any nonzero value, such as 1 or -1, to true.
                    int nIsDrop = -1;
                    m_iGraphCtrl.IsFrameDropDuringRecord((uint)nGraphID, out nIsDrop);

                    bIsDrop = Convert.ToBoolean(nIsDrop);  
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(" +:{0}", ex);
                bIsDrop = true;
            }
            CAVerDebug.Log(" - ");
            return bRet;
        }

        /// <summary>
        /// Returns true when the native close finishes without an exception. The interface fields
        /// are not cleared, so the same object stays reachable afterwards.
        /// </summary>
        public Boolean CloseGraph()
        {
            CAVerDebug.Log("[BU113][CloseGraph] +");
            Boolean bRet = false;

            try
            {   if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.CloseGraph();
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Unlike CreateGraph, success does not write rlErrCode, so a reused variable keeps its old
        /// value after a successful run; only an exception stores HResult there.
        /// </summary>
        public Boolean RunGraph(ref Int64 rlErrCode)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                { 
                    m_iGraphCtrl.RunGraph();
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                rlErrCode = ex.HResult;
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// StopGraph and PauseGraph follow the RunGraph pattern but report failure only through the
        /// return value and the log.
        /// </summary>
        public Boolean StopGraph()
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.StopGraph();
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        public Boolean PauseGraph()
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.PauseGraph();
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }


        /// <summary>
        /// Forwards a repaint request to the graph's EVR path; false means either no graph object
        /// or an exception from the call.
        /// </summary>
        public Boolean RepaintEVRVideo()
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.EVRRepaintVideo();
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[EVRRepaintVideo]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// The stream id goes to the graph unchanged; no range check is made here.
        /// </summary>
        public Boolean SetVideoStreamID(uint unVideoStreamID)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetVideoStreamID(unVideoStreamID);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetVideoStreamID]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// bEnable reaches the native call as 1 for true and 0 for false, followed by transparency,
        /// key color and offset in that order.
        /// </summary>
        public Boolean SetChromaKeyParam(bool bEnable, uint unStreamID, uint unTransparency, uint unKeyColor, uint unOffset)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetChromakeyParam(System.Convert.ToInt32(bEnable), unTransparency, unKeyColor, unOffset);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetChromaKeyParam]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Returns the native DDD_ERROR_CODE instead of a bool. The result starts as
        /// UNKNOWN_FAILED, so a null graph interface reports that code. bEnable and bAutoDetect are
        /// both converted to 1 or 0, and auto detection is on by default.
        /// </summary>
        public DDD_ERROR_CODE SetSmartCamParam(bool bEnable, DDD_BKREMOVE_QUALITY eQuality, DDD_BKREMOVE_ALGORITHM eMode,
                                    int nSmoothLevel, bool bAutoDetect = true)
        {
            DDD_ERROR_CODE ret = GraphManagerLib.DDD_ERROR_CODE.UNKNOWN_FAILED;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetDDDParam(System.Convert.ToInt32(bEnable), System.Convert.ToInt32(bAutoDetect), eQuality, eMode, nSmoothLevel, out ret);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetSmartCamParam]:{0}", ex);
            }

            return ret;
        }

        /// <summary>
        /// bSupport is written only after the native query succeeds, with any nonzero answer
        /// meaning supported. On a false return it keeps the caller's value.
        /// </summary>
        public Boolean QueryDeviceSupported(uint unParamType, ref Boolean bSupport)
        {
            Boolean bRet = false;
            

            try
            {
                Int32 nSupport = 0;
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.QueryDeviceSupported((uint)unParamType, out nSupport);
                    bSupport = Convert.ToBoolean(nSupport);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// The two marker log lines bracket the native call. If the call throws, only the opening
        /// marker is logged, followed by the exception entry.
        /// </summary>
        public Boolean SetSingleDeviceParam(uint unParamType, AVSingleDeviceParam pDeviceParam)
        {
            Boolean bRet = false;
            

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    CAVerDebug.Log("[AlexXXX] +++++++++++++++++++++++++++++++++");
                    m_iDeviceCtrl.SetSingleDeviceParam((uint)unParamType, pDeviceParam);
                    CAVerDebug.Log("[AlexXXX] ---------------------------------");
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }



        /// <summary>
        /// pDeviceParam is passed by reference so the native call can fill the caller's structure.
        /// Its contents are not reset here when the call fails.
        /// </summary>
        public Boolean GetSingleDeviceParam(uint unParamType, ref AVSingleDeviceParam pDeviceParam)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetSingleDeviceParam((uint)unParamType, ref pDeviceParam);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// In a 64-bit process the cast of pHandle to Int32 throws OverflowException when the
        /// handle value does not fit. The catch then returns false without opening any page.
        /// </summary>
        public Boolean OpenPropertyPage(AVER_PROPERTY_PAGE_TYPE ePageType, IntPtr pHandle)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.OpenPropertyPage(ePageType, (Int32)pHandle);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }


        /// <summary>
        /// Uses the same handle conversion and failure path as OpenPropertyPage, but calls the
        /// native OpenPropertyPageForCommonDev.
        /// </summary>
        public Boolean OpenPropertyPageForCommonDev(AVER_PROPERTY_PAGE_TYPE ePageType, IntPtr pHandle)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.OpenPropertyPageForCommonDev(ePageType, (Int32)pHandle);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }


        /// <summary>
        /// The mixer data structure is handed over as is; no validation of its ratios happens here.
        /// </summary>
        public Boolean SetAudioMixRatio(AVER_AUDIO_MIXER_DATA pDeviceParam)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.SetAudioMixRatio(pDeviceParam);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// The mixer data is passed by reference so the native getter fills the caller's structure.
        /// </summary>
        public Boolean GetAudioMixRatio(ref AVER_AUDIO_MIXER_DATA pDeviceParam)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetAudioMixRatio(ref pDeviceParam);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        public Boolean SetExternalAudioSource(uint unSource)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.SetExternalAudioSource(unSource);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// unSource is ref in this signature but out in the native call, so its incoming value is
        /// never read.
        /// </summary>
        public Boolean GetExternalAudioSource(ref UInt32 unSource)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetExternalAudioSource(out unSource);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// bIsEnable is converted to 1 or 0 before it reaches the device; GetEnable4kp144 reads the
        /// same setting back.
        /// </summary>
        public Boolean SetEnable4kp144(bool bIsEnable)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    Int32 nEnable =Convert.ToInt32(bIsEnable);
                    m_iDeviceCtrl.SetEnable4kp144(nEnable);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }
        /// <summary>
        /// bIsEnable changes only after a successful read, and any nonzero native value means
        /// enabled.
        /// </summary>
        public Boolean GetEnable4kp144(ref bool bIsEnable)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    Int32 nEnable = 0;
                    m_iDeviceCtrl.GetEnable4kp144(out nEnable );
                    bIsEnable = Convert.ToBoolean(nEnable);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// The bool is sent to the native relink-mode setter as 1 or 0.
        /// </summary>
        public Boolean SetDeviceLinkMode(bool bRelink)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    Int32 nEnable = Convert.ToInt32(bRelink);
                    m_iDeviceCtrl.SetDeviceRelinkMode(nEnable);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// bRelink is updated only after a successful read, and any nonzero native mode becomes
        /// true.
        /// </summary>
        public Boolean GetDeviceLinkMode(ref bool bRelink)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    Int32 nMode = 0;
                    m_iDeviceCtrl.GetDeviceRelinkMode (out nMode );
                    bRelink = Convert.ToBoolean(nMode);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// A nonzero native answer becomes true; on failure bSupport keeps the caller's value.
        /// </summary>
        public bool GetIsDeviceSupportVRR(ref bool bSupport)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    Int32 nSupport = 0;
                    m_iDeviceCtrl.GetIsDeviceSupportVRR(out nSupport);
                    bSupport = Convert.ToBoolean(nSupport);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// The file name goes straight to the filter interface with no path checks here. If the
        /// native side rejects it, the caller sees a caught exception and false.
        /// </summary>
        public Boolean CaptureImage(string strFileName)
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.CaptureImage(strFileName);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[CaptureImage]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Works like QueryDeviceSupported but asks the filter interface. bSupport changes only on
        /// success, with nonzero meaning supported.
        /// </summary>
        public Boolean QueryFilterSupported(uint unParamType, ref bool bSupport)
        {
            Boolean bRet = false;

            try
            {
                Int32 nSupport = 0;

                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.QueryFilterSupported(unParamType, out nSupport);
                    bSupport = Convert.ToBoolean(nSupport);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        public Boolean SetSingleFilterParam(uint unParamType, AVSingleFilterParam pFilterParam)
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.SetSingleFilterParam((uint)unParamType, pFilterParam);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// pFilterParam is passed by reference so the native getter can fill the caller's
        /// structure.
        /// </summary>
        public Boolean GetSingleFilterParam(uint unParamType, ref AVSingleFilterParam pFilterParam)
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.GetSingleFilterParam((uint)unParamType, ref  pFilterParam);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Passes the window handle as an Int32 with a fixed second argument of -1; false means no
        /// filter interface or a failed call.
        /// </summary>
        public Boolean SetParentWindow(Int32 lhwnd)
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.SetParentWindow(lhwnd, -1);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetNotifyWnd]:{0}", ex);
            }

            return bRet;
        }
      
        /// <summary>
        /// The rectangle is forwarded to the filter as is; its coordinates are not checked here.
        /// </summary>
        public Boolean SetVideoRect(AV_RECT objRECT)
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.SetVideoRect(objRECT);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetNotifyWnd]:{0}", ex);
            }

            return bRet;
        }

       

        /// <summary>
        /// Packs the callback address and the user value into an AV_CB_SETTING as 64-bit integers
        /// and registers it as the audio processor callback. Only numbers cross the boundary, so
        /// nothing here keeps the memory behind pCallback alive. SetPipAudioMixrInstance registers
        /// through the same filter entry.
        /// </summary>
        public Boolean SetAudioSampleCallback(string strDisplayName, IntPtr pCallback, IntPtr nPipGraphInstance)
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {

                    AV_CB_SETTING callback;
                    callback = new AV_CB_SETTING();
                    callback.lFunctionPointer = (Int64)pCallback;
                    callback.lUserParam = (Int64)nPipGraphInstance;

                    m_iFilterCtrl.SetAudioProcessorCallback(callback);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetAudioSampleCallback]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Starts the filter's audio sample events; CloseAudioSampleEvent stops them again through
        /// StopAudioSampleEvent.
        /// </summary>
        public Boolean CreateAudioSampleEvent()
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.StartAudioSampleEvent();
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[CreateAudioSampleEvent]:{0}", ex);
            }

            return bRet;
        }
        
         /// <summary>
         /// The entry log is written only when the filter interface exists, so a missing interface
         /// leaves no log trace and just returns false.
         /// </summary>
         public Boolean CloseAudioSampleEvent()
        {
            Boolean bRet = false;

           
            try
            {

                if (m_iFilterCtrl != null)
                {
                    CAVerDebug.Log("+:[CloseAudioSampleEvent]");
                    m_iFilterCtrl.StopAudioSampleEvent();
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[CloseAudioSampleEvent]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Fills the caller's AV_AUDIO_DATA through the filter's GetMixAudioStream.
        /// </summary>
        public Boolean GetMergeAudioInfo(ref AV_AUDIO_DATA objAudioData)
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.GetMixAudioStream(ref objAudioData);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetMergeAudioInfo]:{0}", ex);
            }

            return bRet;
        }

       

        /// <summary>
        /// Uses the same packing as SetAudioSampleCallback, function pointer first and user value
        /// second, but registers it as the video processor callback.
        /// </summary>
        public Boolean SetVideoSampleCallback(string strDisplayName, IntPtr pCallback, IntPtr nPipGraphInstance)
        {
            Boolean bRet = false;
          
            try
            {
               

                if (m_iFilterCtrl != null)
                {
                    AV_CB_SETTING callback;
                    callback = new AV_CB_SETTING();
                    callback.lFunctionPointer = (Int64)pCallback;
                    callback.lUserParam = (Int64)nPipGraphInstance;
                    m_iFilterCtrl.SetVideoProcessorCallback(callback);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetVideoSampleCallback]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Starts the filter's video sample events; CloseVideoSampleEvent stops them through
        /// StopVideoSampleEvent.
        /// </summary>
        public Boolean CreateVideoSampleEvent()
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.StartVideoSampleEvent();
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[CreateVideoSampleEvent]:{0}", ex);
            }

            return bRet;
        }

        public Boolean CloseVideoSampleEvent()
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.StopVideoSampleEvent();
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[CloseVideoSampleEvent]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Fills the caller's AV_VIDEO_STREAM through the filter's GetMixVideoStream.
        /// </summary>
        public Boolean GetMergeVideoInfo(ref AV_VIDEO_STREAM objVideoInfo)
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.GetMixVideoStream(ref objVideoInfo);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetMergeVideoInfo]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// GraphId and SenderId both default to 0. The structure is ref in this signature but out
        /// in the native call, so its incoming contents are not read.
        /// </summary>
        public Boolean GetTransportInfo(ref STREAM_TRANSPORT_INFO_AP pTransportInfo, uint GraphId = 0, uint SenderId = 0)
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.GetTransportInfo(GraphId, SenderId, out pTransportInfo);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }


        /// <summary>
        /// Same shape as GetTransportInfo, but the data is read through GetFtlTransportInfo using
        /// the graph id.
        /// </summary>
        public Boolean GetTransportInfoFtl(ref STREAM_TRANSPORT_INFO_AP pTransportInfo, uint GraphId = 0, uint SenderId = 0)
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.GetFtlTransportInfo(GraphId, out  pTransportInfo);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// nWidth and nHeight are ref in this signature but out in the native call, so their
        /// incoming values are ignored.
        /// </summary>
        public Boolean GetResolution(ref int nWidth, ref int nHeight)
        {
            Boolean bRet = false;

            try
            {
                if (m_iFilterCtrl != null)
                {
                    m_iFilterCtrl.GetSourceResolution(out nWidth, out nHeight);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// The duration is read before the current position. If the duration call throws, the
        /// position call never runs and the method returns false.
        /// </summary>
        public Boolean GetMediaPosition(ref double dCurPos,ref double dDuration)
        {
           
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.GetDuration(out dDuration);
                    m_iGraphCtrl.GetCurrentPos(out dCurPos);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// The position is forwarded unchanged, in the same units that GetMediaPosition reports.
        /// </summary>
        public Boolean SetMediaPosition(double dCurPos)
        {

            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetCurrentPos(dCurPos);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Start and end positions go to SetClipVideoDuration in that order; this wrapper does not
        /// check that start comes before end.
        /// </summary>
        public Boolean SetCutVideoDuration(double dStartPos, double dEndPos)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetClipVideoDuration(dStartPos, dEndPos);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Uses locals so that bExport and dCurPos are written together, only after the native call
        /// returns. A nonzero export flag becomes true.
        /// </summary>
        public Boolean GetCutVideoExportStatus(ref bool bExport, ref double dCurPos)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    Int32 nExport = 0;
                    double dPos = 0.0;
                    m_iGraphCtrl.GetCutVideoExportStatus(out nExport, out dPos);
                    bExport = Convert.ToBoolean(nExport);
                    dCurPos = dPos;
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        public Boolean SetAudioCallbackVol(uint unAudioVol)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetAudioCallbackVol(unAudioVol);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// The bool is sent as 1 or 0; EnableOutputToRecordMixer below does the same for the record
        /// mixer.
        /// </summary>
        public Boolean EnableOutputToDesktopMixer(Boolean bEnable)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.EnableOutputToDesktopMixer(Convert.ToInt32(bEnable));
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        public Boolean EnableOutputToRecordMixer(Boolean bEnable)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.EnableOutputToRecordMixer(Convert.ToInt32(bEnable));
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// The delay value is forwarded unchanged; no range check is made here.
        /// </summary>
        public Boolean SetAudioDelayTime(uint nDelayTime)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetAudioDelayTime(nDelayTime);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// pnHdrSrc receives the raw native integer through out, without conversion to bool.
        /// </summary>
        public bool IsHdrSource(ref int pnHdrSrc)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.IsHdrSource(out pnHdrSrc);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetMirrorCommand]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// pnSupport receives the raw native integer through out, without conversion to bool.
        /// </summary>
        public bool CheckIsAc3DecodeSupport(ref int pnSupport)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.CheckIsAc3DecodeSupport(out pnSupport);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetMirrorCommand]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// The mirror command enum is forwarded unchanged to the graph.
        /// </summary>
        public Boolean SetMirrorCommand(AVER_MIRROR_COMMAND eCommand)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetMirrorCommand(eCommand);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetMirrorCommand]:{0}", ex);
            }

            return bRet;
        }

        public Boolean SetMirrorStatus(AVER_VIDEO_MIRROR_STATUS eStatus)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetMirrorStatus(eStatus);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetMirrorStatus]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Copies the four edges from InfoTracker.RECT into the native tagRECT one by one before
        /// handing it to the graph with the mirror status.
        /// </summary>
        public Boolean ClipVideoImage(InfoTracker.RECT rect, AVER_VIDEO_MIRROR_STATUS eStatus)
        {
            Boolean bRet = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    tagRECT clipRect;
                    clipRect.right = rect.Right;
                    clipRect.left = rect.Left;
                    clipRect.top = rect.Top;
                    clipRect.bottom = rect.Bottom;
                    m_iGraphCtrl.ClipVideoImage(clipRect, eStatus);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[ClipVideoImage]:{0}", ex);
            }
            return bRet;
        }

        /// <summary>
        /// status starts as AVER_DEFAULT_RAINBOW_FLASH_1x_PERIOD and is copied to eLedStatus after
        /// the try. The out parameter is therefore assigned on every path, and a null interface or
        /// an exception reports that default. Exceptions here are not logged.
        /// </summary>
        public Boolean GetDefaultLedStatus(out AVER_DEFAULT_LED_STATUS eLedStatus,AVER_LED_SETTING_TYPE type)
        {
            AVER_DEFAULT_LED_STATUS status = GraphManagerLib.AVER_DEFAULT_LED_STATUS.AVER_DEFAULT_RAINBOW_FLASH_1x_PERIOD;
            Boolean bRet = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetDefaultLedStatus(out status,type);
                    bRet = true;
                }
            }
            catch (Exception)
            {
            }
            eLedStatus = status;
            return bRet;
        }

        /// <summary>
        /// Exceptions are discarded without a log entry, so a false return is the only sign of
        /// failure.
        /// </summary>
        public Boolean SetDefaultLedStatus(AVER_DEFAULT_LED_STATUS eLedStatus, AVER_LED_SETTING_TYPE type)
        {
            Boolean bRet = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.SetDefaultLedStatus(eLedStatus,type);
                    bRet = true;
                }
            }
            catch (Exception)
            {
            }
           
            return bRet;
        }

        /// <summary>
        /// Same silent-failure shape as SetDefaultLedStatus, but sets the LED status used for AP
        /// load.
        /// </summary>
        public Boolean SetApLoadLedStatus(AVER_DEFAULT_LED_STATUS eLedStatus, AVER_LED_SETTING_TYPE type)
        {
            Boolean bRet = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.SetApLoadLedStatus(eLedStatus, type);
                    bRet = true;
                }
            }
            catch (Exception)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Parameters arrive as zoom, horizontal, vertical but are forwarded as horizontal,
        /// vertical, zoom. Example: (3, 10, -5) sends 10, -5, 3 to SetPtzParameters.
        /// </summary>
        public Boolean SetPtzParameter(int nZoomLevel, int nHorizontalLevel, int nVerticalLevel)
        {
            Boolean bRet = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.SetPtzParameters(nHorizontalLevel, nVerticalLevel, nZoomLevel);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[MovePtzCam] Error nZoomLevel: " + nZoomLevel + ", nHorizontalLevel: " + nHorizontalLevel + ", nHorizontalLevel: " + nVerticalLevel);
                CAVerDebug.Log("+:[ClipVideoImage]:{0}", ex);
            }
            return bRet;
        }

		/// <summary>
		/// The 64-bit sizes are narrowed with (int). In the default unchecked context a value such
		/// as 4294967296 wraps to 0 instead of failing. The size is logged only after the call
		/// succeeds.
		/// </summary>
		public Boolean SetNewVideoOverlayInfo(Int64 lNewWidth, Int64 lNewHeight)
        {
            Boolean bRet = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetNewVideoOverlayInfo((int)lNewWidth, (int)lNewHeight);
                    bRet = true;
                    CAVerDebug.Log("+:[SetNewVideoOverlayInfo]:Width = {0} Height = {1}",lNewWidth,lNewHeight);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetNewVideoOverlayInfo]:{0}", ex);
            }
            return bRet;
        }

        /// <summary>
        /// The bitrate level enum goes to the graph unchanged; GetDeviceVideoBitrate reads it back
        /// through an out parameter.
        /// </summary>
        public Boolean SetDeviceVideoBitrate(AV_VIDEO_BITRATE_LEVEL eBitrate)
        {
            Boolean bRet = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetBitrateLevel(eBitrate);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetDeviceVideoBitrate]:{0}", ex);
            }
            return bRet;
        }

        public Boolean GetDeviceVideoBitrate(ref AV_VIDEO_BITRATE_LEVEL eBitrate)
        {
            Boolean bRet = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.GetBitrateLevel(out eBitrate);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetDeviceVideoBitrate]:{0}", ex);
            }
            return bRet;
        }

		/// <summary>
		/// bDetected is set only on success, but the final log line prints it either way, so after
		/// a failure the log shows the caller's original value.
		/// </summary>
		public Boolean IsAudioInDetected(AV_AUDIO_DEVICE eType, ref Boolean bDetected)
        {
            Boolean bRet = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    int nDetected = 0;
                    m_iDeviceCtrl.IsAudioInDetected(eType, out nDetected);
                    bDetected = Convert.ToBoolean(nDetected);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[IsAudioInDetected]:{0}", ex);
            }
            CAVerDebug.Log("+:[IsAudioInDetected]:ret={0}, type={1}, detect={2}", bRet.ToString(), eType.ToString(), bDetected.ToString());
            return bRet;
        }

        /// <summary>
        /// The volume is forwarded unchanged for the chosen audio device type;
        /// GetDeviceAudioVolRange reports the native bounds.
        /// </summary>
        public Boolean SetDeviceAudioVol(AV_AUDIO_DEVICE eType, uint unVol)
        {
            Boolean bRet = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.SetDeviceAudioVol(eType, unVol);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetDeviceAudioVol]:{0}", ex);
            }
            return bRet;
        }

		public Boolean GetDeviceAudioVol(AV_AUDIO_DEVICE eType, ref uint unVol)
        {
            Boolean bRet = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetDeviceAudioVol(eType, out unVol);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetDeviceAudioVol]:{0}", ex);
            }
            return bRet;
        }

        /// <summary>
        /// The count is forwarded unchanged; GetUVCStandAloneCount reads it back through an out
        /// parameter.
        /// </summary>
        public Boolean SetUVCStandAloneCount(uint unCount)
        {
            Boolean bRet = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.SetUVCStandAloneCount(unCount);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetDeviceAudioVol]:{0}", ex);
            }
            return bRet;
        }

        public Boolean GetUVCStandAloneCount(ref uint unCount)
        {
            Boolean bRet = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetUVCStandAloneCount(out unCount);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetDeviceAudioVol]:{0}", ex);
            }
            return bRet;
        }

        /// <summary>
        /// Max comes before min in both the signature and the native call, and both ref values are
        /// passed as out.
        /// </summary>
        public Boolean GetDeviceAudioVolRange(AV_AUDIO_DEVICE eType, ref uint unMaxVol, ref uint unMinVol)
        {
            Boolean bRet = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetDeviceAudioVolRange(eType, out unMaxVol, out unMinVol);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetDeviceAudioVol]:{0}", ex);
            }
            return bRet;
        }

        /// <summary>
        /// Decodes both byte arrays with Encoding.Default and trims only leading and trailing NUL
        /// characters. If the firmware version is non-empty the result is "package;firmware",
        /// otherwise just the package string. Example: package bytes "1.2\0\0" and firmware bytes
        /// "3.4\0" give "1.2;3.4"; an all-NUL firmware array gives "1.2".
        /// </summary>
        public Boolean GetUVCFirmwareVersion(ref string strVersion)
        {
            Boolean bRes = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    AVER_UVC_DEVICE_INFO devInfo = new AVER_UVC_DEVICE_INFO();
                    m_iGraphCtrl.GetUVCFWVersion(out devInfo);

                    // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on
                    // .NET Core, so bytes above 0x7F can decode differently between runtimes.
                    string strPackageFirmwareVersion = Encoding.Default.GetString(devInfo.byPackageFWVersion).Trim('\0');
                    
                    string strFirmwareVersion = Encoding.Default.GetString(devInfo.byFWVersion).Trim('\0');

                    
                    if (!string.IsNullOrEmpty(strFirmwareVersion))
                    {
                        strVersion = string.Format("{0};{1}", strPackageFirmwareVersion, strFirmwareVersion);
                    }
                    else
                    {
                        strVersion = strPackageFirmwareVersion;
                    }
                    
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetUVCFirmwareVersion]:{0}", ex);
            }
            return bRes;
        }
        /// <summary>
        /// get serial number of the device.
        /// </summary>
        public Boolean GetSerialNumber(string strDisplayName,ref string strSerialNumber)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    // The display name goes in through the same structure that brings the result
                    // back by reference. Only bySerialNum is read afterwards, decoded and
                    // NUL-trimmed like the firmware strings.
                    AVER_UVC_DEVICE_INFO pBuf = new AVER_UVC_DEVICE_INFO();
                    pBuf.bstrDisplayName = strDisplayName;
                    m_iGraphCtrl.GetGC510SerialNumber(ref pBuf);
                    strSerialNumber = Encoding.Default.GetString(pBuf.bySerialNum).Trim('\0');
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetSerialNumber]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// The recording parameters go to the graph as is; false means no graph interface or an
        /// exception.
        /// </summary>
        public Boolean ChangeRecordingParam(REC_PARAM param)
        {
            Boolean bRes = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.ChangeRecordingParam(param);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRes;
        }



        /// <summary>
        /// nColorDepth is preset to 8, and the native value is copied only after a successful read,
        /// so the caller sees 8 whenever the interface is null or the call throws.
        /// </summary>
        public Boolean GetColorDepth(ref uint nColorDepth)
        {
            Boolean bRes = false;
            nColorDepth = 8;
            uint nDepth = 0;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetColorDepth(out nDepth);
                    nColorDepth = nDepth;
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRes;
        }

        /// <summary>
        /// Reads into a local first, so level changes only after the native call returns.
        /// </summary>
        public Boolean GetMacroVisionLevel(ref uint level)
        {
            Boolean bRes = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    UInt32 lvl = 0;
                    m_iDeviceCtrl.GetMacroVisionLevel(out lvl);
                    level = lvl;
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRes;
        }

        /// <summary>
        /// Reads into a local first, so temperature keeps the caller's value if the native call
        /// throws.
        /// </summary>
        public Boolean GetHwTemperature(ref int temperature)
        {
            Boolean bRes = false;             
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    int tempearute = 0;
                    m_iDeviceCtrl.GetHwTemperature(out tempearute);
                    temperature = tempearute;
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRes;
        }
       
        /// <summary>
        /// The bool reaches the graph as 1 or 0; GetHDCPMode reads it back, treating any nonzero
        /// value as enabled.
        /// </summary>
        public bool SetHDCPMode(bool bEnable)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    Int32 hdcpMode = System.Convert.ToInt32(bEnable);
                    m_iGraphCtrl.SetHDCPMode(hdcpMode);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }

            return bRet;
        }
        public bool GetHDCPMode(ref bool bEnable)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    Int32 hdcpMode = 0x00;
                    m_iGraphCtrl.GetHDCPMode(out hdcpMode);
                    bEnable = System.Convert.ToBoolean(hdcpMode);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRet;
        }


        /// <summary>
        /// Returns the native format value as a plain uint, with no interpretation here.
        /// </summary>
        public Boolean GetSupportVideoFormat(ref uint nFormat)
        {
            Boolean bRes = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetSupportVideoFormat(out nFormat);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRes;
        }

        /// <summary>
        /// Casts the uint straight to SOURCE_VIDEO_FORMAT with no range check, so a value that
        /// names no enum member is still forwarded. GetVideoFormat reverses the cast.
        /// </summary>
        public bool SetVideoFormat(uint nFormat)
        {
            Boolean bRes = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    SOURCE_VIDEO_FORMAT emFormat = (SOURCE_VIDEO_FORMAT)nFormat;
                    m_iDeviceCtrl.SetVideoFormat(emFormat);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRes;
        }

        /// <summary>
        /// The SOURCE_FORMAT_YUY2 start value is replaced by the out call. nFormat receives the
        /// numeric enum value only after success.
        /// </summary>
        public bool GetVideoFormat(ref uint nFormat)
        {
            Boolean bRes = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    SOURCE_VIDEO_FORMAT emFormat = (SOURCE_VIDEO_FORMAT)SOURCE_VIDEO_FORMAT.SOURCE_FORMAT_YUY2;
                    m_iDeviceCtrl.GetVideoFormat(out emFormat);
                    bRes = true;
                    nFormat = (uint)emFormat;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRes;
        }

        /// <summary>
        /// The bool reaches the graph as 1 or 0.
        /// </summary>
        public bool SetPtsBufferStatus(bool bEnable)
        {
            Boolean bRes = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    Int32 bFlag = System.Convert.ToInt32(bEnable);
                    m_iGraphCtrl.SetPtsBufferStatus(bFlag);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRes;
        }

        /// <summary>
        /// All seven ref arguments are passed as out, so their incoming values are ignored. bUpdown
        /// stays an int instead of being converted to bool.
        /// </summary>
        public bool GetVideoMergeInfo
            (ref uint nPixelFormat, ref uint nColorSpace, ref uint nWidth, ref uint nHeight, ref uint nStride, ref int bUpdown, ref uint nMaxMetadataLuminance)
        {
            Boolean bRes = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.GetVideoMergeInfo(out nPixelFormat, out nColorSpace, out nWidth, out nHeight, out nStride, out bUpdown,out nMaxMetadataLuminance);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }

            return bRes;
        }


        /// <summary>
        /// bEnable reaches the graph as 1 or 0, followed by the mode and the level.
        /// </summary>
        public bool SetFaceBeautyParam(bool bEnable, uint unMode, uint nLevel)
        {
            Boolean bRes = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetFaceBeautyParam(Convert.ToInt32 (bEnable), unMode, nLevel);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRes;
        }

        /// <summary>
        /// fFrameRate is ref in this signature but out in the native call, so its incoming value is
        /// not read.
        /// </summary>
        public bool GetDeviceFrameRate(ref float fFrameRate)
        {
            Boolean bRes = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.GetDeviceFrameRate(out fFrameRate);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRes;
        }
		
        /// <summary>
        /// The instance arrives as a long and is wrapped with new IntPtr(long), which throws
        /// OverflowException in a 32-bit process if the value does not fit. That case returns false
        /// with nPipInstance unchanged.
        /// </summary>
        public bool GetPipAudioMixrInstance(ref IntPtr nPipInstance)
        {
            Boolean bRes = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    long lMixrInstance = 0;
                    m_iGraphCtrl.GetAudioMixrInstance(out lMixrInstance);
                    nPipInstance = new IntPtr(lMixrInstance);
                    bRes = true;

                }

            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRes;

        }

        /// <summary>
        /// Registers nPipGraphInstance as the user value of the audio processor callback with a
        /// zero function pointer, through the same filter entry that SetAudioSampleCallback uses.
        /// </summary>
        public bool SetPipAudioMixrInstance(System.IntPtr nPipGraphInstance)
        {
            Boolean bRes = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    AV_CB_SETTING callback;
                    callback = new AV_CB_SETTING();
                    callback.lFunctionPointer = 0;
                    callback.lUserParam = (Int64)nPipGraphInstance;

                    m_iFilterCtrl.SetAudioProcessorCallback(callback);
                    bRes = true;

                }

            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetPipAudioMixrInstance]:{0}", ex);
            }
            return bRes;

        }

         /// <summary>
         /// objAudioData goes in and comes back by reference. A nonzero native flag sets
         /// bHasErrorDev to true, and both values are left alone when the graph interface is null.
         /// </summary>
         public Boolean GetErrorAudioDeviceInfo(ref AV_AUDIO_DATA objAudioData, ref bool bHasErrorDev)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    Int32 IsErrorDev = 0;
                    m_iGraphCtrl.GetErrorAudioDevice(ref objAudioData, out IsErrorDev);
                    bHasErrorDev = System.Convert.ToBoolean(IsErrorDev);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetMergeAudioInfo]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// bFixAudioPtsJump reaches the graph as 1 or 0, alongside the audio data.
        /// </summary>
        public Boolean SetMergeAudioInfo(AV_AUDIO_DATA objAudioData,Boolean bFixAudioPtsJump)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    Int32 nValue = Convert.ToInt32(bFixAudioPtsJump);
                    m_iGraphCtrl.SetMergeAudioInfo(objAudioData,nValue);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetMergeAudioInfo]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// The same AV_AUDIO_DATA type that SetMergeAudioInfo takes is passed here to
        /// RemoveMergeAudioInfo.
        /// </summary>
        public Boolean RemoveMergeAudioInfo(AV_AUDIO_DATA objAudioData)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.RemoveMergeAudioInfo(objAudioData);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[RemoveMergeAudioInfo]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// fFps is ref in this signature but out in the native call, so its incoming value is not
        /// read.
        /// </summary>
        public Boolean GetCallbackFrameRate(ref float fFps)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.GetCallbackFrameRate(out fFps);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetGraphCallbackFrameRate]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// A nonzero native answer becomes true; bSupport is left untouched on failure.
        /// </summary>
        public Boolean IsFunctionSupport(AVER_FUNCTION_SUPPORT eFuncType, ref Boolean bSupport)
        {
           
            Boolean bRet = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    Int32 nSupport = 0;
                    m_iDeviceCtrl.IsFunctionSupport(eFuncType, out nSupport);
                    bSupport = Convert.ToBoolean(nSupport);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRet;
        }

        /// <summary>
        /// Returns the width and height at nIndex through locals, so the caller's values change
        /// only on success. GetSupportResolutionCount below returns 0 on failure, which makes a
        /// loop over indices run zero times.
        /// </summary>
        public Boolean GetSupportResolution(uint nIndex, ref uint nWidth, ref uint nHeight)
        {
            Boolean bRet = false;
            uint unWidth = 0;
            uint unHeight = 0;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.GetSupportResolutionByIndex(nIndex, out unWidth, out unHeight);
                    nHeight = unHeight;
                    nWidth = unWidth;
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                CAVerDebug.Log("+:[GetSupportResolutionCounts]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Returns 0 both when the interface is null and when the call throws, which looks the same
        /// as a device reporting no resolutions.
        /// </summary>
        public uint GetSupportResolutionCount()
        {
            uint nCount = 0;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.GetSupportResolutionCount(out nCount);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetSupportResolutionCount]:{0}", ex);
            }

            return nCount;
        }

        /// <summary>
        /// Uses the same unchecked uint-to-SOURCE_VIDEO_FORMAT cast as SetVideoFormat, but sets the
        /// default format for resolution and frame-rate queries.
        /// </summary>
        public bool SetDefFmtForResolutionFps(uint nFormat)
        {
            Boolean bRes = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    SOURCE_VIDEO_FORMAT emFormat = (SOURCE_VIDEO_FORMAT)nFormat;
                    m_iDeviceCtrl.SetDefFmtForResolutionFps(emFormat);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRes;
        }

        /// <summary>
        /// Max comes before min in both the signature and the native call; both ref values are
        /// passed as out.
        /// </summary>
        public bool GetDefSupportFrameRateByRange (uint unWidth, uint unHeight, ref uint unMaxfps, ref uint unMinFps)
        {
            Boolean bRes = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetDefSupportFrameRateRange(unWidth, unHeight, out unMaxfps, out unMinFps );
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetSupportResolutionCount]:{0}", ex);
            }

            return bRes;
        }

        /// <summary>
        /// Counterpart of GetSupportResolutionCount that asks the device interface's
        /// GetDefSupportResolutionCount; it returns 0 on any failure.
        /// </summary>
        public uint GetProfileSupportResolutionCount()
        {
            uint nCount = 0;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetDefSupportResolutionCount(out nCount);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetSupportResolutionCount]:{0}", ex);
            }

            return nCount;
        }

        /// <summary>
        /// Works like GetSupportResolution by index, but reads from the device interface's default
        /// list; the caller's values change only on success.
        /// </summary>
        public Boolean GetProfileSupportResolution(uint nIndex, ref uint nWidth, ref uint nHeight)
        {
            Boolean bRet = false;
            uint unWidth = 0;
            uint unHeight = 0;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetDefSupportResolutionByIndex(nIndex, out unWidth, out unHeight);
                    nHeight = unHeight;
                    nWidth = unWidth;
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                CAVerDebug.Log("+:[GetSupportResolutionCounts]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Returns 0 when the device interface is null or the call throws.
        /// </summary>
        public uint GetProfileSupportFrameRateSize(uint nWidth, uint nHeight)
        {
            uint nCount = 0;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetDefSupportFrameRateSize (nWidth, nHeight, out nCount);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetSupportFrameRateCounts]:{0}", ex);
            }

            return nCount;
        }

        /// <summary>
        /// Pins arrayBuffer so the garbage collector cannot move it while native code writes
        /// through its address, then passes that address as an Int64. No length is passed, so the
        /// array must already be large enough for everything the native side writes. The finally
        /// block releases the pin even when the call throws, and the exception then reaches the
        /// outer catch.
        /// </summary>
        public Boolean GetProfileSupportFrameRate(uint nWidth, uint nHeight, byte[] arrayBuffer)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    GCHandle pinFrameRateArr = GCHandle.Alloc(arrayBuffer, GCHandleType.Pinned);
                    try
                    {
                        IntPtr framRateArr = pinFrameRateArr.AddrOfPinnedObject();

                        Int64 pFrameRate = (Int64)framRateArr;
                        m_iDeviceCtrl.GetDefSupportFrameRate(nWidth, nHeight,pFrameRate);
                        bRet = true;
                    }
                    finally
                    {
                        if (pinFrameRateArr.IsAllocated)
                            pinFrameRateArr.Free();
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetSupportFrameRate]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Returns 0 when the graph interface is null or the call throws.
        /// </summary>
        public UInt32 GetSupportResolutionSize()
        {
            uint nSize = 0;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.GetSupportResolutionSize(out nSize);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetSupportResolutionSize]:{0}", ex);
            }

            return nSize;
        }

        /// <summary>
        /// Uses the same pinning and release pattern as GetProfileSupportFrameRate, but the graph
        /// interface fills the array; again no length is passed.
        /// </summary>
        public Boolean GetSupportResolution(byte[] arrayBuffer)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {

                    GCHandle pinFrameRateArr = GCHandle.Alloc(arrayBuffer, GCHandleType.Pinned);
                    try
                    {
                        IntPtr framRateArr = pinFrameRateArr.AddrOfPinnedObject();

                        Int64 unResolutionBuffer = (Int64)framRateArr;
                        m_iGraphCtrl.GetSupportResolution(unResolutionBuffer);
                        bRet = true;
                    }
                    finally
                    {
                        if (pinFrameRateArr.IsAllocated)
                            pinFrameRateArr.Free();
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetSupportResolution]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// Returns 0 on a null graph interface or an exception, for the given width and height.
        /// </summary>
        public uint GetSupportFrameRateSize(uint nWidth, uint nHeight)
        {
            uint nSize = 0;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.GetSupportFrameRateSize(nWidth, nHeight, out nSize);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetSupportFrameRateCounts]:{0}", ex);
            }

            return nSize;
        }

        /// <summary>
        /// Pins the caller's array and passes its address as an Int64; the pin is released in
        /// finally. The array must be large enough for the native write, because no length is sent.
        /// </summary>
        public Boolean GetSupportFrameRate(uint nWidth, uint nHeight, byte[] arrayBuffer)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {


                    GCHandle pinFrameRateArr = GCHandle.Alloc(arrayBuffer, GCHandleType.Pinned);
                    try
                    {
                        IntPtr framRateArr = pinFrameRateArr.AddrOfPinnedObject();

                        Int64 unFrameRateBuffer = (Int64)framRateArr;
                        m_iGraphCtrl.GetSupportFrameRate(nWidth, nHeight, unFrameRateBuffer);
                        bRet = true;
                    }
                    finally
                    {
                        if (pinFrameRateArr.IsAllocated)
                            pinFrameRateArr.Free();
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetSupportFrameRate]:{0}", ex);
            }

            return bRet;
        }


        /// <summary>
        /// Returns nothing, so a failure appears only in the log and the caller cannot detect it.
        /// </summary>
        public void RefreshParameters()
        {
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.RefreshParameters();
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[RefreshParameters]:{0}", ex);
            }
        }

        /// <summary>
        /// Returns 0 on a null interface or an exception, which looks the same as a reported
        /// latency of 0.
        /// </summary>
        public uint GetCurrentDeviceLatency()
        {
            uint nLatency = 0;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.GetCurrentDeviceLatency(out nLatency);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetCurrentDeviceLatency]:{0}", ex);
            }

            return nLatency;
        }


        /// <summary>
        /// Returns true directly after the native call. A null interface or an exception falls
        /// through to false.
        /// </summary>
        public Boolean SetSyncDelayTime(uint nLatency)
        {
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetSyncDelayTime(nLatency);
                    return true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetSyncDelayTime]:{0}", ex);
            }
            return false;
        }

        /// <summary>
        /// The bool reaches the graph as 1 or 0; failure returns false the same way as
        /// SetSyncDelayTime.
        /// </summary>
        public Boolean SetEnableDxvaMode(bool bEnable)
        {
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.EnableDxvaMode(Convert.ToInt32(bEnable));
                    return true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetEnableDxvaMode]:{0}", ex);
            }
            return false;
        }

        /// <summary>
        /// Unlike IsFrameDropDuringRecord, failures here report false, meaning not full, so only
        /// the return value separates a failure from a real answer. Example: a native 1 gives true
        /// and a native 0 gives false.
        /// </summary>
        public bool IsDiskBufferFullWhenRecording(out bool bIsBufferFull)
        {
            bool bRet = false;
            bIsBufferFull = false;
            CAVerDebug.Log(" +");
            try
            {
                if (m_iGraphCtrl != null)
                {
                    int nIsBufferFull = -1;
                    m_iGraphCtrl.IsDiskBufferFullWhenRecording(out nIsBufferFull);
                    bIsBufferFull = Convert.ToBoolean(nIsBufferFull);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(" +:{0}", ex);
                bIsBufferFull = false;
            }
            CAVerDebug.Log(" - ");
            return bRet;
        }

        /// <summary>
        /// Returns AVER_HDMI_COLOR_RGB_LIMIT when the device interface is null or the call throws,
        /// so that value alone does not prove the device reported it.
        /// </summary>
        public AVER_HDMI_COLOR_INFO GetHdmiColorInfo()
        {
            AVER_HDMI_COLOR_INFO eColorInfo = GraphManagerLib.AVER_HDMI_COLOR_INFO.AVER_HDMI_COLOR_RGB_LIMIT;
            
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetHdmiColorInfo(out eColorInfo);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetHdmiColorInfo]:{0}", ex);
            }

            return eColorInfo;
        }

        /// <summary>
        /// bRet is set outside the null check, so this returns true when m_iDeviceCtrl is null and
        /// leaves strHostPath unchanged; only an exception yields false.
        /// </summary>
        public Boolean GetWebcamHostPath(ref string strHostPath)
        {
            Boolean bRet = false;

            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetDeviceHostPath(out strHostPath);
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[ChangeAudioCaptureGraphAudioDevice]:{0}", ex);
            }
            return bRet;
        }

        /// <summary>
        /// As in GetWebcamHostPath, true is returned even when m_iGraphCtrl is null; only an
        /// exception from ChangeAudioDevice makes it false.
        /// </summary>
        public Boolean ChangeAudioCaptureGraphAudioDevice(string strAudioDevice)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.ChangeAudioDevice(strAudioDevice);
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[ChangeAudioCaptureGraphAudioDevice]:{0}", ex);
            }
            return bRet;
        }

        /// <summary>
        /// Returns true whenever no exception occurs, including when m_iGraphCtrl is null and
        /// nothing was rerun.
        /// </summary>
        public bool ReRunSubAudioPreviewGraph()
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.ReRunSubAudioPreviewGraph();
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[ReRunSubAudioPreviewGraph]:{0}", ex);
            }
            return bRet;
        }

        /// <summary>
        /// bStop reaches the graph as 1 or 0. Like the two methods above, this returns true even
        /// when m_iGraphCtrl is null.
        /// </summary>
        public bool StopVideoRenderPresent(bool bStop)
        {
            Boolean bRet = false;

            try
            {
                if (m_iGraphCtrl != null)
                {
                    Int32 nStop = Convert.ToInt32(bStop);
                    m_iGraphCtrl.StopVideoRenderPresent(nStop);
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[StopVideoRenderPresent]:{0}", ex);
            }
            return bRet;
        }

        #region 4K HDR

        /// <summary>
        /// The luminance value is forwarded unchanged; GetHdrToSdrMaxLuminance reads it back.
        /// </summary>
        public bool SetHdrToSdrMaxLuminance(uint nLuminance)
        {
            Boolean bRes = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetHdrToSdrMaxLuminance(nLuminance);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetHdrToSdrMaxLuminance]:{0}", ex);
            }

            return bRes;
        }
        /// <summary>
        /// nLuminance is preset to 3000 and then passed as out, so a null graph interface leaves
        /// 3000 and returns false.
        /// </summary>
        public bool GetHdrToSdrMaxLuminance(ref uint nLuminance)
        {
            Boolean bRes = false;
            nLuminance = 3000;
            try
            {
                if (m_iGraphCtrl != null)
                {

                    m_iGraphCtrl.GetHdrToSdrMaxLuminance(out nLuminance);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetHdrToSdrMaxLuminance]:{0}", ex);
            }

            return bRes;
        }
        /// <summary>
        /// Device-level counterpart of SetHdrToSdrMaxLuminance that forwards the value through
        /// SetDeviceHdrToSdrMaxLuminance.
        /// </summary>
        public bool SetDeviceHdrToSdrMaxLuminance(uint nLuminance)
        {
            Boolean bRes = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.SetDeviceHdrToSdrMaxLuminance(nLuminance);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetDeviceHdrToSdrMaxLuminance]:{0}", ex);
            }

            return bRes;
        }

        /// <summary>
        /// All three ref values are passed as out, so their incoming values are ignored.
        /// </summary>
        public bool GetDeviceGraphParameter(ref uint unWidth, ref uint unHeight, ref uint unFps)
        {
            Boolean bRes = false;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.GetDeviceGraphParameter(out unWidth, out  unHeight, out  unFps);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetDeviceGraphParameter]:{0}", ex);
            }

            return bRes;
        }
        #region This function may not support.
        /// <summary>
        /// Uses the same 3000 preset as GetHdrToSdrMaxLuminance but reads through the device-level
        /// getter; a null graph interface leaves 3000 and returns false.
        /// </summary>
        public bool GetDeviceHdrToSdrMaxLuminance(ref uint nLuminance)
        {
            Boolean bRes = false;
            nLuminance = 3000;
            try
            {
                if (m_iGraphCtrl != null)
                {
                    m_iGraphCtrl.GetDeviceHdrToSdrMaxLuminance(out nLuminance);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[GetDeviceHdrToSdrMaxLuminance]:{0}", ex);
            }

            return bRes;
        }
        #endregion
        #region For GC311/GC510

        /// <summary>
        /// Red, green, blue and speed are forwarded in that order with no range check here.
        /// </summary>
        public bool SetLedColorSpeed(int nRed, int nGreen, int nBlue, int nSpeed)
        {
            Boolean bRes = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.SetLedColorSpeed(nRed, nGreen, nBlue, nSpeed);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[SetLedColorSpeed]:{0}", ex);
            }

            return bRes;
        }

        /// <summary>
        /// All four ref values are passed as out, so their incoming values are ignored.
        /// </summary>
        public bool GetLedColorSpeed(ref int nRed, ref int nGreen, ref int nBlue, ref int nSpeed)
        {
            Boolean bRes = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetLedColorSpeed(out nRed, out nGreen, out nBlue, out nSpeed);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[GetLedColorSpeed]:{0}", ex);
            }

            return bRes;
        }

        /// <summary>
        /// The first four values form the AP set and the last four the driver set, each as red,
        /// green, blue, speed, and they are forwarded in that order.
        /// </summary>
        public bool SetApDriverLoadLedColorSpeed(int nApRed, int nApGreen, int nApBlue, int nApSpeed, int nDriverRed, int nDriverGreen, int nDriverBlue, int nDriverSpeed)
        {
            Boolean bRes = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.SetApDriverLoadLedColorSpeed(nApRed, nApGreen, nApBlue, nApSpeed,
                        nDriverRed, nDriverGreen, nDriverBlue, nDriverSpeed);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[SetApDriverLoadLedColorSpeed]:{0}", ex);
            }

            return bRes;
        }

        /// <summary>
        /// The eight ref values are passed as out in the same AP-then-driver order, so their
        /// incoming values are ignored.
        /// </summary>
        public bool GetApDriverLoadLedColorSpeed(ref int nApRed, ref int nApGreen, ref int nApBlue, ref int nApSpeed, ref int nDriverRed, ref int nDriverGreen, ref int nDriverBlue, ref int nDriverSpeed)
        {
            Boolean bRes = false;
            try
            {
                if (m_iDeviceCtrl != null)
                {
                    m_iDeviceCtrl.GetApDriverLoadLedColorSpeed(out nApRed, out nApGreen, out nApBlue, out nApSpeed,
                        out nDriverRed, out nDriverGreen, out nDriverBlue, out nDriverSpeed);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[GetApDriverLoadLedColorSpeed]:{0}", ex);
            }

            return bRes;
        }
        #endregion
        #endregion
    }
}
