/*
 * Routes picture-in-picture merging between source capture devices and one main PIP device.
 * Sources are found by display name through GetActiveDevice and the main device through
 * GetPIPMainDevice. Video, image, text marquee, web and audio data are turned into stream
 * structures and handed to the main device. A shared list of PIP_SLAVE_INFO entries, guarded by
 * m_lockList, records the merged sources, and UpdatePIPMergeOrder walks it to give each stream a
 * priority on the main device. Per-frame callbacks are gated by m_bStopReceivePIPCallback (set
 * through SetPIPCallbackStopState), and web/DTV frames are gated by m_bStopMergeWeb_Dtv (set by
 * EnableToMergePIPWeb_Dtv).
 */
namespace Controllayer
{
    using GraphManagerLib;
    using InfoTracker;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using Controllayer.CapDevice;

    public sealed partial class CControllayer
    {
        #region Record Merge Audio

        /// <summary>
        /// Reads the merge-audio format from the source named strDisplayName, gives it to the main
        /// device, and then turns on the source's audio callback. The format is set on the main
        /// device before the callback is enabled, so samples never arrive before a format is known.
        /// If SetMergeAudioInfo fails, the callback is left untouched. Returns false when the audio
        /// processor is off, a device is missing, or any device call fails.
        /// </summary>
        public bool SetMergeAudioInfoAndCallback(string strDisplayName, bool bEnable, bool bIsPIPCtrl = true)
        {
            CAVerDebug.Log("[TestDev] SetMergeAudioInfoAndCallback +");
            bool bResult = false;

            if (!bEnableAudioProcessor)
            {
                CAVerDebug.Log("[TraceA] Disable AudioProcessor!!!");
                return bResult;
            }

            CCapDevice objMainDevice = null;
            // A failed lookup is only logged here, because the check below falls back to another
            // device.
            bResult = GetPIPMainDevice(out objMainDevice);
            if (!bResult)
            {
                CAVerDebug.Log("[TraceA] GetPIPMainDevice fail.");
            }

            // When there is no PIP main device, or it is in BLANK_STATE, the device shown in
            // single-display mode (m_strCurSingleDisplayName) becomes the audio target instead.
            if (objMainDevice == null || DeviceState.BLANK_STATE == objMainDevice.DeviceState)
            {
                bResult = GetActiveDevice(m_strCurSingleDisplayName, out objMainDevice);
                if (!bResult)
                {
                    CAVerDebug.Log("[TraceA] GetCurSingleDevice fail.");
                    return bResult;
                }
            }

            CCapDevice objDevice = null;
            bResult = GetActiveDevice(strDisplayName, out objDevice);
            if (!bResult)
            {
                CAVerDebug.Log("[TraceA] GetActiveDevice return false.");
                return bResult;
            }

            //ignore audio if mixer
            if (Convert.ToBoolean(objDevice.HWInfo & 0x00200000u))
            {
                return true;
            }

            // A source whose audio was stopped by hand is refused only for PIP control calls
            // (bIsPIPCtrl true). Other callers carry on and re-enable its merge audio.
            if (objDevice.IsStopAudioManual)
            {
                if (bIsPIPCtrl)
                {
                    return false;
                }
            }

            AV_AUDIO_DATA objAudioData = new AV_AUDIO_DATA();

            CAVerDebug.Log("[TraceA] + GetMergeAudioInfo");
            bResult = objDevice.GetMergeAudioInfo(ref objAudioData);
            CAVerDebug.Log("[TraceA] - GetMergeAudioInfo");

            if (!bResult)
            {
                CAVerDebug.Log("[TraceA] GetMergeAudioInfo return false.");
                return bResult;
            }

            CAVerDebug.Log
            (
            "[TraceA] [ResetMergeAudioInfo]" +
            " guidSocket = " + objAudioData.guidSocket +
            ", strDisplayName = " + strDisplayName
            );


            CAVerDebug.Log
            (
            "[TraceA] [ResetMergeAudioInfo]" +
            " guidSocket = " + objAudioData.guidSocket +
            ", bUseOriginal = " + objAudioData.bUseOriginal +
            ", dwChannels = " + objAudioData.dwChannels +
            ", dwAudioType = " + objAudioData.dwAudioType +
            ", dwSamplingRate = " + objAudioData.dwSamplingRate +
            ", dwBitsPerSample = " + objAudioData.dwBitsPerSample
            );

            // Fills the source's sample-rate settings. Only the line-PCM rate is used: when it is
            // above zero it replaces the sampling rate from GetMergeAudioInfo. For example, 48000
            // overrides whatever dwSamplingRate held, and 0 leaves it as it was.
            uint espdwLinePCM = 0;
            uint espdwPCM = 0;
            uint espdwWave = 0;
            bool espbAudioAutoDetection = false;
            bResult = objDevice.GetAudioSampleRate(ref espdwLinePCM, ref espdwPCM, ref espdwWave, ref espbAudioAutoDetection);
            if (bResult && espdwLinePCM > 0)
            {
                objAudioData.dwSamplingRate = espdwLinePCM;
            }

            // The per-device FIX_AUDIO_PTS_JUMP feature value becomes a flag: any nonzero value
            // gives true, and 0 gives false.
            int fixAudioPTSJump = CControllayer.Singleton.FeatureParser.GetDeviceInfo<int>(strDisplayName, CDeviceFeatureParser.DeviceFeature.FIX_AUDIO_PTS_JUMP);
            bool result = Convert.ToBoolean(fixAudioPTSJump);

            // Names containing VIDEO_FILE_SPLIT always pass false, whatever the feature value is.
            if (strDisplayName.Contains(ControllayerConstance.VIDEO_FILE_SPLIT))
            {
                result = false;
            }

            CAVerDebug.Log("[TraceA] + SetMergeAudioInfo");
            bResult = objMainDevice.SetMergeAudioInfo(objAudioData, bEnable, result);
            CAVerDebug.Log("[TraceA] - SetMergeAudioInfo");
            if (!bResult)
            {
                CAVerDebug.Log("[TraceA] SetMergeAudioInfo return false.");
                return bResult;
            }

            CAVerDebug.Log("[TraceA] + SetAudioCallback");
            bResult = objDevice.SetAudioCallback(bEnable);
            CAVerDebug.Log("[TraceA] - SetAudioCallback");
            if (!bResult)
            {
                CAVerDebug.Log("[TraceA] SetAudioCallback return false.");
                return bResult;
            }

            CAVerDebug.Log("[TestDev] SetMergeAudioInfoAndCallback -");
            return bResult;
        }

