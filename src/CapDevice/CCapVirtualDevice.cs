/*
 * Configures a screen-capture source: it layers capture settings on the time-shift, preview,
 * record and stream parameter objects that the base class builds, reconfigures a running sink
 * graph, lists capturable windows and reports disk, network and error status. Each Set*Param
 * override first calls the base version to fill its out object. It then writes the target process,
 * a video format parsed from the user profile's "WxH" resolution string, the clip rectangle and
 * audio settings into that object's objScreenCaptureParam. Microphone names become device records
 * through GetAudioDeviceInfo, which ResetGraph also uses. Every sink query goes through
 * m_objSinkCtrl, and the methods that query it return false when it is null; status leaves the
 * class as events posted to CGraphEventManager.Singleton, keyed by DisplayName.
 */
using GraphManagerLib;
using InfoTracker;
using System;
using System.Collections.Generic;
using System.IO;
using Controllayer.REGISTRY.STRUCTURE;
using Controllayer.StateParam;
using Controllayer.GraphManagerParam;
using Controllayer.CapDevice.State;

namespace Controllayer.CapDevice
{
    /// <summary>
    /// Screen-capture device built on CCapDevice. It declares no fields of its own, so
    /// m_objDeviceInfo, m_objSinkCtrl, m_objState and m_PreviewParam all come from the base class.
    /// </summary>
    class CCapVirtualDevice : CCapDevice
    {
        public override string ClassName()
        {
            // Returns a fixed literal rather than the runtime type name, so a subclass reports
            // this same name unless it overrides the method again.
            return "CCapVirtualDevice";
        }

#region interface API
        public CCapVirtualDevice(AVER_DEVICE_INFO info)
        {
            // The "+" and "-" log lines mark entry and exit, the same bracketing used throughout
            // the class.
            CAVerDebug.Log("+");

            // The device info is the only thing the constructor stores. The sink controller used
            // by the other methods is not set here; until the inherited field holds one, the
            // sink-backed methods return false.
            m_objDeviceInfo = info;

            CAVerDebug.Log("-");
        }

        /// <summary>
        /// set timeshift_preview parameter
        /// </summary>
        /// <param name="objPreviewParam">PREVIEW_PARAM</param>
        /// <returns>true: success, false: fail</returns>
        public override bool SetTimeShiftParam(PREVIEW_PARAM objPreviewParam, out CTIMESHIFT_STATE_PARAM objTimeShiftParam)
        {
            // The "[Screen Capture] +" and "-" lines bracket the method; an early false return
            // logs its reason and skips the closing marker.
            CAVerDebug.Log("[Screen Capture] +");

            // The base call creates and fills objTimeShiftParam. Screen-capture fields are only
            // overwritten after it succeeds; on failure the out value is whatever the base
            // produced.
            bool bResult = base.SetTimeShiftParam(objPreviewParam, out objTimeShiftParam);
            if (!bResult)
            {
                CAVerDebug.Log("Set timeshift_preview parameter failed.");
                return false;
            }
            objTimeShiftParam.objScreenCaptureParam.PrcsInfo.bstrName = objPreviewParam.objPrcInfo.strProcessName;
            objTimeShiftParam.objScreenCaptureParam.PrcsInfo.dwHeight = objPreviewParam.objPrcInfo.unHeight;
            objTimeShiftParam.objScreenCaptureParam.PrcsInfo.dwProcessId = objPreviewParam.objPrcInfo.unProcessId;
            objTimeShiftParam.objScreenCaptureParam.PrcsInfo.dwProcessType = objPreviewParam.objPrcInfo.unProcessType;
            objTimeShiftParam.objScreenCaptureParam.PrcsInfo.dwVersion = objPreviewParam.objPrcInfo.unVersion;
            objTimeShiftParam.objScreenCaptureParam.PrcsInfo.dwWidth = objPreviewParam.objPrcInfo.unWidth;
            objTimeShiftParam.objScreenCaptureParam.PrcsInfo.lpWindow = objPreviewParam.objPrcInfo.nWindowHandle;

            // Format version 1, cursor overlay on (Convert.ToInt32(true) is 1) and hooked display
            // off (0) are the same in every screen-capture mode in this class.
            objTimeShiftParam.objScreenCaptureParam.VideoFormat.dwVersion = 1;
            objTimeShiftParam.objScreenCaptureParam.VideoFormat.bOverlayCursor = Convert.ToInt32(true);
            objTimeShiftParam.objScreenCaptureParam.VideoFormat.bShowHooked = Convert.ToInt32(false);
            CREG_USER_PROFILE objRegProfile = objPreviewParam.objUserProfile;

            // An empty or whitespace resolution returns false after the process and format fields
            // have already been written, so the caller is left holding a partly filled out object.
            if (string.IsNullOrWhiteSpace(objRegProfile.strResolution))
            {
                CAVerDebug.Log("Resolution is [PROFILE_RESOLUTION_NOTSET || PROFILE_RESOLUTION_UNKNOW]");
                return false;
            }
            string strRelosution = objRegProfile.strResolution;
            // Parses "WxH" by splitting at the first lowercase x. For "1920x1080", IndexOf gives
            // 4, Substring(0, 4) is "1920" and Substring(5, 9 - 4 - 1) is "1080". The variable
            // unHeight holds the separator index, not a height. A string with no x, or with
            // non-digit parts, makes Substring or Convert.ToUInt32 throw instead of returning
            // false.
            int unHeight = strRelosution.IndexOf("x");
            uint unWidth = Convert.ToUInt32(strRelosution.Substring(0, unHeight));
            uint unHeight2 = Convert.ToUInt32(strRelosution.Substring(unHeight + 1, strRelosution.Length - unHeight - 1));
            objTimeShiftParam.objScreenCaptureParam.VideoFormat.dwFrameRate = (uint)objRegProfile.nFPS;
            objTimeShiftParam.objScreenCaptureParam.VideoFormat.dwWidth = unWidth;
            objTimeShiftParam.objScreenCaptureParam.VideoFormat.dwHeight = unHeight2;
            // The aspect-ratio fields take the raw width and height, so 1920x1080 gives 1920:1080
            // rather than a reduced 16:9. When aspect is not kept, they keep whatever the base
            // call left in them.
            if (objPreviewParam.IsKeepAspectRatio)
            {
                objTimeShiftParam.objScreenCaptureParam.VideoFormat.dwAspectRatioX = unWidth;
                objTimeShiftParam.objScreenCaptureParam.VideoFormat.dwAspectRatioY = unHeight2;
            }
            // The clip rectangle is copied edge by edge from the caller's screen rectangle into
            // the native rcClipRect.
            objTimeShiftParam.objScreenCaptureParam.VideoFormat.rcClipRect.left = objPreviewParam.objScreenCapRect.Left;
            objTimeShiftParam.objScreenCaptureParam.VideoFormat.rcClipRect.top = objPreviewParam.objScreenCapRect.Top;
            objTimeShiftParam.objScreenCaptureParam.VideoFormat.rcClipRect.right = objPreviewParam.objScreenCapRect.Right;
            objTimeShiftParam.objScreenCaptureParam.VideoFormat.rcClipRect.bottom = objPreviewParam.objScreenCapRect.Bottom;

            objTimeShiftParam.objScreenCaptureParam.AudioFormat.dwVersion = 1;
            // bUseDefault is 1 whether or not a microphone is named; only dwCaptureMode tells the
            // two cases apart.
            objTimeShiftParam.objScreenCaptureParam.AudioFormat.bUseDefault = Convert.ToInt32(true);

            // A null or empty microphone name selects AVM_DTAC_MODE_NO. Any other name selects
            // AVM_DTAC_MODE_USER and is resolved to a device record by an exact name match.
            if (string.IsNullOrEmpty(objPreviewParam.strMicName))
            {
                objTimeShiftParam.objScreenCaptureParam.AudioFormat.dwCaptureMode = (uint)AVM_DTACAP_OUTPUTSETTING_MODE.AVM_DTAC_MODE_NO;
            }
            else
            {
                objTimeShiftParam.objScreenCaptureParam.AudioFormat.dwCaptureMode = (uint)AVM_DTACAP_OUTPUTSETTING_MODE.AVM_DTAC_MODE_USER;
                AVM_DTACAP_DEVICEINFO objSpeakerInfo = new AVM_DTACAP_DEVICEINFO();
                bResult = GetAudioDeviceInfo(objPreviewParam.strMicName, ref objSpeakerInfo);
                // A failed lookup is only logged. The mode stays USER, AudioDevInfo keeps its
                // earlier contents and the method still returns true.
                if (bResult == true)
                {
                    objTimeShiftParam.objScreenCaptureParam.AudioDevInfo.bstrName = objSpeakerInfo.bstrName;
                    objTimeShiftParam.objScreenCaptureParam.AudioDevInfo.bstrWasapiId = objSpeakerInfo.bstrWasapiId;
                    objTimeShiftParam.objScreenCaptureParam.AudioDevInfo.dwVersion = objSpeakerInfo.dwVersion;
                    objTimeShiftParam.objScreenCaptureParam.AudioDevInfo.guidDirectsoundId = objSpeakerInfo.guidDirectsoundId;
                }
                else
                {
                    CAVerDebug.Log("Cannot mapping with assigned Mic.");
                }
            }

            CAVerDebug.Log("[Screen Capture] -");
            return true;

        }

