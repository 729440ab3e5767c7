/*
 * Models one capture device's life as a state object: an abstract base holds the device's identity
 * record and the graph controls it works through, which are either a sink/source pair or one
 * single control. The constructor chosen decides which of the two control sets is filled. The base
 * also carries shared helpers: reading sink parameters into a source parameter block, finding a
 * capture process among the sink's sources, checking free disk space before a graph runs, and
 * starting or stopping MP3 recording through the controller singleton. The blank state only
 * initialises to a stopped action and, on uninit, closes whichever graphs it holds.
 */
using Controllayer.CapDevice;
using Controllayer.ComInterop;
using GraphManagerLib;
using System;
using System.IO;
using InfoTracker;

namespace Controllayer.CapDevice.State
{
    /// <summary>
    /// Subclasses supply InitState, UninitState and the three capture-specific init methods; the
    /// remaining members work on the fields below and are shared by all states.
    /// </summary>
    internal abstract class CDeviceState
    {
        protected object m_objProfile = null;
        protected Controllayer.StateParam.DeviceAction m_eAction;
        protected DeviceState m_eState = DeviceState.BLANK_STATE;

        /// <summary>
        /// Starts as an empty record so the name properties never read a null reference, even when
        /// a constructor skips the copy.
        /// </summary>
        protected AVER_DEVICE_INFO m_objDeviceInfo = new AVER_DEVICE_INFO();
        protected CSinkMaster m_objSinkCtrl;
        protected CSourceMaster m_objSrcCtrl;
        protected CSingleMaster m_objSingleCtrl;
        protected uint m_unStatePipeID;
        protected bool m_bIsRecordMP3;
        protected bool m_bPrcsNotFind;

        /// <summary>
        /// When the display name is null or empty, nothing is stored: the device info keeps its
        /// empty default and both controls stay null, so later calls that check the controls return
        /// false early.
        /// </summary>
        public CDeviceState(AVER_DEVICE_INFO objDeviceInfo, CSinkMaster objSinkCtrl, CSourceMaster objSrcCtrl)
        {
            CAVerDebug.Log("+");
            if (!string.IsNullOrEmpty(objDeviceInfo.strDisplayName))
            {
                m_objDeviceInfo = objDeviceInfo;

                m_objSinkCtrl = objSinkCtrl;
                m_objSrcCtrl = objSrcCtrl;
            }
            CAVerDebug.Log("-");
        }

        /// <summary>
        /// Same empty-name rule as the sink/source constructor; this one fills only the single
        /// control, so the sink and source controls stay null.
        /// </summary>
        public CDeviceState(AVER_DEVICE_INFO objDeviceInfo, CSingleMaster objSingleCtrl)
        {
            CAVerDebug.Log("+");
            if (!string.IsNullOrEmpty(objDeviceInfo.strDisplayName))
            {
                m_objDeviceInfo = objDeviceInfo;
                m_objSingleCtrl = objSingleCtrl;
            }
            CAVerDebug.Log("-");
        }

        public virtual string ClassName()
        {
            return "CDeviceState";
        }

        public abstract bool InitState(object objParam, uint unPipeID, ref long rlErrCode, uint unRunGraphDelayTime = 0);
        public abstract bool UninitState(object obj = null);

        public bool PrcsNotFind { get { return m_bPrcsNotFind; } }
        public bool RecordMP3
        {
            get { return m_bIsRecordMP3; }
            set { m_bIsRecordMP3 = value; }
        }
        /// <summary>
        /// Write-only: the stored pipe id is never read back through this class.
        /// </summary>
        public uint PipeID
        {
            set { m_unStatePipeID = value; }
        }

        public string DisplayName
        {
            get { return m_objDeviceInfo.strDisplayName; }
        }

        public string DeviceName
        {
            get { return m_objDeviceInfo.strDeviceName; }
        }

        public string PnpID
        {
            get { return m_objDeviceInfo.strPnpID; }
        }

        public string DriverName
        {
            get { return m_objDeviceInfo.strDriverName; }
        }

        public uint HWInfo
        {
            get { return m_objDeviceInfo.unHWInfo; }
        }

        public CSinkMaster PipeSinkCtrl
        {
            get { return m_objSinkCtrl; }
            set { m_objSinkCtrl = value; }   
        }

        public CSourceMaster PipeSourceCtrl
        {
            get { return m_objSrcCtrl; }
            set { m_objSrcCtrl = value; }
        }

        public CSingleMaster PipeSingleCtrl
        {
            get { return m_objSingleCtrl; }
            set { m_objSingleCtrl = value; }
        }

        public virtual object Profile
        {
            get { return m_objProfile; }
        }

        public virtual DeviceState State
        {
            get { return m_eState; }
            set { m_eState = value; }
        }

        public virtual Controllayer.StateParam.DeviceAction GetAction
        {
            get { return m_eAction; }
        }