        /// <summary>
        /// Web counterpart of SetMergeAudioInfoAndCallback. It takes ready-made audio data and has
        /// no fallback to the single-display device. It always passes false for the PTS-jump flag
        /// and enables no source callback, because the only device touched is the PIP main device.
        /// </summary>
        public bool SetWebMergeAudioInfoAndCallback(AV_AUDIO_DATA objAudioData, bool bEnable)
        {
            bool bResult = false;
            if (!bEnableAudioProcessor)
            {
                return bResult;
            }

            CCapDevice objMainDevice = null;
            bResult = GetPIPMainDevice(out objMainDevice);
            if (!bResult)
            {
                return bResult;
            }

            bResult = objMainDevice.SetMergeAudioInfo(objAudioData, bEnable, false);
            if (!bResult)
            {
                return bResult;
            }

            return bResult;
        }

        #endregion


        #region PIP Merge List

        /// <summary>
        /// Adds or removes one entry in m_listMergeInfo, matching entries by unStreamID. A null
        /// videoInfo is ignored, and the list is created on first use.
        /// </summary>
        private void UpdatePIPMergeList(PIP_SLAVE_INFO videoInfo, bool bAdd)
        {
            if (videoInfo == null)
            {
                return;
            }

            // Every list change below happens under m_lockList. UpdatePIPMergeOrder and
            // SetPIPMergeList take the same lock again; a C# lock is re-entrant on the same
            // thread, so the nested calls do not block.
            lock (m_lockList)
            {
                if (m_listMergeInfo == null)
                {
                    m_listMergeInfo = new List<PIP_SLAVE_INFO>();
                }

                int nIndex = -1;
                if (m_listMergeInfo.Count > 0)
                {
                    // Null entries are skipped by the match, so they never count as duplicates.
                    nIndex = m_listMergeInfo.FindIndex(x => x != null && x.unStreamID == videoInfo.unStreamID);
                }

                if (bAdd)
                {
                    // An existing stream ID is replaced in place and keeps its position. A new one
                    // is inserted at index 0. Because UpdatePIPMergeOrder gives the lowest number
                    // to the last entry, a newly added stream gets the highest priority number.
                    if (nIndex != -1)
                    {
                        m_listMergeInfo[nIndex] = videoInfo;
                    }
                    else
                    {
                        m_listMergeInfo.Insert(0, videoInfo);
                    }
                    // After an add, priorities are recalculated and the same list object is
                    // reassigned. Removal only drops the entry and does not renumber the remaining
                    // streams.
                    UpdatePIPMergeList(m_listMergeInfo);
                }
                else
                {
                    if (nIndex != -1)
                    {
                        m_listMergeInfo.RemoveAt(nIndex);
                    }
                }

            }

        }

        /// <summary>
        /// Pushes priorities from listPIPInfo to the main device first, then makes that list the
        /// shared merge list. The priorities are sent even if the list cannot be stored.
        /// </summary>
        public void UpdatePIPMergeList(List<PIP_SLAVE_INFO> listPIPInfo)
        {
            CAVerDebug.Log("+");
            UpdatePIPMergeOrder(listPIPInfo);
            SetPIPMergeList(listPIPInfo);
            CAVerDebug.Log("-");
        }

        /// <summary>
        /// Replaces the shared merge list. A null list is accepted only when bClear is true, which
        /// resets the shared list to null.
        /// </summary>
        public void SetPIPMergeList(List<PIP_SLAVE_INFO> listMergeInfo, bool bClear = false)
        {
            if (!bClear && listMergeInfo == null)
            {
                return;
            }

            lock (m_lockList)
            {
                // The old list is emptied in place only when it is a different object. Without the
                // ReferenceEquals check, passing m_listMergeInfo itself (as UpdatePIPMergeList
                // does) would clear the list that is about to be stored. Any other holder of the
                // old list object also sees it emptied.
                if (m_listMergeInfo != null && !ReferenceEquals(m_listMergeInfo, listMergeInfo))
                {
                    m_listMergeInfo.Clear();
                    m_listMergeInfo = null;
                }
                m_listMergeInfo = listMergeInfo;
            }
        }

