/*
 * Runs a capture device in time-shift mode, where a sink graph buffers the live stream and a
 * separate source graph plays it back from shared memory. InitState picks the screen-capture or
 * hardware setup path by device name, builds the sink and then the source graph, and runs both
 * through ChangeAction. ChangeActionToTimeShiftRecordorStopRecord switches between buffering and
 * recording a range to a TS or MP4 file. All timing is kept in one TimeShiftTimeInfo record, which
 * is filled when the graphs are built and read by the record, seek and rebuild paths. UninitState
 * stops any recording before it tears down the source and then the sink.
 */
using System;
using System.Windows;
using Controllayer.ComInterop;
using Controllayer.GraphManagerParam;
using Controllayer.StateParam;
using GraphManagerLib;
using InfoTracker;
using Window = System.Windows.Window;
using AVSourceManagerAction = Controllayer.GraphManagerParam.AVER_SOURCE_PARAM;

namespace Controllayer.CapDevice.State
{
	/// <summary>
	/// Device state for time-shift playback and recording; every method expects m_objProfile to
	/// hold a CTIMESHIFT_STATE_PARAM once an init path has stored it.
	/// </summary>
	internal class CDStateTimeshift : CDeviceState
	{
		/// <summary>
		/// Chooses between TIMESHIFT_LIVE_STATE and TIMESHIFT_STATE when the graphs are initialised
		/// or run.
		/// </summary>
		protected bool m_bIsLive;
		protected bool m_bIsREC;
		/// <summary>
		/// Shared timing record: buffer capacity, the tick count when buffering began, playback
		/// position, and the bounds of the last TS recording.
		/// </summary>
		private TimeShiftTimeInfo m_objTimeInfo = new TimeShiftTimeInfo();
        /// <summary>
        /// Window that RebuildSourceGraph reparents the new source graph's video into; IntPtr.Zero
        /// skips that step.
        /// </summary>
        private IntPtr m_pEVRWindowHandle = IntPtr.Zero;

        public bool LiveState
        {
            get { return this.m_bIsLive; }
            set { this.m_bIsLive = value; }
        }

        /// <summary>
        /// Buffer capacity computed by the init paths as file count × file duration × 10,000,000.
        /// </summary>
        public long Duration
        {
            get { return this.m_objTimeInfo.m_lDuration; }
        }

        public long CurrentPos
        {
            get { return this.m_objTimeInfo.m_lCurrentPos; }
            set { this.m_objTimeInfo.m_lCurrentPos = value; }
        }

        public bool RingBuffer
        {
            get { return this.m_objTimeInfo.m_bIsRingBuffer; }
            set { this.m_objTimeInfo.m_bIsRingBuffer = value; }
        }

        /// <summary>
        /// Raw Environment.TickCount cast to uint at init; elapsed time is measured from this
        /// value.
        /// </summary>
        public uint StartTIme
        {
            get { return this.m_objTimeInfo.m_unStartTimeshiftTime; }
            set { this.m_objTimeInfo.m_unStartTimeshiftTime = value; }
        }

        public IntPtr EVRWindowHandle
        {
            get { return this.m_pEVRWindowHandle; }
            set { this.m_pEVRWindowHandle = value; }
        }

        public override string ClassName()
		{
			return "CDStateTimeshift";
		}

		public CDStateTimeshift(AVER_DEVICE_INFO objDeviceInfo, CSinkMaster objSinkCtrl, CSourceMaster objSrcCtrl) : 
		       base(objDeviceInfo, objSinkCtrl, objSrcCtrl)
		{
			CAVerDebug.Log("+");

			CAVerDebug.Log("-");
		}
		
		/// <summary>
		/// The init helper stores the profile and builds both graphs before this method sets the
		/// state and issues RUN, so a failed helper leaves m_eState unchanged.
		/// </summary>
		public override bool InitState(object objParam, uint unPipeID, ref long rlErrCode, uint unRunGraphDelayTime = 0)
		{
			bool bRes = false;

			if (this.m_objDeviceInfo.strDeviceName == ControllayerConstance.SCREEN_CAPTURE)
			{
				bRes = this.InitScreenCaptureState(objParam, unPipeID, ref rlErrCode);
			}
			else
			{
				bRes = InitHwCaptureState(objParam, unPipeID, ref rlErrCode);
			}
			if (!bRes)
			{
				CAVerDebug.Log("Create Graph is Fail.");
				return false;
			}

			// The exact type match means a subclass of CTIMESHIFT_STATE_PARAM does not set the MP3
			// flag; a null parameter has already failed in the helper and returned at the check
			// above.
			if (objParam.GetType() == typeof(CTIMESHIFT_STATE_PARAM))
			{
				CTIMESHIFT_STATE_PARAM objProfile = objParam as CTIMESHIFT_STATE_PARAM;

				this.m_bIsRecordMP3 = objProfile.bIsRecordMP3;
			}
			
			this.m_eState = DeviceState.TIMESHIFT_STATE;
			
           // ChangeAction(RUN) below flips TIMESHIFT_STATE and TIMESHIFT_LIVE_STATE again, so the
           // value set here is the input to that switch rather than the final state.
           if (this.m_bIsLive == true)
           {
               this.m_eState = DeviceState.TIMESHIFT_LIVE_STATE;
           }


           bRes = this.ChangeAction(DeviceAction.RUN, ref rlErrCode);
           
			if (!bRes)
			{
				CAVerDebug.Log("Change Action. is Fail.");
				return bRes;
			}	
			
			return bRes;		
		}
		/// <summary>
		/// Convenience toggle with -1 start and stop, no window handle and no override parameters.
		/// </summary>
		public bool ChangeActionToTimeShiftRecordorStopRecord()
		{
			return ChangeActionToTimeShiftRecordorStopRecord(-1, -1, 0);
		}