        /// <summary>
        /// Two reads go to the same parameter struct, one selector each; the first read's
        /// ulColorVer becomes the colour formula and the second read's VideoInfo supplies
        /// progressive flag, height and width. A failed read is only logged and the fill goes on
        /// with whatever the struct holds, so true comes back whenever the sink control exists.
        /// </summary>
        public virtual bool SetSourceParam(ref SOURCE_PARAM objSourceParam)
        {
            bool bIsOk = false;

            if (m_objSinkCtrl == null)
            {
                CAVerDebug.Log("SinkGraph is Fail(Null).");
                return bIsOk;
            }

            AVSinkManagerParam objAVSinkManagerParam = new AVSinkManagerParam();
            bIsOk = m_objSinkCtrl.GetSinkManagerParam(256u, ref objAVSinkManagerParam);
            if (!bIsOk)
            {
                CAVerDebug.Log("Get ColorVersion is Fail.");
            }
            // Read the conversion now, because the next call reuses objAVSinkManagerParam and may
            // overwrite it.
            Controllayer.GraphManagerParam.COLOR_CONVERSION eConversion = (Controllayer.GraphManagerParam.COLOR_CONVERSION)objAVSinkManagerParam.ulColorVer;

            bIsOk = m_objSinkCtrl.GetSinkManagerParam(512u, ref objAVSinkManagerParam);
            if (!bIsOk)
            {
                CAVerDebug.Log("Get VIdeoInfo is Fail.");
            }
            GraphManagerLib.AV_VIDEO_INFO objVideoInfo =objAVSinkManagerParam.VideoInfo;

            objSourceParam.lColorFormula = (int)eConversion;
            objSourceParam.bIsProgressive = objVideoInfo.bProgressive;
            objSourceParam.lHeight = objVideoInfo.lHeight;
            objSourceParam.lWidth = objVideoInfo.lWidth;
            // The wave-effect flag is always set, stored as 1.
            objSourceParam.bConnectWaveEffect = Convert.ToInt32(true);

            return true;
        }

        //==============================Action================================//