        /// <summary>
        /// Recalculates priorities from the shared list, but only for the PIP_BASE_CAPTURE device
        /// name. Any other name returns false without touching anything.
        /// </summary>
        public bool SetUpdatePIPMergeOrder(string strDeviceName, bool bForceEnableChromaKey = false)
        {
            if (strDeviceName != ControllayerConstance.PIP_BASE_CAPTURE)
            {
                return false;
            }

            return UpdatePIPMergeOrder(m_listMergeInfo, bForceEnableChromaKey);
        }

        /// <summary>
        /// Assigns main-device stream priorities by walking the list from last to first. Priority 0
        /// is left for the main capture device, so numbering starts at 1 and rises by 100 per
        /// non-null entry. Example: the list [A, null, C] gives C priority 1 and A priority 101.
        /// Null entries use no number. Returns false for a null or empty list, or when the main
        /// device is missing. Otherwise it returns true even if single priority calls fail.
        /// </summary>
        private bool UpdatePIPMergeOrder(List<PIP_SLAVE_INFO> listPIPInfo, bool bForceEnableChromaKey = false)
        {
            CAVerDebug.Log("+");
            bool bResult = false;
            if (listPIPInfo == null || listPIPInfo.Count == 0)
            {
                return bResult;
            }

            lock (m_lockList)
            {
                CCapDevice objMainDevice = null;
                bResult = GetPIPMainDevice(out objMainDevice);
                if (!bResult || objMainDevice == null)
                {
                    CAVerDebug.Log("GetPIPMainDevice fail.");
                    return bResult;
                }

                uint unPriority = 1;//0 is for main capture devcie
                for (int i = listPIPInfo.Count() - 1; i >= 0; i--)
                {
                    try
                    {
                        if (listPIPInfo[i] == null)
                        {
                            continue;
                        }

                        // With bForceEnableChromaKey set, each listed source found by display name
                        // is marked to force chroma key before its priority is set.
                        if (bForceEnableChromaKey)
                        {
                            CCapDevice objTempGraph = null;
                            bResult = GetActiveDevice(listPIPInfo[i].strDisplayName, out objTempGraph);
                            if (bResult)
                            {
                                ((CCapSingleGraphDevice)objTempGraph).bForceEnableChromaKey = true;
                            }
                        }

                        if (listPIPInfo[i] == null)
                        {
                            continue;
                        }

                        CAVerDebug.Log("SetPriority: StreamID = " + listPIPInfo[i].unStreamID + ", DisplayName = " + listPIPInfo[i].strDisplayName + ", Priority = " + unPriority);
                        bResult = objMainDevice.SetVideoStreamPriority(listPIPInfo[i].unStreamID, unPriority, listPIPInfo[i].bIsImage);
                        if (!bResult)
                        {
                            CAVerDebug.Log("StreamID: " + listPIPInfo[i].unStreamID + " SetVideoStreamPriority fail.");
                        }
                        unPriority += 100;
                    }
                    catch (Exception ex)
                    {
                        CAVerDebug.Log("Error: " + ex.Message);
                    }
                }
            }
            CAVerDebug.Log("-");

            return true;
        }

        /// <summary>
        /// Reads a stream's priority from the main device into unPriorityID. Once the main device
        /// is found it returns true, whatever the device call returned.
        /// </summary>
        public bool GetVideoStreamPriority(uint unStreamID, ref uint unPriorityID)
        {
            CAVerDebug.Log("+");
            bool bResult = false;
            CCapDevice pipDevice = null;
            bResult = GetPIPMainDevice(out pipDevice);
            if (!bResult)
            {
                CAVerDebug.Log("GetPIPMainDevice fail.");
                return bResult;
            }

            bResult = pipDevice.GetVideoStreamPriority(unStreamID, ref unPriorityID);
            CAVerDebug.Log("-");
            return true;
        }
        /// <summary>
        /// Sets one stream's priority on the main device directly, without touching
        /// m_listMergeInfo. As with the getter, it returns true once the main device is found.
        /// </summary>
        public bool SetVideoStreamPriority(uint unStreamID, uint unPriorityID, bool bIsImage)
        {
            CAVerDebug.Log("+");
            bool bResult = false;
            CCapDevice pipDevice = null;
            bResult = GetPIPMainDevice(out pipDevice);
            if (!bResult)
            {
                CAVerDebug.Log("GetPIPMainDevice fail.");
                return bResult;
            }

            bResult = pipDevice.SetVideoStreamPriority(unStreamID, unPriorityID, bIsImage);
            CAVerDebug.Log("-");
            return true;
        }

        #endregion

