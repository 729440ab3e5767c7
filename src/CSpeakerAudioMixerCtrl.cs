/*
 * Reads the volume of a named playback mixer device through the WaveLib mixer wrapper. Init
 * creates a playback-device Mixer and keeps it in m_Mixers, and Uninit drops that reference.
 * GetSpeakerVolume calls Uninit and then Init under a lock, so the Mixer is rebuilt for each
 * query. It then selects the device by name and reads its user lines. Failures are logged and
 * returned as false.
 */
using System;
using WaveLib.AudioMixer;

using InfoTracker;

namespace Controllayer
{
    /// <summary>
    /// スピーカー音量調整クラス
    /// </summary>
    public class CSpeakerAudioMixerCtrl : CAudioMixerCtrl
    {
        #region プロパティ
        /// <summary>
        /// ミキサコレクション
        /// </summary>
        private Mixer m_Mixers = null;
        #endregion


        #region 公開メンバ関数
        /// <summary>
        /// error:なし
        /// </summary>
        /// <returns></returns>
        public Boolean Init()
        {
            Boolean ret = false;

            // An existing Mixer is kept, so repeated Init calls return true without rebuilding it.
            if (m_Mixers == null)
            {
                try
                {
                    m_Mixers = new Mixer(MixerType.PlaybackDevice);
                }
                catch (Exception)
                {
                    // The constructor exception is swallowed, so m_Mixers stays null and Init
                    // returns false.
                    CAVerDebug.Log("MixerCtrl is No AudioIn.");
                }
            }

            if (m_Mixers != null)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// error:なし
        /// </summary>
        /// <returns></returns>
        public Boolean Uninit()
        {
            Boolean ret = false;
            if (m_Mixers != null)
            {
                // Only the reference is cleared here; nothing is closed or disposed.
                m_Mixers = null;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// スピーカ音量取得
        /// </summary>
        /// <param name="nVolume">ボリーム(0 - 65535)</param>
        /// <returns></returns>
        public Boolean GetSpeakerVolume(String strSpeakerName, ref int nVolume)
        {
            bool ret = false;

            // Holding the lock across the rebuild and the read stops two calls of this method from
            // interleaving.
            lock (this)
            {
                Boolean bRet = false;

                // 1. MixerUninit 呼び出し
                bRet = Uninit();
                if (!bRet)
                {
                    CAVerDebug.Log("Uninit is Fail.");
                }

                // 2. MixerInit 呼び出し
                bRet = Init();
                // Init failure is only logged; the null check below decides the result.
                if (!bRet)
                {
                    CAVerDebug.Log("Init is Fail.");
                }

                // 3. スピーカー音量取得
                // 3.1 ハンドル取得チェック
                if (m_Mixers != null)
                {
                    try
                    {
                        if (m_Mixers.Devices == null)
                        {
                            // This path leaves nVolume unchanged.
                            return false;
                        }
                        MixerDetail mixDetail = m_Mixers.Devices.GetMixerByName(strSpeakerName);
                        // An unknown name leaves ret false without a log entry.
                        if (mixDetail != null)
                        {
                            m_Mixers.DeviceId = mixDetail.DeviceId;

                            MixerLines LineHandle = m_Mixers.UserLines;
                            // 3.2 ライン（波形OUT）取得チェック
                            if (LineHandle != null)
                            {
                                // Each pass overwrites nVolume, so with volumes 100 then 200 the
                                // result is 200. With zero lines, the caller's value stays and ret
                                // is still true.
                                for (int i = 0; i < LineHandle.Count; i++)
                                {
                                    MixerLine line = LineHandle[i];

                                    nVolume = line.Volume;
                                }
                                CAVerDebug.Log("nVolume: {0}", nVolume);

                                // 正常
                                ret = true;
                            }
                        }
                    }
                    catch (MixerException e)
                    {
                        CAVerDebug.Log("MixerException: {0}", e);
                        // 異常
                        ret = false;
                    }
                }
            }

            return ret;
        }
        #endregion
    }
}