        /// <summary>
        /// set preview parameter
        /// </summary>
        /// <param name="objPreviewParam">PREVIEW_PARAM</param>
        /// <returns>true: success, false: fail</returns>
        public override bool SetPreviewParam(PREVIEW_PARAM objPreviewParam, out CPREVIEW_STATE_PARAM objPrevewStateParam)
        {
            CAVerDebug.Log("[Screen Capture] +");

            // Follows the same sequence as SetTimeShiftParam but targets objPrevewStateParam. The
            // preview-only fields are written last, after the resolution check and the audio
            // setup.
            bool bResult = base.SetPreviewParam(objPreviewParam, out objPrevewStateParam);
            if (!bResult)
            {
                CAVerDebug.Log("Set preview parameter failed.");
                return false;
            }

            objPrevewStateParam.objScreenCaptureParam.PrcsInfo.bstrName = objPreviewParam.objPrcInfo.strProcessName;
            objPrevewStateParam.objScreenCaptureParam.PrcsInfo.dwHeight = objPreviewParam.objPrcInfo.unHeight;
            objPrevewStateParam.objScreenCaptureParam.PrcsInfo.dwProcessId = objPreviewParam.objPrcInfo.unProcessId;
            objPrevewStateParam.objScreenCaptureParam.PrcsInfo.dwProcessType = objPreviewParam.objPrcInfo.unProcessType;
            objPrevewStateParam.objScreenCaptureParam.PrcsInfo.dwVersion = objPreviewParam.objPrcInfo.unVersion;
            objPrevewStateParam.objScreenCaptureParam.PrcsInfo.dwWidth = objPreviewParam.objPrcInfo.unWidth;
            objPrevewStateParam.objScreenCaptureParam.PrcsInfo.lpWindow = objPreviewParam.objPrcInfo.nWindowHandle;

            objPrevewStateParam.objScreenCaptureParam.VideoFormat.dwVersion = 1;
            objPrevewStateParam.objScreenCaptureParam.VideoFormat.bOverlayCursor = Convert.ToInt32(true);
            objPrevewStateParam.objScreenCaptureParam.VideoFormat.bShowHooked = Convert.ToInt32(false);
            CREG_USER_PROFILE objRegProfile = objPreviewParam.objUserProfile;


            if (string.IsNullOrWhiteSpace(objRegProfile.strResolution))
            {
                CAVerDebug.Log("Resolution is [PROFILE_RESOLUTION_NOTSET || PROFILE_RESOLUTION_UNKNOW]");
                return false;
            }
            string strRelosution = objRegProfile.strResolution;
            // Uses the same "WxH" split as SetTimeShiftParam: "1280x720" gives an index of 4, a
            // width of 1280 and a height of 720.
            int unHeight = strRelosution.IndexOf("x");
            uint unWidth = Convert.ToUInt32(strRelosution.Substring(0, unHeight));
            uint unHeight2 = Convert.ToUInt32(strRelosution.Substring(unHeight + 1, strRelosution.Length - unHeight - 1));
            objPrevewStateParam.objScreenCaptureParam.VideoFormat.dwFrameRate = (uint)objRegProfile.nFPS;
            objPrevewStateParam.objScreenCaptureParam.VideoFormat.dwWidth = unWidth;
            objPrevewStateParam.objScreenCaptureParam.VideoFormat.dwHeight = unHeight2;
            if (objPreviewParam.IsKeepAspectRatio)
            {
                objPrevewStateParam.objScreenCaptureParam.VideoFormat.dwAspectRatioX = unWidth;
                objPrevewStateParam.objScreenCaptureParam.VideoFormat.dwAspectRatioY = unHeight2;
            }
            objPrevewStateParam.objScreenCaptureParam.VideoFormat.rcClipRect.left = objPreviewParam.objScreenCapRect.Left;
            objPrevewStateParam.objScreenCaptureParam.VideoFormat.rcClipRect.top = objPreviewParam.objScreenCapRect.Top;
            objPrevewStateParam.objScreenCaptureParam.VideoFormat.rcClipRect.right = objPreviewParam.objScreenCapRect.Right;
            objPrevewStateParam.objScreenCaptureParam.VideoFormat.rcClipRect.bottom = objPreviewParam.objScreenCapRect.Bottom;

            objPrevewStateParam.objScreenCaptureParam.AudioFormat.dwVersion = 1;
            objPrevewStateParam.objScreenCaptureParam.AudioFormat.bUseDefault = Convert.ToInt32(true);

            if (string.IsNullOrEmpty(objPreviewParam.strMicName))
            {
                objPrevewStateParam.objScreenCaptureParam.AudioFormat.dwCaptureMode = (uint)AVM_DTACAP_OUTPUTSETTING_MODE.AVM_DTAC_MODE_NO;
            }
            else
            {
                objPrevewStateParam.objScreenCaptureParam.AudioFormat.dwCaptureMode = (uint)AVM_DTACAP_OUTPUTSETTING_MODE.AVM_DTAC_MODE_USER;
                AVM_DTACAP_DEVICEINFO objSpeakerInfo = new AVM_DTACAP_DEVICEINFO();
                bResult = GetAudioDeviceInfo(objPreviewParam.strMicName, ref objSpeakerInfo);
                if (bResult == true)
                {
                    objPrevewStateParam.objScreenCaptureParam.AudioDevInfo.bstrName = objSpeakerInfo.bstrName;
                    objPrevewStateParam.objScreenCaptureParam.AudioDevInfo.bstrWasapiId = objSpeakerInfo.bstrWasapiId;
                    objPrevewStateParam.objScreenCaptureParam.AudioDevInfo.dwVersion = objSpeakerInfo.dwVersion;
                    objPrevewStateParam.objScreenCaptureParam.AudioDevInfo.guidDirectsoundId = objSpeakerInfo.guidDirectsoundId;
                }
                else
                {
                    CAVerDebug.Log("Cannot mapping with assigned Mic.");
                }
            }
        
            // The HDR-preview and speed-test booleans are stored as the integers 1 or 0. The
            // stream-profile count is passed through as the encoder count. None of these is
            // written when the resolution check returns false.
            objPrevewStateParam.objPrevParam.bEnableHdrPreview = Convert.ToInt32(objPreviewParam.bIsHdrPreview);

            objPrevewStateParam.nMultiStreamEncoderCount = objPreviewParam.nStreamProfileCount;
            objPrevewStateParam.objPrevParam.bSpeedTestMode = Convert.ToInt32(objPreviewParam.bIsSpeedTest);

            CAVerDebug.Log("[Screen Capture] -");
            return true;
        }


