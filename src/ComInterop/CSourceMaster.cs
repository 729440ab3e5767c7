/*
 * Wraps one COM source-graph object behind methods that return a bool and log exceptions instead
 * of throwing. CoCreateInstance creates a single SourceControl object and keeps it through two
 * interfaces: m_iSourceGraph serves graph lifecycle, recording, audio, snapshot and window calls,
 * and m_iSourceManager serves capture, pipe ID, parameter, power and COPP calls. Most methods
 * return false without making a call when the interface they need is null. InitExportGraph adds a
 * second backend, m_objSrcGraphCtrl, and while it is set the MP4 progress, start, close, node and
 * state methods use it in place of m_iSourceGraph. On that path, GraphManagerLib structures are
 * first converted into their RECentralServiceLib counterparts.
 */
using GraphManagerLib;
using InfoTracker;
using System;
namespace Controllayer.ComInterop {
    /// <summary>
    /// ISourceGraph處理函式
    /// </summary>
    public sealed class CSourceMaster
{
      /// <summary>
      /// Refers to the same COM object as m_iSourceGraph, obtained by a cast in CoCreateInstance.
      /// InitSampleGraph never sets it, so if only InitSampleGraph has run, every manager-based
      /// method returns false.
      /// </summary>
      protected GraphManagerLib.ISourceManager m_iSourceManager = null;
      protected GraphManagerLib.ISourceGraph m_iSourceGraph = null;
      /// <summary>
      /// Set only by the uint constructor.
      /// </summary>
      protected uint m_unHWInfo = 0;
      /// <summary>
      /// Alternative recording backend. InitExportGraph creates it lazily and UnInitExportGraph
      /// clears it. While it is non-null it takes priority over m_iSourceGraph in
      /// GetSbeRecordProgress, StartSbeMp4Record, CloseSbeMp4RecordGraph, InsertSbeMp4RecordNode
      /// and IsMp4Recording.
      /// </summary>
      protected CAVerREC_SrcGraphCtrl m_objSrcGraphCtrl;

      /// <summary>
      /// Chains to the parameterless constructor, then stores the hardware value. No COM object
      /// exists until CoCreateInstance or InitSampleGraph runs.
      /// </summary>
      public CSourceMaster(uint unHwInfo)
        : this()
      {
        this.m_unHWInfo = unHwInfo;
      }

      public CSourceMaster()
      {
      }

      /// <summary>
      /// Must succeed before any graph or manager method can do work. It returns true only when
      /// both interface fields end up set. Calling it again replaces the earlier references with a
      /// new COM object.
      /// </summary>
      public bool CoCreateInstance()
      {
        bool result = false;
        try
        {

          // The as cast yields null rather than throwing when the object lacks ISourceGraph, which
          // is why the null check follows.
          m_iSourceGraph = new SourceControl() as ISourceGraph; // CoCreateInstance
          if (m_iSourceGraph == null)
          {
            CAVerDebug.Log("Create Interface ISourceGraph is Fail.");
            return result;
          }

          // On a non-null object, this direct cast either succeeds or throws InvalidCastException
          // into the catch below. In that case m_iSourceGraph stays assigned, so graph methods
          // still reach the object even though this method returns false.
          m_iSourceManager = (ISourceManager)m_iSourceGraph;
          if (m_iSourceManager == null)
          {
            CAVerDebug.Log("Create Interface ISourceManager is Fail.");
            return result;
          }

          result = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[CoCreateInstance]:{0}", exception);
          result = false;
        }
        return result;
      }

      /// <summary>
      /// Calls UnInitialize on the graph but leaves both interface fields assigned, so later calls
      /// still reach the same COM object instead of returning false.
      /// </summary>
      public void Uninitialize()
      {
        if (m_iSourceGraph != null)
          m_iSourceGraph.UnInitialize();
      }