		/// <summary>
		/// Acts as a toggle. In TIMESHIFT_RECORD_STATE it stops the current recording and returns
		/// to TIMESHIFT_STATE. In any other state it starts recording from lSartTime to lStopTime
		/// and enters TIMESHIFT_RECORD_STATE. File names in objRecordParam, when supplied, replace
		/// the generated names. lhwnd is passed only to the MP4 start call.
		/// </summary>
		public bool ChangeActionToTimeShiftRecordorStopRecord(long lSartTime, long lStopTime, int lhwnd, CTIMESHIFT_STATE_PARAM objRecordParam = null)
		{
			bool bRes = false;
			if (m_objProfile == null)
			{
				CAVerDebug.Log("Profile is Null.");
				return bRes;
			}
			CTIMESHIFT_STATE_PARAM objProfile = m_objProfile as CTIMESHIFT_STATE_PARAM;
			if (objProfile == null)
			{
				CAVerDebug.Log("TransformParam to CTIMESHIFT_STATE_PARAM is Fail.");
				return bRes;
			}


			if (m_objSinkCtrl == null || m_objSrcCtrl == null)
			{
				CAVerDebug.Log("SinkCtrlGraph or PipeSourceGraph is Fail(Null).");
				return bRes;
			}
			bool bIsMP4 = objProfile.bIsMP4;
			
			switch (m_eState)
			{
				case DeviceState.TIMESHIFT_RECORD_STATE:
					if (bIsMP4)
					{
                        // Environment.TickCount is an int and the start time is a uint, so the
                        // subtraction is done in long. The cast to uint wraps the result back into
                        // milliseconds elapsed, which keeps the value correct across a tick-count
                        // rollover. For example, a start of (uint)-10 = 4294967286 and a current
                        // tick of 5 give 15. Multiplying by 10,000 puts it on the same scale as
                        // m_lDuration. The caller's lStopTime is overwritten with this value.
                        lStopTime = (uint)(Environment.TickCount - m_objTimeInfo.m_unStartTimeshiftTime) * 10000L;
                        bRes = m_objSrcCtrl.StopSbeMp4Record(lStopTime, true);
						if (!bRes)
						{
							CAVerDebug.Log("StopSbeMp4Record is fail.");
							return bRes;
						}
					}
					else
					{
						//停止錄影似乎會使用上次設定的資訊，所以這邊再次取得最新資訊
						AVMSBE_TSFILE_INFO objTempTimeShiftFile = new AVMSBE_TSFILE_INFO();
						objTempTimeShiftFile.llStartTime = m_objTimeInfo.m_lStartSbeRecordTime;
                        objTempTimeShiftFile.llStopTime = (uint)(Environment.TickCount - m_objTimeInfo.m_unStartTimeshiftTime) * 10000L;
						// A failed position query is only logged; the stop still proceeds with
						// whatever values the structure holds.
						bRes = m_objSrcCtrl.GetSbeFilePosInfo(ref objTempTimeShiftFile);
						if (!bRes)
						{
							CAVerDebug.Log("GetSbeFilePosInfo is fail.");
						}
						// The queried positions are copied field by field into a fresh structure
						// that is passed to the sink.
						AVMSBE_TSFILE_INFO objTimeShiftFile = new AVMSBE_TSFILE_INFO();
						objTimeShiftFile.dwFlags = objTempTimeShiftFile.dwFlags;
						objTimeShiftFile.dwStartFileIndex = objTempTimeShiftFile.dwStartFileIndex;
						objTimeShiftFile.dwStartFileOffset = objTempTimeShiftFile.dwStartFileOffset;
						objTimeShiftFile.dwStopFileIndex = objTempTimeShiftFile.dwStopFileIndex;
						objTimeShiftFile.dwStopFileOffset = objTempTimeShiftFile.dwStopFileOffset;
						objTimeShiftFile.llStartTime = objTempTimeShiftFile.llStartTime;
						objTimeShiftFile.llStopTime = objTempTimeShiftFile.llStopTime;

						bRes = m_objSinkCtrl.StopSbeTsRecord(objTimeShiftFile);
						if (!bRes)
						{
							CAVerDebug.Log("StopSbeTsRecord is fail.");
							return bRes;
						}
						// Clearing the stored start lets the next stop query begin from zero
						// unless a new recording sets it.
						m_objTimeInfo.m_lStartSbeRecordTime = 0;
					}
					// MP3 capture is stopped only after the video recording stopped successfully.
					if (m_bIsRecordMP3)
					{
						StartOrStopMP3Graph(false);
					}

					m_eState = DeviceState.TIMESHIFT_STATE;
					break;
				default:
					// strFileName must be non-empty here. One trailing underscore is removed so
					// that the "_" added before the timestamp is not doubled; for example, "Cam_"
					// becomes "Cam".
					if (System.String.Compare(objProfile.strFileName.Substring(objProfile.strFileName.Length - 1, 1), "_") == 0)
					{
						objProfile.strFileName = objProfile.strFileName.Substring(0, objProfile.strFileName.Length - 1);
					}
					if (bIsMP4)
					{
                        long lHWStopTime = (uint)(Environment.TickCount - m_objTimeInfo.m_unStartTimeshiftTime) * 10000L;

						SBE_CUTOFF_POSITION_NODE ObjbeMergeSegmentsList = new SBE_CUTOFF_POSITION_NODE();
						ObjbeMergeSegmentsList.llStartTime = lSartTime;
						ObjbeMergeSegmentsList.llStopTime = lStopTime;
						// Elapsed time can exceed what the buffer holds. In that case, positions
						// given relative to the buffer window are shifted onto the elapsed-time
						// scale. With duration 3,000,000,000, elapsed 5,000,000,000 and start
						// 1,000,000,000, the start becomes 5e9 − (3e9 − 1e9) = 3e9.
						if (lHWStopTime > m_objTimeInfo.m_lDuration)
						{
							ObjbeMergeSegmentsList.llStartTime = lHWStopTime - (m_objTimeInfo.m_lDuration - ObjbeMergeSegmentsList.llStartTime);
							ObjbeMergeSegmentsList.llStopTime = lHWStopTime - (m_objTimeInfo.m_lDuration - ObjbeMergeSegmentsList.llStopTime);
						}
						// The single cut-off node is marshalled into unmanaged memory, and its
						// pointer is passed to the source graph with a segment count of 1.
						IntPtr pMergeSegmentsList = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf<SBE_CUTOFF_POSITION_NODE>(ObjbeMergeSegmentsList));
						System.Runtime.InteropServices.Marshal.StructureToPtr<SBE_CUTOFF_POSITION_NODE>(ObjbeMergeSegmentsList, pMergeSegmentsList, false); 

						objProfile.objMP4TimeShiftParam.nMergeSegmentSize = 1;
						objProfile.objMP4TimeShiftParam.pMergeSegmentsList = pMergeSegmentsList;
						// One timestamp serves both the video name and the MP3 name, so their
						// names differ only in the extension that comes from the REC_TYPE
						// description.
						DateTime CurrentTime = DateTime.Now;
						string strDateTime = CurrentTime.ToString("yyyyMMddHHmmss");
						objProfile.objMP4TimeShiftParam.bstrFileName = (objRecordParam != null) ? objRecordParam.objMP4TimeShiftParam.bstrFileName : objProfile.strFilePath + "\\" + objProfile.strFileName + "_" + strDateTime + EnumHelper.GetDescription(REC_TYPE.REC_H264);
						objProfile.objRecordMP3Param.strFileName = (objRecordParam != null) ? objRecordParam.objRecordMP3Param.strFileName : objProfile.strFilePath + "\\" + objProfile.strFileName + "_" + strDateTime + EnumHelper.GetDescription(REC_TYPE.REC_MP3);
						bRes = m_objSrcCtrl.StartSbeMp4Record(DeviceName, objProfile.objMP4TimeShiftParam, lhwnd);
						if (!bRes)
						{
							CAVerDebug.Log("StartSbeMp4Record is Fail.");
							return bRes;
						}

						m_eState = DeviceState.TIMESHIFT_RECORD_STATE;
					}
					else
					{
                        // Gives the same start mapping as the MP4 branch, written in two steps.
                        // The stop time is remapped only when it is positive, so a -1 stop passes
                        // through unchanged.
                        long lHWStopTime = (uint)(Environment.TickCount - m_objTimeInfo.m_unStartTimeshiftTime) * 10000L;
						objProfile.objTSTimeShiftParam.llStartTime = lSartTime;
						objProfile.objTSTimeShiftParam.llStopTime = lStopTime;
						if (lHWStopTime > m_objTimeInfo.m_lDuration)
						{
							objProfile.objTSTimeShiftParam.llStartTime = m_objTimeInfo.m_lDuration - lSartTime;
							objProfile.objTSTimeShiftParam.llStartTime = lHWStopTime - objProfile.objTSTimeShiftParam.llStartTime;
							if (lStopTime > 0)
							{
								objProfile.objTSTimeShiftParam.llStopTime = lHWStopTime - (m_objTimeInfo.m_lDuration - lStopTime);
							}
						}

						DateTime CurrentTime = DateTime.Now;
						string strDateTime = CurrentTime.ToString("yyyyMMddHHmmss");
						// The TS name is taken from objRecordParam.strFileName, while the MP4
						// branch reads it from objMP4TimeShiftParam.
						string strFullFileName = (objRecordParam != null) ? objRecordParam.strFileName : objProfile.strFilePath + "\\" + objProfile.strFileName + "_" + strDateTime + EnumHelper.GetDescription(REC_TYPE.REC_TS);
						objProfile.objRecordMP3Param.strFileName = (objRecordParam != null) ? objRecordParam.objRecordMP3Param.strFileName : objProfile.strFilePath + "\\" + objProfile.strFileName + "_" + strDateTime + EnumHelper.GetDescription(REC_TYPE.REC_MP3);
						// When both bounds are still -1, the sentinels are stored and the sink
						// starts without a position query. Otherwise, the file index and offset
						// for the requested times are resolved first.
						if (objProfile.objTSTimeShiftParam.llStartTime == -1 && objProfile.objTSTimeShiftParam.llStopTime == -1)
						{
							m_objTimeInfo.m_lStartSbeRecordTime = objProfile.objTSTimeShiftParam.llStartTime;
							m_objTimeInfo.m_lStopSbeRecordTime = objProfile.objTSTimeShiftParam.llStopTime;

							// Sets the two lowest flag bits; their meaning belongs to the sink.
							objProfile.objTSTimeShiftParam.dwFlags = (1 << 0) | (1 << 1);

							bRes = m_objSinkCtrl.StartSbeTsRecord(strFullFileName, objProfile.objTSTimeShiftParam);
							if (!bRes)
							{
								CAVerDebug.Log("StartSbeTsRecord is Fail.");
								return bRes;
							}

							m_eState = DeviceState.TIMESHIFT_RECORD_STATE;
						}
						else
						{
							AVMSBE_TSFILE_INFO objTimeShiftFile = new AVMSBE_TSFILE_INFO();


							objTimeShiftFile.dwFlags = objProfile.objTSTimeShiftParam.dwFlags;
							objTimeShiftFile.dwStartFileIndex = objProfile.objTSTimeShiftParam.dwStartFileIndex;
							objTimeShiftFile.dwStartFileOffset = objProfile.objTSTimeShiftParam.dwStartFileOffset;
							objTimeShiftFile.dwStopFileIndex = objProfile.objTSTimeShiftParam.dwStopFileIndex;
							objTimeShiftFile.dwStopFileOffset = objProfile.objTSTimeShiftParam.dwStopFileOffset;
							objTimeShiftFile.llStartTime = objProfile.objTSTimeShiftParam.llStartTime;
							objTimeShiftFile.llStopTime = objProfile.objTSTimeShiftParam.llStopTime;

							// As in the stop path, a failed lookup is only logged and the input
							// values are used as they stand.
							bRes = m_objSrcCtrl.GetSbeFilePosInfo(ref objTimeShiftFile);
							if (!bRes)
							{
								CAVerDebug.Log("GetSbeFilePosInfo is fail.");
							}
							// The resolved bounds are kept so that the stop path can reuse the
							// recording start.
							m_objTimeInfo.m_lStartSbeRecordTime = objTimeShiftFile.llStartTime;
							m_objTimeInfo.m_lStopSbeRecordTime = objTimeShiftFile.llStopTime;

							// The resolved positions are written back into the profile, so that
							// the sink call, and any later use of the profile, sees the file-level
							// values.
							objProfile.objTSTimeShiftParam.dwFlags = objTimeShiftFile.dwFlags;
							objProfile.objTSTimeShiftParam.dwStartFileIndex = objTimeShiftFile.dwStartFileIndex;
							objProfile.objTSTimeShiftParam.dwStartFileOffset = objTimeShiftFile.dwStartFileOffset;
							objProfile.objTSTimeShiftParam.dwStopFileIndex = objTimeShiftFile.dwStopFileIndex;
							objProfile.objTSTimeShiftParam.dwStopFileOffset = objTimeShiftFile.dwStopFileOffset;
							objProfile.objTSTimeShiftParam.llStartTime = objTimeShiftFile.llStartTime;
							objProfile.objTSTimeShiftParam.llStopTime = objTimeShiftFile.llStopTime;

							bRes = m_objSinkCtrl.StartSbeTsRecord(strFullFileName, objProfile.objTSTimeShiftParam);
							if (!bRes)
							{
								CAVerDebug.Log("StartSbeTsRecord is fail.");
								return bRes;
							}

							m_eState = DeviceState.TIMESHIFT_RECORD_STATE;
						}
					}
					// MP3 capture starts only after the video recording has started, using the MP3
					// file name chosen above.
					if (m_bIsRecordMP3)
					{
						StartOrStopMP3Graph(true, objProfile.objRecordMP3Param);
					}
					break;
			}
			return bRes;
		}