        #region PIP Merge
        /// <summary>
        /// Configures one source device as a mixed PIP stream on the main device. It takes format
        /// and size from the source, applies clipping and mirroring, chroma key and face beauty,
        /// and optionally refreshes priorities. The result is the SetMergeVideoInfo result when
        /// GetWindowsVersion is below 100. Otherwise bResult still holds the true from
        /// GetPIPMainDevice.
        /// </summary>
        public bool MergePIPDevice(PIP_SLAVE_INFO info, bool bUpdateList = false)
        {
            CAVerDebug.Log("[TestDev] MergePIPDevice +");
            bool bResult = false;
            if (info == null)
            {
                CAVerDebug.Log("return false : PIP_SLAVE_INFO is null");
                return bResult;
            }

            CCapDevice objDevice = null;
            bResult = GetActiveDevice(info.strDisplayName, out objDevice);
            if (!bResult)
            {
                CAVerDebug.Log("GetActiveDevice fail.");
                return bResult;
            }

            // The info is stored on the source before the main device is looked up, so it stays
            // stored even when a later step fails.
            objDevice.PIPInfo = info;

            CCapDevice objMainDevice = null;
            bResult = GetPIPMainDevice(out objMainDevice);
            if (!bResult)
            {
                CAVerDebug.Log("[TraceA] GetPIPMainDevice fail.");
                return bResult;
            }

            AV_VIDEO_STREAM objVideoInfo = ControllayerHelp.SlaveInfo2VideoStream(info);

            CAVerDebug.Log
                (
                    "[TraceB] SetMergeVideoInfo:" +
                    " dwStreamID = " + objVideoInfo.dwStreamID +
                    ", strDevDisplayName = " + objVideoInfo.bstrDisplayName +
                    ", bEnable=" + objVideoInfo.bEnableMix +
                    ", left = " + objVideoInfo.rcMixPosition.lleft +
                    ", top = " + objVideoInfo.rcMixPosition.ltop +
                    ", right = " + objVideoInfo.rcMixPosition.lright +
                    ", bottom = " + objVideoInfo.rcMixPosition.lbottom
                );

            ((CCapSingleGraphDevice)objDevice).GetMergeVideoInfo(
                    ref objVideoInfo.dwPixelFormat,
                    ref objVideoInfo.nColorSpace,
                    ref objVideoInfo.dwWidth,
                    ref objVideoInfo.dwHeight,
                    ref objVideoInfo.dwStride,
                    ref objVideoInfo.bFlipUpDown,
                    ref objVideoInfo.nMaxMetadataLuminance);


            //bug ID:34924
            if (objVideoInfo.dwWidth <= 0 || objVideoInfo.dwHeight <= 0 || objVideoInfo.dwStride <= 0)
            {
                // Stops before any main-device call when the source reports a zero width, height
                // or stride.
                return false;
            }

            // Hidden source audio mutes the wave effect here. Nothing in this method unmutes it
            // when the flag is clear.
            if (info.bIsSourceAudioHidden)
            {
                ((CCapSingleGraphDevice)objDevice).SetWaveEffectMute(true);
            }

            // Keeps the unclipped size for building the crop rectangle on the other
            // Windows-version path.
            uint originalW = objVideoInfo.dwWidth;
            uint originalH = objVideoInfo.dwHeight;

            if (info.stImmediateVideoMirrorStatus.nClipBottom != 0 ||
                info.stImmediateVideoMirrorStatus.nClipLeft != 0 ||
                info.stImmediateVideoMirrorStatus.nClipRight != 0 ||
                info.stImmediateVideoMirrorStatus.nClipTop != 0)
            {
                // The merged size is shrunk by the clip margins only when the pixel format is not
                // 4 and GetWindowsVersion is below 100. Example: 1920x1080 with left 100, right
                // 20, top 0 and bottom 40 becomes 1800x1040.
                if (objVideoInfo.dwPixelFormat != 4u && (int)GetWindowsVersion() < 100)
                {
                    objVideoInfo.dwWidth = originalW -
                        (uint)info.stImmediateVideoMirrorStatus.nClipRight -
                        (uint)info.stImmediateVideoMirrorStatus.nClipLeft;


                    objVideoInfo.dwHeight = originalH -
                        (uint)info.stImmediateVideoMirrorStatus.nClipBottom -
                        (uint)info.stImmediateVideoMirrorStatus.nClipTop;

                    CAVerDebug.Log("[TestClip] MergePIPDevice Clip top = " + info.stImmediateVideoMirrorStatus.nClipTop +
                        ", bottom = " + info.stImmediateVideoMirrorStatus.nClipBottom +
                        ", left = " + info.stImmediateVideoMirrorStatus.nClipLeft +
                        ", right = " + info.stImmediateVideoMirrorStatus.nClipRight +
                        ", ori width = " + originalW +
                        ", ori height = " + originalH +
                        ", new width = " + objVideoInfo.dwWidth +
                        ", new height = " + objVideoInfo.dwHeight);
                }
            }


            AVER_VIDEO_MIRROR_STATUS eStatus = (AVER_VIDEO_MIRROR_STATUS)info.stImmediateVideoMirrorStatus.unMirrorStatus;

            // On this path the clip margins are passed as rcClipRect together with the display
            // name in one SetMergeVideoInfo call, whose result becomes bResult.
            if ((int)GetWindowsVersion() < 100)
            {
                objVideoInfo.rcClipRect.lleft = info.stImmediateVideoMirrorStatus.nClipLeft;
                objVideoInfo.rcClipRect.lright = info.stImmediateVideoMirrorStatus.nClipRight;
                objVideoInfo.rcClipRect.ltop = info.stImmediateVideoMirrorStatus.nClipTop;
                objVideoInfo.rcClipRect.lbottom = info.stImmediateVideoMirrorStatus.nClipBottom;
                objVideoInfo.bstrDisplayName = info.strDisplayName;
                bResult = objMainDevice.SetMergeVideoInfo(objVideoInfo);
            }

            // The source overlay is resized to the possibly clipped width and height. Priorities
            // are refreshed only when bUpdateList is set.
            if (bResult)
            {
                ((CCapSingleGraphDevice)objDevice).SetNewVideoOverlayInfo(objVideoInfo.dwWidth, objVideoInfo.dwHeight);
                if (bUpdateList)
                {
                    UpdatePIPMergeOrder(m_listMergeInfo);
                }
            }
            RECT SetMirrorClipRect = default(RECT);

            // On this path clipping is sent as a crop rectangle in absolute pixels rather than as
            // margins. Example: 1920x1080 with left 100, right 20, top 10 and bottom 40 gives Left
            // 100, Top 10, Right 1900, Bottom 1040, along with the mirror status as an int.
            if ((int)GetWindowsVersion() >= 100)
            {
                SetMirrorClipRect.Top    = info.stImmediateVideoMirrorStatus.nClipTop;
                SetMirrorClipRect.Left   = info.stImmediateVideoMirrorStatus.nClipLeft;
                SetMirrorClipRect.Right  = (int)originalW - info.stImmediateVideoMirrorStatus.nClipRight;
                SetMirrorClipRect.Bottom = (int)originalH - info.stImmediateVideoMirrorStatus.nClipBottom;

                SetCropVideoRectByAVerVMR12(info.strDisplayName, SetMirrorClipRect,(int)eStatus);
            }

            CAVerDebug.Log
                (
                    "[TestMerge] Controllayer MeregePIPDevice objVideoInfo " +
                    "dev = " + objVideoInfo.bstrDisplayName +
                    " bEnableMix = " + objVideoInfo.bEnableMix +
                    " bFlip = " + objVideoInfo.bFlipUpDown

                );

            // Link mode starts as true, so it stays true unless GetDeviceLinkMode changes it. The
            // source's stream ID is reset to the merged ID only when mixing is enabled, the device
            // has the RESET_VIDEO_STREAM_ID feature, and link mode is true.
            bool enable = true;
            CControllayer.Singleton.GetDeviceLinkMode(info.strDisplayName, ref enable);
            bool result = CControllayer.Singleton.FeatureParser.GetDeviceInfo<bool>(info.strDisplayName, CDeviceFeatureParser.DeviceFeature.RESET_VIDEO_STREAM_ID);
            if (Convert.ToBoolean(objVideoInfo.bEnableMix) && result == true)
            {
                if (enable == true)
                {
                    ((CCapSingleGraphDevice)objDevice).SetVideoStreamId(objVideoInfo.dwStreamID);
                }
            }

            // The video info is sent to the main device again on every path, after any stream-ID
            // reset. The result of this call is not used.
            objMainDevice.SetMergeVideoInfo(objVideoInfo);

            // Mirror status is applied on the main device by stream ID and mix position; that
            // result is only logged. The same status is then set on the source device.
            bool bRes = ((CCapPIPDevice)objMainDevice).SetMirrorStatusByAVerVMR(objVideoInfo.dwStreamID, objVideoInfo.rcMixPosition, eStatus);

            CAVerDebug.Log
                (
                    "[TestMerge] Controllayer MergePIPDevice objVideonfo.dwStreamID=" + objVideoInfo.dwStreamID +
                    " SetMirrorStatusByAVerVMR eStatus=" + eStatus +
                    " bRetMirror = " + bRes
                );

            ((CCapSingleGraphDevice)objDevice).SetMirrorStatus(eStatus);

            CAVerDebug.Log
                (
                    "[TestMerge] Controllayer MergePIPDevice SetMirrorStatus eStatus=" + eStatus
                );



            // Chroma key is applied only for keying type 1 when the source has chroma key enabled.
            // Below version 100 it uses YUV and offset with fixed trailing values 20 and 10.
            // Otherwise it uses the RGB colour, RGB offset, smooth and spill values from keyInfo.
            if ((objDevice.PIPInfo.keyInfo.unKeyingType == 1u) && ((CCapSingleGraphDevice)objDevice).bEnableChromaKey == true)
            {
                if ((int)CControllayer.Singleton.GetWindowsVersion() < 100)
                {
                    uint unYUV = objDevice.PIPInfo.keyInfo.unYUV;
                    uint unOffset = objDevice.PIPInfo.keyInfo.unOffset;
                    EnableChromaKeyEffectForAVerVMR(info.strDisplayName, 0, unYUV, unOffset, 20, 10);
                }
                else
                {
                    uint unRGB = objDevice.PIPInfo.keyInfo.unRGB;
                    uint unRGBOffset = objDevice.PIPInfo.keyInfo.unRGBOffset;
                    uint unSmooth = objDevice.PIPInfo.keyInfo.unSmooth;
                    uint unSpill = objDevice.PIPInfo.keyInfo.unSpill;
                    EnableChromaKeyEffectForAVerVMR(
                        info.strDisplayName,
                        0,
                        unRGB,
                        unRGBOffset,
                        unSmooth,
                        unSpill
                    );
                }
            }
            // Face beauty is applied only when GetWindowsVersion is 100 or more. Mode 1 takes the
            // smooth level and mode 2 the whiten level, both under the same enable flag.
            if ((int)GetWindowsVersion() >= 100)
            {
                EnableFaceBeautyFilter(info.strDisplayName, info.bEnableFaceBeauty, 1, info.unSmoothLevel);
                EnableFaceBeautyFilter(info.strDisplayName, info.bEnableFaceBeauty, 2, info.unWhitenLevel);
            }

            objMainDevice = null;
            objDevice = null;
            CAVerDebug.Log("[TestDev] MergePIPDevice -");
            return bResult;
        }

