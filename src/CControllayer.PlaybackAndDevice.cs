/*
 * Exposes playback control and per-device settings on CControllayer, with each device picked by
 * its display name. The playback methods scan m_listDevice for the first non-null entry whose
 * DisplayName matches case-insensitively, cast it to CCapSingleGraphDevice and forward the call.
 * The volume and settings methods resolve the device through GetActiveDevice instead and forward
 * only when the type check passes. A missing device, a failed call or a caught exception all come
 * back as false, or STOP for GetPlaybackAction. SetDTA_ON and SetDTA_OFF walk m_listMergeInfo and
 * use the volume helpers to move audio between the merged sources, the DTA device and the base
 * capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Controllayer.CapDevice;
using Controllayer.ComInterop;
using Controllayer.DeviceFactory;
using Controllayer.StateParam;
using GraphManagerLib;
using InfoTracker;

namespace Controllayer
{
    public sealed partial class CControllayer
    {
        #region 播放相關
        /// <summary>
        /// 設置DTA
        /// </summary>
        /// <param name="nVolume">音量</param>
        /// <returns>執行結果</returns>
        public Boolean SetDTA_ON(Int32 nVolume)
        {
            // Without a merge list there is nothing to walk, so the method returns false before
            // any volume is touched.
            if (m_listMergeInfo == null)
                return false;

            #region 執行
            try
            {
                // Both volume helpers end in the device's SetWaveEffectVol, so for each source the
                // second call sets the final level. Here the source first goes to 0, then -1
                // restores its default (saved playback volume for video playback, otherwise 100)
                // and unmutes it. Images, marquees and web pages are skipped.
                for (Int32 i = 0; i < m_listMergeInfo.Count(); ++i)
                {
                    PIP_SLAVE_INFO info = m_listMergeInfo[i];
                    // 圖片無須設置(分有背景與沒有背景的ASI，分開判斷並以System Name為判斷)
                    if (!info.bIsImage && !info.bIsTextMarquee && !info.bIsWebPage)
                    {
                        SetAudioPlaybackVolume(info.strDisplayName, 0);
                        this.SetWaveEffectVolume(info.strDisplayName, -1);
                    }
                }

                // The DTA device gets nVolume without a mute change. The base capture's wave
                // effect goes to 0, which SetWaveEffectVolume also mutes. A name that is not
                // active only makes that call return false, and none of these results are checked.
                SetAudioPlaybackVolume(ControllayerConstance.DTA_DISPLAYNAME, nVolume);
                this.SetWaveEffectVolume(ControllayerConstance.PIP_BASE_CAPTURE, 0);

                // True means the sequence ran without an exception, not that every device accepted
                // its volume.
                return true;
            }
            catch (System.Exception ex) { }
            #endregion

            // Reached only when a step threw. The exception is discarded, and volume changes
            // already made in the loop stay applied.
            return false;
        }

        /// <summary>
        /// 關閉DTA
        /// </summary>
        /// <returns>執行結果</returns>
        public Boolean SetDTA_OFF()
        {
            if (m_listMergeInfo == null)
                return false;

            #region 執行
            try
            {
                // This reverses SetDTA_ON for each audio-bearing source. The -1 call first
                // restores the default level, then the wave effect call sets 0 and mutes, so each
                // source ends silent and muted.
                for (Int32 i = 0; i < m_listMergeInfo.Count(); ++i)
                {
                    PIP_SLAVE_INFO info = m_listMergeInfo[i];
                    // 圖片無須設置(分有背景與沒有背景的ASI，分開判斷並以System Name為判斷)
                    if (!info.bIsImage && !info.bIsTextMarquee && !info.bIsWebPage)
                    {
                        SetAudioPlaybackVolume(info.strDisplayName, -1);
                        this.SetWaveEffectVolume(info.strDisplayName, 0);
                    }
                }

                // The DTA device drops to 0 without being muted. The base capture's wave effect
                // goes back to 100 and is unmuted, because SetWaveEffectVolume unmutes for any
                // nonzero volume.
                SetAudioPlaybackVolume(ControllayerConstance.DTA_DISPLAYNAME, 0);
                this.SetWaveEffectVolume(ControllayerConstance.PIP_BASE_CAPTURE, 100);
                //控制台不需要指定靜音，只靠音量控制，否則會有兩個音軌無法控制狀況

                return true;
            }
            catch (System.Exception ex) { }
            #endregion

            return false;
        }
        /// <summary>
        /// 主動刷新目前已啟動設備列表
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="bAdd">加入or移除</param>
        /// <returns></returns>
        public bool RefreshVideoDeviceList(string strDisplayName, bool bAdd = true)
        {
            // Only the display name is known here, so it fills both name fields of a fresh
            // AVER_DEVICE_INFO. RefreshDeviceList then adds or removes the entry according to
            // bAdd.
            AVER_DEVICE_INFO _ActiveInfo = new AVER_DEVICE_INFO();
            _ActiveInfo.strDisplayName = strDisplayName;
            _ActiveInfo.strDeviceName = strDisplayName;
            return RefreshDeviceList(_ActiveInfo, bAdd);
        }
        /// <summary>
        /// 獲取播放時間
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="dCurPos">cur time</param>
        /// <param name="dDuration">total time</param>
        /// <returns></returns>
        public Boolean GetMediaPosition(String strDisplayName, ref Double dCurPos, ref Double dDuration, Boolean bVideoEdit = false)
        {
            Boolean bRet = false;

            if (m_listDevice == null)
                return bRet;

            try
            {
                // Null entries are filtered out before DisplayName is read. If several devices
                // share the name, only the first match is used.
                IEnumerable<CCapDevice> ie = m_listDevice.Where(info => info != null && info.DisplayName.Equals(strDisplayName, StringComparison.OrdinalIgnoreCase));
                if (ie.Count() == 0)
                {
                    // dCurPos and dDuration keep the caller's values when no device matches.
                    bRet = false;    //表示沒此裝置
                }
                else
                {
                    // If the first match is not a CCapSingleGraphDevice, the cast throws. The
                    // catch logs the message and the method returns false.
                    CCapSingleGraphDevice dev = (CCapSingleGraphDevice)ie.First();
                    bRet = dev.GetMediaPosition(ref dCurPos, ref dDuration);
                    // The adjustment applies only after a successful read, on a video playback
                    // device, outside edit mode. For example, a reported duration of 120.0 comes
                    // back as 119.0, and with bVideoEdit set it stays 120.0. dCurPos is never
                    // adjusted.
                    if (bRet && dev.bIsVideoPlayback && !bVideoEdit)
                        dDuration -= 1;
                }
            }
            catch (Exception ex) 
            {
                CAVerDebug.Log("{0}", ex.Message);
            }
            return bRet;
        }

        /// <summary>
        /// 設定播放時間
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="dCurPos">cur time</param>
        /// <returns></returns>
        public bool SetMediaPosition(String strDisplayName, Double dCurPos)
        {
            bool bRet = false;

            if (m_listDevice == null)
                return bRet;

            try
            {
                IEnumerable<CCapDevice> ie = m_listDevice.Where(info => info != null && info.DisplayName.Equals(strDisplayName, StringComparison.OrdinalIgnoreCase));
                if (ie.Count() == 0)
                {
                    bRet = false;    //表示沒此裝置
                }
                else
                {
                    CCapSingleGraphDevice dev = (CCapSingleGraphDevice)ie.First();
                    // dCurPos is passed to the device unchanged, with no range check at this
                    // level.
                    bRet = dev.SetMediaPosition(dCurPos);
                }
            }
            catch (Exception ex) 
            {
                CAVerDebug.Log("{0}", ex.Message);
            }
            return bRet;
        }
        /// <summary>
        /// 設定播放參數
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="tsStart">startTime</param>
        /// <param name="tsEnd">endTime</param>
        /// <param name="nPlaybackMode">0 - DrawMedia ,1 - Print Image</param>
        /// <param name="bAutoPlay">auto play</param>
        /// <param name="bPlayFromStart">make sure Resume button can play from endTime</param>
        /// <returns></returns>
        public bool SetPlaybackParam(String strDisplayName, TimeSpan tsStart, TimeSpan tsEnd, int nPlaybackMode, bool bAutoPlay, bool bPlayFromStart, bool bUnMuteOnlyStreaming, int nAudioVol)
        {
            bool bRet = false;

            if (m_listDevice == null)
                return bRet;

            try
            {
                IEnumerable<CCapDevice> ie = m_listDevice.Where(info => info != null && info.DisplayName.Equals(strDisplayName, StringComparison.OrdinalIgnoreCase));
                if (ie.Count() == 0)
                {
                    bRet = false;    //表示沒此裝置
                }
                else
                {
                    CCapSingleGraphDevice dev = (CCapSingleGraphDevice)ie.First();
                    // Start, end, mode and the three flags go straight to the device, which alone
                    // decides how they combine.
                    bRet = dev.SetPlaybackParam(tsStart, tsEnd, nPlaybackMode, bAutoPlay, bPlayFromStart, bUnMuteOnlyStreaming);
                }
            }
            catch (Exception ex) 
            {
                CAVerDebug.Log("{0}", ex.Message);
            }
            return true;
        }

        /// <summary>
        /// 設置播放動作
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="bAction">Pause/Resume</param>
        /// <returns></returns>
        public bool SetMediaPlaybackAction(String strDisplayName, bool bAction, bool bNeedCallback = true, bool bReadytranscode = false)
        {
            bool bRet = false;

            if (m_listDevice == null)
                return bRet;

            try
            {
                // Same lookup as the other playback methods: first case-insensitive DisplayName
                // match, with null entries skipped.
                IEnumerable<CCapDevice> ie = m_listDevice.Where(info => info != null && info.DisplayName.Equals(strDisplayName, StringComparison.OrdinalIgnoreCase));
                if (ie.Count() == 0)
                {
                    bRet = false;    //表示沒此裝置
                }
                else
                {
                    CCapSingleGraphDevice dev = (CCapSingleGraphDevice)ie.First();
                    // bAction chooses pause or resume. bNeedCallback and bReadytranscode are
                    // handed to the device unchanged.
                    bRet = dev.SetPlaybackAction(bAction, bNeedCallback, bReadytranscode);
                }
            }
            catch (Exception ex) 
            {
                CAVerDebug.Log("{0}", ex.Message);
            }
            return bRet;
        }
        /// <summary>
        /// 設置AudioPlayback音量
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="nVolume">Volume Value</param>
        /// <returns></returns>
        public bool SetAudioPlaybackVolume(string strDisplayName, Int32 nVolume)
        {
            bool bRet;

            CCapDevice dev;
            // Unlike the playback methods above, this resolves the device through GetActiveDevice
            // rather than scanning m_listDevice directly. The lookup result is what gets logged
            // and returned when the device is missing.
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            // This is an exact type comparison, so a class derived from CCapSingleGraphDevice does
            // not match here. The `is` checks in the device-settings region do accept derived
            // classes.
            if (bRet && dev.GetType().Equals(typeof(CCapSingleGraphDevice)))
            {
                CCapSingleGraphDevice _dev = (CCapSingleGraphDevice)dev;
                // -1 means "restore the default". A video playback device gets its
                // PlaybackAudioVol back, for example 40, and any other device gets 100.
                if (-1 == nVolume)
                {
                    if (_dev.bIsVideoPlayback)
                    {
                        nVolume = _dev.PlaybackAudioVol;
                    }
                    else
                    {
                        nVolume = 100;
                    }
                }
                // This writes the same wave effect volume as SetWaveEffectVolume but leaves the
                // mute state as it was.
                bRet = _dev.SetWaveEffectVol(nVolume);
            }

            CAVerDebug.Log("SetAudioPlaybackVolume return {0}", bRet);

            return bRet;
        }

        /// <summary>
        /// 設置WaveEffect音量
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="nVolume">Volume value</param>
        /// <returns></returns>
        public bool SetWaveEffectVolume(string strDisplayName, Int32 nVolume)
        {
            bool bRet;

            CCapDevice dev;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev.GetType().Equals(typeof(CCapSingleGraphDevice)))
            {
                CCapSingleGraphDevice _dev = (CCapSingleGraphDevice)dev;
                if (-1 == nVolume)
                {
                    if (_dev.bIsVideoPlayback)
                    {
                        nVolume = _dev.PlaybackAudioVol;
                    }
                    else
                    {
                        nVolume = 100;
                    }
                }
                // The volume call's result is overwritten by the mute call below, so the returned
                // value reflects the mute step only.
                bRet = _dev.SetWaveEffectVol(nVolume);

                //音量=0時要加上指定靜音，音量改非0時指定不靜音
                if (nVolume == 0)
                {
                    bRet = _dev.SetWaveEffectMute(true);
                }
                else
                {
                    bRet = _dev.SetWaveEffectMute(false);
                }
            }

            CAVerDebug.Log("SetWaveEffectVolume return {0}", bRet);

            return bRet;
        }
        /// <summary>
        /// 設置WaveEffect靜音
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="bMute">mute value</param>
        /// <returns></returns>
        public bool SetWaveEffectMute(string strDisplayName, bool bMute)
        {
            bool bRet;

            CCapDevice dev;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev.GetType().Equals(typeof(CCapSingleGraphDevice)))
            {
                CCapSingleGraphDevice _dev = (CCapSingleGraphDevice)dev;
                // Only the mute flag changes; the stored volume is left as it was.
                bRet = _dev.SetWaveEffectMute(bMute);
            }

            CAVerDebug.Log("SetWaveEffectMute return {0}", bRet);

            return bRet;
        }
        /// <summary>
        /// 取得此裝置現在是什麼播放動作
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <returns></returns>
        public DeviceAction GetPlaybackAction(String strDisplayName)
        {
            // STOP is returned for a missing list, an unknown name and a caught exception alike.
            // Callers cannot tell these cases from a device that really is stopped.
            DeviceAction devAction = DeviceAction.STOP;

            if (m_listDevice == null)
                return devAction;

            try
            {
                IEnumerable<CCapDevice> ie = m_listDevice.Where(info => info != null && info.DisplayName.Equals(strDisplayName, StringComparison.OrdinalIgnoreCase));
                if (ie.Count() == 0)
                {
                    devAction = DeviceAction.STOP;    //表示沒此裝置
                }
                else
                {
                    CCapSingleGraphDevice dev = (CCapSingleGraphDevice)ie.First();
                    // The device's own action is returned straight from inside the try, bypassing
                    // the default.
                    return dev.GetPlaybackAction();
                }
            }
            catch (Exception ex) 
            {
                CAVerDebug.Log("{0}", ex.Message);
            }

            return devAction;
        }
        /// <summary>
        /// 設定變更播放時間
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="tsSavingTime">SavingTime</param>
        /// <returns></returns>
        public bool SetMediaLastSavingTime(string strDisplayName, TimeSpan tsSavingTime)
        {
            bool bRet = false;

            if (m_listDevice == null)
                return bRet;

            try
            {
                IEnumerable<CCapDevice> ie = m_listDevice.Where(info => info != null && info.DisplayName.Equals(strDisplayName, StringComparison.OrdinalIgnoreCase));
                if (ie.Count() == 0)
                {
                    bRet = false;    //表示沒此裝置
                }
                else
                {
                    CCapSingleGraphDevice dev = (CCapSingleGraphDevice)ie.First();
                    // The saving time is forwarded as is; what it changes is decided by the
                    // device.
                    bRet = dev.SetLastSavingTime(tsSavingTime);
                }
            }
            catch (Exception ex) 
            {
                CAVerDebug.Log("{0}", ex.Message);
            }
            return bRet;
        }
        /// <summary>
        /// 檢查播放狀態
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="bPipVideo">Pip Video or not</param>
        /// <returns></returns>
        public bool CheckPlaybackState(string strDisplayName, bool bPipVideo = true, bool bTranscode = false)
        {
            bool bRet = false;

            if (m_listDevice == null)
                return bRet;

            try
            {
                IEnumerable<CCapDevice> ie = m_listDevice.Where(info => info != null && info.DisplayName.Equals(strDisplayName, StringComparison.OrdinalIgnoreCase));
                if (ie.Count() == 0)
                {
                    bRet = false;    //表示沒此裝置
                }
                else
                {
                    CCapSingleGraphDevice dev = (CCapSingleGraphDevice)ie.First();
                    // The state check runs before the video volume check. Their results are not
                    // read, so the method returns true once both have returned without throwing.
                    dev.CheckPlaybackState(bPipVideo, bTranscode);
                    dev.CheckVideoVol();
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                // Unlike its neighbours, this logs the whole exception rather than only its
                // message.
                CAVerDebug.Log("CheckPlaybackState exception : {0}", ex);
            }
            return bRet;
        }
        /// <summary>
        /// 重置播放狀態
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <returns></returns>
        public bool ResetPlaybackAction(string strDisplayName)
        {
            bool bRet = false;

            if (m_listDevice == null)
                return bRet;

            try
            {
                IEnumerable<CCapDevice> ie = m_listDevice.Where(info => info != null && info.DisplayName.Equals(strDisplayName, StringComparison.OrdinalIgnoreCase));
                if (ie.Count() == 0)
                {
                    bRet = false;    //表示沒此裝置
                }
                else
                {
                    CCapSingleGraphDevice dev = (CCapSingleGraphDevice)ie.First();
                    // Success here means only that the device was found and the reset call did not
                    // throw.
                    dev.ResetPlaybackAction();
                    bRet = true;
                }
            }
            catch (Exception ex) 
            {
                CAVerDebug.Log("{0}", ex.Message);
            }
            return bRet;
        }
        #endregion 播放相關

        #region 裝置設定
        /// <summary>
        /// 設置裝置Bitrate
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="unQuality">Quality</param>
        /// <returns></returns>
        public bool SetDeviceBitrate(string strDisplayName, uint unQuality)
        {
            bool bRet = false;

            CCapDevice dev = null;
            // This is the pattern for the device-settings region. The device is forwarded the call
            // only when it is a CCapSingleGraphDevice or derived from one. A device of another
            // type leaves bRet as GetActiveDevice's true, and nothing is set.
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                bRet = ((CCapSingleGraphDevice)dev).SetDeviceBitrate(unQuality);
            }

            return bRet;
        }

        /// <summary>
        /// 取得裝置Bitrate
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="unQuality">Quality</param>
        /// <returns></returns>
        public bool GetDeviceBitrate(string strDisplayName, ref uint unQuality)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                // unQuality is written only by the device, so on any failure the caller's value
                // stays as it was.
                bRet = ((CCapSingleGraphDevice)dev).GetDeviceBitrate(ref unQuality);
            }

            return bRet;
        }

        /// <summary>
        /// 設置裝置音量
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="unType">Type</param>
        /// <param name="unVol">Volume</param>
        /// <returns></returns>
        public bool SetDeviceAudioVol(string strDisplayName, uint unType, uint unVol)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                // unType and unVol pass through unchanged; their ranges are checked, if at all, by
                // the device.
                bRet = ((CCapSingleGraphDevice)dev).SetDeviceAudioVol(unType, unVol);
            }

            return bRet;
        }

        /// <summary>
        /// 取得裝置音量
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="unType">Type</param>
        /// <param name="unVol">Volume</param>
        /// <returns></returns>
        public bool GetDeviceAudioVol(string strDisplayName, uint unType, ref uint unVol)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                // unVol keeps the caller's value unless the device call writes it.
                bRet = ((CCapSingleGraphDevice)dev).GetDeviceAudioVol(unType, ref unVol);
            }

            return bRet;
        }

        /// <summary>
        /// 設置UVC StandAlone數量
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="unCount">Count</param>
        /// <returns></returns>
        public bool SetUVCStandAloneCount(string strDisplayName, uint unCount)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                // The count goes to the device as is; zero is not treated specially here.
                bRet = ((CCapSingleGraphDevice)dev).SetUVCStandAloneCount(unCount);
            }

            return bRet;
        }

        /// <summary>
        /// 取得UVC StandAlone數量
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="unCount">Count</param>
        /// <returns></returns>
        public bool GetUVCStandAloneCount(string strDisplayName, ref uint unCount)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                bRet = ((CCapSingleGraphDevice)dev).GetUVCStandAloneCount(ref unCount);
            }

            return bRet;
        }

        /// <summary>
        /// 取得硬體溫度
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="temperature">Temperature</param>
        /// <returns></returns>
        public bool GetHwTemperature(string strDisplayName, ref int temperature)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                // temperature is filled only by the device call and keeps its previous value
                // otherwise.
                bRet = ((CCapSingleGraphDevice)dev).GetHwTemperature(ref temperature);
            }

            return bRet;
        }

        /// <summary>
        /// 取得MacroVision等級
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="level">Level</param>
        /// <returns></returns>
        public bool GetMacroVisionLevel(string strDisplayName, ref uint level)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                // level is left as the caller set it when the device is missing or of another
                // type.
                bRet = ((CCapSingleGraphDevice)dev).GetMacroVisionLevel(ref level);
            }

            return bRet;
        }

        /// <summary>
        /// 取得色彩深度
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="nColorDepth">Color depth</param>
        /// <returns></returns>
        public bool GetColorDepth(string strDisplayName, ref uint nColorDepth)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                bRet = ((CCapSingleGraphDevice)dev).GetColorDepth(ref nColorDepth);
            }

            return bRet;
        }

        /// <summary>
        /// 取得裝置音量範圍
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="unType">Type</param>
        /// <param name="objVolRange">Volume range</param>
        /// <returns></returns>
        public bool GetDeviceAudioVolRange(string strDisplayName, uint unType, ref object objVolRange)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                // The concrete type stored in objVolRange is chosen by the device; this method
                // only passes the reference along.
                bRet = ((CCapSingleGraphDevice)dev).GetDeviceAudioVolRange(unType, ref objVolRange);
            }

            return bRet;
        }

        /// <summary>
        /// 檢查音訊輸入裝置
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="unDetected">Detected</param>
        /// <returns></returns>
        public bool CheckAudioInDevice(string strDisplayName, ref uint unDetected)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                // unDetected is set by the device; a missing device leaves it untouched and
                // returns false.
                bRet = ((CCapSingleGraphDevice)dev).CheckAudioInDevice(ref unDetected);
            }

            return bRet;
        }

        /// <summary>
        /// 取得所有裝置的韌體版本(DisplayName - Version)
        /// </summary>
        /// <param name="objParam">Dictionary of versions</param>
        /// <returns></returns>
        public bool GetFWVersion(ref object objParam)
        {
            bool bRet = false;
            Dictionary<string, string> dicVersion = new Dictionary<string, string>();
            // The loop runs over a copy of m_listDevice rather than over the list itself.
            List<CCapDevice> listDevice = new List<CCapDevice>(m_listDevice);

            foreach (CCapDevice dev in listDevice)
            {
                // The exact type match skips every other device kind, including classes derived
                // from CCapSingleGraphDevice.
                if (dev.GetType() == typeof(CCapSingleGraphDevice))
                {
                    string strVersion = string.Empty;
                    // The string form is tried first. If it fails, the base class's integer
                    // version is used, for example 258 becomes "258".
                    bRet = ((CCapSingleGraphDevice)dev).GetFWVersion(ref strVersion);
                    if (!bRet)
                    {
                        int nVersion = 0;
                        bRet = dev.GetFWVersion(ref nVersion);
                        if (bRet)
                            strVersion = nVersion.ToString();
                    }

                    // Devices that give neither form are left out of the dictionary rather than
                    // added with an empty string.
                    if (!string.IsNullOrEmpty(strVersion))
                        dicVersion.Add(dev.DisplayName, strVersion);
                }
            }

            // objParam is replaced only when at least one version was collected. Otherwise the
            // caller's object stays as it was and the result is false, whatever the last device
            // call returned.
            if (dicVersion.Count > 0)
            {
                objParam = dicVersion;
                bRet = true;
            }
            else
            {
                bRet = false;
            }

            listDevice.Clear();
            listDevice = null;

            return bRet;
        }

        /// <summary>
        /// 取得佔用裝置的程式名稱
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="state">Occupied state</param>
        /// <param name="strName">Process name</param>
        /// <returns></returns>
        public bool GetOccupiedProcessName(string strDisplayName, out CAVerREC_DeviceService.OCCUPIED_STATE state, out string strName)
        {
            bool bRet = false;
            // The out parameters get defaults before the try, so every path, including an
            // exception, leaves them assigned.
            state = CAVerREC_DeviceService.OCCUPIED_STATE.UNKNOW;
            strName = "";

            try
            {
                // A fresh CDeviceFactory answers by name without going through GetActiveDevice, so
                // the device need not be active.
                CDeviceFactory factory = new CDeviceFactory();
                if (factory.GetOccupiedProcessName(strDisplayName, out state, out strName))
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("GetOccupiedProcessName is fail = {0}.", ex.Message);
            }

            return bRet;
        }

        /// <summary>
        /// 設置HDCP
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="bEnable">Enable</param>
        /// <returns></returns>
        public bool SetHDCP(string strDisplayName, bool bEnable)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                bRet = ((CCapSingleGraphDevice)dev).SetHDCP(bEnable);
            }

            return bRet;
        }

        /// <summary>
        /// 取得HDCP
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="bEnable">Enable</param>
        /// <returns></returns>
        public bool GetHDCP(string strDisplayName, ref bool bEnable)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                bRet = ((CCapSingleGraphDevice)dev).GetHDCP(ref bEnable);
            }

            return bRet;
        }

        /// <summary>
        /// 取得支援的視訊格式
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="nFormat">Format</param>
        /// <returns></returns>
        public bool GetSupportVideoFormat(string strDisplayName, ref uint nFormat)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                bRet = ((CCapSingleGraphDevice)dev).GetSupportVideoFormat(ref nFormat);
            }

            return bRet;
        }

        /// <summary>
        /// 取得發生錯誤的音訊裝置
        /// </summary>
        /// <param name="bIsPip">Pip mode or not</param>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="strDeviceName">Error device name</param>
        /// <param name="bHasErrorDevice">Has error device</param>
        /// <returns></returns>
        public bool GetErrorAudioDevice(bool bIsPip, string strDisplayName, ref string strDeviceName, ref bool bHasErrorDevice)
        {
            bool bRet = false;

            // In PIP mode strDisplayName is not used; the question goes to the PIP main device
            // instead.
            if (bIsPip)
            {
                CCapDevice pipDev = null;
                bRet = GetPIPMainDevice(out pipDev);
                if (!bRet)
                    return bRet;

                // A zeroed struct is handed over so the device can fill in the name bytes.
                AV_AUDIO_DATA audioData = default(AV_AUDIO_DATA);
                bool bHasErrorDev = false;
                bRet = ((CCapPIPDevice)pipDev).GetErrorAudioDevice(ref audioData, ref bHasErrorDev);
                CAVerDebug.Log("[AP][TestMic][PipMode] GetErrorAudioDevice bRet = {0} bHasErrorDev = {1}", bRet, bHasErrorDev);

                if (bRet && bHasErrorDev)
                {
                    // bHasErrorDevice and strDeviceName are only ever set here, never reset to
                    // false or cleared. Callers must start them at their own defaults.
                    bHasErrorDevice = true;
                    // The bytes are decoded with Encoding.Default, and NUL padding is trimmed from
                    // both ends.
                    strDeviceName = Encoding.Default.GetString(audioData.byDeviceName).Trim('\0');
                    CAVerDebug.Log("[AP][TestMic][PipMode] GetErrorAudioDevice strDeviceName = {0}", strDeviceName);
                }
            }
            else
            {
                CCapDevice dev = null;
                bRet = GetActiveDevice(strDisplayName, out dev, false);
                if (bRet)
                {
                    AV_AUDIO_DATA audioData = default(AV_AUDIO_DATA);
                    bool bHasErrorDev = false;
                    // A found device that is not a CCapSingleGraphDevice leaves bRet true from the
                    // lookup, with no output written.
                    if (dev is CCapSingleGraphDevice)
                    {
                        bRet = ((CCapSingleGraphDevice)dev).GetErrorAudioDevice(ref audioData, ref bHasErrorDev);
                        CAVerDebug.Log("[AP][TestMic][SingleMode] GetErrorAudioDevice bRet = {0} bHasErrorDev = {1}", bRet, bHasErrorDev);

                        if (bRet && bHasErrorDev)
                        {
                            bHasErrorDevice = true;
                            strDeviceName = Encoding.Default.GetString(audioData.byDeviceName).Trim('\0');
                            CAVerDebug.Log("[AP][TestMic][SingleMode] GetErrorAudioDevice strDeviceName = {0}", strDeviceName);
                        }
                    }
                }
            }

            return bRet;
        }

        /// <summary>
        /// 取得裝置被佔用的錯誤碼
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="rlErrCode">Error code</param>
        /// <returns></returns>
        public bool GetOccupiedErrorCode(string strDisplayName, ref long rlErrCode)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet)
            {
                // The code is read through the derived type when the device is one, and through
                // the base otherwise. rlErrCode is written only when the device was found.
                if (dev is CCapSingleGraphDevice)
                {
                    rlErrCode = ((CCapSingleGraphDevice)dev).lOccupiedErrorCode;
                }
                else
                {
                    rlErrCode = dev.lOccupiedErrorCode;
                }
            }

            return bRet;
        }

        /// <summary>
        /// 取得視訊格式
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="nFormat">Format</param>
        /// <returns></returns>
        public bool GetVideoFormat(string strDisplayName, ref uint nFormat)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                // nFormat is written only by the device call and keeps the caller's value on
                // failure.
                bRet = ((CCapSingleGraphDevice)dev).GetVideoFormat(ref nFormat);
            }

            return bRet;
        }

        /// <summary>
        /// 設置視訊格式
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="nFormat">Format</param>
        /// <param name="bIsNeedUpdateOrder">更新PIP合併順序</param>
        /// <returns></returns>
        public bool SetVideoFormat(string strDisplayName, uint nFormat, bool bIsNeedUpdateOrder = false)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                // The format is applied before any merge-order update, so the update below sees
                // the device's new format.
                bRet = ((CCapSingleGraphDevice)dev).SetVideoFormat(nFormat);
            }

            // The merge order update runs whenever it is requested, even if the device was missing
            // or the format call failed. Its outcome does not change the return value.
            if (bIsNeedUpdateOrder)
            {
                UpdatePIPMergeOrder(m_listMergeInfo, false);
            }

            return bRet;
        }

        /// <summary>
        /// 設置PTS Buffer狀態
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="bEnable">Enable</param>
        /// <returns></returns>
        public bool SetPtsBufferStatus(string strDisplayName, bool bEnable)
        {
            bool bRet = false;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);

            if (bRet && dev is CCapSingleGraphDevice)
            {
                bRet = ((CCapSingleGraphDevice)dev).SetPtsBufferStatus(bEnable);
            }

            // AutoSyncAverDevices runs after every call, even when the device was not found or the
            // set failed.
            AutoSyncAverDevices();

            return bRet;
        }

        /// <summary>
        /// 建立音訊裝置
        /// </summary>
        /// <param name="strDisplayName">DisplayName</param>
        /// <param name="strDeviceName">Audio device name</param>
        /// <returns></returns>
        public bool CreateAudioDevice(string strDisplayName, string strDeviceName)
        {
            bool bRet = false;

            // The audio device's name travels in PREVIEW_PARAM.strDisplayName. The strDisplayName
            // argument only picks which active device starts the preview.
            PREVIEW_PARAM param = new PREVIEW_PARAM();
            param.strDisplayName = strDeviceName;

            CCapDevice dev = null;
            bRet = GetActiveDevice(strDisplayName, out dev, false);
            if (!bRet)
            {
                CAVerDebug.Log("GetActiveDevice return false.");
                return bRet;
            }

            // There is no type check here: any active CCapDevice's StartPreviewMode is called with
            // the prepared parameters.
            bRet = dev.StartPreviewMode(param);
            if (!bRet)
            {
                CAVerDebug.Log("StartPreviewMode is False.");
            }

            return bRet;
        }
        #endregion 裝置設定
    }
}
