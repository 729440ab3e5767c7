using System;
using System.Collections.Generic;
using Controllayer.CapDevice;
using Controllayer.REGISTRY.CONSTANCES;
using Controllayer.StreamPlug;
using Newtonsoft.Json;
using System.Threading;
using System.Linq;
using Controllayer.ComInterop;
using Controllayer.GraphManagerParam;
using CefSharp;
using InfoTracker;
using Controllayer.REGISTRY.STRUCTURE;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

/// <summary> 動作層 DLL ControlLayer </summary>
namespace Controllayer
{
    public sealed partial class CControllayer
    {
        #region Mutual Function (parameter を利用した Get Command)
    /// <summary>
        /// 参照渡し objParam の中身を取得
        /// objParam を入力データ、返却データに利用したいときは致し方ない処理
        /// </summary>
        public bool GetCommand(CTRL_CMD eCmd, ref object objParam)
        {
            // Each command checks the runtime type of objParam first. For most commands the
            // incoming value only selects the variant and names the device, and on success
            // objParam is replaced by a newly built reply. A type mismatch returns false and
            // leaves objParam unchanged.
            CAVerDebug.Log("+ GetCommand {0}", eCmd);
            bool bRetVal = false;

            switch (eCmd)
            {
                #region CTRL_CMD.GET_ACTIVE_DEVICE
                case CTRL_CMD.GET_ACTIVE_DEVICE:
                    // Any string selects this command. Its content is ignored and replaced by the
                    // active display name.
                    if (objParam is string)
                    {
                        objParam = m_strActiveDisplayName;

                        bRetVal = true;
                    }
                    break;
                #endregion CTRL_CMD.GET_ACTIVE_DEVICE

                #region CTRL_CMD.GET_DEVICE_NUM
                case CTRL_CMD.GET_DEVICE_NUM:
                    // objParam must be a boxed int. Its value is ignored and replaced by the
                    // device count.
                    if (objParam is int)
                    {
                        objParam = m_listDevice.Count;
                        bRetVal = true;
                    }
                    break;
                #endregion CTRL_CMD.GET_DEVICE_NUM

                #region CTRL_CMD.EXTERN_AUDIO
                case CTRL_CMD.EXTERN_AUDIO:
                    if (objParam is List<string>)
                    {
                        // The caller's list is passed on by reference, and objParam is not
                        // reassigned.
                        List<string> listDeviceName = (List<string>)objParam;
                        // Without an audio manager this returns false; SOUND_CARD, by contrast,
                        // creates the manager on demand.
                        if (m_pAudioCtrlManager != null)
                        {
                            bRetVal = m_pAudioCtrlManager.GetAudioInDevice(ref listDeviceName);

                            if (bRetVal)
                            {
                                // The mic check timer is created only on the first successful
                                // enumeration. It fires at once and then every 1000 ms, and it is
                                // not recreated while m_timerCheckMic is set.
                                if (m_timerCheckMic == null)
                                {
                                    m_timerCheckMic = new System.Threading.Timer(new System.Threading.TimerCallback(TimerCallback_Check_Mic), null, 0, 1000);
                                }
                            }
                        }
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.EXTERN_AUDIO

                #region CTRL_CMD.MIC_VOLUME
                case CTRL_CMD.MIC_VOLUME:
                    if (objParam is Dictionary<string, int>)
                    {
                        //For Mic Gain
                        Dictionary<string, int> dicData = (Dictionary<string, int>)objParam;
                        string strKey = string.Empty;

                        // The device name is the dictionary key. With several keys, the last one
                        // enumerated is used; an empty dictionary leaves strKey as string.Empty.
                        foreach (string key in dicData.Keys)
                            strKey = key;

                        int nMicGain = 0;
                        // Returns false when there is no mixer control. The reply keeps the
                        // requested key, not a device display name.
                        if (m_AudioMixerCtrl != null)
                        {
                            bRetVal = m_AudioMixerCtrl.GetMicphoneVolume(strKey, ref nMicGain);

                            if (bRetVal)
                            {
                                Dictionary<string, int> dicMic = new Dictionary<string, int>();
                                dicMic.Add(strKey, nMicGain);

                                objParam = dicMic;
                            }
                        }
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.MIC_VOLUME

                #region CTRL_CMD.AUDIO_VOLUME
                // AUDIO_WAVE_VOL shares this branch and reads the same device volume.
                case CTRL_CMD.AUDIO_VOLUME:
                case CTRL_CMD.AUDIO_WAVE_VOL:
                    if (objParam is Dictionary<string, int>)
                    {
                        Dictionary<string, int> dicData = (Dictionary<string, int>)objParam;
                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(strKey, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        int nVolume = 0;
                        bRetVal = objDevice.GetAudioVolume(ref nVolume);

                        if (bRetVal)
                        {
                            Dictionary<string, int> dicVolume = new Dictionary<string, int>();
                            // The reply is keyed by the device's DisplayName, which may differ
                            // from the key the caller sent.
                            dicVolume.Add(objDevice.DisplayName, nVolume);

                            objParam = dicVolume;
                        }
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.AUDIO_VOLUME

                #region CTRL_CMD.GET_AUDIO_SAMPLE_STRENGTH
                case CTRL_CMD.GET_AUDIO_SAMPLE_STRENGTH:
                    if (objParam is Dictionary<string, int>)
                    {
                        Dictionary<string, int> dicData = (Dictionary<string, int>)objParam;
                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(strKey, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        int nStrength = 0;
                        bRetVal = objDevice.GetWaveSampleStrength(ref nStrength);

                        if (bRetVal)
                        {
                            Dictionary<string, int> dicStrength = new Dictionary<string, int>();
                            dicStrength.Add(objDevice.DisplayName, nStrength);

                            objParam = dicStrength;
                        }
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.GET_AUDIO_SAMPLE_STRENGTH

                #region CTRL_CMD.TIMESHIFT_DURATION
                case CTRL_CMD.TIMESHIFT_DURATION:
                    if (objParam is Dictionary<string, long>)
                    {
                        Dictionary<string, long> dicData = (Dictionary<string, long>)objParam;
                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(strKey, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        long lDuration = 0;
                        bRetVal = objDevice.GetDuration(ref lDuration);

                        if (bRetVal)
                        {
                            Dictionary<string, long> dicDuration = new Dictionary<string, long>();
                            dicDuration.Add(objDevice.DisplayName, lDuration);

                            objParam = dicDuration;
                        }
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.TIMESHIFT_DURATION

                #region CTRL_CMD.CUREENT_POSITION
                case CTRL_CMD.CUREENT_POSITION:
                    if (objParam is Dictionary<string, long>)
                    {
                        Dictionary<string, long> dicData = (Dictionary<string, long>)objParam;
                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(strKey, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        long lCurPos = 0;
                        bRetVal = objDevice.GetCurrentPosition(ref lCurPos);

                        if (bRetVal)
                        {
                            Dictionary<string, long> dicDuration = new Dictionary<string, long>();
                            dicDuration.Add(objDevice.DisplayName, lCurPos);

                            objParam = dicDuration;
                        }
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.CUREENT_POSITION

                #region CTRL_CMD.AUDIO_VOLUME_RANGE
                case CTRL_CMD.AUDIO_VOLUME_RANGE:
                    if (objParam is AV_AUDIO_VOLUME_RANGE)
                    {
                        AV_AUDIO_VOLUME_RANGE objrequest = (AV_AUDIO_VOLUME_RANGE)objParam;

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(objrequest.strDisplayName, out objDevice);

                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        HW_ADO objVloumeRange = new HW_ADO();
                        AV_AUDIO_VOLUME_RANGE objRet = new AV_AUDIO_VOLUME_RANGE();

                        bRetVal = objDevice.GetAudioVolumeRange(ref objVloumeRange);
                        if (bRetVal)
                        {
                            objRet.lMax = objVloumeRange.lMax;
                            objRet.lMin = objVloumeRange.lMin;
                            objRet.lRange = objVloumeRange.lRange;
                            objRet.strDisplayName = objDevice.DisplayName;
                        }
                        // objRet is returned even when GetAudioVolumeRange fails, with its fields
                        // at their defaults. Check the return value before using them.
                        objParam = objRet;
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.AUDIO_VOLUME_RANGE

                #region CTRL_CMD.HDMI_COLOR_RANGE
                case CTRL_CMD.HDMI_COLOR_RANGE:
                    if (objParam is Dictionary<string, int>)
                    {
                        Dictionary<string, int> dicData = (Dictionary<string, int>)objParam;
                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(strKey, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }
                        
                        AV_COLOR_RANGE eRange = AV_COLOR_RANGE.COLOR_LIMIT_RANGE;
                        bRetVal = objDevice.GetColorRange(ref eRange);
                        if (bRetVal)
                        {
                            Dictionary<string, int> listResultData = new Dictionary<string, int>();
                            listResultData.Add(objDevice.DisplayName, (int)eRange);

                            objParam = listResultData;
                        }

                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.HDMI_COLOR_RANGE

                #region CTRL_CMD.DEVICE_STATE
                case CTRL_CMD.DEVICE_STATE:
                    if (objParam is Dictionary<string, int>)
                    {
                        Dictionary<string, int> dicData = (Dictionary<string, int>)objParam;
                        // More than one key is rejected here, whereas the other dictionary
                        // commands silently use the last key.
                        if (dicData.Count > 1)
                            return false;

                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(strKey, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        Dictionary<string, int> listResultData = new Dictionary<string, int>();
                        // The reply uses the requested name and succeeds whenever the device is
                        // found, since DeviceState is read without a call that can fail.
                        listResultData.Add(strKey, (int)objDevice.DeviceState);

                        objParam = listResultData;

                        bRetVal = true;
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.DEVICE_STATE

                #region CTRL_CMD.GET_CAPTURE_LIST
                case CTRL_CMD.GET_CAPTURE_LIST:
                    try
                    {
                        // The list element type selects the reply shape: display names only, or
                        // full AVER_DEVICE_INFO records.
                        if (objParam is List<string>)
                        {
                            List<string> listDeviceDisplayName = new List<string>();
                            foreach (CCapDevice objItem in m_listDevice)
                            {
                                listDeviceDisplayName.Add(objItem.DisplayName);
                            }

                            // With no devices the result is false, and objParam keeps the caller's
                            // list.
                            if (listDeviceDisplayName.Count > 0)
                            {
                                objParam = listDeviceDisplayName;
                                bRetVal = true;
                            }
                        }

                        else if (objParam is List<AVER_DEVICE_INFO>)
                        {
                            List<AVER_DEVICE_INFO> listDeviceInfo = new List<AVER_DEVICE_INFO>();

                            foreach (CCapDevice objItem in m_listDevice)
                            {
                                // A device whose properties throw is left out of the list instead
                                // of failing the whole command.
                                try
                                {
                                    AVER_DEVICE_INFO objInfo = new AVER_DEVICE_INFO();

                                    objInfo.strDisplayName = objItem.DisplayName;
                                    objInfo.strDeviceName = objItem.DeviceName;
                                    objInfo.strDriverName = objItem.DriverName;
                                    objInfo.strPnpID = objItem.PnpID;
                                    objInfo.unHWInfo = objItem.HWInfo;

                                    objInfo.bIsAVerCapDevice = objItem.IsAVerCapDevice;
                                    objInfo.bIsAudioCapDevice = objItem.IsAudioCapDevice;
                                    objInfo.bIsInListWebcam = objItem.bIsInListWebcam;
                                    objInfo.bNotSupportSingle = objItem.bNotSupportSingle;
                                    // This is an exact type match, so a subclass of
                                    // CCapVirtualDevice is not flagged as screen capture.
                                    if (objItem.GetType() == typeof(CCapVirtualDevice))
                                        objInfo.bIsScreenCapture = true;

                                    listDeviceInfo.Add(objInfo);
                                }
                                catch (Exception ex)
                                {
                                    CAVerDebug.Log("exception : {0}", ex.Message);
                                }
                            }

                            if (listDeviceInfo.Count > 0)
                            {
                                objParam = listDeviceInfo;
                                bRetVal = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        bRetVal = false;
                        CAVerDebug.Log("exception : {0}", ex.Message);
                    }
                    break;
                #endregion CTRL_CMD.GET_CAPTURE_LIST

                #region CTRL_CMD.GET_QUALITY_SUPPORT
                case CTRL_CMD.GET_QUALITY_SUPPORT:
                    {
                        if (!(objParam is QUALITY_PARAM))
                            return false;

                        QUALITY_PARAM objQualityFilter = (QUALITY_PARAM)objParam;
                        CCapDevice objSelectDevice = null;

                        String AppendDetail = objQualityFilter.strDisplayName;

                        bool AppendDetail_1 = objQualityFilter.bIsScreenCapture;

                        bRetVal = GetActiveDevice(objQualityFilter.strDisplayName, out objSelectDevice,
                            objQualityFilter.bIsScreenCapture);
                        if(!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        if(QualitySupportList == null)
                        {
                            QualitySupportList = new List<CQualitySupport>();
                        }

                        // Quality profiles are computed once per device object and kept in
                        // QualitySupportList. Devices are compared by reference, so a different
                        // CCapDevice instance with the same display name gets its own entry.
                        if (QualitySupportList.Exists(delegate (CQualitySupport x)
                        {
                            return x != null &&
                            x.m_objDevice != null &&
                            x.m_objDevice == objSelectDevice;
                        }))
                        {
                            try
                            {
                                CQualitySupport objQualityDevice = QualitySupportList.FirstOrDefault(delegate (CQualitySupport x)
                                {
                                    return x != null &&
                                    x.m_objDevice != null &&
                                    x.m_objDevice == objSelectDevice;
                                });

                                // Cached profiles are handed out as clones so that the caller
                                // cannot alter the cached copies.
                                objQualityFilter.objHighQuality = (CREG_USER_PROFILE)objQualityDevice.HightQuality.Clone();
                                objQualityFilter.objMidQuality = (CREG_USER_PROFILE)objQualityDevice.MediumQuality.Clone();
                                objQualityFilter.objLowQuality = (CREG_USER_PROFILE)objQualityDevice.LowQuality.Clone();
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // The first request for a device builds the profiles, returns them and
                            // then caches the helper.
                            CQualitySupport objQualityDevice = new CQualitySupport(objSelectDevice);
                            objQualityFilter.objHighQuality = objQualityDevice.GetQualitySupportInfo(GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST);
                            objQualityFilter.objMidQuality = objQualityDevice.GetQualitySupportInfo(GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM);
                            objQualityFilter.objLowQuality = objQualityDevice.GetQualitySupportInfo(GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW);

                            QualitySupportList.Add(objQualityDevice);
                        }
                        objQualityFilter.strDisplayName = AppendDetail;
                        objQualityFilter.bIsScreenCapture = AppendDetail_1;
                        objParam = objQualityFilter;

                    }
                    break;
                #endregion CTRL_CMD.GET_QUALITY_SUPPORT

                #region CTRL_CMD.GET_STREAM_QUALITY_SUPPORT
                case CTRL_CMD.GET_STREAM_QUALITY_SUPPORT:
                    // Locals declared at this level are in scope for the whole switch block, so
                    // each needs a name not used by any other section.
                    STREAM_QUALITY_PARAM objStreamQualityFilter = new STREAM_QUALITY_PARAM();
                    STREAM_SUPPORT_PARAM objStreamSupportFilter = new STREAM_SUPPORT_PARAM();
                    CCapDevice objSelectDevice33 = null;

                    STREAM_QUALITY eStreamQuality = STREAM_QUALITY.QUALITY_SELFDEF;
                    STREAM_SERVICE eStreamService = STREAM_SERVICE.SERVICE_NONE;

                    // The parameter type picks the variant: STREAM_QUALITY_PARAM asks for one
                    // quality level, and STREAM_SUPPORT_PARAM asks for the full profile
                    // information.
                    if (objParam is STREAM_QUALITY_PARAM)
                    {
                        objStreamQualityFilter = (STREAM_QUALITY_PARAM)objParam;
                        bRetVal = GetActiveDevice(objStreamQualityFilter.strDisplayName, out objSelectDevice33);
                        eStreamQuality = objStreamQualityFilter.eReqLv;
                        eStreamService = objStreamQualityFilter.eServiceName;
                    }
                    else if (objParam is STREAM_SUPPORT_PARAM)
                    {
                        objStreamSupportFilter = (STREAM_SUPPORT_PARAM)objParam;
                        bRetVal = GetActiveDevice(objStreamSupportFilter.strDisplayName, out objSelectDevice33);
                        eStreamQuality = objStreamSupportFilter.eReqLv;
                        eStreamService = objStreamSupportFilter.eServiceName;
                    }
                    else
                        return false;

                    if (!bRetVal)
                    {
                        CAVerDebug.Log("GetActiveDevice return false.");
                        return bRetVal;
                    }

                    if (objParam is STREAM_QUALITY_PARAM)
                    {
                        // Unlike GET_QUALITY_SUPPORT, stream profiles are not cached; a new helper
                        // is built on each call for the requested service. A level without a case
                        // here, such as QUALITY_SELFDEF, leaves objRetQuality unchanged while the
                        // command still returns true.
                        CQualitySupport objQualityDevice = new CQualitySupport(objSelectDevice33, eStreamService);
                        switch (eStreamQuality)
                        {
                            case STREAM_QUALITY.QUALITY_BEST:
                                objStreamQualityFilter.objRetQuality = objQualityDevice.GetStreamQualitySupportInfo(GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST);
                                break;
                            case STREAM_QUALITY.QUALITY_MEDIUM:
                                objStreamQualityFilter.objRetQuality = objQualityDevice.GetStreamQualitySupportInfo(GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM);
                                break;
                            case STREAM_QUALITY.QUALITY_LOW:
                                objStreamQualityFilter.objRetQuality = objQualityDevice.GetStreamQualitySupportInfo(GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW);
                                break;
                        }
                    }

                    else if (objParam is STREAM_SUPPORT_PARAM)
                    {
                        CStreamSupport objStreamDevice = new CStreamSupport(objSelectDevice33, eStreamService);
                        objStreamDevice.GetProfileInformation(ref objStreamSupportFilter);
                    }
                    break;
                #endregion CTRL_CMD.GET_STREAM_QUALITY_SUPPORT

                #region CTRL_CMD.GET_CARD_SUPPORT
                case CTRL_CMD.GET_CARD_SUPPORT:
                    {
                    if (!(objParam is SUPPORT_PARAM))
                        return false;

                    SUPPORT_PARAM objSupportParam = (SUPPORT_PARAM)objParam;
                    CCapDevice objSelectDevice = null;

                    bRetVal = GetActiveDevice(objSupportParam.strDisplayName, out objSelectDevice, objSupportParam.bIsScreenCapture);
                    if (!bRetVal)
                    {
                        CAVerDebug.Log("GetActiveDevice return false.");
                        return bRetVal;
                    }

                    // These two caller values are saved now because objSupportParam is replaced by
                    // the cached or newly built parameters below. They are copied onto the reply
                    // afterwards.
                    String objSupportParam_strDisplayName_1 = objSupportParam.strDisplayName;

                    Boolean objSupportParam_bIsFullRangeFrameRate_1 = objSupportParam.bIsFullRangeFrameRate;

                    uint currentFormat = 0;
                    // Card support is cached per device object and current video format. If
                    // GetVideoFormat fails, currentFormat stays 0 and the cache lookup is skipped,
                    // so the profile information is rebuilt on every such call.
                    bool bGetVideoFormat = GetVideoFormat(objSupportParam.strDisplayName, ref currentFormat);

                    if (CardSupportList == null)
                    {
                        CardSupportList = new List<CCardSupport>();
                    }

                    if ((bGetVideoFormat == true) && CardSupportList.Exists(delegate (CCardSupport x) {
                        return x != null &&
                        x.m_objDevice != null &&
                        x.nCurrentFormat == currentFormat &&
                        x.m_objDevice == objSelectDevice;
                    }))
                    {
                        try
                        {
                            CAVerDebug.Log("[GET_CARD_SUPPORT][Exsit Object]");
                            objSupportParam = CardSupportList.FirstOrDefault(delegate (CCardSupport x) {
                                return x != null &&
                                x.m_objDevice != null &&
                                x.m_objDevice == objSelectDevice &&
                                x.nCurrentFormat == currentFormat;
                            }).objSupportParam;
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        CAVerDebug.Log("[GET_CARD_SUPPORT][New Object]");
                        CCardSupport oCardSupportObject = new CCardSupport(objSelectDevice);
                        oCardSupportObject.GetProfileInformation();
                        oCardSupportObject.nCurrentFormat = currentFormat;
                        objSupportParam = oCardSupportObject.objSupportParam;
                        // This prevents a second entry for the same device and format. After a
                        // failed format read, this path keeps at most one entry with format 0.
                        if (!CardSupportList.Exists(delegate (CCardSupport x) {
                            return x != null &&
                            x.nCurrentFormat == oCardSupportObject.nCurrentFormat &&
                            x.m_objDevice != null &&
                            x.m_objDevice == objSelectDevice;
                        }))
                            CardSupportList.Add(oCardSupportObject);
                    }

                    objSupportParam.strDisplayName = objSupportParam_strDisplayName_1;
                    objSupportParam.bIsFullRangeFrameRate = objSupportParam_bIsFullRangeFrameRate_1;

                    objParam = objSupportParam;

                    // This is logging only. It is wrapped so that a missing list cannot fail the
                    // command after objParam has already been set.
                    try
                    {
                        CAVerDebug.Log("[GET_CARD_SUPPORT][objParam][Count] = " + ((SUPPORT_PARAM)objParam).ResolutionFpsSupportList.Count);
                    }
                    catch
                    {

                    }
                    }
                    break;
                #endregion CTRL_CMD.GET_CARD_SUPPORT


                #region CTRL_CMD.VIDEO_INPUT
                case CTRL_CMD.VIDEO_INPUT:
                    if (objParam is Dictionary<string, int>)
                    {
                        Dictionary<string, int> dicData = (Dictionary<string, int>)objParam;
                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(strKey, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        AV_VIDEO_SOURCE eVideoInput = AV_VIDEO_SOURCE.VIDEO_HDMI;
                        bRetVal = objDevice.GetVideoInput(ref eVideoInput);

                        if (bRetVal)
                        {
                            GARVIDEX_PROFILE_VIDEO_INPUT eOutputVideoInput = GARVIDEX_PROFILE_VIDEO_INPUT.PROFILE_VIDEO_NOTSET;
                            switch (eVideoInput)
                            {
                                case AV_VIDEO_SOURCE.VIDEO_HDMI:
                                    eOutputVideoInput = GARVIDEX_PROFILE_VIDEO_INPUT.PROFILE_VIDEO_HDMI;
                                    break;
                                case AV_VIDEO_SOURCE.VIDEO_COMPONENT:
                                    eOutputVideoInput = GARVIDEX_PROFILE_VIDEO_INPUT.PROFILE_VIDEO_COMPONENT;
                                    break;
                                case AV_VIDEO_SOURCE.VIDEO_DSUB:
                                    eOutputVideoInput = GARVIDEX_PROFILE_VIDEO_INPUT.PROFILE_VIDEO_DSUB;
                                    break;
                                default:
                                    break;
                            }

                            // The value is written into the caller's own dictionary under
                            // DisplayName. If that differs from the requested key, both keys
                            // remain. A source without a mapping is reported as
                            // PROFILE_VIDEO_NOTSET.
                            dicData[objDevice.DisplayName] = (int)eOutputVideoInput;
                        }
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.VIDEO_INPUT

                #region CTRL_CMD.AUDIO_INPUT
                case CTRL_CMD.AUDIO_INPUT:
                    if (objParam is Dictionary<string, int>)
                    {
                        Dictionary<string, int> dicData = (Dictionary<string, int>)objParam;
                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(strKey, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        AV_AUDIO_SOURCE eAudioInput = AV_AUDIO_SOURCE.AUDIO_NONE;
                        bRetVal = objDevice.GetAudioInput(ref eAudioInput);

                        if (bRetVal)
                        {
                            GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT eOutputAudioInput = GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_UNKNOWN;
                            switch (eAudioInput)
                            {
                                case AV_AUDIO_SOURCE.AUDIO_HDMI:
                                    eOutputAudioInput = GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_HDMI;
                                    break;
                                case AV_AUDIO_SOURCE.AUDIO_COMPONENT_LR:
                                    eOutputAudioInput = GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_COMPONENT_LR;
                                    break;
                                case AV_AUDIO_SOURCE.AUDIO_LINE_IN:
                                    eOutputAudioInput = GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_AUDIO_LINE_IN;
                                    break;
                                default:
                                    break;
                            }

                            // On cards with an audio mixer, HDMI or component LR combined with a
                            // mic or line-in external source maps to the _MIC or _AUX variant. The
                            // mixer check uses the requested key, while the write below uses
                            // DisplayName.
                            if (CCardSupport.HasAudioMixer(strKey))
                            {
                                AVER_AUDIOMIX_EXTERNAL_SOURCE eExternalSource = AVER_AUDIOMIX_EXTERNAL_SOURCE.AUDIO_MIXER_NONE;
                                // The result of this call becomes the command's return value. The
                                // dictionary is still written below whatever it returns.
                                bRetVal = objDevice.GetAudioMixerExternalSource(ref eExternalSource);
                                switch (eOutputAudioInput)
                                {
                                    case GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_HDMI:
                                        switch (eExternalSource)
                                        {
                                            case AVER_AUDIOMIX_EXTERNAL_SOURCE.AUDIO_MIXER_MIC:
                                                eOutputAudioInput = GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_HDMI_MIC;
                                                break;
                                            case AVER_AUDIOMIX_EXTERNAL_SOURCE.AUDIO_MIXER_LINEIN:
                                                eOutputAudioInput = GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_HDMI_AUX;
                                                break;
                                            default:
                                                break;
                                        }
                                        break;
                                    case GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_COMPONENT_LR:
                                        switch (eExternalSource)
                                        {
                                            case AVER_AUDIOMIX_EXTERNAL_SOURCE.AUDIO_MIXER_MIC:
                                                eOutputAudioInput = GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_LR_MIC;
                                                break;
                                            case AVER_AUDIOMIX_EXTERNAL_SOURCE.AUDIO_MIXER_LINEIN:
                                                eOutputAudioInput = GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_LR_AUX;
                                                break;
                                            default:
                                                break;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }

                            dicData[objDevice.DisplayName] = (int)eOutputAudioInput;
                        }
                    }
                    else
                        return false;

                    break;
                #endregion CTRL_CMD.AUDIO_INPUT

                #region CTRL_CMD.SOUND_CARD
                case CTRL_CMD.SOUND_CARD:
                    if (objParam is List<string>)
                    {
                        if (m_pAudioCtrlManager == null)
                            m_pAudioCtrlManager = new CAudioCtrlManager();

                        // The reply is a new list; the caller's list only selects this command.
                        List<string> listDeviceName = new List<string>();
                        bRetVal = m_pAudioCtrlManager.GetAudioInDevice(ref listDeviceName);
                        if (!bRetVal)
                            break;

                        objParam = listDeviceName;
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.SOUND_CARD

                #region CTRL_CMD.GET_SAMPLE_STRENGTH
                case CTRL_CMD.GET_SAMPLE_STRENGTH:
                    if (objParam is Dictionary<string, int>)
                    {
                        Dictionary<string, int> dicData = (Dictionary<string, int>)objParam;
                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        if (string.IsNullOrEmpty(strKey))
                            return false;

                        // One sampling graph is kept across calls and restarted only when the
                        // requested microphone changes. m_strActiveMicphone records the sampled
                        // microphone, and COMMAND_START_MP3_RECORD and COMMAND_STOP_MP3_RECORD use
                        // it.
                        if (m_iMicphoneSampleGraph == null)
                        {
                            m_iMicphoneSampleGraph = new CSourceMaster();

                            bRetVal = m_iMicphoneSampleGraph.InitSampleGraph();
                            // On a failed init or first start, the graph object is kept but
                            // m_strActiveMicphone is not updated. A later call therefore goes
                            // through the stop-and-restart branch below.
                            if (!bRetVal)
                            {
                                CAVerDebug.Log("InitSampleGraph is Fail");
                                return bRetVal;
                            }

                            bRetVal = m_iMicphoneSampleGraph.StartAudioCaptureGraph(strKey);
                            if (!bRetVal)
                            {
                                CAVerDebug.Log("StartAudioCaptureGraph is Fail");
                                return bRetVal;
                            }
                        }
                        else
                        {
                            if (m_strActiveMicphone != strKey)
                            {
                                bRetVal = m_iMicphoneSampleGraph.StopAudioCaptureGraph();
                                if (!bRetVal)
                                {
                                    CAVerDebug.Log("StopAudioCaptureGraph is Fail");
                                    return bRetVal;
                                }

                                bRetVal = m_iMicphoneSampleGraph.StartAudioCaptureGraph(strKey);
                                if (!bRetVal)
                                {
                                    CAVerDebug.Log("StartAudioCaptureGraph is Fail");
                                    return bRetVal;
                                }
                            }
                        }
                        m_strActiveMicphone = strKey;

                        int nStrength = 0;
                        bRetVal = m_iMicphoneSampleGraph.GetSampleStrength(ref nStrength);

                        // The reply replaces objParam even when GetSampleStrength fails; only the
                        // return value shows the failure.
                        Dictionary<string, int> dicMS = new Dictionary<string, int>();
                        dicMS.Add(m_strActiveMicphone, nStrength);

                        objParam = dicMS;
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.GET_SAMPLE_STRENGTH

                #region CTRL_CMD.COLOR_CONTROL_VALUE
                case CTRL_CMD.COLOR_CONTROL_VALUE:
                    if (objParam is COLOR_CTRL_PARAM)
                    {
                        COLOR_CTRL_PARAM objRequestParam = (COLOR_CTRL_PARAM)objParam;
                        CCapDevice objDevice = null;

                        // The device is looked up by exact DisplayName in m_listDevice rather than
                        // through GetActiveDevice; the first match wins.
                        int nIndex = -1;
                        foreach (CCapDevice objItem in m_listDevice)
                        {
                            try
                            {
                                if (objItem.DisplayName == objRequestParam.strDisplayName)
                                {
                                    nIndex = m_listDevice.IndexOf(objItem);
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                CAVerDebug.Log("exception : {0}", ex.Message);
                            }
                        }

                        if (nIndex == -1)
                            return false;

                        try
                        {
                            objDevice = m_listDevice[nIndex];
                            if (objDevice == null)
                                return bRetVal;
                        }
                        catch (Exception ex)
                        {
                            CAVerDebug.Log("exception : {0}", ex.Message);
                            return false;
                        }

                        COLOR_CTRL objResValue = new COLOR_CTRL();
                        bRetVal = objDevice.GetColorCtrlValues(objRequestParam.eVideoColorCtrl, ref objResValue);
                        // On failure, bSupport and objColorCtrl are left as the caller sent them.
                        if (!bRetVal)
                            break;

                        objRequestParam.bSupport = true;
                        objRequestParam.objColorCtrl.lDefault = objResValue.lDefault;
                        objRequestParam.objColorCtrl.lFlags = objResValue.lFlags;
                        objRequestParam.objColorCtrl.lMax = objResValue.lMax;
                        objRequestParam.objColorCtrl.lMin = objResValue.lMin;
                        objRequestParam.objColorCtrl.lProperty = objResValue.lProperty;
                        objRequestParam.objColorCtrl.lSteppingDelta = objResValue.lSteppingDelta;
                        objRequestParam.objColorCtrl.lValue = objResValue.lValue;
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.COLOR_CONTROL_VALUE

                #region CTRL_CMD.GET_NOTIFY_EVENT
                case CTRL_CMD.GET_NOTIFY_EVENT:
                    if (objParam is SBE_NOTIFY_EVENT_INFO)
                    {
                        SBE_NOTIFY_EVENT_INFO objRequestParam = (SBE_NOTIFY_EVENT_INFO)objParam;

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(objRequestParam.strDisplayName, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        // Results go into the request's nEvent, nwParam and nlParam fields;
                        // objParam is not reassigned.
                        bRetVal = objDevice.GetNotifyEvent(ref objRequestParam.nEvent, ref objRequestParam.nwParam,
                            ref objRequestParam.nlParam, objRequestParam.bIsMP4);
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.GET_NOTIFY_EVENT

                #region CTRL_CMD.GET_RECORD_PROGRESS
                case CTRL_CMD.GET_RECORD_PROGRESS:
                    if (objParam is Dictionary<string, uint>)
                    {
                        Dictionary<string, uint> dicData = (Dictionary<string, uint>)objParam;
                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(strKey, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        uint nProgress = 0;
                        bRetVal = objDevice.GetRecordingProgress(ref nProgress);

                        if (bRetVal)
                        {
                            Dictionary<string, uint> dicDuration = new Dictionary<string, uint>();
                            // This reply, like those of AUDIO_MUTE and the video info commands, is
                            // keyed by the requested name rather than by DisplayName.
                            dicDuration.Add(strKey, nProgress);

                            objParam = dicDuration;
                        }
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.GET_RECORD_PROGRESS

                #region CTRL_CMD.OAUTH_STREAM_KEY
                case CTRL_CMD.OAUTH_STREAM_KEY:
                    if (!(objParam is STREAM_OAUTH_PARAM))
                        return false;

                    STREAM_OAUTH_PARAM objOAuthParam = (STREAM_OAUTH_PARAM)objParam;

                    // At least one of the access token and the user name must be present. NicoNico
                    // signs in with user name and password, while the other services pass
                    // strAccessToken.
                    if (string.IsNullOrEmpty(objOAuthParam.strAccessToken) && string.IsNullOrEmpty(objOAuthParam.strUserName))
                        return false;

                    m_objStreamManager.SetLibStreamAuthProxy();

                    STREAM_SERVICE eOAuthService = objOAuthParam.eServiceName;

                    // This starts as the access-token error, so a service with no case below
                    // reports that error and the command returns false.
                    GARVIDEX_LIB_STREAM_ERROR eErrorCode = GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_ACCESS_TOKEN_ERROR;

                    List<STREAM_LIB_STREAM_INFO> listStreamInfo = null;
                    YOUTUBE_PARAM objYoutubeParam = null;
                    FACEBOOK_PARAM objFacebookParam = null;

                    bool bIsNewVersion = false;

                    switch (eOAuthService)
                    {
                        case STREAM_SERVICE.SERVICE_TWITCH:
                            // Twitch tokens are refreshed in place first, so the refreshed pair
                            // reaches the reply through objOAuthParam.
                            m_objStreamManager.RefreshTwitchToken(ref objOAuthParam.strRefreshToken, ref objOAuthParam.strAccessToken);
                            eErrorCode = m_objStreamManager.GetTwitchStreamInfo(objOAuthParam.strAccessToken, objOAuthParam.strUserName, out listStreamInfo, objOAuthParam.bGetStreamURL);
                            break;
                        case STREAM_SERVICE.SERVICE_MIXER:
                            eErrorCode = m_objStreamManager.GetMixerStreamInfo(objOAuthParam.strAccessToken, objOAuthParam.strUserName, out listStreamInfo);
                            break;
                        case STREAM_SERVICE.SERVICE_NICONICO:
                            eErrorCode = m_objStreamManager.GetNiconicoStreamInfo(objOAuthParam.strUserName, objOAuthParam.strUserPassword, out listStreamInfo, out bIsNewVersion);
                            break;
						case STREAM_SERVICE.SERVICE_KUAI_SHOU:
                            string strUrl = "", strKey = "", strNiHao = "";
                            // The user-name lookup only probes whether the access token still
                            // works. The token pair is refreshed only when that lookup fails or
                            // returns a blank name.
                            if(m_objStreamManager.GetKuaiShouUserName(objOAuthParam.strAccessToken, ref strNiHao) != GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK || string.IsNullOrWhiteSpace(strNiHao))
                            {
                                m_objStreamManager.RefreshKuaiShouToken(ref objOAuthParam.strRefreshToken, ref objOAuthParam.strAccessToken);
                            }
                            string strFilePath = objOAuthParam.strFilePath;
                            string strTitle = objOAuthParam.strTitle;

                            eErrorCode = m_objStreamManager.GetKuaiShouStreamKeyUrl(objOAuthParam.strAccessToken, strFilePath, strTitle, ref strUrl, ref strKey);
                            STREAM_LIB_STREAM_INFO objKSInfo = new STREAM_LIB_STREAM_INFO();
                            objKSInfo.strUrl = strUrl;
                            objKSInfo.strStreamKey = strKey;
                            listStreamInfo = new List<STREAM_LIB_STREAM_INFO>();
                            listStreamInfo.Add(objKSInfo);
                            break;
                        case STREAM_SERVICE.SERVICE_SOOP:
                            string strSoopUrl = "", strSoopKey = "" ;
                            m_objStreamManager.RefreshSoopToken(ref objOAuthParam.strRefreshToken, ref objOAuthParam.strAccessToken);
                            eErrorCode = m_objStreamManager.GetSoopStreamKeyUrl(objOAuthParam.strAccessToken, ref strSoopUrl, ref strSoopKey);
                            // The account name is the part of the stream key before its last '-',
                            // so a key "name-1234" yields "name". A key without any '-', including
                            // an empty one, falls back to "SOOP".
                            int Soop_index = strSoopKey.LastIndexOf('-');
                            string Soop_UserName;
                            if (Soop_index >= 0 && strSoopKey.Length >= Soop_index) 
                            {
                                 Soop_UserName = strSoopKey.Substring(0, Soop_index);
                                objOAuthParam.strUserName = Soop_UserName;
                            }
                            else
                            {
                                objOAuthParam.strUserName = "SOOP";
                            }

                            STREAM_LIB_STREAM_INFO objSoopInfo = new STREAM_LIB_STREAM_INFO();
                            objSoopInfo.strUrl = strSoopUrl;
                            objSoopInfo.strStreamKey = strSoopKey;
                            listStreamInfo = new List<STREAM_LIB_STREAM_INFO>();
                            listStreamInfo.Add(objSoopInfo);
                            break;
                        case STREAM_SERVICE.SERVICE_YOUTUBE:
                            objYoutubeParam = objOAuthParam.objYoutubeParam;
                            // For YouTube, the incoming strAccessToken field carries the refresh
                            // token. The refreshed access token is written to
                            // objYoutubeParam.strAccessToken by the call below. listStreamInfo
                            // stays null for this service, and its results travel in
                            // objYoutubeParam instead.
                            objYoutubeParam.strRefreshToken = objOAuthParam.strAccessToken;
                            m_objStreamManager.InitYoutubeOauthData();
                            eErrorCode = m_objStreamManager.RefreshYoutubeToken(objYoutubeParam.strRefreshToken, ref objYoutubeParam.strAccessToken);
                            if (eErrorCode == GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK)
                            {
                                if (objOAuthParam.bGetStreamURL)
                                    eErrorCode = m_objStreamManager.CreateYoutubeBroadcast(objYoutubeParam.strAccessToken, ref objYoutubeParam.objBroadcastInfo, ref objYoutubeParam.objStreamInfo, ref objYoutubeParam.objVideoInfo);
                                else if (objYoutubeParam.listCategoryInfo == null)
                                {
                                    if (string.IsNullOrEmpty(objYoutubeParam.strUserCulture))
                                    {
                                        objYoutubeParam.strUserCulture = "en-US";
                                    }

                                    // strUserCulture is read as "ll-CC", with characters 3 and 4
                                    // taken as the country, so "ja-JP" gives "JP". A value shorter
                                    // than five characters falls back to "en-US" and "US".
                                    string strCountry = objYoutubeParam.strUserCulture.Length >= 5 ? objYoutubeParam.strUserCulture.Substring(3, 2) : string.Empty;
                                    if (string.IsNullOrEmpty(strCountry))
                                    {
                                        strCountry = "US";
                                        objYoutubeParam.strUserCulture = "en-US";
                                    }
                                }
                            }
                            break;
                        case STREAM_SERVICE.SERVICE_SMASHCAST:
                            eErrorCode = m_objStreamManager.GetSmashcastStreamInfo(objOAuthParam.strAccessToken, objOAuthParam.strUserName, out listStreamInfo);
                            break;
                        case STREAM_SERVICE.SERVICE_FACEBOOK:
                            objFacebookParam = objOAuthParam.objFacebookParam;
                            String sFacebookAccessToken = objOAuthParam.strAccessToken;
                            String sFacebookRefreshToken = objOAuthParam.strRefreshToken;
                            // This refresh goes through Singleton.StreamManager, not
                            // m_objStreamManager. The parameter's tokens are overwritten only when
                            // it succeeds; otherwise the old access token is used for the lookup.
                            bool bRefreshToken = Singleton.StreamManager.GetFacebookRefreshToken_Nexus(ref sFacebookAccessToken, ref sFacebookRefreshToken);
                            if (bRefreshToken)
                            {
                                objOAuthParam.strAccessToken = sFacebookAccessToken;
                                objOAuthParam.strRefreshToken = sFacebookRefreshToken;
                            }
                            eErrorCode = m_objStreamManager.GetFacebookStreamInfo(objOAuthParam.strAccessToken, objOAuthParam.strUserName, ref objFacebookParam, out listStreamInfo);
                            break;
                        default:
                            break;
                    }

                    if (eErrorCode == GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK)
                        bRetVal = true;

                    // The reply is a new object, so request-only fields such as strFilePath,
                    // strTitle, strUserPassword and bGetStreamURL are not echoed back. objParam is
                    // replaced even when eErrorCode is not OK, so callers read eReturnValue for
                    // the cause.
                    STREAM_OAUTH_PARAM objResourceParam = new STREAM_OAUTH_PARAM();
                    objResourceParam.eReturnValue = eErrorCode;
                    objResourceParam.strAccessToken = objOAuthParam.strAccessToken;
                    objResourceParam.strRefreshToken = objOAuthParam.strRefreshToken;
                    objResourceParam.eServiceName = objOAuthParam.eServiceName;
                    objResourceParam.listUstreamInfo = listStreamInfo;
                    objResourceParam.objYoutubeParam = objYoutubeParam;
                    objResourceParam.objFacebookParam = objFacebookParam;
                    objResourceParam.bIsNewVersionStream = bIsNewVersion;
                    objResourceParam.strUserName = objOAuthParam.strUserName;
                    objParam = objResourceParam;

                    break;
                #endregion CTRL_CMD.OAUTH_STREAM_KEY
                #region CTRL_CMD.SCREENCAPTURE_PROCESS_INFO
                case CTRL_CMD.SCREENCAPTURE_PROCESS_INFO:
                    if (objParam is List<DTVCAP_PRCSINFO>)
                    {
                        List<DTVCAP_PRCSINFO> objScreenCaptureParam = (List<DTVCAP_PRCSINFO>)objParam;
                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(string.Empty, out objDevice, true);

                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        bRetVal = objDevice.GetScreenCaptureProcessInfo(ref objScreenCaptureParam);
                        if (!bRetVal)
                            break;

                        objParam = objScreenCaptureParam;
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.SCREENCAPTURE_PROCESS_INFO

                #region CTRL_CMD.AUDIO_MUTE
                case CTRL_CMD.AUDIO_MUTE:
                    if (objParam is Dictionary<string, bool>)
                    {
                        Dictionary<string, bool> dicData = (Dictionary<string, bool>)objParam;
                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(strKey, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        bool bIsMute = false;
                        bRetVal = objDevice.GetAudioIsMute(ref bIsMute);

                        if (bRetVal)
                        {
                            Dictionary<string, bool> dic = new Dictionary<string, bool>();
                            dic.Add(strKey, bIsMute);

                            objParam = dic;
                        }
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.AUDIO_MUTE

                #region CTRL_CMD.GET_VDO_INFO
                case CTRL_CMD.GET_VDO_INFO:
                    if (objParam is Dictionary<string, VIDEO_INFO>)
                    {
                        Dictionary<string, VIDEO_INFO> dicData = (Dictionary<string, VIDEO_INFO>)objParam;
                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        // An empty key is rejected before the device lookup.
                        if (string.IsNullOrEmpty(strKey))
                        {
                            CAVerDebug.Log("DisplayName is Fail.");
                            return false;
                        }

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(strKey, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        VIDEO_INFO objVdoInfo = new VIDEO_INFO();

                        bRetVal = objDevice.GetVideoInfo(ref objVdoInfo);

                        if (bRetVal)
                        {
                            Dictionary<string, VIDEO_INFO> dicVdo = new Dictionary<string, VIDEO_INFO>();
                            dicVdo.Add(strKey, objVdoInfo);

                            objParam = dicVdo;
                        }
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.GET_VDO_INFO

                #region CTRL_CMD.GET_PRE_VDO_INFO
                case CTRL_CMD.GET_PRE_VDO_INFO:
                    if (objParam is Dictionary<string, VIDEO_INFO>)
                    {
                        Dictionary<string, VIDEO_INFO> dicData = (Dictionary<string, VIDEO_INFO>)objParam;
                        string strKey = string.Empty;

                        foreach (string key in dicData.Keys)
                            strKey = key;

                        if (string.IsNullOrEmpty(strKey))
                        {
                            CAVerDebug.Log("DisplayName is Fail.");
                            return false;
                        }

                        CCapDevice objDevice = null;
                        bRetVal = GetActiveDevice(strKey, out objDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        VIDEO_INFO objPreVdoInfo = new VIDEO_INFO();

                        bRetVal = objDevice.GetPreviousVideoInfo(ref objPreVdoInfo);

                        if (bRetVal)
                        {
                            Dictionary<string, VIDEO_INFO> dicVdo = new Dictionary<string, VIDEO_INFO>();
                            dicVdo.Add(strKey, objPreVdoInfo);

                            objParam = dicVdo;
                        }
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.GET_PRE_VDO_INFO

                #region CTRL_CMD.GET_FW_VERSION
                case CTRL_CMD.GET_FW_VERSION:

                    // A Dictionary<string, string> request is handled by GetFWVersion. The int
                    // form collects numeric versions of all devices except exact CCapVirtualDevice
                    // instances.
                    if (objParam is Dictionary<string, string>)
                    {
                        return GetFWVersion(ref objParam);
                    }
                    else if (objParam is Dictionary<string, int>)
                    {
                        Dictionary<string, int> dicFwVersion = new Dictionary<string, int>();
                        foreach (CCapDevice objItem in m_listDevice)
                        {
                            try
                            {
                                if (objItem.GetType() == typeof(CCapVirtualDevice))
                                {
                                    continue;
                                }
                                
                                int nFwVersion = 0;
                                bRetVal = objItem.GetFWVersion(ref nFwVersion);
                               
                                if (bRetVal == true)
                                {
                                    // Add throws on a repeated DisplayName, and the catch below
                                    // then skips that device.
                                    dicFwVersion.Add(objItem.DisplayName, nFwVersion);
                                }
                            }
                            catch (Exception ex)
                            {
                                CAVerDebug.Log("exception : {0}", ex.Message);
                            }
                        }
                        // Success depends only on whether any version was read, not on the last
                        // device's result.
                        if (dicFwVersion.Count > 0)
                        {
                            objParam = dicFwVersion;
                            bRetVal = true;
                        }
                        else
                        {
                            bRetVal = false;
                        }
                        
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.GET_FW_VERSION

                #region CTRL_CMD.GET_ISUSED_DESKTOP_AUDIO
                case CTRL_CMD.GET_ISUSED_DESKTOP_AUDIO:
                    if (objParam is ISUSED_DESKTOP_AUDIO_INFO)
                    {
                        ISUSED_DESKTOP_AUDIO_INFO objItem = (ISUSED_DESKTOP_AUDIO_INFO)objParam;
                        String sDevicename = objItem.strDeviceDisplayName;

                        if (string.IsNullOrEmpty(sDevicename))
                        {
                            CAVerDebug.Log("DisplayName is Fail.");
                            return false;
                        }

                        CCapDevice objAudioCaptureDevice = null;
                        bRetVal = GetActiveDevice(sDevicename, out objAudioCaptureDevice);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("GetActiveDevice return false.");
                            return bRetVal;
                        }

                        bool bIsDesktopAudioUsed = false;
                        bRetVal = objAudioCaptureDevice.IsDesktopAudioUsed(ref bIsDesktopAudioUsed);
                        if(bRetVal)
                        {
                            // The flag is written into the request object; objParam is not
                            // reassigned.
                            objItem.bUsed = bIsDesktopAudioUsed;
                            bRetVal = true;
                        }
                    }
                    else
                        return false;
                    break;
                #endregion CTRL_CMD.GET_ISUSED_DESKTOP_AUDIO
                #region CTRL_CMD.GET_LIVE_EDITING_IMAGE_BUFFER
                case CTRL_CMD.GET_LIVE_EDITING_IMAGE_BUFFER:
                    // The caller supplies the buffer, and GET_LIVE_EDITING_IMAGE_BUFFER_SIZE
                    // reports the size GetCapImageBufferSize gives.
                    if (objParam is byte[])
                    {

                        CCapDevice pIPMainDevice = null;
                        GetPIPMainDevice(out pIPMainDevice);

                        if (pIPMainDevice == null)
                        {
                            break;
                        }

                        // GetPIPMainDevice must yield a CCapPIPDevice here, because the direct
                        // cast throws otherwise.
                        bRetVal=((CCapPIPDevice)pIPMainDevice).GetCapImageBuffer((byte[])objParam);
                       
                    }
                    break;
                #endregion CTRL_CMD.GET_LIVE_EDITING_IMAGE_BUFFER
                #region CTRL_CMD.GET_LIVE_EDITING_IMAGE_BUFFER_SIZE
                case CTRL_CMD.GET_LIVE_EDITING_IMAGE_BUFFER_SIZE:
                    if (objParam is uint)
                    {
                        CCapDevice pIPMainDevice = null;
                        GetPIPMainDevice(out pIPMainDevice);

                        if (pIPMainDevice == null)
                        {
                            break;
                        }

                        // objParam becomes the returned size; the incoming uint only selects this
                        // command.
                        objParam = ((CCapPIPDevice)pIPMainDevice).GetCapImageBufferSize();

                        bRetVal = true;
                    }
                    break;
                #endregion CTRL_CMD.GET_LIVE_EDITING_IMAGE_BUFFER_SIZE
                #region CTRL_CMD.GET_STREAM_VIDEO_BITRATE
                case CTRL_CMD.GET_STREAM_VIDEO_BITRATE:
                    if (!(objParam is STREAM_VIDEO_BITRATE_INFO))
                        break;
                    STREAM_VIDEO_BITRATE_INFO objRequestInfo = new STREAM_VIDEO_BITRATE_INFO();
                    objRequestInfo = (STREAM_VIDEO_BITRATE_INFO)objParam;

                    CCapDevice objSelectDevice34 = null;
                    bRetVal = GetActiveDevice(objRequestInfo.strDisplayName, out objSelectDevice34);
                    if (!bRetVal)
                        break;

                    CQualitySupport objQualityDevice4K = new CQualitySupport(objSelectDevice34, objRequestInfo.eService);
                    if (objQualityDevice4K == null)
                        break;
                    // Both profile queries run before GetStreamVideoBitrate, and their return
                    // values are not used here.
                    objQualityDevice4K.GetQualitySupportInfo(GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST);
                    objQualityDevice4K.GetStreamQualitySupportInfo(GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST);

                    objRequestInfo.nVideoBitrate = objQualityDevice4K.GetStreamVideoBitrate(GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST, objRequestInfo.bIs4KResolution);
                    break;
                #endregion CTRL_CMD.GET_STREAM_VIDEO_BITRATE
                #region CTRL_CMD.SET_DESKTOP_AUDIO_STATE
                // This command falls to default and returns false here.
                case CTRL_CMD.SET_DESKTOP_AUDIO_STATE:
                default:
                    break;
                    #endregion CTRL_CMD.SET_DESKTOP_AUDIO_STATE
            }

            CAVerDebug.Log("- GetCommand return={0}", bRetVal);
            return bRetVal;
        }
        #endregion Mutual Function (parameter を利用した Get Command)

        #region Mutual Function (Set Command)
        /// <summary>
        /// Commands that change state. objParam is input only, the return value reports success,
        /// and unknown commands return false.
        /// </summary>
        public bool SetCommand(CTRL_CMD eCmd, object objParam)
        {
            CAVerDebug.Log("+ SetCommand {0}", eCmd);
            bool bRetVal = false;

            switch (eCmd)
            {
                #region CTRL_CMD.REFLASH_DEVICE
                case CTRL_CMD.REFLASH_DEVICE:
                    if (objParam is string)
                    {
                        string strPnpID = (string)objParam;

                        List<CCapDevice> listDetectDevice = new List<CCapDevice>();
                        Controllayer.DeviceFactory.CDeviceFactory deviceFactory = new Controllayer.DeviceFactory.CDeviceFactory();
                        // A fresh detection pass is compared with m_listDevice by DisplayName.
                        // Only devices whose PnpID matches strPnpID, ignoring case, are added or
                        // removed.
                        bRetVal = deviceFactory.DetectDevices(ref listDetectDevice, 0u);
                        if (!bRetVal)
                        {
                            CAVerDebug.Log("DetectDevices return false.");
                            break;
                        }

                        // unplugged
                        foreach (CCapDevice objItem in m_listDevice.ToList())
                        {
                            // The loop runs over a ToList snapshot, so m_listDevice may change
                            // inside RefreshDeviceList without breaking the enumeration. Removals
                            // run before additions.
                            if (objItem == null || !string.Equals(objItem.PnpID, strPnpID, StringComparison.OrdinalIgnoreCase))
                                continue;

                            if (!listDetectDevice.Exists(x => x.DisplayName == objItem.DisplayName))
                            {
                                AVER_DEVICE_INFO objInfo = new AVER_DEVICE_INFO();
                                objInfo.strDisplayName = objItem.DisplayName;
                                RefreshDeviceList(objInfo, false);
                            }
                        }

                        // plugged
                        foreach (CCapDevice objItem in listDetectDevice)
                        {
                            if (!string.Equals(objItem.PnpID, strPnpID, StringComparison.OrdinalIgnoreCase))
                                continue;

                            if (!m_listDevice.Exists(x => x != null && x.DisplayName == objItem.DisplayName))
                            {
                                AVER_DEVICE_INFO objInfo = new AVER_DEVICE_INFO();
                                objInfo.strDisplayName = objItem.DisplayName;
                                objInfo.strDeviceName = objItem.DeviceName;
                                objInfo.strDriverName = objItem.DriverName;
                                objInfo.strPnpID = objItem.PnpID;
                                objInfo.unHWInfo = objItem.HWInfo;
                                objInfo.bIsAVerCapDevice = objItem.IsAVerCapDevice;
                                objInfo.bIsAudioCapDevice = objItem.IsAudioCapDevice;
                                objInfo.bIsInListWebcam = objItem.bIsInListWebcam;
                                objInfo.bNotSupportSingle = objItem.bNotSupportSingle;
                                RefreshDeviceList(objInfo, true);
                            }
                        }

                        // The event is posted after every successful detection pass, whether or
                        // not anything was added or removed. A failed detection posts nothing.
                        CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.REFLASH_DEVICE, strPnpID);
                    }
                    break;
                #endregion CTRL_CMD.REFLASH_DEVICE

                #region CTRL_CMD.SET_SBE_CALLBACK
                case CTRL_CMD.SET_SBE_CALLBACK:
                    if (objParam is Dictionary<bool, long>)
                    {
                        Dictionary<bool, long> dicData = (Dictionary<bool, long>)objParam;
                        // Every key/value pair is applied to every device. The result is true if
                        // any device accepted any pair.
                        foreach (KeyValuePair<bool, long> objData in dicData)
                        {
                            foreach (CCapDevice objItem in m_listDevice)
                            {
                                if (objItem != null && objItem.SetSbeCallback(objData.Key, objData.Value))
                                {
                                    bRetVal = true;
                                }
                            }
                        }
                    }
                    break;
                #endregion CTRL_CMD.SET_SBE_CALLBACK

                #region CTRL_CMD.COMMAND_START_MP3_RECORD
                case CTRL_CMD.COMMAND_START_MP3_RECORD:
                    if (objParam is REC_MP3_PARAM)
                    {
                        REC_MP3_PARAM objMP3Param = (REC_MP3_PARAM)objParam;

                        // the micphone sampled by GET_SAMPLE_STRENGTH
                        if (string.IsNullOrEmpty(m_strActiveMicphone) || m_iMicphoneSampleGraph == null)
                        {
                            CAVerDebug.Log("No active micphone.");
                            break;
                        }

                        // Records from the microphone currently sampled, with the file name, bit
                        // rate and channel count taken from the request.
                        bRetVal = m_iMicphoneSampleGraph.StartRecordMp3(m_strActiveMicphone, objMP3Param.strFileName, objMP3Param.unAudioBitRate, objMP3Param.unAuidoChannel);
                    }
                    break;
                #endregion CTRL_CMD.COMMAND_START_MP3_RECORD

                #region CTRL_CMD.COMMAND_STOP_MP3_RECORD
                case CTRL_CMD.COMMAND_STOP_MP3_RECORD:
                    if (m_iMicphoneSampleGraph != null)
                    {
                        // Stops recording for m_strActiveMicphone, the microphone last set by
                        // GET_SAMPLE_STRENGTH.
                        bRetVal = m_iMicphoneSampleGraph.StopRecordMp3(m_strActiveMicphone);
                    }
                    break;
                #endregion CTRL_CMD.COMMAND_STOP_MP3_RECORD

                default:
                    break;
            }

            CAVerDebug.Log("- SetCommand return={0}", bRetVal);
            return bRetVal;
        }
        #endregion Mutual Function (Set Command)
    }

}