        /// <summary>
        /// Merges a still image as a PIP stream through the main device's MergeImageSample, passing
        /// bIsAfterGraphIsReady through unchanged. Priorities are refreshed only after success when
        /// bUpdateList is set.
        /// </summary>
        public bool MergePIPImage(PIP_SLAVE_INFO info, bool bUpdateList = false, bool bIsAfterGraphIsReady = false)
        {
            CAVerDebug.Log("+");
            bool bResult = false;

            if (info == null)
            {
                CAVerDebug.Log("return false : PIP_SLAVE_INFO is null");
                return bResult;
            }

            CCapDevice objDevice = null;
            bResult = GetPIPMainDevice(out objDevice);
            if (!bResult)
            {
                CAVerDebug.Log("GetPIPMainDevice fail.");
                return false;
            }

            AV_VIDEO_STREAM objVideoInfo = ControllayerHelp.SlaveInfo2VideoStream(info);

            CAVerDebug.Log
                (
                    "[TraceB] MergeImage:" +
                    " dwStreamID = " + objVideoInfo.dwStreamID +
                    ", bstrImgFileName = " + objVideoInfo.bstrImgFileName +
                    ", bEnable = " + objVideoInfo.bEnableMix +
                    ", left = " + objVideoInfo.rcMixPosition.lleft +
                    ", top = " + objVideoInfo.rcMixPosition.ltop +
                    ", right = " + objVideoInfo.rcMixPosition.lright +
                    ", bottom = " + objVideoInfo.rcMixPosition.lbottom
                );

            if (objDevice != null)
            {
                bResult = objDevice.MergeImageSample(objVideoInfo, bIsAfterGraphIsReady);
                if (bResult)
                {
                    if (bUpdateList)
                    {
                        UpdatePIPMergeOrder(m_listMergeInfo);
                    }
                }
                objDevice = null;
            }
            CAVerDebug.Log("-");
            return bResult;
        }