        /// <summary>
        /// set record parameter
        /// </summary>
        /// <param name="objRecordParam">RECORD_PARAM</param>
        /// <returns>true: success, false: fail</returns>
        public override bool SetRecordParam(RECORD_PARAM objRecordParam, out CRECORD_STATE_PARAM objRecordStateParam)
        {
            CAVerDebug.Log("[Screen Capture] +");


            // Mirrors the preview setup; the record-specific bForceHdr is written last from
            // bIsHdrOn.
            bool bResult = base.SetRecordParam(objRecordParam, out objRecordStateParam);
            if (!bResult)
            {
                CAVerDebug.Log("Set record parameter failed.");
                return false;
            }

            objRecordStateParam.objScreenCaptureParam.PrcsInfo.bstrName = objRecordParam.objPrcInfo.strProcessName;
            objRecordStateParam.objScreenCaptureParam.PrcsInfo.dwHeight = objRecordParam.objPrcInfo.unHeight;
            objRecordStateParam.objScreenCaptureParam.PrcsInfo.dwProcessId = objRecordParam.objPrcInfo.unProcessId;
            objRecordStateParam.objScreenCaptureParam.PrcsInfo.dwProcessType = objRecordParam.objPrcInfo.unProcessType;
            objRecordStateParam.objScreenCaptureParam.PrcsInfo.dwVersion = objRecordParam.objPrcInfo.unVersion;
            objRecordStateParam.objScreenCaptureParam.PrcsInfo.dwWidth = objRecordParam.objPrcInfo.unWidth;
            objRecordStateParam.objScreenCaptureParam.PrcsInfo.lpWindow = objRecordParam.objPrcInfo.nWindowHandle;

            objRecordStateParam.objScreenCaptureParam.VideoFormat.dwVersion = 1;
            objRecordStateParam.objScreenCaptureParam.VideoFormat.bOverlayCursor = Convert.ToInt32(true);
            objRecordStateParam.objScreenCaptureParam.VideoFormat.bShowHooked = Convert.ToInt32(false);
            CREG_USER_PROFILE objRegProfile = objRecordParam.objUserProfile;
            // An empty resolution returns false here as well, before bForceHdr is set, so that
            // field keeps its base value.
            if (string.IsNullOrWhiteSpace(objRegProfile.strResolution))
            {
                CAVerDebug.Log("Resolution is [PROFILE_RESOLUTION_NOTSET || PROFILE_RESOLUTION_UNKNOW]");
                return false;
            }
            string strRelosution = objRegProfile.strResolution;
            int unHeight = strRelosution.IndexOf("x");
            uint unWidth = Convert.ToUInt32(strRelosution.Substring(0, unHeight));
            uint unHeight2 = Convert.ToUInt32(strRelosution.Substring(unHeight + 1, strRelosution.Length - unHeight - 1));
            objRecordStateParam.objScreenCaptureParam.VideoFormat.dwFrameRate = (uint)objRegProfile.nFPS;
            objRecordStateParam.objScreenCaptureParam.VideoFormat.dwWidth = unWidth;
            objRecordStateParam.objScreenCaptureParam.VideoFormat.dwHeight = unHeight2;
            if (objRecordParam.IsKeepAspectRatio)
            {
                objRecordStateParam.objScreenCaptureParam.VideoFormat.dwAspectRatioX = unWidth;
                objRecordStateParam.objScreenCaptureParam.VideoFormat.dwAspectRatioY = unHeight2;
            }
            objRecordStateParam.objScreenCaptureParam.VideoFormat.rcClipRect.left = objRecordParam.objScreenCapRect.Left;
            objRecordStateParam.objScreenCaptureParam.VideoFormat.rcClipRect.top = objRecordParam.objScreenCapRect.Top;
            objRecordStateParam.objScreenCaptureParam.VideoFormat.rcClipRect.right = objRecordParam.objScreenCapRect.Right;
            objRecordStateParam.objScreenCaptureParam.VideoFormat.rcClipRect.bottom = objRecordParam.objScreenCapRect.Bottom;

            objRecordStateParam.objScreenCaptureParam.AudioFormat.dwVersion = 1;
            objRecordStateParam.objScreenCaptureParam.AudioFormat.bUseDefault = Convert.ToInt32(true);

            if (string.IsNullOrEmpty(objRecordParam.strMicName))
            {
                objRecordStateParam.objScreenCaptureParam.AudioFormat.dwCaptureMode = (uint)AVM_DTACAP_OUTPUTSETTING_MODE.AVM_DTAC_MODE_NO;
            }
            else
            {
                objRecordStateParam.objScreenCaptureParam.AudioFormat.dwCaptureMode = (uint)AVM_DTACAP_OUTPUTSETTING_MODE.AVM_DTAC_MODE_USER;
                AVM_DTACAP_DEVICEINFO objSpeakerInfo = new AVM_DTACAP_DEVICEINFO();
                bResult = GetAudioDeviceInfo(objRecordParam.strMicName, ref objSpeakerInfo);
                if (bResult == true)
                {
                    objRecordStateParam.objScreenCaptureParam.AudioDevInfo.bstrName = objSpeakerInfo.bstrName;
                    objRecordStateParam.objScreenCaptureParam.AudioDevInfo.bstrWasapiId = objSpeakerInfo.bstrWasapiId;
                    objRecordStateParam.objScreenCaptureParam.AudioDevInfo.dwVersion = objSpeakerInfo.dwVersion;
                    objRecordStateParam.objScreenCaptureParam.AudioDevInfo.guidDirectsoundId = objSpeakerInfo.guidDirectsoundId;
                }
                else
                {
                    CAVerDebug.Log("Cannot mapping with assigned Mic.");
                }
            }

            // The flag is set only on the success path, after the microphone lookup, whose failure
            // does not stop it.
            objRecordStateParam.objRecParam.bForceHdr = Convert.ToInt32(objRecordParam.bIsHdrOn);


            CAVerDebug.Log("[Screen Capture] -");
            return true;
        }

