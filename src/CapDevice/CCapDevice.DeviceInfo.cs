/*
 * Exposes capture-device queries and settings through the graph manager's sink and source
 * controllers. Most methods build a fresh GraphManagerLib.AVSinkManagerParam or
 * AVSourceManagerParam, fill any request fields, and pass it with a method code to m_objSinkCtrl
 * or m_objSrcCtrl. On success they copy the reply fields into the caller's ref argument; when the
 * controller is null they return false and leave the argument as it was. Recording progress and
 * graph state instead go through the pipe controllers held in m_objState, chosen by the record
 * format in the PREVIEW_PARAM profile. A few virtual members return fixed values that a derived
 * class can override.
 */
using System;
using System.Collections.Generic;
using InfoTracker;
using Controllayer.GraphManagerParam;
using Controllayer.REGISTRY;
using CONSTANCES = Controllayer.REGISTRY.CONSTANCES;
namespace Controllayer.CapDevice
{
    abstract partial class CCapDevice
    {
        #region public

        /// <summary>
        /// Get recording progress
        /// </summary>

        public virtual bool GetRecordingProgress(ref uint unNowProgress)
        {
            // Works only when m_objProfile is a PREVIEW_PARAM. The profile's record format picks
            // the controller: TS asks the pipe sink controller and H264 asks the pipe source
            // controller. Any other format leaves bRet false and unNowProgress unchanged.
            CAVerDebug.Log("+");

            bool bRet = false;

            // This early return skips the closing log call, so the log shows a "+" entry with no
            // matching "-" line when the profile is not a PREVIEW_PARAM.
            if (!(m_objProfile is PREVIEW_PARAM))
            {
                return bRet;
            }
            // The cast cannot throw because the is-check above has already ruled out any other
            // profile type, null included.
            switch (((PREVIEW_PARAM)m_objProfile).objUserProfile.eFormat)
            {
                case CONSTANCES.GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_TS:
                    // m_objState and its PipeSinkCtrl are checked for null in turn. If either is
                    // null, the method returns false without asking anything.
                    if (m_objState != null)
                    {
                        ComInterop.CSinkMaster objSinkCtrl = m_objState.PipeSinkCtrl;
                        if (objSinkCtrl != null)
                        {
                            bRet = objSinkCtrl.GetSbeRecordProgress(ref unNowProgress);
                        }
                    }
                    break;
                // H264 recordings report progress through PipeSourceCtrl instead of the sink,
                // using a method with the same name and ref signature.
                case CONSTANCES.GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_H264:
                    if (m_objState != null)
                    {
                        ComInterop.CSourceMaster objSrcCtrl = m_objState.PipeSourceCtrl;
                        if (objSrcCtrl != null)
                        {
                            bRet = objSrcCtrl.GetSbeRecordProgress(ref unNowProgress);
                        }
                    }
                    break;
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Get Graph state
        /// </summary>

        public virtual bool GetGraphState(ref int nNowState)
        {
            // Only H264 profiles query a state, through m_objState.PipeSourceCtrl. A
            // non-PREVIEW_PARAM profile, any other format, or a null state or controller returns
            // false with nNowState unchanged.
            CAVerDebug.Log("+");

            bool bRet = false;

            if (!(m_objProfile is PREVIEW_PARAM))
            {
                return bRet;
            }
            if (((PREVIEW_PARAM)m_objProfile).objUserProfile.eFormat == CONSTANCES.GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_H264)
            {
                if (m_objState != null)
                {
                    ComInterop.CSourceMaster objSrcCtrl = m_objState.PipeSourceCtrl;
                    if (objSrcCtrl != null)
                    {
                        bRet = objSrcCtrl.GetGraphState(ref nNowState);
                    }
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Sends only lAudioVol under the AD_CONTROL code. The rest of the new param object keeps
        /// its default values. GetAudioVolume reads lAudioVol back under the same code.
        /// </summary>
        public virtual bool SetAudioVolume(int nValue)
        {
            CAVerDebug.Log("+ Value={0}", nValue);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                pSinkParam.lAudioVol = nValue;
                bRet = m_objSinkCtrl.SetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_CONTROL, pSinkParam);
            }
            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// Passes the whole AV_COLOR_CTRL under AD_COLOR_CONTROL. GetColorCtrlValues uses the same
        /// code but sets only lProperty to choose which control to read.
        /// </summary>
        public virtual bool SetColorCtrlValues(GraphManagerLib.AV_COLOR_CTRL ColorCtrl)
        {
            CAVerDebug.Log("+ AV_COLOR_CTRL={0}", ColorCtrl);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                pSinkParam.colorCtrl = ColorCtrl;
                bRet = m_objSinkCtrl.SetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_COLOR_CONTROL, pSinkParam);
            }
            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// Registers the window in two steps: first as the notify target with the fixed value 1554,
        /// then as the parent window. The second call runs only if the first succeeded. If the
        /// source controller is null, both are skipped and the result is false.
        /// </summary>
        public virtual bool SetWindowHandle(System.IntPtr pWndHandle)
        {
            bool bRet = false;

            if (m_objSrcCtrl != null)
            {
                // IntPtr.ToInt32 throws OverflowException in a 64-bit process when the handle
                // value lies outside the int range. Nothing here catches that exception.
                int hWndHandle = pWndHandle.ToInt32();
                bRet = m_objSrcCtrl.SetNotifyWnd(hWndHandle, 1554);
                if (bRet)
                    bRet = m_objSrcCtrl.SetParentWindow(hWndHandle);
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// The AV_STABILIZE value is sent as its underlying int in lStabilize under
        /// AD_FILTER_SETTING.
        /// </summary>
        public virtual bool SetStabilizerValue(AV_STABILIZE eValue)
        {
            CAVerDebug.Log("+ Value={0}", eValue);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                pSinkParam.lStabilize = (int)eValue;

                bRet = m_objSinkCtrl.SetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_FILTER_SETTING, pSinkParam);
            }
            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// Reads AD_SOURCE and casts nVideoSource to AV_VIDEO_SOURCE. The cast does not check the
        /// number, so a value with no named member still comes through. The entry log prints the
        /// caller's incoming value, not the result.
        /// </summary>
        public virtual bool GetVideoInput(ref AV_VIDEO_SOURCE eVideoInput)
        {
            CAVerDebug.Log("+ INPUT_SOURCE={0}", eVideoInput);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_SOURCE, ref pSinkParam);
                if (bRet)
                    eVideoInput = (AV_VIDEO_SOURCE)pSinkParam.nVideoSource;
            }
            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// Reports true without querying any controller, whatever the device state.
        /// </summary>
        public virtual bool IsSignalLock()
        {
            CAVerDebug.Log("IsSignalLock");

            bool bRet = false;


            bRet = true;

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Same pattern as GetVideoInput, using the AD_AUDIO_SOURCE code and the nAudioSource field
        /// cast to AV_AUDIO_SOURCE. eAudioInput is written only when the query succeeds.
        /// </summary>
        public virtual bool GetAudioInput(ref AV_AUDIO_SOURCE eAudioInput)
        {
            CAVerDebug.Log("+ AUDIO_INPUT_SOURCE={0}", eAudioInput);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_AUDIO_SOURCE, ref pSinkParam);
                if (bRet)
                    eAudioInput = (AV_AUDIO_SOURCE)pSinkParam.nAudioSource;
            }
            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// Reads the volume under the AD_CONTROL code used by SetAudioVolume. nAudioVolume is
        /// written only on success, so a failed call leaves the caller's value in place.
        /// </summary>
        public virtual bool GetAudioVolume(ref int nAudioVolume)
        {
            CAVerDebug.Log("+ nAudioVolume={0}", nAudioVolume);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_CONTROL, ref pSinkParam);
                if (bRet)
                    nAudioVolume = pSinkParam.lAudioVol;
            }
            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// Copies lMax, lMin and lRange from hwAudioInfo into the caller's HW_ADO, but only when
        /// the AD_AUDIO_VOL_RANGE query succeeds.
        /// </summary>
        public virtual bool GetAudioVolumeRange(ref HW_ADO AudioVolRange)
        {
            CAVerDebug.Log("+ AV_HW_ADO={0}", AudioVolRange);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_AUDIO_VOL_RANGE, ref pSinkParam);
                if (bRet)
                {
                    AudioVolRange.lMax = pSinkParam.hwAudioInfo.lMax;
                    AudioVolRange.lMin = pSinkParam.hwAudioInfo.lMin;
                    AudioVolRange.lRange = pSinkParam.hwAudioInfo.lRange;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// Returns false without querying any controller.
        /// </summary>
        public virtual bool GetCopyProtection()
        {
            CAVerDebug.Log("+");

            bool bRet = false;

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Copies eight video fields from the AD_ORIGINAL_VIDEO_INFO reply. The detail log further
        /// down runs whenever the sink controller exists, even if the query failed, and then prints
        /// the values the caller passed in.
        /// </summary>
        public virtual bool GetOriginalVideoInfo(ref VIDEO_INFO videoInfo)
        {
            CAVerDebug.Log("+ AV_VIDEO_INFO={0}", videoInfo);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_ORIGINAL_VIDEO_INFO, ref pSinkParam);
                if (bRet)
                {
                    videoInfo.bProgressive = pSinkParam.VideoInfo.bProgressive;
                    videoInfo.lFrameRate = pSinkParam.VideoInfo.lFrameRate;
                    videoInfo.lHeight = pSinkParam.VideoInfo.lHeight;
                    videoInfo.lSignalStatus = pSinkParam.VideoInfo.lSignalStatus;
                    videoInfo.lWidth = pSinkParam.VideoInfo.lWidth;
                    videoInfo.nColorInfo = pSinkParam.VideoInfo.nColorInfo;
                    videoInfo.bHdr = pSinkParam.VideoInfo.bHdr;
                    videoInfo.bVrr = pSinkParam.VideoInfo.bVrr;
                }
                // Prints the size, the frame rate with a scan suffix and the signal status. A
                // bProgressive above zero gives "p", else "i": for example 1920, 1080, 60 and 1
                // log as "(1920,1080), frame rate=60p".
                CAVerDebug.Log("GetOriginalVideoInfo = ({0},{1}), frame rate={2}{3}, signalStatus={4}",videoInfo.lWidth, videoInfo.lHeight, videoInfo.lFrameRate, (videoInfo.bProgressive	> 0 ? "p" : "i"), videoInfo.lSignalStatus);
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Returns false and leaves videoInfo untouched.
        /// </summary>
        public virtual bool GetVideoInfo(ref VIDEO_INFO videoInfo)
        {
            return false;
        }

        /// <summary>
        /// Same eight-field copy as GetOriginalVideoInfo, but from the AD_PREVIOUS_VIDEO_INFO code
        /// and without the detail log line.
        /// </summary>
        public virtual bool GetPreviousVideoInfo(ref VIDEO_INFO videoInfo)
        {
            CAVerDebug.Log("+ AV_VIDEO_INFO={0}", videoInfo);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_PREVIOUS_VIDEO_INFO, ref pSinkParam);
                if (bRet)
                {
                    videoInfo.bProgressive = pSinkParam.VideoInfo.bProgressive;
                    videoInfo.lFrameRate = pSinkParam.VideoInfo.lFrameRate;
                    videoInfo.lHeight = pSinkParam.VideoInfo.lHeight;
                    videoInfo.lSignalStatus = pSinkParam.VideoInfo.lSignalStatus;
                    videoInfo.lWidth = pSinkParam.VideoInfo.lWidth;
                    videoInfo.nColorInfo = pSinkParam.VideoInfo.nColorInfo;
                    videoInfo.bHdr = pSinkParam.VideoInfo.bHdr;
                    videoInfo.bVrr = pSinkParam.VideoInfo.bVrr;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// The same param object carries both the request and the reply. nEncoder is set before the
        /// AD_CODEC query, and dwAvailableHwEncodeCodec is read back from it afterwards.
        /// </summary>
        public virtual bool GetSupportEncoderCodec(CONSTANCES.GARVIDEX_ENCODE_TYPE eEncoder, ref uint unCodec)
        {
            CAVerDebug.Log("+ GetSupportEncoderCodec");

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();
            if (m_objSinkCtrl != null)
            {
                pSinkParam.AvailableHwEncodeCodec.nEncoder = (int)eEncoder;
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_CODEC, ref pSinkParam);

                if (bRet)
                {
                    unCodec = pSinkParam.AvailableHwEncodeCodec.dwAvailableHwEncodeCodec;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Reports support without querying any controller, and always returns true.
        /// </summary>
        public virtual bool GetIsAc3DecodeSupport(ref bool bIsSupport)
        {
            bIsSupport = true;
            return true;
        }

        /// <summary>
        /// Reads the AD_AUDIO_INFO reply into four separate ref values. bIsDolby goes through
        /// Convert.ToBoolean, so a nonzero value becomes true. The entry log prints the incoming
        /// sample rate.
        /// </summary>
        public virtual bool GetAudioSampleRate(ref uint unAudioSampleRate, ref uint unAudioChannels, ref uint unAudioBits, ref bool bIsDolbyAudio)
        {
            CAVerDebug.Log("+ AV_VIDEO_INFO={0}", unAudioSampleRate);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_AUDIO_INFO, ref pSinkParam);
                if (bRet)
                {
                    unAudioSampleRate = pSinkParam.AudioInfo.ulSampleRate;
                    unAudioChannels = pSinkParam.AudioInfo.ulChannels;
                    unAudioBits = pSinkParam.AudioInfo.ulBits;
                    bIsDolbyAudio = Convert.ToBoolean(pSinkParam.AudioInfo.bIsDolby);
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// This overload makes the same AD_AUDIO_INFO query as the four-value one, but fills an
        /// AUDIO_INFO struct and has no entry log.
        /// </summary>
        public virtual bool GetAudioSampleRate(ref AUDIO_INFO audioInfo)
        {
            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_AUDIO_INFO, ref pSinkParam);
                if (bRet)
                {
                    audioInfo.nSampleRate = pSinkParam.AudioInfo.ulSampleRate;
                    audioInfo.nChannels = pSinkParam.AudioInfo.ulChannels;
                    audioInfo.nBits = pSinkParam.AudioInfo.ulBits;
                    audioInfo.bIsDolbyAudio = Convert.ToBoolean(pSinkParam.AudioInfo.bIsDolby);
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Sends three request fields under AD_PROPERTY: the encoder, the codec and the
        /// ENCODE_BIT_DEPTH flag. The flag selects which property is returned. The profile and
        /// maximum-resolution queries below differ only in the flag and the reply field they read.
        /// </summary>
        public virtual bool GetSupportEncodeBitDepth(CONSTANCES.GARVIDEX_ENCODE_TYPE eEncoder, CONSTANCES.GARVIDEX_ENCODE_CODEC_TYPE eCodec, ref uint unBitDepth)
        {
            CAVerDebug.Log("+ GetSupportEncodeBitDepth");

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                pSinkParam.AvailableHwEncodeProperty.nEncoder = (int)eEncoder;
                pSinkParam.AvailableHwEncodeProperty.nCodecType = (int)eCodec;
                pSinkParam.AvailableHwEncodeProperty.nPropertyFlag = GraphManagerLib.AV_HW_ENCODE_PROPERTY_FLAG.ENCODE_BIT_DEPTH;

                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_PROPERTY, ref pSinkParam);
                if (bRet)
                {
                    unBitDepth = pSinkParam.AvailableHwEncodeProperty.dwAvailableBitDepth;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Same AD_PROPERTY request as the bit-depth query, but with the ENCODE_PROFILE flag. The
        /// answer comes from dwAvailableProfile.
        /// </summary>
        public virtual bool GetSupportEncodeProfile(CONSTANCES.GARVIDEX_ENCODE_TYPE eEncoder, CONSTANCES.GARVIDEX_ENCODE_CODEC_TYPE eCodec, ref uint unPrfoile)
        {
            CAVerDebug.Log("+ GetSupportEncodeProfile");

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                pSinkParam.AvailableHwEncodeProperty.nEncoder = (int)eEncoder;
                pSinkParam.AvailableHwEncodeProperty.nCodecType = (int)eCodec;
                pSinkParam.AvailableHwEncodeProperty.nPropertyFlag = GraphManagerLib.AV_HW_ENCODE_PROPERTY_FLAG.ENCODE_PROFILE;

                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_PROPERTY, ref pSinkParam);
                if (bRet)
                {
                    unPrfoile = pSinkParam.AvailableHwEncodeProperty.dwAvailableProfile;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Uses the ENCODE_MAX_RESOLUTION flag. The reply fields dwMaxWidth and dwMaxHeight are
        /// cast to int for the ref outputs, and only on success.
        /// </summary>
        public virtual bool GetSupportMaxEncodeResolution(CONSTANCES.GARVIDEX_ENCODE_TYPE eEncoder, CONSTANCES.GARVIDEX_ENCODE_CODEC_TYPE eCodec, ref int nWidht, ref int nHeight)
        {
            CAVerDebug.Log("+ GetSupportMaxEncodeResolution");

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();
            if (m_objSinkCtrl != null)
            {
                pSinkParam.AvailableHwEncodeProperty.nEncoder = (int)eEncoder;
                pSinkParam.AvailableHwEncodeProperty.nCodecType =  (int)eCodec;
                pSinkParam.AvailableHwEncodeProperty.nPropertyFlag = GraphManagerLib.AV_HW_ENCODE_PROPERTY_FLAG.ENCODE_MAX_RESOLUTION;

                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_PROPERTY, ref pSinkParam);
                if (bRet)
                {
                    nWidht =  (int)pSinkParam.AvailableHwEncodeProperty.dwMaxWidth;
                    nHeight = (int)pSinkParam.AvailableHwEncodeProperty.dwMaxHeight;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }
        
        /// <summary>
        /// Returns false and leaves pbHdrSrc unchanged.
        /// </summary>
        public virtual bool IsHdrSource(ref bool pbHdrSrc)
        {
            return false;
        }

        /// <summary>
        /// Asks the sink whether it is recording.
        /// </summary>
        public virtual bool IsVideoCaptureRecording()
        {
            CAVerDebug.Log("+");

            bool bRet = false;

            if (m_objSinkCtrl != null)
            {
                bool _bRecord = false;
                // IsRecording's own return value is overwritten on the next line. The result is
                // just the _bRecord flag, which stays false unless the call sets it.
                bRet = m_objSinkCtrl.IsRecording(ref _bRecord);
                bRet = _bRecord;
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Same copy as GetAudioSampleRate, but from the AD_PREVIOUS_AUDIO_INFO code. It also
        /// writes an extra log line with the sample rate on success.
        /// </summary>
        public virtual bool GetPreviousAudioSampleRate(ref uint unAudioSampleRate, ref uint unAudioChannel, ref uint unAudioBits, ref bool bIsDolbyAudio)
        {
            CAVerDebug.Log("+ AV_VIDEO_INFO={0}", unAudioSampleRate);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_PREVIOUS_AUDIO_INFO, ref pSinkParam);
                if (bRet)
                {
                    unAudioSampleRate = pSinkParam.AudioInfo.ulSampleRate;
                    unAudioChannel = pSinkParam.AudioInfo.ulChannels;
                    unAudioBits = pSinkParam.AudioInfo.ulBits;
                    bIsDolbyAudio = Convert.ToBoolean(pSinkParam.AudioInfo.bIsDolby);
                    CAVerDebug.Log("test : GetPreviousAudioSampleRate unAudioSampleRate ={0} ", unAudioSampleRate);
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// lProperty is the request: it chooses which color control the AD_COLOR_CONTROL query
        /// describes. On success all seven fields are copied back, lProperty included.
        /// </summary>
        public virtual bool GetColorCtrlValues(VideoColorCtrl eProperty, ref COLOR_CTRL ColorCtrl)
        {
            CAVerDebug.Log("+ AV_COLOR_CTRL={0}", ColorCtrl);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                pSinkParam.colorCtrl.lProperty = (int)eProperty;
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_COLOR_CONTROL, ref pSinkParam);
                if (bRet)
                {
                    ColorCtrl.lDefault = pSinkParam.colorCtrl.lDefault;
                    ColorCtrl.lFlags = pSinkParam.colorCtrl.lFlags;
                    ColorCtrl.lMax = pSinkParam.colorCtrl.lMax;
                    ColorCtrl.lMin = pSinkParam.colorCtrl.lMin;
                    ColorCtrl.lProperty = pSinkParam.colorCtrl.lProperty;
                    ColorCtrl.lSteppingDelta = pSinkParam.colorCtrl.lSteppingDelta;
                    ColorCtrl.lValue = pSinkParam.colorCtrl.lValue;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Reads the AD_VIDEO_BR_RANGE reply.
        /// </summary>
        public virtual bool GetSupportVideoBitRate(ref VIDEO_BR_RANGE objVideoBitrateRange)
        {
            CAVerDebug.Log("+ AV_VIDEO_BR_RANGE={0}", objVideoBitrateRange);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_VIDEO_BR_RANGE, ref pSinkParam);
                // The minimum and maximum are copied whether or not the query succeeded. After a
                // failed call the caller gets whatever the freshly created param object holds.
                objVideoBitrateRange.lMaxBitRate = pSinkParam.videoBRateRange.lMaxBitRate;
                objVideoBitrateRange.lMinBitRate = pSinkParam.videoBRateRange.lMinBitRate;
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Copies the maximum and minimum from audioBRateRange, but only when the AD_AUDIO_BR_RANGE
        /// query succeeds.
        /// </summary>
        public virtual bool GetSupportAudioBitRate(ref AUDIO_BR_RANGE AudioBitrateRange)
        {
            CAVerDebug.Log("+ AV_AUDIO_BR_RANGE={0}", AudioBitrateRange);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_AUDIO_BR_RANGE, ref pSinkParam);
                if (bRet)
                {
                    AudioBitrateRange.lMaxBitRate = pSinkParam.audioBRateRange.lMaxBitRate;
                    AudioBitrateRange.lMinBitRate = pSinkParam.audioBRateRange.lMinBitRate;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Returns the raw 64-bit llResolution value. GetSupportResolutionAndFps reads it as a bit
        /// mask of GARVIDEX_PROFILE_RESOULTION values.
        /// </summary>
        public virtual bool GetSupportResolution(ref Int64 lResolutionInfo)
        {
            CAVerDebug.Log("+ GetSupportResolution");

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();
            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_RESOLUTION, ref pSinkParam);
                if (bRet)
                {
                    lResolutionInfo = pSinkParam.llResolution;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Always clears bDefResolution, then returns the same list as GetSupportResolutionAndFps.
        /// </summary>
        public virtual List<sResolutionFps> GetProfileSupportResolutionAndFps(ref bool bDefResolution)
        {
            bDefResolution = false;
            return GetSupportResolutionAndFps();
        }

        /// <summary>
        /// Builds width/height pairs from the resolution mask and leaves the other sResolutionFps
        /// fields at their defaults. The list is empty if the query fails or no bit matches.
        /// Entries follow the order Enum.GetValues returns.
        /// </summary>
        public virtual List<sResolutionFps> GetSupportResolutionAndFps()
        {
            List<sResolutionFps> _resolutionFps = new List<sResolutionFps>();
            Int64 unResolutionInfo = 0;
            bool _bRet = GetSupportResolution(ref unResolutionInfo);
            if (_bRet)
            {
                CAVerDebug.Log("GetSupportResolution = {0}", unResolutionInfo);
                // Tests every value of the enum as a flag against the mask. NOTSET and UNKNOW are
                // excluded, so they never produce an entry.
                foreach (CONSTANCES.GARVIDEX_PROFILE_RESOULTION objResoluton in Enum.GetValues(typeof(CONSTANCES.GARVIDEX_PROFILE_RESOULTION)))
                {
                    try
                    {
                        if (objResoluton != CONSTANCES.GARVIDEX_PROFILE_RESOULTION.PROFILE_RESOLUTION_NOTSET && objResoluton != CONSTANCES.GARVIDEX_PROFILE_RESOULTION.PROFILE_RESOLUTION_UNKNOW)
                        {
                            // Convert.ToBoolean on an Int64 is true for any nonzero value. An enum
                            // value made of several bits therefore counts as supported if it
                            // shares even one bit with the mask.
                            if (Convert.ToBoolean(unResolutionInfo & (Int64)objResoluton))
                            {
                                // The value's description text is split on 'x'. For example,
                                // "1920x1080" becomes width 1920 and height 1080.
                                string strRes = EnumHelper.GetDescription(objResoluton);
                                if (!String.IsNullOrEmpty(strRes))
                                {
                                    var vRes = strRes.Split('x');
                                    // A description without exactly one 'x' is skipped.
                                    // Non-numeric parts make UInt32.Parse throw; the catch below
                                    // logs the error and moves on to the next value.
                                    if(vRes.Length==2)
                                        _resolutionFps.Add(new sResolutionFps() { unWidth = UInt32.Parse(vRes[0]), unHeight = UInt32.Parse(vRes[1]) });
                                }
                            }
                        }
                    }catch(Exception _ex)
                    {
                        CAVerDebug.Log("{0}", _ex.Message);
                    }
                }
            }
            return _resolutionFps;
        }

        /// <summary>
        /// Returns false and leaves the byte array untouched.
        /// </summary>
        public virtual bool GetSupportResolution(ref byte[] unResolutionInfo)
        {
            return false;
        }

        /// <summary>
        /// Copies dwRecordForamt unchanged on success. No decoding of its bits is done here.
        /// </summary>
        public virtual bool GetSupportRecordFormat(ref uint unRecordFormatInfo)
        {
            CAVerDebug.Log("+ GetSupportRecordFormat");

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();
            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_RECORD_FORMAT, ref pSinkParam);
                if (bRet)
                {
                    unRecordFormatInfo = pSinkParam.dwRecordForamt;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Copies dwAvailableHwEncoder unchanged on success, under the AD_ENCODER code.
        /// </summary>
        public virtual bool GetSupportHwEncode(ref uint unHwEncode)
        {
            CAVerDebug.Log("+ GetSupportHwEncode");

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();
            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_ENCODER, ref pSinkParam);
                if (bRet)
                {
                    unHwEncode = pSinkParam.dwAvailableHwEncoder;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// The return value only tells whether the query went through. The running state itself
        /// comes back in bIsRunning, filled by QuerySinkFuncSupported with the AD_IS_VIDEO_OPENED
        /// code.
        /// </summary>
        public virtual bool IsDeviceRunning(ref bool bIsRunning)
        {
            CAVerDebug.Log("+ bIsRunning={0}", bIsRunning);

            bool bRet = false;

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.QuerySinkFuncSupported((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_IS_VIDEO_OPENED, ref bIsRunning);               
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Round-trips the caller's FPS_RANGE. All four fields are copied into the request, then
        /// overwritten from the reply if the AD_FRAME_RATE_RANGE query succeeds. A failed query
        /// leaves the caller's values as they were.
        /// </summary>
        public virtual bool GetSupportFrameRate(ref FPS_RANGE objFrameRateRange)
        {
            CAVerDebug.Log("+ AV_FPS_RANGE={0}", objFrameRateRange);

            bool bRet = false;
            GraphManagerLib.AVSinkManagerParam pSinkParam = new GraphManagerLib.AVSinkManagerParam();

            if (m_objSinkCtrl != null)
            {
                pSinkParam.FpsRange.ulHeight = objFrameRateRange.ulHeight;
                pSinkParam.FpsRange.ulMaxFps = objFrameRateRange.ulMaxFps;
                pSinkParam.FpsRange.ulMinFps = objFrameRateRange.ulMinFps;
                pSinkParam.FpsRange.ulWidth = objFrameRateRange.ulWidth;
                bRet = m_objSinkCtrl.GetSinkManagerParam((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_FRAME_RATE_RANGE, ref pSinkParam);
                if (bRet)
                {
                    objFrameRateRange.ulHeight = pSinkParam.FpsRange.ulHeight;
                    objFrameRateRange.ulMaxFps = pSinkParam.FpsRange.ulMaxFps;
                    objFrameRateRange.ulMinFps = pSinkParam.FpsRange.ulMinFps;
                    objFrameRateRange.ulWidth = pSinkParam.FpsRange.ulWidth;                    
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Delegates to GetSupportFrameRate with the same ref struct, so both give the same answer.
        /// </summary>
        public virtual bool GetProfileSupportFrameRate(ref FPS_RANGE objFrameRateRange)
        {
            return GetSupportFrameRate(ref objFrameRateRange);
        }

        /// <summary>
        /// Returns false and leaves arrayFrameRate untouched.
        /// </summary>
        public virtual bool GetProfileSupportFrameRate(uint nWidth, uint nHeight, ref byte[] arrayFrameRate)
        {
            return false;
        }

        /// <summary>
        /// Returns false and leaves arrayFrameRate untouched.
        /// </summary>
        public virtual bool GetSupportFrameRate(uint nWidth, uint nHeight, ref byte[] arrayFrameRate)
        {
            return false;
        }

        /// <summary>
        /// As with IsDeviceRunning, the return value reports whether the query ran. The scaler
        /// state comes back in bEnable, using the AD_SCALER_ENABLE code.
        /// </summary>
        public virtual bool IsScalerEnable(ref bool bEnable)
        {
            CAVerDebug.Log("+ bEnable={0}", bEnable);

            bool bRet = false;
            
            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.QuerySinkFuncSupported((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_SCALER_ENABLE, ref bEnable);
                
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Same as IsScalerEnable, but with the AD_PREVIOUS_SCALER_ENABLE code.
        /// </summary>
        public virtual bool IsPreviousScalerEnable(ref bool bEnable)
        {
            CAVerDebug.Log("+ bEnable={0}", bEnable);

            bool bRet = false;      

            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.QuerySinkFuncSupported((uint)GraphManagerLib.RENDERDEVICE_MANAGER_METHOD.AD_PREVIOUS_SCALER_ENABLE, ref bEnable);
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Sends the setting to the source controller. Convert.ToInt32 turns true into 1 and false
        /// into 0 for bEnableWaveAnalyze, sent under AS_ENABLE_WAVE_ANALYZE.
        /// </summary>
        public virtual bool SetWaveAnalyzeState(bool bEnable)
        {
            CAVerDebug.Log("+ bEnable={0}", bEnable);

            bool bRet = false;
            
            if (m_objSrcCtrl != null)
            {
                GraphManagerLib.AVSourceManagerParam pSrcParam = new GraphManagerLib.AVSourceManagerParam();
                pSrcParam.bEnableWaveAnalyze = Convert.ToInt32(bEnable);
                bRet = m_objSrcCtrl.SetSourceManagerParam((uint)GraphManagerLib.KS_SOURCE_MANAGER_METHOD.AS_ENABLE_WAVE_ANALYZE, pSrcParam);
                
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Writes bMute as 1 or 0 under AS_WAVE_MUTE. GetAudioIsMute reads the same field back
        /// under the same code.
        /// </summary>
        public virtual bool SetWaveEffectMute(bool bEnable)
        {
            CAVerDebug.Log("+ bEnable={0}", bEnable);

            bool bRet = false;
            
            if (m_objSrcCtrl != null)
            {
                GraphManagerLib.AVSourceManagerParam pSrcParam = new GraphManagerLib.AVSourceManagerParam();
                pSrcParam.bMute = Convert.ToInt32(bEnable);
                bRet = m_objSrcCtrl.SetSourceManagerParam((uint)GraphManagerLib.KS_SOURCE_MANAGER_METHOD.AS_WAVE_MUTE, pSrcParam);
                
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Passes the volume through to nWaveVol under AS_WAVE_VOL without checking its range.
        /// </summary>
        public virtual bool SetWaveEffectVol(int _nVol)
        {
            CAVerDebug.Log("+ SetVol={0}", _nVol);

            bool bRet = false;
            
            if (m_objSrcCtrl != null)
            {
                GraphManagerLib.AVSourceManagerParam pSrcParam = new GraphManagerLib.AVSourceManagerParam();
                pSrcParam.nWaveVol = _nVol;
                bRet = m_objSrcCtrl.SetSourceManagerParam((uint)GraphManagerLib.KS_SOURCE_MANAGER_METHOD.AS_WAVE_VOL, pSrcParam);
                
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Reads AS_WAVE_MUTE from the source controller. A nonzero bMute gives true, and bIsMute
        /// is set only when the query succeeds.
        /// </summary>
        public virtual bool GetAudioIsMute(ref bool bIsMute)
        {
            CAVerDebug.Log("+ bIsMute={0}", bIsMute);

            bool bRet = false;
            
            if (m_objSrcCtrl != null)
            {
                GraphManagerLib.AVSourceManagerParam pSrcParam = new GraphManagerLib.AVSourceManagerParam();
                bRet = m_objSrcCtrl.GetSourceManagerParam((uint)GraphManagerLib.KS_SOURCE_MANAGER_METHOD.AS_WAVE_MUTE, ref pSrcParam);
                if (bRet)
                {
                    bIsMute = Convert.ToBoolean(pSrcParam.bMute);
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Writes bEnableASPR as 1 or 0 under the AS_ASPECTRATIO code. A null source controller
        /// returns false without sending anything.
        /// </summary>
        public virtual bool SetAspectRatio(bool bEnable)
        {
            CAVerDebug.Log("+ bEnable={0}", bEnable);

            bool bRet = false;
            
            if (m_objSrcCtrl != null)
            {
                GraphManagerLib.AVSourceManagerParam pSrcParam = new GraphManagerLib.AVSourceManagerParam();
                pSrcParam.bEnableASPR = Convert.ToInt32(bEnable);
                bRet = m_objSrcCtrl.SetSourceManagerParam((uint)GraphManagerLib.KS_SOURCE_MANAGER_METHOD.AS_ASPECTRATIO, pSrcParam);
                
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }


        #endregion
    }
}