        /// <summary>
        /// Turns web/DTV merging on or off, then sends the stream info to the main device. The stop
        /// flag is set before the device call, so disabling (bEnableMix 0) makes MergePIPWeb_Dtv
        /// return false at once. If the call fails, the flag is cleared and frames are accepted
        /// again.
        /// </summary>
        public bool EnableToMergePIPWeb_Dtv(AV_VIDEO_STREAM objVideoInfo)
        {
            m_bStopMergeWeb_Dtv = !Convert.ToBoolean(objVideoInfo.bEnableMix);

            bool bResult = false;

            CCapDevice objDevice = null;
            bResult = GetPIPMainDevice(out objDevice);
            if (!bResult)
            {
                CAVerDebug.Log("[TraceA] GetPIPMainDevice fail.");
                m_bStopMergeWeb_Dtv = false;
                return bResult;
            }

            CAVerDebug.Log
            (
                "[TraceA] SetMergeVideoInfo Start."
            );

            bResult = objDevice.SetMergeVideoInfo(objVideoInfo);
            if (!bResult)
            {
                CAVerDebug.Log("[TraceA] SetMergeVideoInfo fail.");
                m_bStopMergeWeb_Dtv = false;
                return bResult;
            }

            CAVerDebug.Log
            (
                "[TraceA] SetMergeVideoInfo Dtv End."
            );

            return bResult;
        }

        /// <summary>
        /// Merges one web/DTV frame from pData into the main device with llRefTime set to -1. When
        /// bUpdateList is true no frame is merged. bResult then keeps the true from
        /// GetPIPMainDevice, so the call only refreshes priorities.
        /// </summary>
        public bool MergePIPWeb_Dtv(AV_VIDEO_STREAM objVideoInfo, System.IntPtr pData, bool bUpdateList = false)
        {
            if (m_bStopMergeWeb_Dtv)
            {
                return false;
            }

            AV_VIDEO_STREAM objVideoInfoDup = objVideoInfo;
            objVideoInfoDup.llRefTime = -1;

            bool bResult = false;
            CCapDevice objDevice = null;
            bResult = GetPIPMainDevice(out objDevice);
            if (!bResult)
            {
                CAVerDebug.Log("[TraceA] GetPIPMainDevice fail.");
                return bResult;
            }

            CAVerDebug.Log
            (
            "[TraceA] MergeVideoSample Start."
            );
            if (!bUpdateList)
            {
                bResult = objDevice.MergeVideoSample(objVideoInfoDup, pData);
            }
            CAVerDebug.Log
            (
            "[TraceA] MergeVideoSample End."
            );

            objDevice = null;

            CAVerDebug.Log("[TraceA] -");

            if (bResult)
            {
                if (bUpdateList)
                {
                    UpdatePIPMergeOrder(m_listMergeInfo);
                }
            }
            return bResult;
        }

        /// <summary>
        /// Registers a web stream on the main device with width and height forced to 0, whatever
        /// the caller set. Priorities are refreshed after success when bUpdateList is set.
        /// </summary>
        public bool MergePIPWebDevice(AV_VIDEO_STREAM objVideoInfo, bool bUpdateList = false)
        {
            bool bResult = false;

            CCapDevice objDevice = null;
            bResult = GetPIPMainDevice(out objDevice);
            if (!bResult)
            {
                CAVerDebug.Log("[TraceA] GetPIPMainDevice fail.");
                return bResult;
            }

            objVideoInfo.dwHeight = 0;
            objVideoInfo.dwWidth = 0;
            bResult = objDevice.SetMergeVideoInfo(objVideoInfo);

            if (bResult)
            {
                if (bUpdateList)
                {
                    UpdatePIPMergeOrder(m_listMergeInfo);
                }
            }

            objDevice = null;
            return bResult;
        }

