/*
 * Exposes per-device capture operations: most public methods take a display name, resolve it
 * through GetActiveDevice to a CCapDevice, often downcast it to CCapSingleGraphDevice, and forward
 * the request, returning a bool for success. Effects rendered through the picture-in-picture path
 * (face beauty on newer Windows, chroma key, crop, merged audio) also fetch the PIP main device
 * with GetPIPMainDevice and address the source by its PIPInfo stream ID. Some members walk the
 * whole m_listDevice collection instead, such as MP3 recording, audio latency syncing and render
 * presenting. Host checks cache what they can in the strOSVersion and m_objvideVideoController
 * fields, and many members catch and log exceptions through CAVerDebug.Log rather than letting
 * them escape.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using System.Management;
using GraphManagerLib;
using System.Windows.Interop;
using Microsoft.Win32;
using Controllayer.CapDevice;
using CefSharp;
using System.Runtime.Serialization.Json;

using AVER_VIDEO_FORMAT = Controllayer.GraphManagerParam.AVER_VIDEO_FORMAT;
using InfoTracker;

namespace Controllayer
{
    public sealed partial class CControllayer
    {
        /// <summary>
        /// Routes a single-graph device's audio either to the desktop (wave-out) mixer or to the
        /// record mixer, depending on nMixerType.
        /// </summary>
        public bool EnableOutputToMixer(string strDisplayName, MIXEROUTPUTTYPE nMixerType, bool bEnable)
        {
            bool bRetCode = false;
            CCapDevice device = null;

            // On failure the lookup's false is returned, so callers cannot tell an unknown name
            // from a failed mixer change.
            bRetCode = GetActiveDevice(strDisplayName, out device);
            if (!bRetCode)
            {
                CAVerDebug.Log("GetActiveDevice return false.");
                return bRetCode;
            }

            CCapSingleGraphDevice singlegaraph = device as CCapSingleGraphDevice;
            // Only single-graph devices own mixer outputs; any other device type gets false
            // without being touched.
            if (singlegaraph == null) { return false; }
            if (nMixerType == MIXEROUTPUTTYPE.WAVEOUT)
            {
                bRetCode = singlegaraph.EnableOutputToDesktopMixer(bEnable);
            }
            else if (MIXEROUTPUTTYPE.RECORD == nMixerType)
            {
                bRetCode = singlegaraph.EnableOutputToRecordMixer(bEnable);

            }
            // A mixer type other than WAVEOUT or RECORD changes nothing and returns the true left
            // by the device lookup.
            return bRetCode;
        }
        /// <summary>
        /// Passes the delay value through unchanged to the single-graph device; no range check
        /// happens here, so any limits are enforced by the device.
        /// </summary>
        public bool SetAudioDelayTime(string strDisplayName, uint nDelayTime)
        {
            bool bRetCode = false;
            CCapDevice device = null;

            bRetCode = GetActiveDevice(strDisplayName, out device);
            if (!bRetCode)
            {
                CAVerDebug.Log("GetActiveDevice return false.");
                return bRetCode;
            }

            CCapSingleGraphDevice singlegaraph = device as CCapSingleGraphDevice;

            if (singlegaraph == null) { return false; }
            bRetCode = singlegaraph.SetAudioDelayTime(nDelayTime);
            return bRetCode;

        }
        /// <summary>
        /// Forwards the callback volume to a single-graph device; the int is passed as is, so
        /// negative values reach the device unchanged.
        /// </summary>
        public bool SetAudioCallbackVol(string strDisplayName, int nAudioVol)
        {
            bool bRetCode = false;
            CCapDevice device = null;

            bRetCode = GetActiveDevice(strDisplayName, out device);
            if (!bRetCode)
            {
                CAVerDebug.Log("GetActiveDevice return false.");
                return bRetCode;
            }

            CCapSingleGraphDevice singlegaraph = device as CCapSingleGraphDevice;

            if (singlegaraph == null) { return false; }
            bRetCode = singlegaraph.SetAudioCallbackVol(nAudioVol);
            return bRetCode;
        }
        /// <summary>
        /// Starts MP3 recording only on devices whose bRecordMp3 flag was set earlier through
        /// SetAudioSaveMp3, so that call must come first for any device to record.
        /// </summary>
        public bool StartAllSingleGraphMp3Record(string strFileName, uint nAudioBitrate,
            uint nAudioChannel)
        {
            CCapSingleGraphDevice singlegaraph = null;
            foreach (CCapDevice device in m_listDevice)
            {
                try
                {
                    // For a device that is not single-graph the cast yields null, the member
                    // access throws, and the catch logs it and moves on to the next device.
                    singlegaraph = device as CCapSingleGraphDevice;
                    if (singlegaraph.bRecordMp3)
                    {
                        singlegaraph.StartSubGraphMp3Record(strFileName, nAudioBitrate, nAudioChannel);
                    }
                }
                catch (Exception e)
                {
                    CAVerDebug.Log("not CCapSingleGraphDevice : ex = {0}", e);
                }
            }

            // Per-device failures are only logged, so the result is true even when no device
            // started recording.
            return true;
        }
        /// <summary>
        /// Sends stop to every device in the list regardless of its bRecordMp3 flag; devices that
        /// are not single-graph are skipped through the caught exception.
        /// </summary>
        public bool StopAllSingleGraphMp3Record()
        {
            CCapSingleGraphDevice singlegaraph = null;
            foreach (CCapDevice device in m_listDevice)
            {
                try
                {
                    singlegaraph = device as CCapSingleGraphDevice;
                    singlegaraph.StopSubGraphMp3Record();
                }
                catch (Exception e)
                {
                    CAVerDebug.Log("not CCapSingleGraphDevice : ex = {0}", e);
                }
            }

            return true;
        }
        /// <summary>
        /// Only sets the per-device flag that StartAllSingleGraphMp3Record reads later; no
        /// recording starts or stops here.
        /// </summary>
        public bool SetAudioSaveMp3(string strDisplayName, bool bEnable)
        {
            bool bRetCode = false;
            CCapDevice device = null;

            bRetCode = GetActiveDevice(strDisplayName, out device);
            if (!bRetCode)
            {
                CAVerDebug.Log("GetActiveDevice return false.");
                return bRetCode;
            }

            CCapSingleGraphDevice singlegaraph = device as CCapSingleGraphDevice;
            if (singlegaraph == null) { return false; }
            singlegaraph.bRecordMp3 = bEnable;

            return true;
        }
        #region set device special mode
        /// <summary>
        /// Applies the face beauty filter along one of two paths chosen by OS version: below WIN_10
        /// the single-graph device's own filter is set, otherwise the PIP main device's renderer
        /// applies it to this device's stream.
        /// </summary>
        public bool EnableFaceBeautyFilter(string strDisplayName, bool bEnable, uint unMode, uint nLevel)
        {
            bool bRetCode = false;
            CCapDevice device = null;
            bRetCode = GetActiveDevice(strDisplayName, out device);
            if (!bRetCode)
            {
                return bRetCode;
            }
            if (GetWindowsVersion() < WindowsVersion.WIN_10)
            {
                // On the older path a device that is not single-graph is skipped, and the true
                // from the lookup is returned.
                if (device is CCapSingleGraphDevice)
                {
                    bRetCode = (device as CCapSingleGraphDevice).SetFaceBeautyParam(bEnable, unMode, nLevel);
                }
            }
            else
            {
                //pip
                CCapDevice pipDevice = null;
                bRetCode = GetPIPMainDevice(out pipDevice);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                // The stream ID is derived from the device's PIPInfo, so the device must already
                // be registered in the PIP composition for the renderer to find it.
                AV_VIDEO_STREAM videoStream = ControllayerHelp.SlaveInfo2VideoStream(device.PIPInfo);
                bRetCode = (pipDevice as CCapPIPDevice).SetFaceBeautyParamByAVerVMR12(videoStream.dwStreamID, bEnable, unMode, nLevel);
            }
            return bRetCode;
        }

        /// <summary>
        /// Chroma keying always runs in the PIP main device's renderer, keyed by this device's
        /// PIPInfo stream ID; smoothing range and spill default to 20 and 10 when omitted.
        /// </summary>
        public bool EnableChromaKeyEffectForAVerVMR(string strDisplayName, uint unTransparency, uint unKeyColor, uint unOffset, uint unSmoothRange = 20, uint unSpill = 10)
        {
            bool bRetCode = false;
            CCapDevice device = null;
            bRetCode = GetActiveDevice(strDisplayName, out device);
            if (!bRetCode)
            {
                return bRetCode;
            }

            CCapDevice pipDevice = null;
            bRetCode = GetPIPMainDevice(out pipDevice);
            if (!bRetCode)
            {
                return bRetCode;
            }

            bRetCode = pipDevice.SetChromaKeyParam(device.PIPInfo.unStreamID, unTransparency, unKeyColor, unOffset, unSmoothRange, unSpill);
            return bRetCode;
        }

        /// <summary>
        /// Crops this device's stream inside the PIP renderer; the renderer needs the source frame
        /// size, so that size is read from the device's merge video info before the rectangle is
        /// sent.
        /// </summary>
        public bool SetCropVideoRectByAVerVMR12(string strDisplayName, RECT rect, int nMirrorStatus)
        {
            bool bRetCode = false;
            CCapDevice device = null;
            bRetCode = GetActiveDevice(strDisplayName, out device);
            if (!bRetCode)
            {
                return bRetCode;
            }

            CCapDevice pipDevice = null;
            bRetCode = GetPIPMainDevice(out pipDevice);
            if (!bRetCode)
            {
                return bRetCode;
            }

            // the crop rect is in the pixels of the source video
            uint unPixelFormat = 0, unColorSpace = 0, unWidth = 0, unHeight = 0, unStride = 0, unMaxMetadataLuminance = 0;
            int bUpdown = 0;
            // Only width and height are used afterwards; the other out values are read because the
            // call returns them all together.
            bRetCode = device.GetMergeVideoInfo(ref unPixelFormat, ref unColorSpace, ref unWidth, ref unHeight, ref unStride, ref bUpdown, ref unMaxMetadataLuminance);
            if (!bRetCode)
            {
                return bRetCode;
            }

            bRetCode = (pipDevice as CCapPIPDevice).SetCropVideoRectByAVerVMR12(device.PIPInfo.unStreamID, rect, (int)unWidth, (int)unHeight);
            return bRetCode;
        }
        #endregion

        #region OS version
        /// <summary>
        /// Maps the running OS to a WindowsVersion by joining the major and minor numbers as digits
        /// and parsing the result, e.g. 6.1 gives "61" → 61 → WIN_7 and 10.0 gives "100" → WIN_10.
        /// </summary>
        public WindowsVersion GetWindowsVersion()
        {
            WindowsVersion osversion = WindowsVersion.None;
            // The joined digits are cached in strOSVersion, so the environment is read only on the
            // first call; a value already set in that field is used as is.
            if (string.IsNullOrWhiteSpace(strOSVersion))
            {
                strOSVersion = Environment.OSVersion.Version.Major.ToString() + Environment.OSVersion.Version.Minor.ToString();
            }
            int nosversion = 0;
            // A cached string that does not parse as an integer yields WindowsVersion.None.
            if (int.TryParse(strOSVersion, out nosversion) == false)
            {
                return osversion;
            }

            switch (nosversion)
            {
                case 60:
                    { osversion = WindowsVersion.VISTA; break; }
                case 61:
                    { osversion = WindowsVersion.WIN_7; break; }
                // For 62 and 63 the registry product name decides: a name beginning with "Windows
                // 10" maps to WIN_10, and any other name casts the number itself to
                // WindowsVersion.
                case 62:
                case 63:
                    {
                        try
                        {
                            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
                            string productName = (string)registryKey.GetValue("ProductName");
                            if (productName.StartsWith("Windows 10"))
                            {
                                osversion = WindowsVersion.WIN_10;
                            }
                            else
                            {
                                osversion = (WindowsVersion)nosversion;
                            }
                        }
                        catch
                        {
                            // A missing key or value makes the registry read or StartsWith throw,
                            // and the case then falls back to WIN_8.
                            osversion = WindowsVersion.WIN_8;
                        }
                        break;
                    }
                case 100:
                    { osversion = WindowsVersion.WIN_10; break; }
                // Any other number, for example 51 from a 5.1 system, yields None, which callers
                // comparing with "< WIN_10" treat according to None's enum value.
                default:
                    { osversion = WindowsVersion.None; break; }
            }
            return osversion;
        }
        #endregion

        #region capture frame rate
        /// <summary>
        /// fFps is written only when the device is found; on a lookup failure it keeps the caller's
        /// value and false is returned.
        /// </summary>
        public bool GetCaptureDeviceFrameRate(string strDisplayName, ref float fFps)
        {
            bool bRetCode = false;
            CCapDevice device = null;

            bRetCode = GetActiveDevice(strDisplayName, out device);
            if (bRetCode)
            {
                bRetCode = device.GetCallbackFrameRate(ref fFps);
            }

            return bRetCode;
        }

        /// <summary>
        /// Sets the skip flag only on single-graph devices; any other device type, or an unknown
        /// name, returns false.
        /// </summary>
        public bool SetSkipRebuildGraphFlag(string strDisplayName, bool bSkip)
        {
            bool bRetCode = false;
            CCapDevice device = null;

            bRetCode = GetActiveDevice(strDisplayName, out device);

            if ((bRetCode) && (device is CCapSingleGraphDevice))
            {
                (device as CCapSingleGraphDevice).SkipRebuildGraph = bSkip;
            }
            else
            {
                bRetCode = false;
            }
            return bRetCode;
        }

        /// <summary>
        /// Lookup failures are silent here: nothing is refreshed and the caller gets no result.
        /// </summary>
        public void RefreshDeviceParameters(string strDisplayName)
        {
            bool bRetCode = false;
            CCapDevice device = null;
            bRetCode = GetActiveDevice(strDisplayName, out device);
            if (bRetCode)
            {
                device.RefreshParameter();
            }
        }
        #endregion

        #region async sound
        // sync both of sub graph.
        public void AutoSyncAverDevices()
        {
            if (m_listDevice == null)
            {
                return;
            }

            uint nMaxLatency = 0;
            try
            {
                CCapSingleGraphDevice singlegaraph = null;

                foreach (CCapDevice device in m_listDevice)
                {
                    try
                    {
                        singlegaraph = device as CCapSingleGraphDevice;

                        if (singlegaraph != null)
                        {
                            // If device is not in preview state, didn't calculate latency.
                            if ((singlegaraph.DeviceState == DeviceState.PREVIEW_STATE) == false)
                            {
                                continue;
                            }

                            uint nCurrentLatency = singlegaraph.GetCurrentDeviceLatency();

                            CAVerDebug.Log("nCurrentLatency : {0} = {1}", singlegaraph.DisplayName, nCurrentLatency);

                            if (nCurrentLatency > nMaxLatency)
                            {
                                nMaxLatency = nCurrentLatency;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        CAVerDebug.Log("not CCapSingleGraphDevice : ex = {0}", e);
                    }
                }
                CAVerDebug.Log("Max Latency = {0}", nMaxLatency);

                // A maximum of 0 (no previewing devices, or none reporting latency) or one above
                // 10000000 ends the method before any delay is changed.
                if (nMaxLatency <= 0 || nMaxLatency > 10000000)
                {
                    return;
                }

                foreach (CCapDevice device in m_listDevice)
                {
                    try
                    {
                        singlegaraph = device as CCapSingleGraphDevice;

                        if (singlegaraph != null)
                        {
                            // If device is not in preview state, didn't calculate latency.
                            if ((singlegaraph.DeviceState == DeviceState.PREVIEW_STATE) == false)
                            {
                                continue;
                            }
                            else
                            {
                                // Latency is read again here rather than reused from the first
                                // pass, so it can differ from the value that set the maximum.
                                uint nCurrentLatency = singlegaraph.GetCurrentDeviceLatency();
                                // A zero reading, or one now above the maximum, gets delay 0; this
                                // also keeps the unsigned subtraction below from wrapping to a
                                // huge value.
                                if (nCurrentLatency == 0 || nCurrentLatency > nMaxLatency)
                                {
                                    singlegaraph.SetSyncDelayTime(0);
                                    CAVerDebug.Log("SetSyncDelayTime : {0} = 0", singlegaraph.DisplayName);
                                }
                                else
                                {
                                    uint nDelay = nMaxLatency - nCurrentLatency;
                                    singlegaraph.SetSyncDelayTime(nDelay);
                                    CAVerDebug.Log("SetSyncDelayTime : {0} = {1}", singlegaraph.DisplayName, nDelay);
                                }

                            }
                        }
                    }
                    catch (Exception e)
                    {
                        CAVerDebug.Log("not CCapSingleGraphDevice : ex = {0}", e);
                    }
                }
            }
            catch (Exception)
            {
                CAVerDebug.Log("m_listDevice fail");
            }
        }
        #endregion async sound

        /// <summary>
        /// Rebuilding requires the graph to be stopped first, so the device is forced to
        /// BLANK_STATE and a failed state change aborts before ReBuildGraph.
        /// </summary>
        public bool RebuildGraph(string strDisplayName)
        {
            bool bRetCode = false;
            CCapDevice device = null;

            bRetCode = GetActiveDevice(strDisplayName, out device);
            if (!bRetCode)
            {
                return bRetCode;
            }

            bRetCode = device.ChangeState(DeviceState.BLANK_STATE, null, true);
            if (!bRetCode)
            {
                return bRetCode;
            }

            bRetCode = device.ReBuildGraph();
            // The PIP merge order from m_listMergeInfo is reapplied after every rebuild attempt,
            // including a failed one, because a rebuilt graph loses its place in the composition.
            UpdatePIPMergeOrder(m_listMergeInfo, false);
            return bRetCode;
        }
        #region get mp3 file dir
        /// <summary>
        /// Returns the directory reported by a single-graph device, or an empty string on any
        /// failure.
        /// </summary>
        public string GetWebcamHostPath(string strDisplayName)
        {
            string strPath = string.Empty;
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode )
                {
                    return string.Empty;
                }

                CCapSingleGraphDevice singlegaraph = device as CCapSingleGraphDevice;
                // A device that is not single-graph makes this call throw; the empty catch
                // swallows it and bRetCode stays true from the lookup.
                bRetCode = singlegaraph.GetWebcamHostPath(ref strPath);
            }
            catch
            {

            }
            
            // strPath is returned only when the device reported success; otherwise it is discarded
            // even if it was partly filled.
            if (bRetCode)
            {
                return strPath;
            }
            else
            {
                return string.Empty;
            }

        }
        #endregion
        #region set GPU dxva mode
        /// <summary>
        /// Forwards the DXVA switch to a single-graph device; for any other device type the call
        /// throws, is logged, and the true from the lookup is returned.
        /// </summary>
        public bool SetEnableDxvaMode(string strDisplayName, bool bEnable)
        {
            bool bRetCode = false;
            CCapDevice device = null;
            bRetCode = GetActiveDevice(strDisplayName, out device);
            if (!bRetCode  )
            {
                return bRetCode;
            }
            try
            {
                CCapSingleGraphDevice singlegaraph = device as CCapSingleGraphDevice;
                bRetCode = singlegaraph.SetEnableDxvaMode(bEnable);
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        #endregion
        #region 10bit 高階影音格式選擇
        /// <summary>
        /// Only P010 and P210 count as 10-bit formats; every other format, including the RGB ones,
        /// returns false.
        /// </summary>
        public bool Is10bitVideoFormat(AVER_VIDEO_FORMAT eFormat)
        {
            if (eFormat == AVER_VIDEO_FORMAT.FORMAT_P010 || eFormat == AVER_VIDEO_FORMAT.FORMAT_P210)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The two 10-bit formats plus RGB24 and RGB32 are rejected for PIP mode; every other
        /// format is treated as supported.
        /// </summary>
        public bool IsNotSupportForPipMode(AVER_VIDEO_FORMAT eFormat)
        {
            switch (eFormat)
            {
                case AVER_VIDEO_FORMAT.FORMAT_P010:
                case AVER_VIDEO_FORMAT.FORMAT_P210:
                case AVER_VIDEO_FORMAT.FORMAT_RGB24:
                case AVER_VIDEO_FORMAT.FORMAT_RGB32:
                    return true;
                default:
                    break;
            }
            return false;
        }
        #endregion
        #region 多併模式下的 正在 闔上筆記本 的問題梳理
        /// <summary>
        /// Pauses the device's periodic graph check timer; true is returned only when the pause
        /// call completes without an exception.
        /// </summary>
        public bool PauseTimerCheck(string strDisplayName)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode && device != null)
                {
                    return bRetCode;
                }
                device.PauseCheckGraphTimer(true);//timer停止

                bRetCode = true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        //PIP移除，單機要回復對應的音頻
        public bool RemovePipMergeAudioInfo(string strDisplayName)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                // A fresh AV_AUDIO_DATA is filled by the device, so no earlier audio state leaks
                // into the value sent to the PIP device.
                AV_AUDIO_DATA audioData = new AV_AUDIO_DATA();
                bRetCode = device.GetMergeAudioInfo(ref audioData);
                if (!bRetCode)
                {
                    return bRetCode;
                }

                CCapDevice pipDevice = null;
                bRetCode = GetPIPMainDevice(out pipDevice);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                bRetCode = (pipDevice as CCapPIPDevice).SetMergeAudioInfo(audioData, false, false);
                if (!bRetCode)
                {
                    return bRetCode;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        //check the sub graph
        public bool CheckIfNeedAudioResampler(string strDisplayName)
        {
            bool bNeedAudioResampler = false;
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                // Every failure path, including a failed lookup, a failed format query or an
                // exception, answers false, which callers cannot tell apart from "no resampler
                // needed".
                if (!bRetCode)
                {
                    return bRetCode;
                }
                uint nSampleRate = 0;
                uint nChannels = 0;
                uint nBitsPerSample = 0;
                bool bValidAudio = false;
                bRetCode = device.GetAudioSampleRate(ref nSampleRate, ref nChannels, ref nBitsPerSample, ref bValidAudio);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                if (nChannels > 2)
                {
                    bNeedAudioResampler = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bNeedAudioResampler;
        }
        //PIP建立，master
        public bool ReAddPipMergeAudioInfo(string strDisplayName)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                AV_AUDIO_DATA audioData = new AV_AUDIO_DATA();
                bRetCode = device.GetMergeAudioInfo(ref audioData);
                if (!bRetCode)
                {
                    return bRetCode;
                }

                CCapDevice pipDevice = null;
                bRetCode = GetPIPMainDevice(out pipDevice);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                VIDEO_INFO videoInfo = new VIDEO_INFO();
                bool bValidVideoInfo = false;
                // A failed GetVideoInfo, or a status of 1 or 0, leaves the valid flag false, so
                // the audio is registered as belonging to an invalid video source.
                if (device.GetVideoInfo(ref videoInfo) && videoInfo.lSignalStatus == 2)// 2,lock | 1,plug but not lock | 0,unplug
                {
                    bValidVideoInfo = true;
                }

                bRetCode = (pipDevice as CCapPIPDevice).SetMergeAudioInfo(audioData, bValidVideoInfo, false);
                if (!bRetCode)
                {
                    return bRetCode;
                }

            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        /// <summary>
        /// Reports whether any video adapter's WMI name contains one of the model substrings
        /// checked below; the first match ends the scan.
        /// </summary>
        public bool IsVGATurning()
        {
            bool returnValue = false;
            try
            {
                // The searcher is created once and kept in m_objvideVideoController; Get() re-runs
                // the query each call, so adapter changes are still seen.
                if (m_objvideVideoController == null)
                {
                    m_objvideVideoController = new ManagementObjectSearcher("select Name from Win32_VideoController");
                }

                returnValue = false;
                foreach (ManagementObject mObject in m_objvideVideoController.Get())
                {
                    if (mObject["Name"].ToString().Contains("RTX"))
                    {
                        returnValue = true;
                        break;
                    }
                    else if (mObject["Name"].ToString().Contains("GTX 1660"))
                    {
                        returnValue = true;
                        break;
                    }
                    else if (mObject["Name"].ToString().Contains("GeForce GTX 1650 SUPER"))
                    {
                        returnValue = true;
                        break;
                    }
                    else if (mObject["Name"].ToString().Contains("Tesla T4"))
                    {
                        returnValue = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A WMI failure, or an adapter with no Name value, answers false rather than
                // propagating.
                CAVerDebug.Log("Exception : {0}", ex.Message);
                return false;
            }
            return returnValue;
        }
        #endregion

        /// <summary>
        /// The return value reports only whether the query succeeded; the buffer state itself comes
        /// back through bBufferFull.
        /// </summary>
        public bool IsDiskBufferFullWhenRecording(string strDisplayName, ref bool bBufferFull)
        {
            bool bRetCode = false;
            CCapDevice device = null;
            bRetCode = GetActiveDevice(strDisplayName, out device);
            if (!bRetCode)
            {
                return bRetCode;
            }

            bRetCode = device.IsDiskBufferFullWhenRecording(ref bBufferFull);
            if (!bRetCode)
            {
                return bRetCode;
            }
            return bRetCode;
        }

        /// <summary>
        /// Returns the device's HDMI color value converted to int, or 0 when the lookup fails or
        /// the device is not single-graph (the null access is caught and logged).
        /// </summary>
        public int GetHdmiColorInfo(string strDisplayName)
        {
            int nColorMode = 0;
            try
            {
                CCapDevice device = null;
                bool bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return nColorMode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                nColorMode = Convert.ToInt32(singleDevice.GetHdmiColorInfo());
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return nColorMode;
        }

        /// <summary>
        /// Switches the audio source of a device's audio capture graph; a device still in
        /// BLANK_STATE is re-registered with the new audio device instead of being changed in
        /// place.
        /// </summary>
        public bool ChangeAudioCaptureGraphAudioDevice(string strDisplayName, string strAudioDevice)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }

                if (device.DeviceState == DeviceState.BLANK_STATE)
                {
                    AVER_DEVICE_INFO deviceInfo = new AVER_DEVICE_INFO();
                    deviceInfo.strDisplayName = strDisplayName;
                    deviceInfo.strDeviceName = strAudioDevice;
                    deviceInfo.bIsAudioCapDevice = true;
                    // RefreshDeviceList is called with false then true for the same entry before
                    // CreateAudioDevice builds the device with the new audio source.
                    RefreshDeviceList(deviceInfo, false);
                    RefreshDeviceList(deviceInfo, true);
                    bRetCode = CreateAudioDevice(strDisplayName, strAudioDevice);
                    if (!bRetCode)
                    {
                        return bRetCode;
                    }
                }
                else
                {
                    // In any other state the running single-graph device swaps its audio device
                    // itself, so no re-registration happens.
                    CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                    bRetCode = singleDevice.ChangeAudioCaptureGraphAudioDevice(strAudioDevice);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }

        /// <summary>
        /// Forwards the restart of the audio sub preview graph to the device; any exception is
        /// logged and yields false.
        /// </summary>
        public bool ReRunSubAudioPreviewGraph(string strDisplayName)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                bRetCode = device.ReRunSubAudioPreviewGraph();
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        /// <summary>
        /// The return value tells whether the query succeeded; the HDR answer comes back through
        /// bIsHdr and is unchanged when the lookup fails.
        /// </summary>
        public bool IsHdrSrc(string strDisplayName, ref bool bIsHdr)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    CAVerDebug.Log("GetActiveDevice return false.");
                    return bRetCode;
                }

                bRetCode = device.IsHdrSource(ref bIsHdr);
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        /// <summary>
        /// Sets the present-stop flag on each non-null device, but the result reflects only the
        /// last device processed; an empty list returns false.
        /// </summary>
        public bool StopVideoRenderPresent(bool bStop)
        {
            bool bRetCode = false;
            try
            {
                foreach (CCapDevice device in m_listDevice)
                {
                    if (device != null)
                        bRetCode = device.StopVideoRenderPresent(bStop);

                }
            }
            catch (Exception ex)
            {
                // An exception from any device ends the loop, so devices later in the list keep
                // their previous present state.
                CAVerDebug.Log("exception : {0}", ex.Message);
                return false;
            }
            return bRetCode;
        }
        /// <summary>
        /// Sets the HDR-to-SDR maximum luminance on a single-graph device; any exception, including
        /// from a device that is not single-graph, is logged and reported as false.
        /// </summary>
        public bool SetHdrToSdrMaxLuminance(string strDisplayName, uint nLuminance)
        {
            CAVerDebug.Log("SetHdrToSdrMaxLuminance +");
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                bRetCode = singleDevice.SetHdrToSdrMaxLuminance(nLuminance);

            }
            catch (Exception ex)
            {
                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            CAVerDebug.Log("SetHdrToSdrMaxLuminance -");
            return bRetCode;
        }

        /// <summary>
        /// Reads the luminance set by SetHdrToSdrMaxLuminance; nLuminance is left unchanged when
        /// the lookup fails.
        /// </summary>
        public bool GetHdrToSdrMaxLuminance(string strDisplayName, ref uint nLuminance)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                bRetCode = singleDevice.GetHdrToSdrMaxLuminance(ref nLuminance);

            }
            catch (Exception ex)
            {
                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        /// <summary>
        /// Like SetHdrToSdrMaxLuminance but calls the device-level setter, a separate value from
        /// the one SetHdrToSdrMaxLuminance writes.
        /// </summary>
        public bool SetDeviceHdrToSdrMaxLuminance(string strDisplayName, uint nLuminance)
        {
            CAVerDebug.Log("SetDeviceHdrToSdrMaxLuminance +");
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                bRetCode = singleDevice.SetDeviceHdrToSdrMaxLuminance(nLuminance);

            }
            catch (Exception ex)
            {
                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            CAVerDebug.Log("SetDeviceHdrToSdrMaxLuminance -");
            return bRetCode;
        }
        /// <summary>
        /// Returns the graph's width, height and frame rate from a single-graph device; on any
        /// failure the ref values may be unchanged and false is returned.
        /// </summary>
        public bool GetDeviceGraphParamer(string strDisplayName
            , ref uint unWidth, ref uint unHeight, ref uint unFps)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                bRetCode = singleDevice.GetDeviceGraphParameter(ref unWidth
                    , ref unHeight , ref unFps);

            }
            catch (Exception ex)
            {
                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        /// <summary>
        /// Reads the device-level luminance written by SetDeviceHdrToSdrMaxLuminance, with the same
        /// failure handling as the other luminance getters.
        /// </summary>
        public bool GetDeviceHdrToSdrMaxLuminance(string strDisplayName, ref uint nLuminance)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                bRetCode = singleDevice.GetDeviceHdrToSdrMaxLuminance(ref nLuminance);

            }
            catch (Exception ex)
            {
                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        /// <summary>
        /// Reads the product version of Kernel32.dll in the system directory and answers true for
        /// 10.0.18362 or later, or for any higher major or minor number; e.g. 10.0.18363 → true and
        /// 10.0.18000 → false.
        /// </summary>
        public bool IsWinVerUp1903()
        {
            bool bRetCode = false;
            try
            {
                if (false == bRetCode)
                {
                    string strSystemPath = Environment.SystemDirectory + @"\Kernel32.dll";

                    System.Diagnostics.FileVersionInfo fileInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(strSystemPath);
                    if (fileInfo != null)
                    {
                        if (fileInfo.ProductMajorPart > 10 || (fileInfo.ProductMajorPart == 10 && fileInfo.ProductMinorPart > 0) || ((fileInfo.ProductMajorPart == 10) && (fileInfo.ProductMinorPart == 0) && (fileInfo.ProductBuildPart >= 18362)))
                        {
                            bRetCode = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A missing file or unreadable version answers false.
                return false;
            }
            return bRetCode;
        }

        #region led color enable
        /// <summary>
        /// Support is judged only by whether reading the LED color and speed succeeds; the values
        /// read are thrown away.
        /// </summary>
        public bool CheckSupportLedColorSpeedControl(string strDisplayName)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                int nApRed = 0;
                int nApGreen = 0;
                int nApBlue = 0;
                int nApSpeed = 0;
                if (singleDevice != null)
                {
                    bRetCode = singleDevice.GetLedColorSpeed(ref nApRed, ref nApGreen, ref nApBlue, ref nApSpeed);
                }
            }
            catch (Exception ex)
            {
                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }

        /// <summary>
        /// Forwards the color and speed to a single-graph device; for any other device type nothing
        /// is sent and the true from the lookup is returned.
        /// </summary>
        public bool SetLedColorSpeed(string strDisplayName, int nRed, int nGreen, int nBlue, int nSpeed)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                if (singleDevice != null)
                {
                    bRetCode = singleDevice.SetLedColorSpeed(nRed, nGreen, nBlue, nSpeed);
                }
            }
            catch (Exception ex)
            {
                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }

        /// <summary>
        /// Unlike the setter this has no null check, so a device that is not single-graph throws,
        /// is logged, and gives false.
        /// </summary>
        public bool GetLedColorSpeed(string strDisplayName, ref int nRed, ref int nGreen, ref int nBlue, ref int nSpeed)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                bRetCode = singleDevice.GetLedColorSpeed(ref nRed, ref nGreen, ref nBlue, ref nSpeed);
            }
            catch (Exception ex)
            {
                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }

        /// <summary>
        /// Stores both the application and driver LED settings on the device, then applies the
        /// driver settings as the current LED state through SetLedColorSpeed, which looks the
        /// device up again.
        /// </summary>
        public bool SetApDriverLoadLedColorSpeed(string strDisplayName, int nApRed, int nApGreen, int nApBlue, int nApSpeed, int nDriverRed, int nDriverGreen, int nDriverBlue, int nDriverSpeed)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                if (singleDevice != null)
                {
                    bRetCode = singleDevice.SetApDriverLoadLedColorSpeed(nApRed, nApGreen, nApBlue, nApSpeed, nDriverRed, nDriverGreen, nDriverBlue, nDriverSpeed);
                }
                // A failed store skips applying the driver colors, so the current LED state stays
                // as it was.
                if (!bRetCode)
                {
                    return bRetCode;
                }
                bRetCode = SetLedColorSpeed(strDisplayName, nDriverRed, nDriverGreen, nDriverBlue, nDriverSpeed);
            }
            catch (Exception ex)
            {
                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }

        /// <summary>
        /// Reads both the application and driver LED settings stored by
        /// SetApDriverLoadLedColorSpeed; for a device that is not single-graph the ref values are
        /// untouched and true is returned.
        /// </summary>
        public bool GetApDriverLoadLedColorSpeed(string strDisplayName, ref int nApRed, ref int nApGreen, ref int nApBlue, ref int nApSpeed, ref int nDriverRed, ref int nDriverGreen, ref int nDriverBlue, ref int nDriverSpeed)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                if (singleDevice != null)
                {
                    bRetCode = singleDevice.GetApDriverLoadLedColorSpeed(ref nApRed, ref nApGreen, ref nApBlue, ref nApSpeed, ref nDriverRed, ref nDriverGreen, ref nDriverBlue, ref nDriverSpeed);
                }
            }
            catch (Exception ex)
            {
                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        /// <summary>
        /// Reads the 4K 144 flag from a single-graph device; any other device type gives false with
        /// bIsEnable unchanged.
        /// </summary>
        public bool GetEnable4kp144(string strDisplayName, ref bool bIsEnable)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                if (singleDevice == null)
                {
                    return false;
                }

                bRetCode = singleDevice.GetEnable4kp144(ref bIsEnable);
            }
            catch (Exception ex)
            {

                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        /// <summary>
        /// Writes the 4K 144 flag; a device that is not single-graph is skipped and the true from
        /// the lookup is returned.
        /// </summary>
        public bool SetEnable4kp144(string strDisplayName,bool bIsEnable)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                if (singleDevice != null)
                {
                    bRetCode = singleDevice.SetEnable4kp144(bIsEnable);
                }
            }
            catch (Exception ex)
            {
                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        /// <summary>
        /// Writes the device link mode on a single-graph device; as with SetEnable4kp144, other
        /// device types are skipped and the true from the lookup is returned.
        /// </summary>
        public bool SetDeviceLinkMode(string strDisplayName, bool bLinkMode)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                if (singleDevice != null)
                {
                    bRetCode = singleDevice.SetDeviceLinkMode(bLinkMode);
                }
            }
            catch (Exception ex)
            {
                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        /// <summary>
        /// Reads the link mode; a device that is not single-graph returns false and leaves
        /// bLinkModed unchanged.
        /// </summary>
        public bool GetDeviceLinkMode(string strDisplayName, ref bool bLinkModed)
        {
            bool bRetCode = false;
            try
            {
                CCapDevice device = null;
                bRetCode = GetActiveDevice(strDisplayName, out device);
                if (!bRetCode)
                {
                    return bRetCode;
                }
                CCapSingleGraphDevice singleDevice = device as CCapSingleGraphDevice;
                if (singleDevice == null)
                {
                    return false;
                }

                bRetCode = singleDevice.GetDeviceLinkMode(ref bLinkModed);
            }
            catch (Exception ex)
            {

                bRetCode = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }
            return bRetCode;
        }
        #endregion
    }
}