        /// <summary>
        /// set Stream parameter
        /// </summary>
        /// <param name="objStreamParam">STREAM_PARAM</param>
        /// <returns>true: success, false: fail</returns>
        public override bool SetStreamParam(STREAM_PARAM objStreamParam, out List<CSTREAM_STATE_PARAM> objStreamStateParamList)
        {
            CAVerDebug.Log("[Screen Capture] +");


            // The base call produces one state object per stream target in
            // objStreamStateParamList. Every entry then gets identical process, format and audio
            // settings, because all of them come from the single objStreamParam.
            bool bResult = base.SetStreamParam(objStreamParam, out objStreamStateParamList);
            if (!bResult)
            {
                CAVerDebug.Log("Set stream parameter failed.");
                return false;
            }

            // An empty list skips the loop entirely and returns true without ever checking the
            // resolution.
            for (int i = 0; i < objStreamStateParamList.Count; i++)
            {
                objStreamStateParamList[i].objScreenCaptureParam.PrcsInfo.bstrName = objStreamParam.objPrcInfo.strProcessName;
                objStreamStateParamList[i].objScreenCaptureParam.PrcsInfo.dwHeight = objStreamParam.objPrcInfo.unHeight;
                objStreamStateParamList[i].objScreenCaptureParam.PrcsInfo.dwProcessId = objStreamParam.objPrcInfo.unProcessId;
                objStreamStateParamList[i].objScreenCaptureParam.PrcsInfo.dwProcessType = objStreamParam.objPrcInfo.unProcessType;
                objStreamStateParamList[i].objScreenCaptureParam.PrcsInfo.dwVersion = objStreamParam.objPrcInfo.unVersion;
                objStreamStateParamList[i].objScreenCaptureParam.PrcsInfo.dwWidth = objStreamParam.objPrcInfo.unWidth;
                objStreamStateParamList[i].objScreenCaptureParam.PrcsInfo.lpWindow = objStreamParam.objPrcInfo.nWindowHandle;

                // Unlike the record path, the HDR flag is written before the resolution check, so
                // the first entry already has it set when an empty resolution makes the method
                // return false.
                objStreamStateParamList[i].objStreamParam.bForceHdr = Convert.ToInt32(objStreamParam.bIsHdrOn);


                objStreamStateParamList[i].objScreenCaptureParam.VideoFormat.dwVersion = 1;
                objStreamStateParamList[i].objScreenCaptureParam.VideoFormat.bOverlayCursor = Convert.ToInt32(true);
                objStreamStateParamList[i].objScreenCaptureParam.VideoFormat.bShowHooked = Convert.ToInt32(false);
                CREG_USER_PROFILE objRegProfile = objStreamParam.objUserProfile;


                // The profile is the same for every entry, so an empty resolution fails on the
                // first iteration and no later entry is touched.
                if (string.IsNullOrWhiteSpace(objRegProfile.strResolution))
                {
                    CAVerDebug.Log("Resolution is [PROFILE_RESOLUTION_NOTSET || PROFILE_RESOLUTION_UNKNOW]");
                    return false;
                }
                string strRelosution = objRegProfile.strResolution;
                int unHeight = strRelosution.IndexOf("x");
                uint unWidth = Convert.ToUInt32(strRelosution.Substring(0, unHeight));
                uint unHeight2 = Convert.ToUInt32(strRelosution.Substring(unHeight + 1, strRelosution.Length - unHeight - 1));
                objStreamStateParamList[i].objScreenCaptureParam.VideoFormat.dwFrameRate = (uint)objRegProfile.nFPS;
                objStreamStateParamList[i].objScreenCaptureParam.VideoFormat.dwWidth = unWidth;
                objStreamStateParamList[i].objScreenCaptureParam.VideoFormat.dwHeight = unHeight2;
                if (objStreamParam.IsKeepAspectRatio)
                {
                    objStreamStateParamList[i].objScreenCaptureParam.VideoFormat.dwAspectRatioX = unWidth;
                    objStreamStateParamList[i].objScreenCaptureParam.VideoFormat.dwAspectRatioY = unHeight2;
                }
                objStreamStateParamList[i].objScreenCaptureParam.VideoFormat.rcClipRect.left = objStreamParam.objScreenCapRect.Left;
                objStreamStateParamList[i].objScreenCaptureParam.VideoFormat.rcClipRect.top = objStreamParam.objScreenCapRect.Top;
                objStreamStateParamList[i].objScreenCaptureParam.VideoFormat.rcClipRect.right = objStreamParam.objScreenCapRect.Right;
                objStreamStateParamList[i].objScreenCaptureParam.VideoFormat.rcClipRect.bottom = objStreamParam.objScreenCapRect.Bottom;

                objStreamStateParamList[i].objScreenCaptureParam.AudioFormat.dwVersion = 1;
                objStreamStateParamList[i].objScreenCaptureParam.AudioFormat.bUseDefault = Convert.ToInt32(true);

                if (string.IsNullOrEmpty(objStreamParam.strMicName))
                {
                    objStreamStateParamList[i].objScreenCaptureParam.AudioFormat.dwCaptureMode = (uint)AVM_DTACAP_OUTPUTSETTING_MODE.AVM_DTAC_MODE_NO;
                }
                else
                {
                    objStreamStateParamList[i].objScreenCaptureParam.AudioFormat.dwCaptureMode = (uint)AVM_DTACAP_OUTPUTSETTING_MODE.AVM_DTAC_MODE_USER;
                    AVM_DTACAP_DEVICEINFO objSpeakerInfo = new AVM_DTACAP_DEVICEINFO();
                    // The microphone is looked up again for each entry, and each lookup re-queries
                    // the sink's microphone list.
                    bResult = GetAudioDeviceInfo(objStreamParam.strMicName, ref objSpeakerInfo);
                    if (bResult == true)
                    {
                        objStreamStateParamList[i].objScreenCaptureParam.AudioDevInfo.bstrName = objSpeakerInfo.bstrName;
                        objStreamStateParamList[i].objScreenCaptureParam.AudioDevInfo.bstrWasapiId = objSpeakerInfo.bstrWasapiId;
                        objStreamStateParamList[i].objScreenCaptureParam.AudioDevInfo.dwVersion = objSpeakerInfo.dwVersion;
                        objStreamStateParamList[i].objScreenCaptureParam.AudioDevInfo.guidDirectsoundId = objSpeakerInfo.guidDirectsoundId;
                    }
                    else
                    {
                        CAVerDebug.Log("Cannot mapping with assigned Mic.");
                    }
                }
            }

            CAVerDebug.Log("[Screen Capture] -");
            return true;
        }
#endregion
        /// <summary>
        /// Linear search of the sink's microphone list for an entry whose bstrName equals
        /// strMicName under C#'s case-sensitive ordinal string equality. On a match, it copies the
        /// record into dtDeviceInfo and returns true. With no sink, a failed length query or no
        /// match, it returns false and leaves dtDeviceInfo unchanged. Entries whose GetMicByIndex
        /// call fails are skipped rather than ending the search.
        /// </summary>
        private bool GetAudioDeviceInfo(string strMicName, ref AVM_DTACAP_DEVICEINFO dtDeviceInfo)
        {
            bool bResult = false;
            if (m_objSinkCtrl != null)
            {
                UInt32 unListLen = 0;
                bResult = m_objSinkCtrl.GetMicListLen(ref unListLen);
                if (!bResult)
                {
                    CAVerDebug.Log("GetCapSourceListLen is Fail.");
                    return bResult;
                }

                // If several microphones share a name, the lowest index wins because the loop
                // returns on the first match.
                for (UInt32 unLoop = 0; unLoop < unListLen; unLoop++)
                {
                    AVM_DTACAP_DEVICEINFO objMicInfo = new AVM_DTACAP_DEVICEINFO();
                    bResult = m_objSinkCtrl.GetMicByIndex(unLoop, ref objMicInfo);
                    if ((bResult == true) && (strMicName == objMicInfo.bstrName))
                    {
                        dtDeviceInfo = objMicInfo;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Pushes new capture settings into a sink graph that is already built: bIsVideo false
        /// resets audio, true resets video. It returns false without further action when the sink
        /// is missing or IsSinkGraphReady reports false. A failed sink reset moves the device to
        /// BLANK_STATE and posts an IS_INVALID GRAPH_INFO event. The early false returns for a
        /// missing process, an unknown microphone or an empty resolution skip that step.
        /// </summary>
        public override bool ResetGraph(PREVIEW_PARAM objDesktopCapParam, bool bIsVideo = true)
        {
            bool bResult = false;
            if (m_objSinkCtrl != null)
            {
                bResult = m_objSinkCtrl.IsSinkGraphReady();
                if (true == bResult)
                {
                    if (bIsVideo == false)
                    {
                        // With no microphone name, the audio branch does nothing and bResult is
                        // still true from the readiness check, so the method returns true.
                        if (string.IsNullOrEmpty(objDesktopCapParam.strMicName) == false)
                        {
                            AVM_DTACAP_OUTPUTSETTINGS objSpeakerParam = new AVM_DTACAP_OUTPUTSETTINGS();
                            objSpeakerParam.dwVersion = 1;
                            objSpeakerParam.dwCaptureMode = (UInt32)AVM_DTACAP_OUTPUTSETTING_MODE.AVM_DTAC_MODE_USER;
                            objSpeakerParam.bUseDefault = Convert.ToInt32(true);


                            UInt32 unListLen = 0;
                            bResult = m_objSinkCtrl.GetSpeakerListLen(ref unListLen);

                            AVM_DTACAP_DEVICEINFO objSpeakerInfo = new AVM_DTACAP_DEVICEINFO();
                            // The speaker is always taken from index 0 of the speaker list. A
                            // failure is only logged, and the reset goes ahead with whatever
                            // objSpeakerInfo holds.
                            bResult = m_objSinkCtrl.GetSpeakerByIndex(0, ref objSpeakerInfo);
                            if (bResult == false)
                            {
                                CAVerDebug.Log("Cannot get objSpeakerInfo");
                            }

                            AVM_DTACAP_DEVICEINFO objMicInfo = new AVM_DTACAP_DEVICEINFO();
                            bResult = GetAudioDeviceInfo(objDesktopCapParam.strMicName, ref objMicInfo);
                            if (bResult)
                            {
                                // Both the index-0 speaker and the resolved microphone are handed
                                // to the sink together with mode USER and bUseDefault set to 1.
                                bResult = m_objSinkCtrl.ResetDesktopAudioParam(objSpeakerInfo, objMicInfo, objSpeakerParam);
                            }
                            else
                            {
                                CAVerDebug.Log("Cannot get AudioDeviceInfo of MicName = {0}", objDesktopCapParam.strMicName);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        UInt32 unListLen = 0;
                        // The capture-source list is queried on every call, so matching runs
                        // against what the sink reports at that moment.
                        bResult = m_objSinkCtrl.GetCapSourceListLen(ref unListLen);

                        bool bIsProcessExist = false;
                        AVM_DTVCAP_PRCSINFO objTempPrcInfo = new AVM_DTVCAP_PRCSINFO();
                        // Finds the sink's own entry for the requested source by matching name,
                        // window handle and process type, but not process id. The matched sink
                        // record, not the caller's copy, is what the video reset receives.
                        for (uint unLoop = 0; unLoop < unListLen; unLoop++)
                        {
                            bResult = m_objSinkCtrl.GetCapSourceByIndex(unLoop, ref objTempPrcInfo);
                            if ((bResult == true)
                                && (objTempPrcInfo.bstrName == objDesktopCapParam.objPrcInfo.strProcessName)
                                && (objTempPrcInfo.lpWindow == objDesktopCapParam.objPrcInfo.nWindowHandle)
                                && (objTempPrcInfo.dwProcessType == objDesktopCapParam.objPrcInfo.unProcessType))
                            {
                                bIsProcessExist = true;
                                break;
                            }
                        }

                        // If no entry matches, false is returned directly, so neither the
                        // blank-state change nor the error event happens.
                        if (!bIsProcessExist)
                        {
                            return false;
                        }


                        //------------ Set video Desktop Capture parameter to sink filter ------------//        
                        AVM_DTVCAP_OUTPUTSETTINGS objVideoParam = new AVM_DTVCAP_OUTPUTSETTINGS();

                        // Builds a new video-settings structure with the same fixed values and the
                        // same "WxH" parsing as the Set*Param methods. Fields not written here,
                        // including the aspect ratio when it is not kept, stay at the values the
                        // new instance starts with.
                        objVideoParam.dwVersion = 1;
                        objVideoParam.bOverlayCursor = Convert.ToInt32(true);
                        objVideoParam.bShowHooked = Convert.ToInt32(false);

                        CREG_USER_PROFILE objRegProfile = objDesktopCapParam.objUserProfile;

                        if (string.IsNullOrWhiteSpace(objRegProfile.strResolution))
                        {
                            CAVerDebug.Log("Resolution is [PROFILE_RESOLUTION_NOTSET || PROFILE_RESOLUTION_UNKNOW]");
                            return false;
                        }
                        string strRelosution = objRegProfile.strResolution;
                        int unHeight = strRelosution.IndexOf("x");
                        uint unWidth = Convert.ToUInt32(strRelosution.Substring(0, unHeight));
                        uint unHeight2 = Convert.ToUInt32(strRelosution.Substring(unHeight + 1, strRelosution.Length - unHeight - 1));
                        objVideoParam.dwFrameRate = (uint)objRegProfile.nFPS;
                        objVideoParam.dwWidth = unWidth;
                        objVideoParam.dwHeight = unHeight2;
                        if (objDesktopCapParam.IsKeepAspectRatio)
                        {
                            objVideoParam.dwAspectRatioX = unWidth;
                            objVideoParam.dwAspectRatioY = unHeight2;
                        }
                        objVideoParam.rcClipRect.left = objDesktopCapParam.objScreenCapRect.Left;
                        objVideoParam.rcClipRect.top = objDesktopCapParam.objScreenCapRect.Top;
                        objVideoParam.rcClipRect.right = objDesktopCapParam.objScreenCapRect.Right;
                        objVideoParam.rcClipRect.bottom = objDesktopCapParam.objScreenCapRect.Bottom;


                        // Both the matched process record and the video settings are logged just
                        // before the reset, so the debug log shows the exact values sent to the
                        // sink.
                        CAVerDebug.Log("ProcInfo: Version={0}, ID={1}, Name={2}, Type={3}, Hwnd={4}, Width={5}, Height={6}",
                            objTempPrcInfo.dwVersion, objTempPrcInfo.dwProcessId, objTempPrcInfo.bstrName,
                            objTempPrcInfo.dwProcessType, objTempPrcInfo.lpWindow, objTempPrcInfo.dwWidth,
                            objTempPrcInfo.dwHeight);

                        CAVerDebug.Log("VideoFormat: Version={0}, Cursor={1}, Hook={2}, FrameRate = {3}, Width={4}, Height={5}, Rect=({6}, {7}, {8}, {9}), AspectRatio=({10}, {11})",
                            objVideoParam.dwVersion, objVideoParam.bOverlayCursor, objVideoParam.bShowHooked, objVideoParam.dwFrameRate,
                            objVideoParam.dwWidth, objVideoParam.dwHeight, objVideoParam.rcClipRect.left, objVideoParam.rcClipRect.top,
                            objVideoParam.rcClipRect.right, objVideoParam.rcClipRect.bottom,
                            objVideoParam.dwAspectRatioX, objVideoParam.dwAspectRatioY);

                        bResult = m_objSinkCtrl.ResetDesktopVideoParam(objTempPrcInfo, objVideoParam);
                    }

                    // Only the result of the final sink call reaches this check. A failed
                    // GetSpeakerByIndex alone does not trigger it, because the microphone lookup
                    // and the audio reset overwrite bResult afterwards.
                    if (!bResult)
                    {
                        ChangeState(DeviceState.BLANK_STATE, null, true);

                        Dictionary<String, uint> dictCode = new Dictionary<string, uint>();
                        dictCode.Add(DisplayName, (uint)AVER_CAP_ERROR_CODE.IS_INVALID);
                        CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.GRAPH_INFO, dictCode);
                    }

                }

            }

            return bResult;
        }

        /// <summary>
        /// Asks the sink whether desktop audio is in use. The return value reports whether the
        /// query succeeded, and with no sink _bUsed is left untouched and false is returned.
        /// </summary>
        public override bool IsDesktopAudioUsed(ref bool _bUsed)
        {
            CAVerDebug.Log("+");
            bool bResult = false;
            if (m_objSinkCtrl != null)
            {
                bResult = m_objSinkCtrl.IsDesktopAudioUsed(ref _bUsed);
            }
            CAVerDebug.Log("-");
            return bResult;
        }

        public override bool GetScreenCaptureProcessInfo(ref List<DTVCAP_PRCSINFO> listPrcsInfo)
        {
            CAVerDebug.Log("+");
            bool bResult = false;
            if (m_objSinkCtrl != null)
            {
                UInt32 unListLen = 0;
                bResult = m_objSinkCtrl.GetCapSourceListLen(ref unListLen);
                if (!bResult)
                {
                    CAVerDebug.Log("GetCapSourceListLen is Fail.");
                    return bResult;
                }

                for (uint unLoop = 0; unLoop < unListLen; unLoop++)
                {
                    AVM_DTVCAP_PRCSINFO objTempPrcInfo = new AVM_DTVCAP_PRCSINFO();
                    bResult = m_objSinkCtrl.GetCapSourceByIndex(unLoop, ref objTempPrcInfo);
                    if (bResult == true)
                    {
                        CAVerDebug.Log("ProcInfo: Version={0}, ID={1}, Name={2}, Type={3}, Hwnd={4}, Width={5}, Height={6}",
                            objTempPrcInfo.dwVersion, objTempPrcInfo.dwProcessId, objTempPrcInfo.bstrName,
                            objTempPrcInfo.dwProcessType, objTempPrcInfo.lpWindow, objTempPrcInfo.dwWidth,
                            objTempPrcInfo.dwHeight);

                        DTVCAP_PRCSINFO objConverInfo = new DTVCAP_PRCSINFO();
                        // This is the reverse of the objPrcInfo-to-PrcsInfo copy in the Set*Param
                        // methods, so an entry from this list can be fed back as objPrcInfo.
                        objConverInfo.nWindowHandle = Convert.ToInt32(objTempPrcInfo.lpWindow);
                        objConverInfo.strProcessName = objTempPrcInfo.bstrName;
                        objConverInfo.unHeight = objTempPrcInfo.dwHeight;
                        objConverInfo.unProcessId = objTempPrcInfo.dwProcessId;
                        objConverInfo.unProcessType = objTempPrcInfo.dwProcessType;
                        objConverInfo.unVersion = objTempPrcInfo.dwVersion;
                        objConverInfo.unWidth = objTempPrcInfo.dwWidth;

                        listPrcsInfo.Add(objConverInfo);
                    }
                }
            }
            CAVerDebug.Log("- return={0}", bResult);
            return bResult;
        }
        /// <summary>
        /// Gathers device status into an error bitmask and always finishes by posting it as a
        /// GRAPH_INFO event keyed by DisplayName, even when the mask is 0. Along the way it checks
        /// the output folder and free disk space, reacts to a full disk according to the current
        /// state, posts a RECORD_INFO event with the space figures and sets the LED from network
        /// and stream state.
        /// </summary>
        protected override void SendInfoUpdateUI(String strFilePath, CREG_USER_PROFILE objRegProFile)
        {
            bool bResult = false;
            uint unErrorCode = 0;

            // A missing output folder sets FILE_PATH_ERROR and skips every disk step, including
            // the RECORD_INFO event; the network and LED steps still run.
            if (!Directory.Exists(strFilePath))
            {
                unErrorCode |= (uint)AVER_CAPDEV_ERROR_CODE.FILE_PATH_ERROR;
            }
            else
            {
                // get free space info
                Int32 nSpaceMBFree = 0;
                UInt64 unSpaceByteTotal = 0;
                UInt64 unSpaceByteFree = 0;

                // GetDiskFreeSpace fills free megabytes, total bytes and free bytes for
                // strFilePath. A false result skips the space handling and RECORD_INFO but adds no
                // error flag.
                bResult = GetDiskFreeSpace(ref nSpaceMBFree, ref unSpaceByteTotal, ref unSpaceByteFree, strFilePath, objRegProFile, 0);
                if (bResult)
                {
                    // A negative free-megabyte figure is treated as a full disk. It is clamped to
                    // 0 for reporting, NO_FREE_SPACE is OR-ed into the mask, and the current state
                    // decides the reaction.
                    if (nSpaceMBFree < 0)
                    {
                        nSpaceMBFree = 0;
                        unErrorCode |= (uint)AVER_CAPDEV_ERROR_CODE.NO_FREE_SPACE;

                        //停止錄影
                        if (m_objState.State == DeviceState.RECORD_STATE)
                        {
                            // Recording stops by switching back to preview with the stored preview
                            // parameters. If m_PreviewParam is null, no switch happens and bResult
                            // is still true from GetDiskFreeSpace, so nothing is logged.
                            if (m_PreviewParam != null)
                                bResult = StartPreviewMode(m_PreviewParam);

                            if (!bResult)
                            {
                                CAVerDebug.Log("Change to PREVIEW_STATE is fail.");
                            }
                        }
                        else if (m_objState.State == DeviceState.TIMESHIFT_RECORD_STATE)
                        {
                            // In TIMESHIFT_RECORD_STATE the state object is cast to
                            // CDStateTimeshift; if it is some other type, the cast throws
                            // InvalidCastException.
                            bResult = ((CDStateTimeshift)m_objState).ChangeActionToTimeShiftRecordorStopRecord();  //stop to record  
                            
                            if(!bResult)
                            {
                                CAVerDebug.Log("ChangeActionToTimeShiftRecordorStopRecord is fail.");
                            }                       
                        }
                        else if (m_objState.State == DeviceState.LIVE_EDITING_EXPORT_STATE)
                        {
                            // Export is not stopped here; listeners get a NO_ENOUGH_SPACE event
                            // with a null payload.
                            CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.NO_ENOUGH_SPACE, null);
                        }
                    }
                    else if (unSpaceByteFree >= 500)
                    {
                        // When space is not negative and the free byte count is at least 500,
                        // time-shift and live-editing states whose action is N_A are restarted
                        // with RUN. unSpeed is only an out slot and is not read afterwards.
                        Int64 unSpeed = 0;
                        switch (m_objState.State)
                        {
                            case DeviceState.TIMESHIFT_STATE:
                            case DeviceState.TIMESHIFT_LIVE_STATE:
                            case DeviceState.TIMESHIFT_RECORD_STATE:
                            case DeviceState.TIMESHIFT_LIVE_RECORD_STATE:
                                if (m_objState.GetAction == DeviceAction.N_A)
                                {
                                    m_objState.ChangeAction(DeviceAction.RUN, ref unSpeed);
                                }
                                break;

                            case DeviceState.LIVE_EDITING_STATE:
                            case DeviceState.LIVE_EDITING_LIVE_STATE:
                            case DeviceState.LIVE_EDITING_EXPORT_STATE:
                                if (m_objState.GetAction == DeviceAction.N_A)
                                {
                                    m_objState.ChangeAction(DeviceAction.RUN, ref unSpeed);
                                }
                                break;

                            default:
                                break;
                        }
                    }

                    
                    // The free ratio is free bytes over total bytes, so 250 GB free of 1000 GB
                    // gives 0.25. A total of 0 makes the double division yield NaN or infinity
                    // rather than throw. This line also runs in the full-disk case, which then
                    // reports 0 MB.
                    double dRate = (double)unSpaceByteFree / (double)unSpaceByteTotal;

                    // The RECORD_INFO payload maps DisplayName to a (free megabytes, free ratio)
                    // pair.
                    KeyValuePair<int, double> values = new KeyValuePair<int, double>(nSpaceMBFree, dRate);
                    Dictionary<String, KeyValuePair<int, double>> dictData = new Dictionary<string, KeyValuePair<int, double>>();
                    dictData.Add(DisplayName, values);
                    CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.RECORD_INFO, dictData);
                }
            }

            // Network status is checked whatever the disk outcome was; a down network adds
            // NETWORK_UNAVAILABLE to the mask.
            bool bResult2 = IsNetWorkUp();
            if (bResult2 == false)
            {
                unErrorCode |= (uint)AVER_CAPDEV_ERROR_CODE.NETWORK_UNAVAILABLE;
            }

            // The stream-failure LED is set only when the network is down while in STREAM_STATE or
            // STREAM_PREVIEW_STATE; in every other case the LED follows the current device state.
            if (!bResult2
                && (DeviceState.STREAM_STATE == m_objState.State || DeviceState.STREAM_PREVIEW_STATE == m_objState.State))
            {
                SetDeviceLEDStatus(AVLED_STATUS.AVLED_ERROR_FAILED_STREAM);
            }
            else
            {
                SetDeviceLEDStatusByDeviceState(m_objState.State);
            }

            // The mask combines every flag raised above: a missing folder plus no network gives
            // FILE_PATH_ERROR | NETWORK_UNAVAILABLE.
            Dictionary<String, uint> dicParam = new Dictionary<string, uint>();
            dicParam.Add(DisplayName, unErrorCode);
            
            CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.GRAPH_INFO, dicParam);
        }

    }
}