        /// <summary>
        /// Measures strText in the given font through the main device. The result is false when
        /// there is no main device.
        /// </summary>
        public bool GetTextFontSize(long hFont, string strText, ref uint unWidth, ref uint unHeight)
        {
            CAVerDebug.Log("+");
            bool bResult = false;

            CCapDevice objDevice = null;
            bResult = GetPIPMainDevice(out objDevice);
            if (!bResult)
            {
                return false;
            }

            bResult = objDevice.GetTextFontSize(hFont, strText, ref unWidth, ref unHeight);
            CAVerDebug.Log("- return=" + bResult); ;
            return bResult;
        }

        /// <summary>
        /// Builds marquee settings from info.stTextMarqueeInfo and merges them through the main
        /// device. The stream ID comes from info.unStreamID, and the boolean flags are sent as 0 or
        /// 1. bDeleteFont is passed through to MergeTextMarquee.
        /// </summary>
        public bool MergePIPTextMarquee(PIP_SLAVE_INFO info, bool bUpdateList = false, bool bDeleteFont = true, bool bDynamicUpdateText = false)
        {
            CAVerDebug.Log("+");
            bool bResult = false;

            if (info == null)
            {
                CAVerDebug.Log("return false : PIP_SLAVE_INFO is null");
                return bResult;
            }

            CCapDevice objDevice = null;
            bResult = GetPIPMainDevice(out objDevice);
            if (!bResult)
            {
                CAVerDebug.Log("GetPIPMainDevice fail.");
                return false;
            }

            AV_MARQUEEINFO objMarqueeInfo = new AV_MARQUEEINFO();
            objMarqueeInfo.bEnableMix = Convert.ToInt32(info.bEnableMix);
            objMarqueeInfo.bstrMarquee = info.stTextMarqueeInfo.bstrMarquee;
            objMarqueeInfo.dwBKColor = info.stTextMarqueeInfo.dwBKColor;
            objMarqueeInfo.dwDirection = info.stTextMarqueeInfo.dwDirection;
            objMarqueeInfo.dwDuration = info.stTextMarqueeInfo.dwDuration;
            objMarqueeInfo.dwEdgeColor = info.stTextMarqueeInfo.dwEdgeColor;
            objMarqueeInfo.dwEdgeWeight = info.stTextMarqueeInfo.dwEdgeWeight;
            objMarqueeInfo.dwFontColor = info.stTextMarqueeInfo.dwFontColor;
            objMarqueeInfo.dwSpeedByPixels = info.stTextMarqueeInfo.dwSpeedByPixels;
            objMarqueeInfo.dwStartTime = info.stTextMarqueeInfo.dwStartTime;
            objMarqueeInfo.dwStreamID = info.unStreamID;
            objMarqueeInfo.dwTransparency = info.stTextMarqueeInfo.dwTransparency;
            objMarqueeInfo.dwXPos = info.stTextMarqueeInfo.dwXPos;
            objMarqueeInfo.dwYPos = info.stTextMarqueeInfo.dwYPos;
            objMarqueeInfo.lphFont = info.stTextMarqueeInfo.lphFont;
            objMarqueeInfo.dwFontTransparency = info.stTextMarqueeInfo.dwFontTransparency;
            // Copies the display rectangle field by field from the source's Left/Top/Right/Bottom
            // into the marquee's lower-case fields.
            objMarqueeInfo.rcDisplayRect.left = info.stTextMarqueeInfo.rcDisplayRect.Left;
            objMarqueeInfo.rcDisplayRect.top = info.stTextMarqueeInfo.rcDisplayRect.Top;
            objMarqueeInfo.rcDisplayRect.right = info.stTextMarqueeInfo.rcDisplayRect.Right;
            objMarqueeInfo.rcDisplayRect.bottom = info.stTextMarqueeInfo.rcDisplayRect.Bottom;
            objMarqueeInfo.dwHorizontalAlign = info.stTextMarqueeInfo.dwHorizontalAlign;
            objMarqueeInfo.dwVerticalAlign = info.stTextMarqueeInfo.dwVerticalAlign;
            objMarqueeInfo.dwMoveDirection = info.stTextMarqueeInfo.dwMoveDirection;
            objMarqueeInfo.bDynamicUpdate = Convert.ToInt32(bDynamicUpdateText);

            bResult = objDevice.MergeTextMarquee(objMarqueeInfo, bDeleteFont);

            if (bResult)
            {
                if (bUpdateList)
                {
                    UpdatePIPMergeOrder(m_listMergeInfo);
                }
            }

            objDevice = null;
            CAVerDebug.Log("-");
            return bResult;
        }

