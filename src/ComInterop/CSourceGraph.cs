/*
 * Wraps a COM object created from a fixed CLSID behind ISourceGraph and turns each COM call into a
 * bool result. A call returns false when the object was never created or when it throws, and the
 * exception is logged. InitSampleGraph or CoCreateInstance must run first, because every other
 * method returns false while m_iSourceGraph is null. Only CoCreateInstance also passes the stored
 * hardware value to Initialize. The other methods forward graph building and running, audio
 * capture and MP3 recording, snapshot preview windows and the Sbe MP4 recording calls to that one
 * object, which GetInterface also hands out for sharing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using InfoTracker;
using GraphManagerLib; //for interop 	
using Controllayer.ComInterop;
using Controllayer.GraphManagerParam;
namespace Controllayer.ComInterop
{
	public sealed class CSourceGraph
	{
		/// <summary>
		/// Win32 window style bits: SetSnapParentWindow ORs both (0x40000000 | 0x02000000 =
		/// 0x42000000), while SetParentWindow passes WS_CHILD alone.
		/// </summary>
		public static int WS_CHILD = 0x40000000;
		public static int WS_CLIPCHILDREN = 0x02000000;
		protected ISourceGraph m_iSourceGraph;

		/// <summary>
		/// Stays 0 unless the uint constructor sets it, and only CoCreateInstance reads it, passing
		/// it to Initialize.
		/// </summary>
		protected uint m_unHWInfo = 0;
		/// <summary>
		/// Returns null until InitSampleGraph or CoCreateInstance succeeds; CSourceManager copies
		/// this reference once in its constructor, so the object must exist before that wrapper is
		/// built.
		/// </summary>
		public ISourceGraph GetInterface
		{
			get {return m_iSourceGraph;}
		}
		///////////////////////////////////////////////////////////////////////
		// construction / destruction
		///////////////////////////////////////////////////////////////////////
		public CSourceGraph(uint unHwInfo)
		{
			m_unHWInfo = unHwInfo;
		}
		public CSourceGraph()
		{
		}
		///////////////////////////////////////////////////////////////////////
		// public methods
		///////////////////////////////////////////////////////////////////////
		public bool InitSampleGraph()
		{
			bool ret = false;
			try
			{
				// Creates the object without calling Initialize. If the class is not registered,
				// Activator.CreateInstance throws, the assignment never happens, and the method
				// returns false with the previous reference kept.
				m_iSourceGraph = (ISourceGraph)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("BDE9056D-B88E-4F6B-A527-4D9FBC3C67DC")));
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[InitSampleGraph]:{0}", e);
			}
			return ret;
		}
		public bool CoCreateInstance()
		{
			bool ret = false;
			try
			{
				m_iSourceGraph = (ISourceGraph)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("BDE9056D-B88E-4F6B-A527-4D9FBC3C67DC")));
				// If Initialize throws, the method returns false, but m_iSourceGraph already holds
				// the new object, so later methods will not see null and will call it anyway.
				if (m_iSourceGraph != null)
				{
					m_iSourceGraph.Initialize(m_unHWInfo);
				}
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[CoCreateInstance]:{0}", e);
			}
			return ret; 
		}
		public bool CreateGraph(GraphManagerParam.AVGraphMode eGraphMode, SOURCE_PARAM SourceParam, ref long rlErrCode)
		{
			bool ret = false;
			if (m_iSourceGraph == null)
			{
				return ret;
			}
			try
			{
				// The COM side receives the numeric value of the AVGraphMode member, not its name.
				int iGraphMode = (int)eGraphMode;
				m_iSourceGraph.CreateGraph(iGraphMode, SourceParam);
				ret = true;
                // rlErrCode becomes 0 on success and the exception's HResult on failure; when the
                // object is missing it is left untouched.
                rlErrCode = 0;
			}
			catch (Exception e)
			{
                rlErrCode = e.HResult;
                CAVerDebug.Log("+:[CreateGraph]:{0}",e);				
			}
			return ret;
		}
		public bool StartAudioCaptureGraph(string strAudioCaptureDevice) 
		{
			bool ret = false;
			if (m_iSourceGraph == null)
			{
				return ret;
			}
			try
			{
				m_iSourceGraph.StartAudioCaptureGraph(strAudioCaptureDevice);
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[StartAudioCaptureGraph]:{0}",  e);				
			}
			return ret;
		}
		public bool StopAudioCaptureGraph()
		{
			bool ret = false;
			if (m_iSourceGraph == null)
			{
				return ret;
			}
			try
			{
				m_iSourceGraph.StopAudioCaptureGraph();
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[StopAudioCaptureGraph]:{0}",  e);				
			}
			return ret;
		}
		public bool StartRecordMp3(string strMicphoneName, string strFileName, uint unAudioBitRate, uint unAudioChannel)
		{
			bool ret = false;
			if (m_iSourceGraph == null)
			{
				return ret;
			}
			try
			{
				// Only bit rate and channel count are filled; every other field of REC_MP3Param
				// keeps the default from new.
				REC_MP3Param objRecord;
				objRecord = new REC_MP3Param();
				objRecord.nAudio_BitRate = unAudioBitRate;
				objRecord.nAudio_Channel = unAudioChannel;
				m_iSourceGraph.StartRecordMp3(strMicphoneName, strFileName, objRecord);
				ret = true;
			}
			catch(Exception e)
			{
				CAVerDebug.Log("+:[StartRecordMp3]:{0} , strMicphoneName = {1} , strFileName = {2} ,  AudioBitRate = {3}",e, strMicphoneName, strFileName, unAudioBitRate.ToString());				
			}
			return ret;
		}
		public bool StopRecordMp3(string strMicphoneName)
		{
			bool ret = false;
			if (m_iSourceGraph == null)
			{
				return ret;
			}
			try
			{
				m_iSourceGraph.StopRecordMp3(strMicphoneName);
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[StopRecordMp3]:{0} strMicphoneName = {1} ", e, strMicphoneName);				
			}
			return ret;
		}
        public bool GetSampleStrength(ref int nStrength)
        {
	        bool ret = false;
	        if(m_iSourceGraph == null)
	        {
		        return ret;
	        }
	        try 
	        { 
		        // Passes the fixed value 1024 as the first argument; nStrength is filled only
		        // through the COM out parameter.
		        m_iSourceGraph.GetSampleStrength(1024, out nStrength);
		        ret = true; 
	        }
	        catch(Exception e)
	        {
		        CAVerDebug.Log("+:[GetSampleStrength]:{0}",  e);		
	        }
	        return ret;
        }
        public bool CloseGraph() 
		{
			bool ret = false;
			if (m_iSourceGraph == null)
			{
				return ret;
			}
			try
			{
                m_iSourceGraph.CloseGraph();
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[CloseGraph]:{0}",  e);				
			}
			return ret;
		}
		public bool RunGraph(ref long rlErrCode)
		{
			bool ret = false;
			if (m_iSourceGraph == null)
			{
				return ret;
			}
			try
			{
                m_iSourceGraph.RunGraph();
				ret = true;
			}
			catch (Exception e)
			{
                CAVerDebug.Log("+:[RunGraph]:{0}",  e);
				// rlErrCode is written only on failure; a successful run leaves the caller's value
				// as it was, so callers should reset it before the call.
				rlErrCode = e.HResult;
			}
			return ret;
		}
		public bool StopGraph()
		{
			bool ret = false;
			if (m_iSourceGraph == null)
			{
				return ret;
			}
			try
			{
                m_iSourceGraph.StopGraph();
				ret = true;
			}
			catch (Exception e)
			{
                CAVerDebug.Log("+:[StopGraph]:{0}",  e);                
			}
			return ret;
		}
        public bool CancelCompleteEventHandle(bool bIsRecordMP4)
        {
            bool ret = false;
            if (m_iSourceGraph == null)
            {
                return ret;
            }
            try
            {
                // Convert.ToInt32 maps the flag to 1 or 0 for the COM int parameter; GetGraphEvent
                // and the other bool-to-int calls below do the same.
                m_iSourceGraph.CancelCompleteEventHandle(Convert.ToInt32(bIsRecordMP4));
                ret = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+{0}", e);
            }
            return ret;
        }
        public bool GetGraphEvent(bool bMP4Recording,ref int nEvent, ref int nwParam, ref int nlParam)
        {
            bool ret = false;
            if (m_iSourceGraph == null)
            {
                return ret;
            }
            try
            {
                m_iSourceGraph.GetGraphEvent(Convert.ToInt32(bMP4Recording),out nEvent, out nwParam, out nlParam);
                ret = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+{0}", e);
            }
            return ret;
        }
        public bool GetSbeRecordProgress(ref uint unNowProgress)
        {
            bool ret = false;
            if (m_iSourceGraph == null)
            {
                return ret;
            }
            try
            {
                m_iSourceGraph.GetSbeRecordProgress(out unNowProgress);
                ret = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+{0}", e);
            }
            return ret;
        }
        public bool SbePreviewSnapGraph(string strDeviceName,string strMemoryName,string strMutexName,uint unColorFormula,long lPos)
        {
            bool ret = false;
            if (m_iSourceGraph == null)
            {
                return ret;
            }
            try
            {
                m_iSourceGraph.SbePreviewSnapGraph(strDeviceName,strMemoryName,strMutexName,unColorFormula,lPos);
                ret = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+{0}", e);
            }
            return ret;
        }
        public bool SetSnapParentWindow(int nHwnd, bool bVisible)
        {
            bool ret = false;
            if (m_iSourceGraph == null)
            {
                return ret;
            }
            try
            {
                // Makes the snapshot window a child that clips its own children; bVisible goes
                // across as 1 or 0.
                int nExStyles = WS_CHILD | WS_CLIPCHILDREN;
                m_iSourceGraph.SetSnapParentWindow(nHwnd, Convert.ToInt32(bVisible), nExStyles);
                ret = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+{0}", e);
            }
            return ret;
        }
        public bool SetSnapVideoRect(AV_RECT objRect)
        {
            bool ret = false;
            if (m_iSourceGraph == null)
            {
                return ret;
            }
            try
            {
                m_iSourceGraph.SetSnapVideoRect(objRect);
                ret = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+{0}", e);
            }
            return ret;
        }
        public bool ClosePreviewSnapGraph()
        {
            bool ret = false;
            if (m_iSourceGraph == null)
            {
                return ret;
            }
            try
            {
                m_iSourceGraph.ClosePreviewSnapGraph();
                ret = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+{0}", e);
            }
            return ret;
        }       
		public bool SetNotifyWnd( int lhwnd ,int nEvent = 1554 ) 
		{
			bool ret = false;
			if (m_iSourceGraph == null)
			{
				return ret;
			}
			try
			{
				m_iSourceGraph.SetNotifyWnd(lhwnd, nEvent);
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[SetNotifyWnd]:{0}",  e);				
			}
			return ret;
		}
		public bool SetParentWindow( int lhwnd )
		{
			bool ret = false;
			if (m_iSourceGraph == null)
			{
				return ret;
			}
			try
			{
				int nExStyles =  WS_CHILD;
				// Uses WS_CHILD alone and the fixed value -1 in the middle argument, where
				// SetSnapParentWindow passes its visibility flag.
				m_iSourceGraph.SetParentWindow(lhwnd, -1, nExStyles);
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[SetNotifyWnd]:{0}",  e);				
			}
			return ret;
		}
		public bool StartSbeMp4Record(string strDeviceName,SBE_MP4REC_PARAM mp4RecInfo,int lhwnd)
		{
			bool ret = false;
			if (m_iSourceGraph == null)
			{
				return ret;
			}
			try
			{
                // The window handle travels with the fixed message id WM_TIMESHIFT_MP4RECORD,
                // which is narrowed from uint to int by an unchecked cast.
                uint unMsg = ControllayerConstance.WM_TIMESHIFT_MP4RECORD;
				m_iSourceGraph.StartSbeMp4Record(strDeviceName, mp4RecInfo,lhwnd,(int)unMsg);
                
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[StartSbeMp4Record]:{0}",  e);				
			}
			return ret;
        }
        public bool StopSbeMp4Record(long lStopTime, bool bStopNow)
        {
            bool ret = false;
            if (m_iSourceGraph == null)
            {
                return ret;
            }
            try
            {

                // bStopNow goes across as 1 or 0, and the third argument is always 0.
                m_iSourceGraph.StopSbeMp4Record(lStopTime, Convert.ToInt32(bStopNow),0);
                ret = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:[StopSbeMp4Record]:{0}", e);
            }
            return ret;
        }
        public bool CloseSbeMp4RecordGraph()
        {
            bool ret = false;
            if (m_iSourceGraph == null)
            {
                return ret;
            }
            try
            {
                // Closes twice, first with 1 and then with 0, each in its own empty catch, so the
                // second call runs even if the first throws. The method returns true whenever the
                // object exists, whatever either call did.
                bool isStoreFile = true;
                try
                {
                    m_iSourceGraph.CloseSbeMp4RecordGraph(Convert.ToInt32(isStoreFile));
                }
                catch
                {
                }

                isStoreFile = false;
                try
                {
                    m_iSourceGraph.CloseSbeMp4RecordGraph(Convert.ToInt32(isStoreFile));
                }
                catch
                {
                }
                 
                ret = true;
            }
            catch (Exception e)                
            {
                CAVerDebug.Log("+:[CloseSbeMp4RecordGraph]:{0}",  e);				
            }
            return ret;
        }

        public bool IsMp4Recording(ref bool bIsRecord)
        {
            bool ret = false;
            if (m_iSourceGraph == null)
            {
                return ret;
            }
            try
            {
                int nbIsRecordMP4 = 0;
                m_iSourceGraph.IsMp4Recording(out nbIsRecordMP4);
                ret = true;
                // Any nonzero value becomes true; bIsRecord is written only after the COM call
                // returns, so on failure it keeps the caller's prior value.
                bIsRecord = Convert.ToBoolean(nbIsRecordMP4);
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:[CloseSbeMp4RecordGraph]:{0}", e);
            }
            return ret;
        }

        public bool GetSbeFilePosInfo(ref AVMSBE_TSFILE_INFO objtsFile_Info)
        {
            bool ret = false;
            if (m_iSourceGraph == null)
            {
                return ret;
            }
            try
            {
                // The struct is passed by ref, so the COM call can both read the caller's copy and
                // write back into it.
                m_iSourceGraph.GetSbeFilePosInfo(ref objtsFile_Info);
                ret = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:[GetSbeFilePosInfo]:{0}", e);
            }
            return ret;
        }
		
        public bool SetVideoRect(AV_RECT objRECT)
        {
            bool ret = false;
            if (m_iSourceGraph == null)
            {
                return ret;
            }
            try
            {               
                m_iSourceGraph.SetVideoRect(objRECT);
                ret = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:[SetNotifyWnd]:{0}",  e);				
            }
            return ret;
        }

    }
	
}