      /// <summary>
      /// The native pointer goes to the graph as a long. Converting IntPtr to long keeps the full
      /// pointer width in both 32-bit and 64-bit processes.
      /// </summary>
      public bool SetSourceGraphInstance(IntPtr pSourceGraph)
      {
        if (m_iSourceGraph == null) return false;
        bool bResult = false;

        try
        {
          m_iSourceGraph.SetSbeSourceGraphInstance((long)pSourceGraph);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[CreateGraph]:{0}", exception);
          bResult = false;
        }
        return bResult;
      }
      /// <summary>
      /// 開啟Source Graph預覽
      /// </summary>
      public bool CreateGraph(Controllayer.GraphManagerParam.AVGraphMode eGraphMode, GraphManagerLib.SOURCE_PARAM SourceParam, ref long rlErrCode)
      {
        // The enum is passed as its int value. On success rlErrCode is reset to 0; on failure it
        // receives the exception's HResult, so callers can read the COM error code. If
        // m_iSourceGraph is null, the method returns false and rlErrCode keeps whatever value the
        // caller passed in.
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.CreateGraph((int)eGraphMode, SourceParam);
          bResult = true;
          rlErrCode = 0;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[CreateGraph]:{0}", exception);
          rlErrCode = exception.HResult;
        }
        return bResult;
      }
      /// <summary>
      /// 關閉Source Graph預覽
      /// </summary>
      public bool CloseGraph()
      {
        // Failures are only logged; the caller sees false and gets no error code.
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.CloseGraph();
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[CloseGraph]:{0}", exception);
        }
        return bResult;
      }
      /// <summary>
      /// Source Graph執行
      /// </summary>
      public bool RunGraph(ref long rlErrCode)
      {
        // Unlike CreateGraph, rlErrCode is written only on failure. After a successful run it
        // still holds whatever value the caller passed in, so callers should test the bool first.
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.RunGraph();
          bResult = true;
        }
        catch (Exception exception)
        {
          rlErrCode = exception.HResult;
          InfoTracker.CAVerDebug.Log("+:[RunGraph]:{0}", exception);
        }
        return bResult;
      }
      /// <summary>
      /// Source Graph停止
      /// </summary>
      public bool StopGraph()
      {
        // Stops the graph without closing it. Failures are logged and reported as false.
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.StopGraph();
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[StopGraph]:{0}", exception);
        }
        return bResult;
      }
      /// <summary>
      /// 取消監聽端的錯誤訊息消息
      /// </summary>
      public bool CancelCompleteEventHandle(bool bIsRecordMP4)
      {
        // The COM method takes an int, so the bool is sent as 1 for true and 0 for false.
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.CancelCompleteEventHandle(Convert.ToInt32(bIsRecordMP4));
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+{0}", exception);
        }
        return bResult;
      }
      /// <summary>
      /// 當有錯誤訊息發生時把那個錯誤訊息(nEvent)和錯誤訊息參數1(nwParam)和錯誤訊息參數2(nlParam)傳給監聽端
      /// </summary>
      public bool GetGraphEvent(bool bMP4Recording, ref int nEvent, ref int nwParam, ref int nlParam)
      {
        // The three event values come from the COM call's out parameters. When false is returned,
        // the caller should ignore them.
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.GetGraphEvent(Convert.ToInt32(bMP4Recording), out nEvent, out nwParam, out nlParam);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// Creates the control object on first use and returns the result of its CoCreateInstance. On
      /// later calls it retries creation only if IsCreateInstance reports no instance. Example: if
      /// the first call fails, the object is still kept, so the second call takes the retry branch
      /// instead of constructing a new object.
      /// </summary>
      public bool InitExportGraph()
      {
        if (m_objSrcGraphCtrl == null)
        {
          m_objSrcGraphCtrl = new CAVerREC_SrcGraphCtrl();
          return m_objSrcGraphCtrl.CoCreateInstance();
        }
        return (m_objSrcGraphCtrl.IsCreateInstance) ? true : m_objSrcGraphCtrl.CoCreateInstance();
      }

      /// <summary>
      /// Only drops the reference and calls nothing on the object. Afterwards the MP4 methods fall
      /// back to m_iSourceGraph, and GetGraphState returns false.
      /// </summary>
      public void UnInitExportGraph()
      {
        if (m_objSrcGraphCtrl != null)
        {
          m_objSrcGraphCtrl = null;
        }
      }

      /// <summary>
      /// Depends only on the control object; m_iSourceGraph is never consulted here. The assignment
      /// inside the if both stores the result and tests it, so nState changes only when the query
      /// succeeds.
      /// </summary>
      public bool GetGraphState(ref int nState)
      {
        bool bResult = false;

        if (m_objSrcGraphCtrl == null)
          return bResult;

        // UNKNOWN is the starting value passed by ref. If the query fails, nState is not updated,
        // because the if guard skips the assignment.
        RECentralServiceLib.SBE_RECORDING_STATE objState = RECentralServiceLib.SBE_RECORDING_STATE.UNKNOWN;

        if (bResult = m_objSrcGraphCtrl.GetGraphState(ref objState))
          nState = (int)objState;

        return bResult;
      }

      /// <summary>
      /// The control object wins when present, and its return value is passed back unchanged. The
      /// COM path is used only when the control object is null.
      /// </summary>
      public bool GetSbeRecordProgress(ref uint unNowProgress)
      {
        bool bResult = false;

        if (m_iSourceGraph == null && m_objSrcGraphCtrl == null)
          return bResult;

        try
        {
          if (m_objSrcGraphCtrl != null)
            return m_objSrcGraphCtrl.GetSbeRecordProgress(ref unNowProgress);

          if (m_iSourceGraph != null)
          {
            m_iSourceGraph.GetSbeRecordProgress(out unNowProgress);
            bResult = true;
          }
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// On the control path, the structure is converted into a RECentralServiceLib
      /// SBE_MP4REC_PARAM through a boxed object and then unboxed by cast. If the conversion fails,
      /// no recording starts and false is returned. On the COM path, the window handle is passed
      /// together with WM_TIMESHIFT_MP4RECORD as the message the graph should use.
      /// </summary>
      public bool StartSbeMp4Record(string strDeviceName, GraphManagerLib.SBE_MP4REC_PARAM mp4RecInfo, int lhwnd)
      {
        bool bResult = false;

        if (m_iSourceGraph == null && m_objSrcGraphCtrl == null)
          return bResult;

        try
        {
          if (m_objSrcGraphCtrl != null)
          {
            // Declared as object because the converter takes it by ref object. It is replaced by
            // the converted value, which the cast below unboxes.
            object obj_Service2Graph_mp4RecInfo = new RECentralServiceLib.SBE_MP4REC_PARAM();

            bResult = ControllayerHelp.Graph2ServiceConverter(mp4RecInfo, ref obj_Service2Graph_mp4RecInfo);

            if (bResult)
              return m_objSrcGraphCtrl.StartSbeMp4Record(strDeviceName, (RECentralServiceLib.SBE_MP4REC_PARAM)obj_Service2Graph_mp4RecInfo, lhwnd);
          }
          else if (m_iSourceGraph != null)
          {
            m_iSourceGraph.StartSbeMp4Record(strDeviceName, mp4RecInfo, lhwnd, (int)ControllayerConstance.WM_TIMESHIFT_MP4RECORD);
            bResult = true;
          }


        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[StartSbeMp4Record]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// Uses only m_iSourceGraph; unlike the start call, it never goes through the control object,
      /// even when one exists. bStopNow is sent as 1 or 0.
      /// </summary>
      public bool StopSbeMp4Record(long lStopTime, bool bStopNow)
      {
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.StopSbeMp4Record(lStopTime, Convert.ToInt32(bStopNow), 0);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[StopSbeMp4Record]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// When the control object exists, its result is returned and nMode is ignored. On the COM
      /// path, nMode picks the flag. Example: nMode -1 makes two calls, first with 0 and then with
      /// 1; nMode 0 passes 0; nMode 5 passes 1. Each COM call has its own empty catch, so a failing
      /// close is swallowed and the method still returns true.
      /// </summary>
      public bool CloseSbeMp4RecordGraph(int nMode)
      {
        bool bResult = false;

        if (m_iSourceGraph == null && m_objSrcGraphCtrl == null)
          return bResult;

        try
        {
          if (m_objSrcGraphCtrl != null)
            return m_objSrcGraphCtrl.CloseSbeMp4RecordGraph();

          if (m_iSourceGraph != null)
          {
            // For negative modes both variants run in sequence, and the second runs even if the
            // first throws.
            if (nMode < 0)
            {
              bool bTemp = false;
              try { m_iSourceGraph.CloseSbeMp4RecordGraph(Convert.ToInt32(bTemp)); }
              catch { }

              bTemp = true;
              try { m_iSourceGraph.CloseSbeMp4RecordGraph(Convert.ToInt32(bTemp)); }
              catch { }
            }
            else
            {
              bool bTemp = false;
              // Any mode of 1 or more collapses to true, which is sent as 1.
              bTemp = (nMode >= 1) ? true : false;
              try { m_iSourceGraph.CloseSbeMp4RecordGraph(Convert.ToInt32(bTemp)); }
              catch { }
            }

            bResult = true;
          }
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[CloseSbeMp4RecordGraph]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// Follows the same conversion pattern as StartSbeMp4Record. The node is converted to the
      /// RECentralServiceLib type for the control object. If the conversion fails, the method
      /// returns false without inserting anything.
      /// </summary>
      public bool InsertSbeMp4RecordNode(GraphManagerLib.SBE_CUTOFF_POSITION_NODE RecordNode)
      {
        bool bResult = false;

        if (m_iSourceGraph == null && m_objSrcGraphCtrl == null)
          return bResult;

        try
        {
          if (m_objSrcGraphCtrl != null)
          {
            object obj_Service2Graph_RecordNode = new RECentralServiceLib.SBE_CUTOFF_POSITION_NODE();
            bResult = ControllayerHelp.Graph2ServiceConverter(RecordNode, ref obj_Service2Graph_RecordNode);

            if (bResult)
              return m_objSrcGraphCtrl.InsertSbeMp4RecordNode((RECentralServiceLib.SBE_CUTOFF_POSITION_NODE)obj_Service2Graph_RecordNode);
          }
          else if (m_iSourceGraph != null)
          {
            m_iSourceGraph.InsertSBEMp4RecordNode(RecordNode);
            bResult = true;
          }
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[InsertSbeMp4RecordNode]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// On the COM path, the int out value is turned into a bool, with any nonzero value meaning
      /// recording. bIsRecord is updated only after the call returns without throwing.
      /// </summary>
      public bool IsMp4Recording(ref bool bIsRecord)
      {
        bool bResult = false;

        if (m_iSourceGraph == null && m_objSrcGraphCtrl == null)
          return bResult;

        try
        {
          if (m_objSrcGraphCtrl != null)
            return m_objSrcGraphCtrl.IsMp4Recording(ref bIsRecord);

          if (m_iSourceGraph != null)
          {
            int nIsRecord = 0;

            m_iSourceGraph.IsMp4Recording(out nIsRecord);
            bResult = true;

            bIsRecord = Convert.ToBoolean(nIsRecord);
          }
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[IsMp4Recording]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// The structure is passed by ref so the COM call can fill it in place for the caller.
      /// </summary>
      public bool GetSbeFilePosInfo(ref GraphManagerLib.AVMSBE_TSFILE_INFO objtsFile_Info)
      {
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.GetSbeFilePosInfo(ref objtsFile_Info);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[GetSbeFilePosInfo]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// Sets only m_iSourceGraph and leaves m_iSourceManager as it was. Because of the as cast, it
      /// returns true even when the result is null; in that case every graph method afterwards
      /// returns false.
      /// </summary>
      public bool InitSampleGraph()
      {
        bool bResult = false;
        try
        {
          m_iSourceGraph = new SourceControl() as ISourceGraph;
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[InitSampleGraph]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// Forwards the device name unchanged. Failures are logged and reported as false.
      /// </summary>
      public bool StartAudioCaptureGraph(string strAudioCaptureDevice)
      {
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.StartAudioCaptureGraph(strAudioCaptureDevice);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[StartAudioCaptureGraph]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// Counterpart of StartAudioCaptureGraph, with the same null check and logging.
      /// </summary>
      public bool StopAudioCaptureGraph()
      {
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.StopAudioCaptureGraph();
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[StopAudioCaptureGraph]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// Only the bit rate and channel fields of REC_MP3Param are set; every other field keeps its
      /// default value. The log line repeats the device, file and bit rate so a failure can be
      /// traced to its inputs.
      /// </summary>
      public bool StartRecordMp3(string strMicphoneName, string strFileName, uint unAudioBitRate, uint unAudioChannel)
      {
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          GraphManagerLib.REC_MP3Param MP3_Param = new GraphManagerLib.REC_MP3Param();
          MP3_Param.nAudio_BitRate = unAudioBitRate;
          MP3_Param.nAudio_Channel = unAudioChannel;
          m_iSourceGraph.StartRecordMp3(strMicphoneName, strFileName, MP3_Param);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[StartRecordMp3]:{0} , strMicphoneName = {1} , strFileName = {2} ,  AudioBitRate = {3}", exception, strMicphoneName, strFileName, unAudioBitRate.ToString());
        }
        return bResult;
      }

      /// <summary>
      /// The microphone name is logged together with the exception so a failed stop can be matched
      /// to its start.
      /// </summary>
      public bool StopRecordMp3(string strMicphoneName)
      {
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.StopRecordMp3(strMicphoneName);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[StopRecordMp3]:{0} strMicphoneName = {1} ", exception, strMicphoneName);
        }
        return bResult;
      }

      /// <summary>
      /// nStrength comes from the COM out parameter. The first argument is always the constant
      /// 1024.
      /// </summary>
      public bool GetSampleStrength(ref int nStrength)
      {
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.GetSampleStrength(1024, out nStrength);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[GetSampleStrength]:{0}", exception);
        }
        return bResult;
      }
      /// <summary>
      /// 預覽畫面的快照功能
      /// </summary>
      public bool SbePreviewSnapGraph(string strDeviceName, string strMemoryName, string strMutexName, uint unColorFormula, long lPos)
      {
        // The device, memory and mutex names and the colour and position values are forwarded
        // unchanged. This class creates no shared memory or mutex of its own.
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.SbePreviewSnapGraph(strDeviceName, strMemoryName, strMutexName, unColorFormula, lPos);
          bResult = true; ;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// The style combines both window flags. Example: 0x40000000 | 0x02000000 = 0x42000000.
      /// bVisible is sent as 1 or 0.
      /// </summary>
      public bool SetSnapParentWindow(int nHwnd, bool bVisible)
      {
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          int style = WS_CHILD | WS_CLIPCHILDREN;

          m_iSourceGraph.SetSnapParentWindow(nHwnd, Convert.ToInt32(bVisible), style);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// The rectangle is forwarded unchanged; no bounds are checked here.
      /// </summary>
      public bool SetSnapVideoRect(GraphManagerLib.AV_RECT objRect)
      {
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.SetSnapVideoRect(objRect);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// Closes only the snapshot graph; the main preview graph is untouched.
      /// </summary>
      public bool ClosePreviewSnapGraph()
      {
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.ClosePreviewSnapGraph();
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// When the caller omits nEvent, the default 1554 is sent with the window handle.
      /// </summary>
      public bool SetNotifyWnd(int lhwnd,int nEvent=1554)
      {
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          m_iSourceGraph.SetNotifyWnd(lhwnd, nEvent);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[SetNotifyWnd]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// The log line runs before the null check, so every call is recorded even when it returns
      /// false. Only WS_CHILD is used here, unlike SetSnapParentWindow, which also adds
      /// WS_CLIPCHILDREN.
      /// </summary>
      public bool SetParentWindow(int lhwnd)
      {
          InfoTracker.CAVerDebug.Log("SetParentWindow = {0}", lhwnd);

        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;

        try
        {
          int style = WS_CHILD;

          m_iSourceGraph.SetParentWindow(lhwnd, -1, style);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[SetNotifyWnd]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// The rectangle is forwarded unchanged to the preview window.
      /// </summary>
      public bool SetVideoRect(GraphManagerLib.AV_RECT objRECT)
      {
        bool bResult = false;

        if (m_iSourceGraph == null)
          return bResult;
        
        try
        {
          m_iSourceGraph.SetVideoRect(objRECT);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[SetNotifyWnd]:{0}", exception);
        }
        return bResult;
      }


      /// <summary>
      /// This method and those below check m_iSourceManager instead of m_iSourceGraph, so they
      /// require CoCreateInstance, not InitSampleGraph.
      /// </summary>
      public bool CaptureImage(string strFileName)
      {
        bool bResult = false;

        if (m_iSourceManager == null)
          return bResult;

        try
        {
          m_iSourceManager.CaptureImage(strFileName);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[CaptureImage]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// Forwards the ID unchanged. Failures are logged and reported as false.
      /// </summary>
      public bool SetPipeSourceID(uint unPipeID)
      {
        bool bResult = false;

        if (m_iSourceManager == null)
          return bResult;

        try
        {
          m_iSourceManager.SetPipeSourceID(unPipeID);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[SetPipeSourceID]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// unPipeID is filled from the COM out parameter.
      /// </summary>
      public bool GetPipeSourceID(ref uint unPipeID)
      {
        bool bResult = false;

        if (m_iSourceManager == null)
          return bResult;

        try
        {
          m_iSourceManager.GetPipeSourceID(out unPipeID);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[GetPipeSourceID]:{0}", exception);
        }
        return bResult;
      }



      /// <summary>
      /// The COM method reports support as an int, and any nonzero value becomes true. bSupport is
      /// written only when the call does not throw.
      /// </summary>
      public bool QuerySourceFuncSupported(uint unParamType, ref bool bSupport)
      {
        bool bResult = false;

        if (m_iSourceManager == null)
          return bResult;

        int bTemp = 0;

        try
        {
          m_iSourceManager.QuerySourceFuncSupported(unParamType, out bTemp);

          bSupport = Convert.ToBoolean(bTemp);

          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[QuerySourceFuncSupported]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// The parameter structure is forwarded together with its type code, and nothing is checked
      /// here.
      /// </summary>
      public bool SetSourceManagerParam(uint unParamType, GraphManagerLib.AVSourceManagerParam objSourceParam)
      {
        bool bResult = false;

        if (m_iSourceManager == null)
          return bResult;

        try
        {
          m_iSourceManager.SetSourceManagerParam(unParamType, objSourceParam);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[SetSourceManagerParam]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// The structure is passed by ref so the COM call can fill it for the given parameter type.
      /// </summary>
      public bool GetSourceManagerParam(uint unParamType, ref GraphManagerLib.AVSourceManagerParam objSourceParam)
      {
        bool bResult = false;

        if (m_iSourceManager == null)
          return bResult;

        try
        {
          m_iSourceManager.GetSourceManagerParam(unParamType, ref objSourceParam);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[GetSourceManagerParam]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// The shared-info structure is forwarded unchanged.
      /// </summary>
      public bool PowerResume(GraphManagerLib.AVSharedInfo objShareInfo)
      {
        bool bResult = false;

        if (m_iSourceManager == null)
          return bResult;

        try
        {
          m_iSourceManager.PowerResume(objShareInfo);
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[PowerResume]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// Failures are logged and reported as false, with no state kept in this class.
      /// </summary>
      public bool PowerSuspend()
      {
        bool bResult = false;

        if (m_iSourceManager == null)
          return bResult;

        try
        {
          m_iSourceManager.PowerSuspend();
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[PowerSuspend]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// This class enforces no call order among the three COPP methods; each one only forwards and
      /// reports success.
      /// </summary>
      public bool InitializeCopp()
      {
        bool bResult = false;

        if (m_iSourceManager == null)
          return bResult;

        try
        {
          m_iSourceManager.InitializeCopp();
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[InitializeCopp]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// Forwards to StartCoppSession on the manager interface.
      /// </summary>
      public bool StartCoppSession()
      {
        bool bResult = false;

        if (m_iSourceManager == null)
          return bResult;

        try
        {
          m_iSourceManager.StartCoppSession();
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[StartCoppSession]:{0}", exception);
        }
        return bResult;
      }

      /// <summary>
      /// Forwards to UnInitializeCopp on the manager interface.
      /// </summary>
      public bool UnInitializeCopp()
      {
        bool bResult = false;

        if (m_iSourceManager == null)
          return bResult;

        try
        {
          m_iSourceManager.UnInitializeCopp();
          bResult = true;
        }
        catch (Exception exception)
        {
          InfoTracker.CAVerDebug.Log("+:[UnInitializeCopp]:{0}", exception);
        }
        return bResult;
      }
      /// <summary>
      /// These are Win32 window style bits read by SetParentWindow and SetSnapParentWindow. They
      /// are public static and not readonly, so any change to them alters the style every later
      /// call sends.
      /// </summary>
      public static int WS_CHILD = unchecked((int)0x40000000);
      public static int WS_CLIPCHILDREN = unchecked((int)0x02000000);
     
    }
}