        /// <summary>
        /// Re-applies priorities from the shared list. It returns silently when the list is null,
        /// and any exception is swallowed.
        /// </summary>
        public void UpdatePIPOrderList()
        {
            if (m_listMergeInfo == null)
            {
                return;
            }
            try
            {
                UpdatePIPMergeOrder(m_listMergeInfo);
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region PIP Source CallBack
        /// <summary>
        /// Per-frame callback for a source video sample. The sample's stream ID is replaced with
        /// the ID stored in the source's PIPInfo before merging. The stop flag is checked only
        /// after both device lookups.
        /// </summary>
        public bool MergePIPVideo(string strDisplayName, AV_VIDEO_STREAM objVideoInfo, System.IntPtr pData)
        {
            CAVerDebug.Log("[TestDev] MergePIPVideo +");
            bool bResult = false;

            CCapDevice objDevice = null;
            bResult = GetActiveDevice(strDisplayName, out objDevice);
            if (!bResult)
            {
                CAVerDebug.Log("[TraceA] GetActiveDevice fail.");
                return bResult;
            }

            PIP_SLAVE_INFO objTemp = objDevice.PIPInfo;
            objVideoInfo.dwStreamID = objTemp.unStreamID;

            CCapDevice objMainDevice = null;
            bResult = GetPIPMainDevice(out objMainDevice);
            if (!bResult)
            {
                CAVerDebug.Log("[TraceA] GetPIPMainDevice fail.");
                return bResult;
            }

            if (m_bStopReceivePIPCallback)
            {
                CAVerDebug.Log("[TestDev] stop callback return");
                return false;
            }

            // When the stored info has mixing off, this sets bEnableMix on the device's PIPInfo.
            // It then reads the source's current format and size and registers the stream on the
            // main device before the first sample is merged. If that registration fails, the
            // sample is dropped.
            if (!objTemp.bEnableMix)
            {
                CAVerDebug.Log("[TestDev] SetMergeVideoInfo bEnableMix false.");

                objDevice.PIPInfo.bEnableMix = true;
                AV_VIDEO_STREAM temp = ControllayerHelp.SlaveInfo2VideoStream(objDevice.PIPInfo);
                ((CCapSingleGraphDevice)objDevice).GetMergeVideoInfo(
                        ref temp.dwPixelFormat,
                        ref temp.nColorSpace,
                        ref temp.dwWidth,
                        ref temp.dwHeight,
                        ref temp.dwStride,
                        ref temp.bFlipUpDown,
                        ref temp.nMaxMetadataLuminance);
                bResult = objMainDevice.SetMergeVideoInfo(temp);
                if (!bResult)
                {
                    CAVerDebug.Log("[TraceA] SetMergeVideoInfo fail.");
                    return bResult;
                }

                CAVerDebug.Log
                (
                "[TraceA] SetMergeVideoInfo End."
                );
            }

            CAVerDebug.Log
            (
            "[TraceA] MergeVideoSample Start."
            );
            bResult = objMainDevice.MergeVideoSample(objVideoInfo, pData);
            CAVerDebug.Log
            (
            "[TraceA] MergeVideoSample End."
            );

            objDevice = null;
            objMainDevice = null;
            CAVerDebug.Log("[TestDev] MergePIPVideo -");
            return bResult;
        }

        /// <summary>
        /// Merges an audio sample on the main device unless PIP callbacks are stopped.
        /// strDisplayName is not read here.
        /// </summary>
        public bool MergePIPAudio(string strDisplayName, AV_AUDIO_STREAM objAudioInfo)
        {
            CAVerDebug.Log("+");
            bool bResult = false;

            CCapDevice pipDevice = null;
            bResult = GetPIPMainDevice(out pipDevice);
            if (!bResult)
            {
                CAVerDebug.Log("GetPIPMainDevice fail.");
                return bResult;
            }

            if (m_bStopReceivePIPCallback)
            {
                CAVerDebug.Log("[TraceB] stop callback return");
                return false;
            }

            CAVerDebug.Log("[TraceB] MergeAudioSample Start");
            bResult = pipDevice.MergeAudioSample(objAudioInfo);
            CAVerDebug.Log("[TraceB] MergeAudioSample End");

            pipDevice = null;

            CAVerDebug.Log("-");
            return bResult;
        }

        /// <summary>
        /// Audio sample merge that remembers a socket GUID in tmpGUID. The first call carrying a
        /// non-empty GUID only stores it and returns true without merging. Later calls with an
        /// empty GUID reuse the stored one. Example: a call with G1 stores G1; the next call with
        /// an empty GUID is merged as G1. A non-empty GUID passes through unchanged.
        /// </summary>
        public bool MergePIPAudio(AV_AUDIO_STREAM objAudioInfo)
        {
            // fist call, tmpGUID = Guid.empty, objAudioInfo.guidSocket = G1
            if (tmpGUID == Guid.Empty && objAudioInfo.guidSocket != Guid.Empty)
            {
                tmpGUID = objAudioInfo.guidSocket;
                return true;
            }

            // second call, tmpGUID = G1, objAudioInfo.guidSocket = empty
            if (objAudioInfo.guidSocket == Guid.Empty && tmpGUID != Guid.Empty)
            {
                objAudioInfo.guidSocket = tmpGUID;
            }


            bool bResult = false;
            CCapDevice pipDevice = null;
            bResult = GetPIPMainDevice(out pipDevice);
            if (!bResult)
            {
                return bResult;
            }

            if (m_bStopReceivePIPCallback)
            {
                return false;
            }

            bResult = pipDevice.MergeAudioSample(objAudioInfo);
            pipDevice = null;
            CAVerDebug.Log("-");
            return bResult;
        }

        /// <summary>
        /// Sets the flag that MergePIPVideo and both MergePIPAudio overloads check before merging.
        /// While it is true, those calls return false and drop their sample.
        /// </summary>
        public void SetPIPCallbackStopState(bool bStop)
        {
            CAVerDebug.Log("[TraceB] SetPIPCallbackStopState = " + bStop);
            m_bStopReceivePIPCallback = bStop;
        }
        #endregion

    }
}
