/*
 * Wraps a native device-information library through P/Invoke and turns its text answers into typed
 * values. The constructor creates one native instance, kept in m_pInstance, only when the library
 * file sits beside the executing assembly, and the finalizer releases it. While that handle is
 * zero, every query returns an empty list, an empty string or a fallback. GetAllDeviceList splits
 * the library's comma-separated identifier list, and the string GetDeviceInfo fetches one raw
 * value for a display name and key. GetDeviceInfo<T> builds on that string overload: it looks the
 * key up through the DeviceFeature enum and supplies a per-feature fallback when the text is
 * empty. Otherwise it parses the text as a bool, a decimal or hex number, or leaves it as a
 * string. The nested enums define named codes and bit-flag sets for callers.
 */
using InfoTracker;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Controllayer
{
    /// <summary>
    /// Each object owns its own native instance for its whole lifetime, so creating several parsers
    /// creates several native instances.
    /// </summary>
    public class CDeviceFeatureParser
    {
        #region DLL

        /// <summary>
        /// Native factory. The returned handle is the first argument to every other import, and the
        /// finalizer hands it to DisposeInstance.
        /// </summary>
        [DllImport("DeviceInfoParser.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateInstance();

        [DllImport("DeviceInfoParser.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DisposeInstance(IntPtr pInstance);

        /// <summary>
        /// The display name and key go in as StringBuilders, which are marshalled as ANSI character
        /// buffers under the default CharSet. nMaxSize is passed along with the output buffer
        /// strValue, and the bool result is marshalled as a 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport("DeviceInfoParser.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDeviceInfo(IntPtr pInstance, StringBuilder strDisplayName, StringBuilder strKey, StringBuilder strValue, int nMaxSize);

        /// <summary>
        /// Fills strValue with every device identifier as one comma-separated text, which
        /// GetAllDeviceList then splits.
        /// </summary>
        [DllImport("DeviceInfoParser.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetAllDevicePnpId(IntPtr pInstance, StringBuilder strValue, int nMaxSize);

        #endregion

        /// <summary>
        /// Handle to the native instance. IntPtr.Zero means the library file was not found, and
        /// every public method then short-circuits to an empty result or a fallback.
        /// </summary>
        IntPtr m_pInstance = IntPtr.Zero;
        public CDeviceFeatureParser()
        {
            // The path is built from the directory of the executing assembly, so the check looks
            // only beside this assembly and not along the wider DLL search path.
            string strPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            strPath += "\\DeviceInfoParser.dll";
            // When the file is absent, CreateInstance is skipped and m_pInstance stays zero. The
            // object stays usable but inert, and the only trace is the log line.
            if (!System.IO.File.Exists(strPath))
            {
                CAVerDebug.Log("DeviceInfoParser.dll is not exist.");
                return;
            }
            if (IntPtr.Zero == m_pInstance)
                m_pInstance = CreateInstance();
        }
        /// <summary>
        /// The native instance is released only here, when the garbage collector finalizes the
        /// object, so it lives until then. The zero check skips objects whose constructor found no
        /// library.
        /// </summary>
        ~CDeviceFeatureParser()
        {
            if (IntPtr.Zero != m_pInstance)
                DisposeInstance(m_pInstance);
        }
        /// <summary>
        /// Returns a new list on every call. The list is empty when there is no native instance,
        /// when the native call reports failure, or when the returned text is blank.
        /// </summary>
        public List<string> GetAllDeviceList()
        {
            List<String> resultList = new List<string>();
            if (IntPtr.Zero == m_pInstance)
                return resultList;

            // The buffer capacity and the size passed to the native call are both 1024, so the two
            // must be changed together.
            StringBuilder builder = new StringBuilder(1024);
            if (GetAllDevicePnpId(m_pInstance, builder, 1024) && builder != null && !string.IsNullOrWhiteSpace(builder.ToString()))
            {
                string p = builder.ToString();
                // Blank pieces are dropped, but pieces are not trimmed. For example, "A, ,B"
                // splits into "A", " " and "B" and yields "A" and "B", while "A, B" keeps " B"
                // with its leading space.
                foreach (string id in p.Split(','))
                {
                    if (!string.IsNullOrWhiteSpace(id))
                        resultList.Add(id);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Returns the raw text for one display name and key. It gives string.Empty when there is
        /// no instance or the native call reports failure, and never returns null, so
        /// GetDeviceInfo&lt;T&gt; can treat empty text as a missing value.
        /// </summary>
        public string GetDeviceInfo(string strDisplayName, string strKey)
        {
            if (IntPtr.Zero == m_pInstance)
            {
                return string.Empty;
            }

            // The inputs are wrapped in StringBuilders only to match the native signature, and
            // their capacity is just their own contents. A null display name or key becomes an
            // empty builder.
            StringBuilder strDisplayValue = new StringBuilder(strDisplayName);
            StringBuilder strInfoKey = new StringBuilder(strKey);
            // The output buffer capacity and the nMaxSize argument are both 1024 and must stay
            // equal.
            StringBuilder strInfoValue = new StringBuilder(1024);

            if (GetDeviceInfo(m_pInstance, strDisplayValue, strInfoKey, strInfoValue, 1024))
            {
                return strInfoValue.ToString();
            }

            return (String.Empty);
        }

        /// <summary>
        /// T must match the type the key's branch produces: bool, int, uint or string. A mismatch
        /// on the fallback path is caught and yields default(T). The final cast sits outside the
        /// try, however, so a mismatch after parsing throws InvalidCastException to the caller.
        /// </summary>
        public T GetDeviceInfo<T>(string strDisplayName, DeviceFeature eFeatureKey)
        {
            object tempResult = null;
            try
            {
                tempResult = GetDeviceInfo(strDisplayName, eFeatureKey.GetDescription());
                // Empty text covers both a key the library lacks and a parser without a native
                // instance. Each fallback below is boxed as one specific type. For example,
                // DEFAULT_TAB_INDEX gives a boxed int -1; reading it as GetDeviceInfo<uint> fails
                // the cast at the early return, is caught, and yields 0.
                if (tempResult == null || string.IsNullOrEmpty(tempResult.ToString()))
                {

                    if (DeviceFeature.DEFAULT_TAB_INDEX == eFeatureKey)
                    {
                        tempResult = -1;
                    }
                    else if (DeviceFeature.LED_PAGE_TYPE == eFeatureKey)
                    {
                        tempResult = -1;
                    }
                    else if (DeviceFeature.COMPATIBILITY_TYPE == eFeatureKey)
                    {
                        // Yields int 0, which is CompatibilityType.Unknown, the same type the
                        // decimal parse returns for this key.
                        tempResult = Convert.ToInt32("0");
                    }
                    else if (DeviceFeature.SUPPORT_VIDEO_FORMAT == eFeatureKey)
                    {
                        // Hex "4" is 4, boxed as a uint to match the uint that the base-16 parse
                        // returns for this key.
                        tempResult = Convert.ToUInt32("4", 16);
                    }
                    else if (DeviceFeature.STABLE_SCALER_DECODER == eFeatureKey)
                    {
                        tempResult = -1;
                    }
                    else if (DeviceFeature.DEFAULT_FPS == eFeatureKey)
                    {
                        tempResult = -1;
                    }
                    else if (DeviceFeature.SPEED_TEST_BIT == eFeatureKey)
                    {
                        tempResult = -1;
                    }
                    else if (DeviceFeature.USE_ORIGINAL_PROP == eFeatureKey)
                    {
                        // USE_ORIGINAL_PROP and FIX_AUDIO_PTS_JUMP fall back to int 1, unlike most
                        // integer keys here, whose fallback is -1 or 0.
                        tempResult = 1;
                    }
                    else if (DeviceFeature.NO_ADD_IN_AUDIO_MIXER == eFeatureKey)
                    {
                        // Convert.ToBoolean(0) is false and Convert.ToBoolean(1) is true, so these
                        // branches only box a bool.
                        tempResult = Convert.ToBoolean(0);
                    }
                    else if (DeviceFeature.NOT_LIST_IN_AUDIO_MIXER == eFeatureKey)
                    {
                        tempResult = Convert.ToBoolean(0);
                    }
                    else if (DeviceFeature.RESET_AUDIO_MIXER == eFeatureKey || DeviceFeature.HIDE_HDMI_AUDIO == eFeatureKey)
                    {
                        tempResult = Convert.ToBoolean(0);
                    }
                    else if (DeviceFeature.FIX_AUDIO_PTS_JUMP == eFeatureKey)
                    {
                        tempResult = 1;
                    }
                    else if (DeviceFeature.REDUCE_FPS_WITH_INTERLACE == eFeatureKey)
                    {
                        tempResult = 0;
                    }
                    else if (DeviceFeature.DEV_SUPPORT_VIDEO_FORMATS == eFeatureKey)
                    {
                        // Hex "0" is 0u, so an empty value reads as no bits set.
                        tempResult = Convert.ToUInt32("0", 16);
                    }
                    else if (DeviceFeature.NO_UPDATE == eFeatureKey)
                    {
                        tempResult = Convert.ToBoolean(0);
                    }
                    else if (DeviceFeature.HAS_COMPONENT_INPUT == eFeatureKey)
                    {
                        tempResult = Convert.ToBoolean(0);
                    }
                    else if (DeviceFeature.HW_TEPMERATURE == eFeatureKey)
                    {
                        tempResult = Convert.ToBoolean(0);
                    }
                    else if (DeviceFeature.AUTO_COLOR_RANGE_BY_DEVICE == eFeatureKey)
                    {
                        tempResult = Convert.ToBoolean(0);
                    }
                    else if (DeviceFeature.STREAMING_KIT == eFeatureKey || DeviceFeature.IS_MICROPHONE == eFeatureKey ||
                        DeviceFeature.HAS_UAC_DEVICE == eFeatureKey || DeviceFeature.ALLOW_USE_MULTI_AUDIO == eFeatureKey)
                    {
                        tempResult = Convert.ToBoolean(0);
                    }
                    else if (DeviceFeature.NEED_STREAM_MIC == eFeatureKey ||
                        DeviceFeature.DEVICE_NAME == eFeatureKey ||
                        DeviceFeature.ORI_PORT1_NAME == eFeatureKey ||
                        DeviceFeature.ORI_PORT2_NAME == eFeatureKey ||
                        DeviceFeature.PORT1_NAME == eFeatureKey ||
                        DeviceFeature.PORT2_NAME == eFeatureKey ||
                        DeviceFeature.LED_PAGE_TYPE_ACCORDING_DRIVER == eFeatureKey ||
                        DeviceFeature.FIRST_AUDIO == eFeatureKey)
                    {
                        // String keys fall back to an empty string, so callers asking for string
                        // get "" rather than null.
                        tempResult = string.Empty;
                    }
                    else if (eFeatureKey == DeviceFeature.IS_MOTION_DETECTION_VIDEO_BITRATE)
                    {
                        tempResult = Convert.ToBoolean(0);
                    }
                    else if (DeviceFeature.SUPPORT_CAM_ENGINE_EFFECT == eFeatureKey ||
                        DeviceFeature.OPEN_BUFFER_SWITCH == eFeatureKey ||
                        DeviceFeature.FORCE_SOURCE_MANUAL == eFeatureKey ||
                        DeviceFeature.IGNORE_SRC_CHANGED_BUILD == eFeatureKey ||
                        DeviceFeature.RESET_VIDEO_STREAM_ID == eFeatureKey ||
                        DeviceFeature.KEEP_DORTERO == eFeatureKey ||
                        DeviceFeature.WAIT_PLUG_IN == eFeatureKey ||
                        DeviceFeature.CHANGE_SCENE_DELETE == eFeatureKey ||
                        DeviceFeature.NEED_HOST_PATH == eFeatureKey ||
                        DeviceFeature.NEED_PAIR_LIMIT_1 == eFeatureKey ||
                        DeviceFeature.NEED_PAIR_LIMIT_2 == eFeatureKey ||
                        DeviceFeature.IS_PCIE_TO_USB == eFeatureKey ||
                        DeviceFeature.SUPPORT_DOLBY == eFeatureKey)
                    {
                        tempResult = Convert.ToBoolean(0);
                    }
                    else if (DeviceFeature.SHOW_AUTO == eFeatureKey ||
                        DeviceFeature.IS_AUTO_MODIFY == eFeatureKey ||
                        DeviceFeature.IS_SUPPORT_COLOR_RANGE_CHANGE == eFeatureKey)
                    {
                        tempResult = Convert.ToBoolean(1);
                    }
                    else if (DeviceFeature.IS_WEBCAM == eFeatureKey ||
                        DeviceFeature.HAS_SCALER == eFeatureKey ||
                        DeviceFeature.NOT_SUPPORT_SINGLE == eFeatureKey)
                    {
                        // Case-insensitive substring test on the display name: a name containing
                        // VID_07CA in any letter case yields true, and any other name yields
                        // false. A null display name throws here, and the catch turns that into
                        // default(T).
                        if (strDisplayName.ToLower().Contains("vid_07ca"))
                        {
                            tempResult = Convert.ToBoolean(1);
                        }
                        else
                        {
                            tempResult = Convert.ToBoolean(0);
                        }
                    }
                    else
                    {
                        // Keys with no fallback end here. The exception is caught below, logged,
                        // and the call returns default(T); for example, an empty PRODUCT_NAME read
                        // as string returns null.
                        throw new Exception(string.Format("The feature: {0} is null", eFeatureKey.ToString()));
                    }
                    // The early return keeps a fallback value from passing through the parsing
                    // switch, which expects text.
                    return (T)tempResult;
                }
                // Logs every non-empty raw value before it is converted, so a later conversion
                // failure can be matched to its input.
                CAVerDebug.Log("feature={0}, value={1}", eFeatureKey.ToString(), tempResult.ToString());

                switch (eFeatureKey)
                {
                    case DeviceFeature.IS_UVC_DEVICE:
                        // Exact, case-sensitive comparison: "UVC" gives true, while "uvc" or any
                        // other text gives false.
                        tempResult = tempResult.Equals("UVC");
                        break;
                    case DeviceFeature.IS_U3_DEVICE:
                    case DeviceFeature.HAS_SCALER:
                    case DeviceFeature.IS_WEBCAM:
                    case DeviceFeature.NOT_SUPPORT_SINGLE:
                    case DeviceFeature.SDI_TYPE:
                    case DeviceFeature.HIDE_HDMI_AUDIO:
                    case DeviceFeature.NO_ADD_IN_AUDIO_MIXER:
                    case DeviceFeature.NO_UPDATE:
                    case DeviceFeature.HW_TEPMERATURE:
                    case DeviceFeature.NOT_SUPPORT_UP_SCALER:
                    case DeviceFeature.NOT_LIST_IN_AUDIO_MIXER:
                    case DeviceFeature.HAS_SPEED_TEST:
                    case DeviceFeature.IS_SUPPORT_HDR_RECORD:
                    case DeviceFeature.LED_COLOR_SETTING:
                    case DeviceFeature.IS_SUPPORT_4K_RECORD:
                    case DeviceFeature.IS_CONTAIN_PCFREE_FUNCTION:
                    case DeviceFeature.IS_SUPPORT_AUTO_COLOR_RANGE:
                    case DeviceFeature.IS_SUPPORT_COLOR_RANGE_CHANGE:
                    case DeviceFeature.HAS_COMPONENT_INPUT:
                    case DeviceFeature.AUTO_COLOR_RANGE_BY_DEVICE:
                    case DeviceFeature.STREAMING_KIT:
                    case DeviceFeature.IS_MICROPHONE:
                    case DeviceFeature.IS_MOTION_DETECTION_VIDEO_BITRATE:
                    case DeviceFeature.HAS_UAC_DEVICE:
                    case DeviceFeature.SUPPORT_CAM_ENGINE_EFFECT:
                    case DeviceFeature.CHANGE_FILTER_NAME:
                    case DeviceFeature.KEEP_FILTER_NAME:
                    case DeviceFeature.NOT_LED_PORT2:
                    case DeviceFeature.LOCK_OUTPUT_FPS:
                    case DeviceFeature.SHOW_AUTO:
                    case DeviceFeature.FORCE_SOURCE_MANUAL:
                    case DeviceFeature.IS_AUTO_MODIFY:
                    case DeviceFeature.IGNORE_SRC_CHANGED_BUILD:
                    case DeviceFeature.RESET_VIDEO_STREAM_ID:
                    case DeviceFeature.KEEP_DORTERO:
                    case DeviceFeature.WAIT_PLUG_IN:
                    case DeviceFeature.CHANGE_SCENE_DELETE:
                    case DeviceFeature.NEED_HOST_PATH:
                    case DeviceFeature.NEED_PAIR_LIMIT_1:
                    case DeviceFeature.NEED_PAIR_LIMIT_2:
                    case DeviceFeature.IS_PCIE_TO_USB:
                    case DeviceFeature.SUPPORT_DOLBY:
                        // Convert.ToBoolean(string) accepts only "True" or "False" in any letter
                        // case. Text like "1" throws FormatException, which the catch turns into
                        // default(T), that is, false.
                        tempResult = Convert.ToBoolean(tempResult.ToString());
                        break;
                    case DeviceFeature.REBUILD_DUETIME:
                        // Parsed as decimal under the current culture: "30" gives 30u. Negative or
                        // hex text throws, and the call falls through to default(T).
                        tempResult = Convert.ToUInt32(tempResult);
                        break;
                    case DeviceFeature.COMPATIBILITY_TYPE:
                    case DeviceFeature.LED_PAGE_TYPE:
                        // Decimal parse: "1300" gives 1300, the value of CompatibilityType.USB30,
                        // and LED_PAGE_TYPE follows the same rule.
                        tempResult = Convert.ToInt32(tempResult);
                        break;
                    case DeviceFeature.SUPPORT_VIDEO_FORMAT:
                    case DeviceFeature.SUPPORT_UI_SETTING:
                    case DeviceFeature.SUPPORT_COLOR_SETTING:
                    case DeviceFeature.SUPPORT_AUDIO_SETTING:
                    case DeviceFeature.FORMAT_MESSAGE_CATEGORY:
                    case DeviceFeature.DEV_SUPPORT_VIDEO_FORMATS:
                        // Base-16 parse into a uint: "1F" gives 31u and "FFFFFFFF" gives
                        // 4294967295u. The fallbacks for SUPPORT_VIDEO_FORMAT and
                        // DEV_SUPPORT_VIDEO_FORMATS use the same base.
                        tempResult = Convert.ToUInt32(tempResult.ToString(), 16);
                        break;
                    case DeviceFeature.DEFAULT_TAB_INDEX:
                    case DeviceFeature.DECODER_DESCRIPTION:
                    case DeviceFeature.USE_ORIGINAL_PROP:
                    case DeviceFeature.DEFAULT_FPS:
                    case DeviceFeature.FIX_AUDIO_PTS_JUMP:
                    case DeviceFeature.REDUCE_FPS_WITH_INTERLACE:
                    case DeviceFeature.SPEED_TEST_BIT:
                    case DeviceFeature.STABLE_SCALER_DECODER:
                        // Base-16 parse into an int, so "10" gives 16, not 10. "FFFFFFFF" gives
                        // -1, because the 32 bits are read as two's complement.
                        tempResult = Convert.ToInt32(tempResult.ToString(), 16);
                        break;
                    case DeviceFeature.SUPPORT_HDCP_VERSION:
                    case DeviceFeature.DEFAULT_RESOLUTION:
                    case DeviceFeature.SPEED_TEST_DEFAULT_DECODER:
                    case DeviceFeature.DECODER2HDR:
                    case DeviceFeature.DECODER2SDR:
                    case DeviceFeature.SCALING_UPPER_LIMITATION:
                    case DeviceFeature.DRIVER_TYPE:
                    case DeviceFeature.FIRMWARE_TYPE:
                    case DeviceFeature.NEED_STREAM_WEBCAM:
                    case DeviceFeature.NEED_STREAM_MIC:
                    case DeviceFeature.LED_PAGE_TYPE_ACCORDING_DRIVER:
                    case DeviceFeature.FIRST_AUDIO:
                        // These keys stay as text; calling ToString on a string returns that same
                        // string.
                        tempResult = tempResult.ToString();
                        break;
                    case DeviceFeature.OPEN_BUFFER_SWITCH:
                    case DeviceFeature.RESET_AUDIO_MIXER:
                    case DeviceFeature.ALLOW_USE_MULTI_AUDIO:
                        // Decimal parse followed by a nonzero test: "0" gives false, and "1" or
                        // "2" gives true. Text like "True" throws, and the call falls through to
                        // default(T).
                        tempResult = Convert.ToBoolean(Convert.ToInt32(tempResult));
                        break;
                    // Keys not listed here, such as DEVICE_NAME or PRODUCT_NAME, keep the raw
                    // string, so they must be read with T as string.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure in lookup, fallback or parsing is logged and replaced by default(T),
                // which is false, 0 or null depending on T.
                CAVerDebug.Log(ex);
                tempResult = default(T);
            }

            return (T)tempResult;
        }

        #region Enum
        /// <summary>
        /// Each member carries a Description text. GetDeviceInfo&lt;T&gt; sends
        /// eFeatureKey.GetDescription() to the native lookup as the key and chooses each member's
        /// fallback and conversion by name. A new member with no entries there stays a string, and
        /// when its value is empty it throws into the catch and yields default(T).
        /// </summary>
        public enum DeviceFeature
        {
            /// <summary>
            /// Unlike the other IS_ keys, this value is read as text and compared with "UVC", not
            /// parsed as a bool.
            /// </summary>
            [System.ComponentModel.Description("DeviceType")]
            IS_UVC_DEVICE,
            [System.ComponentModel.Description("IsU3Device")]
            IS_U3_DEVICE,
            [System.ComponentModel.Description("HasScaler")]
            HAS_SCALER,
            [System.ComponentModel.Description("RebuildDueTime")]
            REBUILD_DUETIME,
            [System.ComponentModel.Description("SupportVideoFormat")]
            SUPPORT_VIDEO_FORMAT,
            [System.ComponentModel.Description("SupportUISetting")]
            SUPPORT_UI_SETTING,
            [System.ComponentModel.Description("SupportColorSetting")]
            SUPPORT_COLOR_SETTING,
            [System.ComponentModel.Description("SupportAudioSetting")]
            SUPPORT_AUDIO_SETTING,
            [System.ComponentModel.Description("DeviceName")]
            DEVICE_NAME,
            [System.ComponentModel.Description("ProductName")]
            PRODUCT_NAME,
            [System.ComponentModel.Description("AudioCaptureFilterName")]
            AUDIO_FILTER_NAME,
            [System.ComponentModel.Description("FaqUrl_Jp")]
            FAQ_URL_JP,
            [System.ComponentModel.Description("FaqUrl")]
            FAQ_URL,
            [System.ComponentModel.Description("FormatMessageCategory")]
            FORMAT_MESSAGE_CATEGORY,
            [System.ComponentModel.Description("DefaultTabIndex")]
            DEFAULT_TAB_INDEX,
            [System.ComponentModel.Description("DecoderDescription")]
            DECODER_DESCRIPTION,
            [System.ComponentModel.Description("IsWebCam")]
            IS_WEBCAM,
            [System.ComponentModel.Description("OpenBufferSwitch")]
            OPEN_BUFFER_SWITCH,
            [System.ComponentModel.Description("NotSupportSingle")]
            NOT_SUPPORT_SINGLE,
            [System.ComponentModel.Description("UseOriginalProp")]
            USE_ORIGINAL_PROP,
            [System.ComponentModel.Description("SupportHdcpVersion")]
            SUPPORT_HDCP_VERSION,
            [System.ComponentModel.Description("DefaultResolution")]
            DEFAULT_RESOLUTION,
            [System.ComponentModel.Description("DefaultFPS")]
            DEFAULT_FPS,
            [System.ComponentModel.Description("SDIType")]
            SDI_TYPE,
            [System.ComponentModel.Description("AutoResetAudioMixer")]
            RESET_AUDIO_MIXER,
            [System.ComponentModel.Description("HideHdmiAudio")]
            HIDE_HDMI_AUDIO,
            [System.ComponentModel.Description("FixAudioPtsJump")]
            FIX_AUDIO_PTS_JUMP,
            [System.ComponentModel.Description("ReduceFpsWithInterlace")]
            REDUCE_FPS_WITH_INTERLACE,
            [System.ComponentModel.Description("NoAddInAudioMixer")]
            NO_ADD_IN_AUDIO_MIXER,
            [System.ComponentModel.Description("NoUpdate")]
            NO_UPDATE,
            [System.ComponentModel.Description("HW_TEPMERATURE")]
            HW_TEPMERATURE,
            [System.ComponentModel.Description("NotSupportUpScaler")]
            NOT_SUPPORT_UP_SCALER,
            [System.ComponentModel.Description("NotListInAudioMixer")]
            NOT_LIST_IN_AUDIO_MIXER,
            [System.ComponentModel.Description("HasSpeedTest")]
            HAS_SPEED_TEST,
            [System.ComponentModel.Description("SpeedTestBit")]
            SPEED_TEST_BIT,
            [System.ComponentModel.Description("SpeedTestDefaultDecoder")]
            SPEED_TEST_DEFAULT_DECODER,
            [System.ComponentModel.Description("IsSupportHdrRecord")]
            IS_SUPPORT_HDR_RECORD,
            [System.ComponentModel.Description("Decoder2HDR")]
            DECODER2HDR,
            [System.ComponentModel.Description("Decoder2SDR")]
            DECODER2SDR,
            [System.ComponentModel.Description("ScalingUpperLimitation")]
            SCALING_UPPER_LIMITATION,
            [System.ComponentModel.Description("LedColorSetting")]
            LED_COLOR_SETTING,
            [System.ComponentModel.Description("StableScalerDecoder")]
            STABLE_SCALER_DECODER,
            [System.ComponentModel.Description("IsSupport4KRecord")]
            IS_SUPPORT_4K_RECORD,
            [System.ComponentModel.Description("IsContainPcFreeFunction")]
            IS_CONTAIN_PCFREE_FUNCTION,
            [System.ComponentModel.Description("SupportAutoColorRange")]
            IS_SUPPORT_AUTO_COLOR_RANGE,
            [System.ComponentModel.Description("SupportColorRangeChange")]
            IS_SUPPORT_COLOR_RANGE_CHANGE,
            [System.ComponentModel.Description("CompatibilityType")]
            COMPATIBILITY_TYPE,
            [System.ComponentModel.Description("HasComponentInput")]
            HAS_COMPONENT_INPUT,
            [System.ComponentModel.Description("DriverType")]
            DRIVER_TYPE,
            [System.ComponentModel.Description("FirmwareType")]
            FIRMWARE_TYPE,
            [System.ComponentModel.Description("AutoColorRangeByDevice")]
            AUTO_COLOR_RANGE_BY_DEVICE,
            [System.ComponentModel.Description("StreamingKit")]
            STREAMING_KIT,
            [System.ComponentModel.Description("NeedWebcam")]
            NEED_STREAM_WEBCAM,
            [System.ComponentModel.Description("NeedMic")]
            NEED_STREAM_MIC,
            [System.ComponentModel.Description("IsMicrophone")]
            IS_MICROPHONE,
            [System.ComponentModel.Description("IsMotionDetectionVideoBitrate")]
            IS_MOTION_DETECTION_VIDEO_BITRATE,
            [System.ComponentModel.Description("HasUACDevice")]
            HAS_UAC_DEVICE,
            [System.ComponentModel.Description("AllowUseMultiAudio")]
            ALLOW_USE_MULTI_AUDIO,
            [System.ComponentModel.Description("SupportCamEngineEffect")]
            SUPPORT_CAM_ENGINE_EFFECT,
            [System.ComponentModel.Description("ChangeFilterName")]
            CHANGE_FILTER_NAME,
            [System.ComponentModel.Description("KeepFilterName")]
            KEEP_FILTER_NAME,
            [System.ComponentModel.Description("OriPort1Name")]
            ORI_PORT1_NAME,
            [System.ComponentModel.Description("OriPort2Name")]
            ORI_PORT2_NAME,
            [System.ComponentModel.Description("Port1Name")]
            PORT1_NAME,
            [System.ComponentModel.Description("Port2Name")]
            PORT2_NAME,
            [System.ComponentModel.Description("NotLedForPort2")]
            NOT_LED_PORT2,
            [System.ComponentModel.Description("LockOutputFps")]
            LOCK_OUTPUT_FPS,
            [System.ComponentModel.Description("LedPageType")]
            LED_PAGE_TYPE,
            [System.ComponentModel.Description("LedPageTypeAccordingDriver")]
            LED_PAGE_TYPE_ACCORDING_DRIVER,
            [System.ComponentModel.Description("DeviceSupportVideoFormat")]
            DEV_SUPPORT_VIDEO_FORMATS,
            [System.ComponentModel.Description("ShowAuto")]
            SHOW_AUTO,
            [System.ComponentModel.Description("ForceSourceManual")]
            FORCE_SOURCE_MANUAL,
            [System.ComponentModel.Description("IsAutoModify")]
            IS_AUTO_MODIFY,
            [System.ComponentModel.Description("IgnoreSrcChangedBuild")]
            IGNORE_SRC_CHANGED_BUILD,
            [System.ComponentModel.Description("ResetVideoStreamId")]
            RESET_VIDEO_STREAM_ID,
            [System.ComponentModel.Description("KeepDorteRo")]
            KEEP_DORTERO,
            [System.ComponentModel.Description("WaitPlugIn")]
            WAIT_PLUG_IN,
            [System.ComponentModel.Description("ChangeSceneDelete")]
            CHANGE_SCENE_DELETE,
            [System.ComponentModel.Description("NeedHostPath")]
            NEED_HOST_PATH,
            [System.ComponentModel.Description("NeedPairLimit_1")]
            NEED_PAIR_LIMIT_1,
            [System.ComponentModel.Description("NeedPairLimit_2")]
            NEED_PAIR_LIMIT_2,
            [System.ComponentModel.Description("FirstAudio")]
            FIRST_AUDIO,
            [System.ComponentModel.Description("IsPcieToUsb")]
            IS_PCIE_TO_USB,
            [System.ComponentModel.Description("SupportDolby")]
            SUPPORT_DOLBY,
        }
        /// <summary>
        /// Codes parsed as decimal from COMPATIBILITY_TYPE. The thousands digit groups the bus
        /// family (1 for USB, 2 for PCI-e, 3 for the last entry), and the lower digits give the
        /// version. Unknown is 0, which is also the fallback when COMPATIBILITY_TYPE is empty.
        /// </summary>
        public enum CompatibilityType
        {
            Unknown,
            USB10 = 1100,    // USB Ver 1.0,
            USB11 = 1110,    // USB Ver 1.1,
            USB20 = 1200,    // USB Ver 2.0,
            USB30 = 1300,    // USB Ver 3.0,
            USB31 = 1310,    // USB Ver 3.1,
            USB32 = 1320,    // USB Ver 3.2,
            PCIVer1 = 2100,  // PCI-e Ver 1,
            PCIVer2 = 2200,  // PCI-e Ver 2,
            PCIVer3 = 2300,  // PCI-e Ver 3,
            PCIVer4 = 2400,  // PCI-e Ver 4,
            PCIVer5 = 2500,  // PCI-e Ver 5,
            ThounderBoltVer1 = 3100    // ThounderBolt Ver 1
        }
        /// <summary>
        /// [Flags] still applies to UISetting despite the #region line between them, since
        /// preprocessor lines do not separate an attribute from its target. GENERAL_SETTING 0x0E is
        /// HDCP_SETTING | BUTTON_SETTING | LED_SETTING, so a value with only LED_SETTING set gives
        /// false for HasFlag(GENERAL_SETTING).
        /// </summary>
        [Flags]
        #region UISetting
        public enum UISetting
        {
            NONE = 0,
            COVER_CREATOR = 0x00000001,
            HDCP_SETTING = 0x00000002,
            BUTTON_SETTING = 0x00000004,
            LED_SETTING = 0x00000008,
            GENERAL_SETTING = 0x0000000E,
            PCFREE_MODE = 0x00000010,
            LED_LIGHT_SETTING = 0x00000020,
            COLOR_SETTING = 0x00000040,
            SPEED_TEST = 0x00000080,
            VIDEO_QUALITY = 0x00000100,
            LINK_MODE_SETTING = 0x00000200,
            MJPG_144_SETTING = 0x00000400
        }
        /// <summary>
        /// The _BOTH members are unions: HDMI_COLOR_BOTH 0x3 is HDMI_COLOR_RANGE | HDMI_COLOR_CTRL,
        /// and LR_COLOR_BOTH 0xC is LR_COLOR_RANGE | LR_COLOR_CTRL. Test single bits to find out
        /// whether either part is present.
        /// </summary>
        [Flags]
        public enum ColorSetting
        {
            NONE = 0,
            HDMI_COLOR_RANGE = 0x00000001,
            HDMI_COLOR_CTRL = 0x00000002,
            HDMI_COLOR_BOTH = 0x00000003,
            LR_COLOR_RANGE = 0x00000004,
            LR_COLOR_CTRL = 0x00000008,
            LR_COLOR_BOTH = 0x0000000C,
        }
        /// <summary>
        /// NON_GENERAL 0x6 is BALANCED | ILLUSTRATED and leaves out GENERAL 0x1, so a value of 0x7
        /// contains all three single flags.
        /// </summary>
        [Flags]
        public enum AudioSetting
        {
            NONE = 0,
            GENERAL = 0x00000001,
            BALANCED = 0x00000002,
            ILLUSTRATED = 0x00000004,
            NON_GENERAL = 0x00000006
        }
        #endregion
        #endregion
    }
}