		/// <summary>
		/// Does no frame check; it always reports no drop and returns false.
		/// </summary>
		public override bool CheckMultiStreamFrameState(int nGraphID, out bool bIsDrop)
		{
			bool bRes = false;
			CAVerDebug.Log("+ DeviceAction={0}");
			bIsDrop = false;

			CAVerDebug.Log("-");
			return bRes;
		}

		/// <summary>
		/// Returns false without acting when the profile is missing, the source graph is null, or
		/// eAction equals the current action. RUN and STOP are the only actions handled.
		/// </summary>
		public override bool ChangeAction(DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
		{
			bool bRes = false;
             CTIMESHIFT_STATE_PARAM objParam = m_objProfile as CTIMESHIFT_STATE_PARAM;
             if (objParam == null)
             {
                 return bRes;
             }

			if (m_objSrcCtrl == null)
			{
				CAVerDebug.Log("PipeSourceGraph is Fail(Null).");
				return false;
			}

			if (eAction == this.m_eAction)
			{
				return bRes;
			}

			switch (eAction)
			{
				case DeviceAction.RUN:
					// On RUN, TIMESHIFT_STATE becomes LIVE when LiveState is set, and LIVE becomes
					// TIMESHIFT_STATE. Recording states pass through unchanged.
					if (DeviceState.TIMESHIFT_STATE == this.m_eState)
					{
						this.m_eState = DeviceState.TIMESHIFT_STATE;
						if (m_bIsLive == true)
						{
						    this.m_eState = DeviceState.TIMESHIFT_LIVE_STATE;
						}
					}
					else if (DeviceState.TIMESHIFT_LIVE_STATE == this.m_eState)
					{
					    this.m_eState = DeviceState.TIMESHIFT_STATE;
					}
					
					try
					{
					    long lDelay = 0;
					    // The sink is started before the source, and the source only if the sink
					    // started, because the source reads what the sink buffers. The same delay
					    // variable is passed to both calls.
					    bRes = this.m_objSinkCtrl.RunGraph(ref lDelay);
					    if(bRes)
					    {
						    bRes = this.m_objSrcCtrl.RunGraph(ref lDelay);
					    }
						
						// m_eAction is recorded only on full success. After a failure or
						// exception, a repeated request is therefore not treated as a duplicate.
						if (bRes)
						{
							this.m_eAction = DeviceAction.RUN;
						}
					}
					catch (System.Exception e)
					{
						CAVerDebug.ExceptionLog("Run is Exception : {0}", e);
					}				
					break;
				case DeviceAction.STOP:
					

					try
					{
						// Stops the sink before the source, and stops the source only if the sink
						// stopped.
						bRes = this.m_objSinkCtrl.StopGraph();
						if(bRes)
						{
							bRes = this.m_objSrcCtrl.StopGraph();
						}
						if (bRes)
						{
							this.m_eAction = DeviceAction.STOP;
						}
					}
					catch (System.Exception e)
					{
						CAVerDebug.ExceptionLog("Run is Exception : {0}", e);
					}				
					break;
			}

			return bRes;
		}

		/// <summary>
		/// Teardown continues past each failure and only logs it. The return value is that of the
		/// last call made, which is the sink's CloseGraph whenever a sink exists.
		/// </summary>
		public override bool UninitState(object obj = null)
		{
			bool bRes = false;

			// An active recording is stopped first, so its file is finalised while both graphs are
			// still alive.
			if (this.m_eState == DeviceState.TIMESHIFT_RECORD_STATE)
			{
				bRes = this.ChangeActionToTimeShiftRecordorStopRecord(-1, -1, 0);
			}

			if (m_objSrcCtrl != null)
			{
				bRes = this.m_objSrcCtrl.StopGraph();
				if (!bRes)
				{
					CAVerDebug.Log("Stop SbeSrcCtrl return Fail.");				
				}
				bRes = this.m_objSrcCtrl.CloseGraph();
				if (!bRes)
				{
					CAVerDebug.Log("Close SbeSrcCtrl return Fail.");				
				}		
			}

			if (this.m_objSinkCtrl != null)
			{
				bRes = this.m_objSinkCtrl.StopGraph();
				if (!bRes)
				{
					CAVerDebug.Log("Stop SinkGraph return Fail.");				
				}
				bRes = this.m_objSinkCtrl.CloseGraph();
				if (!bRes)
				{
					CAVerDebug.Log("Close SinkGraph return Fail.");				
				}				
			}


			return bRes;
		}

		/// <summary>
		/// Same sequence as InitHwCaptureState, with two differences. It first checks the
		/// screen-capture process info, and it passes the screen-capture parameters to the sink
		/// with the DTV callback. The result is that of SetNotifyWnd when every earlier step
		/// succeeds.
		/// </summary>
		public override bool InitScreenCaptureState(Object objParam, uint unPipeID, ref long rlErrCode)
		{
			bool bRes = false;
			#region Check params
			if (System.String.IsNullOrEmpty(this.DisplayName))
			{
				CAVerDebug.Log("Check DisplayName : DisplayName is Empty.");
				return bRes;
			}

			CTIMESHIFT_STATE_PARAM objProfile = objParam as CTIMESHIFT_STATE_PARAM;
			if (objProfile == null)
			{
				CAVerDebug.Log("[InitState]Transform to CTIMESHIFT_STATE_PARAM is Fail.");
				return bRes;
			}

			if (this.m_objSinkCtrl == null)
			{
				CAVerDebug.Log("SinkGraph is Fail(Null).");
				return bRes;
			}
			#endregion Check params
		
			// Any earlier sink graph is closed first; a failed close aborts initialisation before
			// the profile is stored.
			bRes = this.m_objSinkCtrl.CloseGraph();
			if (!bRes)
			{
				CAVerDebug.Log("[InitState]Close Sink Graph is Fail.");
				return bRes;
			}

			bRes = this.CheckScreenCaptureProcInfo(objProfile.objScreenCaptureParam.PrcsInfo);
			if (!bRes)
			{
				CAVerDebug.Log("CheckScreenCaptureProcInfo is Fail.");
				return bRes;
			}
			
			// The profile is stored before the graphs are built, so it stays set even if a later
			// step fails.
			this.m_objProfile = objParam;

			AVGraphParam ObjAVGraphParam = new AVGraphParam();
			ObjAVGraphParam.nPipeId = unPipeID;
			ObjAVGraphParam.tsParam = objProfile.objTimeShiftParam;
			ObjAVGraphParam.dtParam = objProfile.objScreenCaptureParam;
			long FileCount = ObjAVGraphParam.tsParam.dwFileCount;
			long FileDuration = ObjAVGraphParam.tsParam.dwFileDuration;
			// The factor of 10,000,000 matches the elapsed-time values, which are milliseconds ×
			// 10,000, when the file duration is in seconds. For example, 6 files × 600 gives
			// 36,000,000,000.
			m_objTimeInfo.m_lDuration = (FileCount * FileDuration) * (10000 * 1000);
            // The buffering start tick is taken here and used by every later elapsed-time
            // calculation.
            m_objTimeInfo.m_unStartTimeshiftTime = (uint)Environment.TickCount; 
			/*建立Dtv Sink Graph*/
			bRes = this.m_objSinkCtrl.IsSinkGraphReady();
			if (!bRes)
			{
				bRes = this.m_objSinkCtrl.CreateGraph(EMFNodeRole.EMFNR_DTV_MP4, ObjAVGraphParam, ref rlErrCode);
			}
			if (!bRes)
			{
				CAVerDebug.Log("Create Sink Graph is Fail.");
				return bRes;
			}

			bRes = m_objSinkCtrl.SetDtvCallback();
			if (!bRes)
			{
				CAVerDebug.Log("SetDtvCallback is Fail.");
				return bRes;
			}

			//Set Data Rate,No Check bRes
			uint nDataRate = (objProfile.objTimeShiftParam.nVideo_RcAverageBitrate + objProfile.objTimeShiftParam.nAudio_EncodeValue) * 1000;
			bRes = this.m_objSinkCtrl.SetSbeDataRate(nDataRate);
			if (!bRes)
			{
				CAVerDebug.Log("SetSbeDataRate is Fail.");
			}


			string strMemoryName = string.Empty;
			string strMutexName = string.Empty;
			// The sink's shared-memory and mutex names are what link it to the source graph, so a
			// failure here aborts.
			bRes = this.m_objSinkCtrl.GetShareMemInfo(ref strMemoryName, ref strMutexName);
			if (!bRes)
			{
				CAVerDebug.Log("Get ShareMemInfo is Fail.");
				return bRes;
			}
			if(objProfile.bIsMP4)
			{
				objProfile.objMP4TimeShiftParam.mp4Info.bstrMemoryName = strMemoryName;
				objProfile.objMP4TimeShiftParam.mp4Info.bstrMutexName = strMutexName;
			}
			/*建立Source Graph*/
			#region  [CreateGraph][SBE_SOURCE]
			if (this.m_objSrcCtrl == null)
			{
				CAVerDebug.Log("SourceGraph is Fail(Null).");
				return false;
			}

			SOURCE_PARAM objParam1 = objProfile.objSourceParam;
			objParam1.nPipeId = unPipeID;
			objParam1.bstrMemoryName = strMemoryName;
			objParam1.bstrMutexName = strMutexName;
			bRes = this.SetSourceParam(ref objParam1);
			if (!bRes)
			{
				CAVerDebug.Log("SetSourceParam is Fail.");
				return bRes;
			}

			bRes = m_objSrcCtrl.CreateGraph(AVGraphMode.GRAPH_SBE_SOURCE, objParam1, ref rlErrCode);
			if (!bRes)
			{
				CAVerDebug.Log("Create SbeSourceGraph is Fail.");
				return bRes;
			}

			// The main window receives WM_TIMESHIFT_DISPLAYCHANGE from the source; a failure is
			// logged but becomes the returned result.
			bRes = m_objSrcCtrl.SetNotifyWnd(objProfile.pMainWnd.ToInt32(), (int)ControllayerConstance.WM_TIMESHIFT_DISPLAYCHANGE);
			if (!bRes)
			{
				CAVerDebug.Log("SetNotifyWnd[WM_TIMESHIFT_DISPLAYCHANGE] is Fail.");
			}
			#endregion  [CreateGraph][SBE_SOURCE]

			return bRes;			
		}
		/// <summary>
		/// Builds the hardware sink graph with the SBE sink callback and then the SBE source graph
		/// on the sink's shared memory. It has the same checks, timing setup and error handling as
		/// the screen-capture path.
		/// </summary>
		public override bool InitHwCaptureState(Object objParam, uint unPipeID, ref long rlErrCode)
		{
			bool bRes = false;
			#region Check params
			if (System.String.IsNullOrEmpty(this.DisplayName))
			{
				CAVerDebug.Log("Check DisplayName : DisplayName is Empty.");
				return bRes;
			}

			CTIMESHIFT_STATE_PARAM objProfile = objParam as CTIMESHIFT_STATE_PARAM;
			if (objProfile == null)
			{
				CAVerDebug.Log("[InitState]Transform to CTIMESHIFT_STATE_PARAM is Fail.");
				return bRes;
			}

			if (this.m_objSinkCtrl == null)
			{
				CAVerDebug.Log("SinkGraph is Fail(Null).");
				return bRes;
			}
			#endregion Check params
		
			bRes = this.m_objSinkCtrl.CloseGraph();
			if (!bRes)
			{
				CAVerDebug.Log("[InitState]Close Sink Graph is Fail.");
				return bRes;
			}

			// Stored before graph creation, as in the screen-capture path.
			this.m_objProfile = objParam;

			AVGraphParam ObjAVGraphParam = new AVGraphParam();
			ObjAVGraphParam.nPipeId = unPipeID;
			ObjAVGraphParam.tsParam = objProfile.objTimeShiftParam;
			long FileCount = ObjAVGraphParam.tsParam.dwFileCount;
			long FileDuration = ObjAVGraphParam.tsParam.dwFileDuration;
			m_objTimeInfo.m_lDuration = (FileCount * FileDuration) * (10000 * 1000);
            // Restarts the elapsed-time clock whenever this state is initialised.
            m_objTimeInfo.m_unStartTimeshiftTime = (uint)Environment.TickCount; 

			/*建立Sink Graph*/
			bRes = this.m_objSinkCtrl.IsSinkGraphReady();
			if (!bRes)
			{
				bRes = this.m_objSinkCtrl.CreateGraph(EMFNodeRole.EMFNR_DTV_MP4, ObjAVGraphParam, ref rlErrCode);
			}
			if (!bRes)
			{
				CAVerDebug.Log("Create Sink Graph is Fail.");
				return bRes;
			}


			bRes = this.m_objSinkCtrl.SetSbeSinkCallback();
			if (!bRes)
			{
				CAVerDebug.Log("Set Sink CallBack is Fail.");
				return bRes;
			}

			//Set Data Rate,No Check bRes
			uint nDataRate = (objProfile.objTimeShiftParam.nVideo_RcAverageBitrate + objProfile.objTimeShiftParam.nAudio_EncodeValue) * 1000;
			bRes = this.m_objSinkCtrl.SetSbeDataRate(nDataRate);
			if (!bRes)
			{
				CAVerDebug.Log("SetSbeDataRate is Fail.");
			}


			string strMemoryName = string.Empty;
			string strMutexName = string.Empty;
			// Both names are passed to the MP4 recording parameters and to the source parameters,
			// so recording and playback read the same buffer.
			bRes = this.m_objSinkCtrl.GetShareMemInfo(ref strMemoryName, ref strMutexName);
			if (!bRes)
			{
				CAVerDebug.Log("Get ShareMemInfo is Fail.");
				return bRes;
			}
			if(objProfile.bIsMP4)
			{
				objProfile.objMP4TimeShiftParam.mp4Info.bstrMemoryName = strMemoryName;
				objProfile.objMP4TimeShiftParam.mp4Info.bstrMutexName = strMutexName;
			}
			/*建立Source Graph*/
			#region  [CreateGraph][SBE_SOURCE]
			if (this.m_objSrcCtrl == null)
			{
				CAVerDebug.Log("SourceGraph is Fail(Null).");
				return false;
			}

			SOURCE_PARAM objParam1 = objProfile.objSourceParam;
			objParam1.nPipeId = unPipeID;
			objParam1.bstrMemoryName = strMemoryName;
			objParam1.bstrMutexName = strMutexName;
			bRes = this.SetSourceParam(ref objParam1);
			if (!bRes)
			{
				CAVerDebug.Log("SetSourceParam is Fail.");
				return bRes;
			}

			bRes = m_objSrcCtrl.CreateGraph(AVGraphMode.GRAPH_SBE_SOURCE, objParam1, ref rlErrCode);
			if (!bRes)
			{
				CAVerDebug.Log("Create SbeSourceGraph is Fail.");
				return bRes;
			}

			bRes = m_objSrcCtrl.SetNotifyWnd(objProfile.pMainWnd.ToInt32(), (int)ControllayerConstance.WM_TIMESHIFT_DISPLAYCHANGE);
			if (!bRes)
			{
				CAVerDebug.Log("SetNotifyWnd[WM_TIMESHIFT_DISPLAYCHANGE] is Fail.");
			}
			#endregion  [CreateGraph][SBE_SOURCE]

			return bRes;			
		}

		/// <summary>
		/// PIP capture reuses the hardware path unchanged.
		/// </summary>
		public override bool InitPIPCaptureState(Object objParam, uint unPipeID, ref long rlErrCode)
		{
			return InitHwCaptureState(objParam, unPipeID, ref rlErrCode);
		}

		/// <summary>
		/// Pushes the stored CurrentPos to the source graph as its timeline position; set
		/// CurrentPos before calling.
		/// </summary>
		public bool ReSetCureentPos()
		{
			bool bRes = false;

			if (this.m_objSrcCtrl == null)
			{
				CAVerDebug.Log("SourceManager is Fail(Null).");
				return bRes;
			}

			AVSourceManagerParam objAVSourceMgrParam = new AVSourceManagerParam();
			objAVSourceMgrParam.llCurrentPos = m_objTimeInfo.m_lCurrentPos;

			/*設定當前Timeline的位置*/
			bRes = this.m_objSrcCtrl.SetSourceManagerParam((uint)AVSourceManagerAction.AVSRM_SBE_CURPOS, objAVSourceMgrParam);
			if (!bRes)
			{
				CAVerDebug.Log("Set CurrentPos is FAIL.");
				return false;
			}

			return bRes;
		}

		/// <summary>
		/// Replaces the source graph with a new CSourceMaster on the sink's current shared memory,
		/// while the sink keeps buffering. The video is reattached to EVRWindowHandle when
		/// bIsActive is set. The graph is then run, and the stored playback position is restored.
		/// Any failed step returns false, leaving m_objSrcCtrl as far as it got.
		/// </summary>
		public bool RebuildSourceGraph(bool bIsActive = true)
		{
			bool bRes = false;
			CTIMESHIFT_STATE_PARAM objProfile = m_objProfile as CTIMESHIFT_STATE_PARAM;
			if (objProfile == null)
			{
				CAVerDebug.Log("[InitState]Transform to CTIMESHIFT_STATE_PARAM is Fail.");
				return bRes;
			}
			string strMemoryName = string.Empty;
			string strMutexName = string.Empty;
			// The sink must still exist; m_objSinkCtrl is not null-checked before this call.
			bRes = this.m_objSinkCtrl.GetShareMemInfo(ref strMemoryName, ref strMutexName);
			if (!bRes)
			{
				CAVerDebug.Log("Get ShareMemInfo is Fail.");
				return bRes;
			}
			if(objProfile.bIsMP4)
			{
				objProfile.objMP4TimeShiftParam.mp4Info.bstrMemoryName = strMemoryName;
				objProfile.objMP4TimeShiftParam.mp4Info.bstrMutexName = strMutexName;
			}
			if(this.m_objSrcCtrl != null)
			{
				bRes = this.m_objSrcCtrl.StopGraph();
				if (!bRes)
				{
					CAVerDebug.Log("Stop SbeSrcCtrl return Fail.");				
				}
				bRes = this.m_objSrcCtrl.CloseGraph();
				if (!bRes)
				{
					CAVerDebug.Log("Close SbeSrcCtrl return Fail.");				
				}	
				// The old source is stopped and closed even if either call fails, and then
				// discarded.
				this.m_objSrcCtrl = null;
			}
			this.m_objSrcCtrl = new CSourceMaster(HWInfo);
			bRes = this.m_objSrcCtrl.CoCreateInstance();
			if (!bRes)
			{
				CAVerDebug.Log("CoCreateInstance SbeSourceGraph  is Fail.");
				return bRes;
			}

			SOURCE_PARAM objParam1 = objProfile.objSourceParam;
			objParam1.bstrMemoryName = strMemoryName;
			objParam1.bstrMutexName = strMutexName;
			bRes = this.SetSourceParam(ref objParam1);
			if (!bRes)
			{
				CAVerDebug.Log("SetSourceParam is Fail.");
				return bRes;
			}			
			long lErrCode = 0;
			bRes = m_objSrcCtrl.CreateGraph(AVGraphMode.GRAPH_SBE_SOURCE, objParam1, ref lErrCode);
			if (!bRes)
			{
				CAVerDebug.Log("Create SbeSourceGraph is Fail.");
				return bRes;
			}

			bRes = m_objSrcCtrl.SetNotifyWnd(objProfile.pMainWnd.ToInt32(), (int)ControllayerConstance.WM_TIMESHIFT_DISPLAYCHANGE);
			if (!bRes)
			{
				CAVerDebug.Log("SetNotifyWnd[WM_TIMESHIFT_DISPLAYCHANGE] is Fail.");
			}
			// With no EVR window, or when bIsActive is false, the graph runs without a parent
			// window or video rectangle.
			if (this.EVRWindowHandle != IntPtr.Zero && m_objSrcCtrl != null)
			{
	            if (bIsActive)
	            {
	                bRes = this.m_objSrcCtrl.SetParentWindow(EVRWindowHandle.ToInt32());
	                if (!bRes)
	                {
	                  CAVerDebug.Log("SetParentWindow is Fail.");

	                }

	                InfoTracker.RECT EVRWindowRect = new InfoTracker.RECT();

	                // A failed rectangle lookup returns before the graph is run, while a failed
	                // reparenting or SetVideoRect is only logged.
	                bRes = InfoTracker.CPlusHelp.GetWindowRect(EVRWindowHandle, ref EVRWindowRect);
	                if (!bRes)
	                {
	                    return bRes;
	                  }

	                AV_RECT BufferRect = new AV_RECT();
	                BufferRect.lbottom = EVRWindowRect.Bottom;
	                BufferRect.lleft = EVRWindowRect.Left;
	                BufferRect.lright = EVRWindowRect.Right;
	                BufferRect.ltop = EVRWindowRect.Top;

	                bRes = this.m_objSrcCtrl.SetVideoRect(BufferRect);
	                if (!bRes)
	                {
	                    CAVerDebug.Log("SetVideoRect is Fail.");
	                }


	            }  
			}
			/*讓SBE_Source Graph 渲染畫面VMR*/
			bRes = m_objSrcCtrl.RunGraph(ref lErrCode);
			if (!bRes)
			{
				CAVerDebug.Log("Run SbeSourceGraph is Fail.");
				return bRes;
			}
			/*取得SBE_Source Graph 的總時間*/
			AVSourceManagerParam objAVSourceMgrParam = new AVSourceManagerParam();
			bRes = this.m_objSrcCtrl.GetSourceManagerParam((uint)AVSourceManagerAction.AVSRM_SBE_DUR, ref objAVSourceMgrParam);
			if (!bRes)
			{
				CAVerDebug.Log("[GetSourceManagerParam][AVSRM_SBE_DUR] is FAIL.");
				return bRes;
			}
			// The duration is only logged; m_objTimeInfo.m_lDuration keeps the value computed at
			// init.
			long llDuration = objAVSourceMgrParam.llDuration;
			CAVerDebug.Log("Rebuild Graph Duration = {0}", llDuration.ToString());

			objAVSourceMgrParam = new AVSourceManagerParam();
			// Restores the position saved in m_objTimeInfo, so playback resumes where it was
			// before the rebuild.
			objAVSourceMgrParam.llCurrentPos = m_objTimeInfo.m_lCurrentPos;
			CAVerDebug.Log("Rebuild Graph CurrentPos = {0}", m_objTimeInfo.m_lCurrentPos.ToString());
			/*設定當前Timeline的位置*/
			bRes = this.m_objSrcCtrl.SetSourceManagerParam((uint)AVSourceManagerAction.AVSRM_SBE_CURPOS, objAVSourceMgrParam);
			if (!bRes)
			{
				CAVerDebug.Log("Set CurrentPos is FAIL.");
				return bRes;
			}

			return bRes;
		}
	}
}