        public bool CheckScreenCaptureProcInfo(AVM_DTVCAP_PRCSINFO objPrcsInfo)
        {
            bool bIsOk = false;

            if (m_objSinkCtrl == null)
            {
                CAVerDebug.Log("SinkCtrlGraph is Fail(Null).");
                return bIsOk;
            }

            uint unCount = 0;
            // The call's result is not checked; unCount starts at 0, so if the call leaves it
            // unchanged the loop does not run and the process counts as not found.
            bIsOk = m_objSinkCtrl.GetCapSourceListLen(ref unCount);
            bool bIsFindPrcsInfo = false;
            for (uint i = 0; i < unCount; i++)
            {
                AVM_DTVCAP_PRCSINFO objPrcsInfoTemp = new AVM_DTVCAP_PRCSINFO();
                bIsOk = m_objSinkCtrl.GetCapSourceByIndex(i, ref objPrcsInfoTemp);

                // A source that can't be read is skipped, not treated as a failure.
                if (bIsOk)
                {
                    if (objPrcsInfoTemp.bstrName == objPrcsInfo.bstrName &&
                        objPrcsInfoTemp.lpWindow == objPrcsInfo.lpWindow &&
                        objPrcsInfoTemp.dwProcessType == objPrcsInfo.dwProcessType)
                    {
                        bIsFindPrcsInfo = true;
                        break;
                    }
                }
            }

            if (!bIsFindPrcsInfo)
            {
                m_bPrcsNotFind = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The base does nothing but log, and returns false; states that accept actions override
        /// it.
        /// </summary>
        public virtual bool ChangeAction(Controllayer.StateParam.DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
        {
            bool bIsOk = false;
            CAVerDebug.Log("+ DeviceAction={0}", eAction);

            CAVerDebug.Log("-");
            return bIsOk;
        }

        /// <summary>
        /// The base version reports no drop and returns false.
        /// </summary>
        public virtual bool CheckMultiStreamFrameState(int nGraphID, out bool bIsDrop)
        {
            bool bIsOk = false;
            CAVerDebug.Log("+ DeviceAction={0}");
            bIsDrop = false;
            CAVerDebug.Log("-");
            return bIsOk;
        }
        /// <summary>
        /// Resolves the save folder from the registry, reduces it to its drive root (falling back
        /// to the folder itself when no root is found or the call throws), then asks for free space
        /// there. For example 1,073,741,824 free bytes shifted right twice by 10 gives 1024 MB,
        /// which passes; 400 MB fails.
        /// </summary>
        protected bool CheckFreeSpaceCanRunGraph()
        {
            bool bIsOk = false;
            string strSaveFolder = ControllayerHelp.GetRegistySaveFolder();
            if (string.IsNullOrEmpty(strSaveFolder))
            {
                CAVerDebug.Log("GetRegistSaveFolder is fail.");
                return bIsOk;
            }
            ulong unFreeSpace = 0, unTotal = 0, unTotalFree = 0;
            string strSavePath = strSaveFolder;
            try
            {
                strSavePath = System.IO.Path.GetPathRoot(strSaveFolder);
                if (string.IsNullOrEmpty(strSavePath))
                {
                    strSavePath = strSaveFolder;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex.Message);
            }
            
            // Any failure here, or an empty save folder above, returns false, so a graph is not
            // run when the space is unknown.
            bIsOk = CPlusHelp.GetDiskFreeSpaceEx(strSavePath, ref unFreeSpace, ref unTotal, ref unTotalFree);
            if (!bIsOk)
            {
                CAVerDebug.Log("ApplicationPath is fail.not access.");
                return bIsOk;
            }
            ulong unAvailableFreeSpace = unTotalFree;
            ulong unAvailableFreeSpaceMB = ((unAvailableFreeSpace >> 10) >> 10);
            // above 500MB , can start record.
            ulong unMin100MB = 500;
            if (unAvailableFreeSpaceMB >= unMin100MB)
            {
                bIsOk = true;
            }
            else
            {
                bIsOk = false;
            }
            return bIsOk;
        }

        /// <summary>
        /// Sends the start or the stop MP3 command with the same parameter object, which may be
        /// null, and returns the controller's result.
        /// </summary>
        protected bool StartOrStopMP3Graph(bool bIsStart, REC_MP3_PARAM objMP3Param = null)
        {
            bool bIsOk = false;
            if (bIsStart)
            {
                bIsOk = CControllayer.Singleton.SetCommand(CTRL_CMD.COMMAND_START_MP3_RECORD, objMP3Param);
            }
            else
            {
                bIsOk = CControllayer.Singleton.SetCommand(CTRL_CMD.COMMAND_STOP_MP3_RECORD, objMP3Param);
            }
            return bIsOk;
        }

        public abstract bool InitScreenCaptureState(object objParam, uint unPipeID, ref long rlErrCode);
        public abstract bool InitHwCaptureState(object objParam, uint unPipeID, ref long rlErrCode);
        public abstract bool InitPIPCaptureState(object objParam, uint unPipeID, ref long rlErrCode);
    }

    /// <summary>
    /// The idle state: it holds the device's controls but runs no graph, and refuses all three
    /// capture-specific init calls.
    /// </summary>
    internal class CDStateBlank : CDeviceState
    {
        public CDStateBlank(AVER_DEVICE_INFO objDeviceInfo, CSinkMaster objSinkCtrl, CSourceMaster objSrcCtrl)
            : base(objDeviceInfo, objSinkCtrl, objSrcCtrl)
        {
            CAVerDebug.Log("+");
            CAVerDebug.Log("-");
        }

        public CDStateBlank(AVER_DEVICE_INFO objDeviceInfo, CSingleMaster objSingleCtrl)
            : base(objDeviceInfo, objSingleCtrl)
        {
            CAVerDebug.Log("+");
            CAVerDebug.Log("-");
        }

        public override string ClassName()
        {
            return "CDStateBlank";
        }

        /// <summary>
        /// Only the display name is checked; objParam, unPipeID and the delay are ignored. An empty
        /// name, as left by a skipped constructor copy, returns false and leaves the state, action
        /// and error code untouched.
        /// </summary>
        public override bool InitState(object objParam, uint unPipeID, ref long rlErrCode, uint unRunGraphDelayTime = 0)
        {
            bool bIsOk = true;

            if (string.IsNullOrEmpty(DisplayName))
            {
                CAVerDebug.Log("DisplayName is Fail and NULL.");
                return false;
            }

            m_eState = DeviceState.BLANK_STATE;
            m_eAction = Controllayer.StateParam.DeviceAction.STOP;
            rlErrCode = (long)COMMAND_ERR.COM_ERR_NOERROR;
            return bIsOk;
        }

        public override bool InitPIPCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            return false;
        }
        public override bool InitScreenCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            return false;
        }


        public override bool InitHwCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            return false;
        }

        /// <summary>
        /// Closes every control that is set, so it serves both constructor forms; it returns true
        /// whether or not anything was closed.
        /// </summary>
        public override bool UninitState(object obj = null)
        {
            bool bIsOk = true;

            if (m_objSinkCtrl != null)
            {
                m_objSinkCtrl.CloseGraph();
            }

            if (m_objSrcCtrl != null)
            {
                m_objSrcCtrl.CloseGraph();
            }

            CAVerDebug.Log("[BU113][UniitStae] DStateBlank CloseGraph +");

            if (m_objSingleCtrl != null)
            {
                m_objSingleCtrl.CloseGraph();
            }

            return bIsOk;
        }
    }
}
