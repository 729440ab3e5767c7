/*
 * Reads and sets the volume of audio mixer lines through WaveLib's Mixer, for one mixer type
 * chosen at construction. Each volume or enumeration call drops the current Mixer and constructs a
 * new one under a lock. It then finds the device by name, points the Mixer at it through DeviceId
 * and works on its UserLines. Microphone methods run only for RecordingMixer, speaker methods only
 * for PlaybackDevice, and the generic methods for either type. A MixerException is logged through
 * CAVerDebug and reported as false or null.
 */
using System;
using InfoTracker;
using System.Collections.Generic;
using WaveLib.AudioMixer;

namespace Controllayer
{
    /// <summary>
    /// 音訊混音器
    /// </summary>
    public class CAudioMixerCtrl
    {
        /// <summary>
        /// Null until Init succeeds and again after Uninit. The volume and enumeration methods
        /// rebuild it on every call.
        /// </summary>
        private Mixer m_Mixers = null;
        /// <summary>
        /// Fixed at construction. It decides which of the microphone or speaker wrappers are
        /// allowed to run.
        /// </summary>
        private MixerType m_eMixerType = MixerType.RecordingMixer;

        // 建構子
        public CAudioMixerCtrl(MixerType eType = MixerType.RecordingMixer)
        {
            m_eMixerType = eType;
        }

        /// <summary>
        /// Builds a Mixer only when none exists. Any exception from the constructor is logged and
        /// swallowed, and false is returned.
        /// </summary>
        public bool Init()
        {
            if (null == m_Mixers)
            {
                try
                {
                    m_Mixers = new Mixer(m_eMixerType);
                }
                catch (Exception)
                {
                    CAVerDebug.Log("MixerCtrl is No AudioIn.");
                }
            }
            return null != m_Mixers;
        }

        /// <summary>
        /// Only drops the reference. It returns false when there was nothing to drop, and callers
        /// just log that and go on.
        /// </summary>
        public bool Uninit()
        {
            bool bRes = false;
            if (null != m_Mixers)
            {
                m_Mixers = null;
                bRes = true;
            }
            return bRes;
        }

        /// <summary>
        /// Returns false without touching the mixer unless this instance was built for
        /// RecordingMixer.
        /// </summary>
        public bool GetMicphoneVolume(string strMicName, ref int nVolume)
        {
            if (MixerType.RecordingMixer != m_eMixerType)
            {
                return false;
            }

            return GetAudioVolume(strMicName, ref nVolume);
        }

        public bool SetMicphoneVolume(string strMicName, int nVolume)
        {
            if (MixerType.RecordingMixer != m_eMixerType)
            {
                return false;
            }

            return SetAudioVolume(strMicName, nVolume);
        }

        /// <summary>
        /// Returns false unless this instance was built for PlaybackDevice.
        /// </summary>
        public bool GetSpeakerVolume(string strSpeakerName, ref int nVolume)
        {
            if(m_eMixerType != MixerType.PlaybackDevice)
            {
                return false;
            }

            return GetAudioVolume(strSpeakerName, ref nVolume);
        }

        public bool SetSpeakerVolume(string strSpeakerName, int nVolume)
        {
            if (m_eMixerType != MixerType.PlaybackDevice)
            {
                return false;
            }

            return SetAudioVolume(strSpeakerName, nVolume);
        }

        public bool GetAudioVolume(string strDeviceName, ref int nVolume)
        {
            lock (this)
            {
                bool bRes = false;
                // On the first call nothing has been built yet, so false here is expected and only
                // logged. The rebuild always goes ahead.
                bRes = Uninit();
                if (!bRes)
                {
                    CAVerDebug.Log("Uninit is Fail.");
                }

                bRes = Init();
                if (!bRes)
                {
                    CAVerDebug.Log("Init is Fail.");
                }

                // This is the only place where an Init failure stops the call.
                if (null == m_Mixers)
                {
                    return false;
                }

                try
                {
                    if (null == m_Mixers.Devices)
                    {
                        return false;
                    }

                    MixerDetail mixer = m_Mixers.Devices.GetMixerByName(strDeviceName);
                    if (null == mixer)
                    {
                        return false;
                    }

                    // DeviceId is set before UserLines is read, so that the Mixer points at the
                    // matched device.
                    m_Mixers.DeviceId = mixer.DeviceId;
                    MixerLines destinationLines = m_Mixers.UserLines;
                    if (null == destinationLines)
                    {
                        return false;
                    }

                    // Each line overwrites nVolume, so the last line wins. For example, lines at
                    // 40 and 65 give 65. With no lines, nVolume keeps the caller's value and true
                    // is still returned.
                    for (int k = 0; k < destinationLines.Count; k++)
                    {
                        MixerLine mixerLine = destinationLines[k];
                        nVolume = mixerLine.Volume;
                    }
                    CAVerDebug.Log("nVolume: {0}", nVolume);
                    bRes = true;
                }
                catch (MixerException ex)
                {
                    CAVerDebug.Log("MixerException: {0}", ex);
                    bRes = false;
                }

                return bRes;
            }
        }

        public bool SetAudioVolume(string strDeviceName, int nVolume)
        {
            lock (this)
            {
                bool bRes = false;
                bRes = Uninit();
                if (!bRes)
                {
                    CAVerDebug.Log("Uninit is Fail.");
                }

                bRes = Init();
                if (!bRes)
                {
                    CAVerDebug.Log("Init is Fail.");
                }

                if (null == m_Mixers)
                {
                    return false;
                }

                try
                {
                    if (null == m_Mixers.Devices)
                    {
                        return false;
                    }

                    MixerDetail mixer = m_Mixers.Devices.GetMixerByName(strDeviceName);
                    if (null == mixer)
                    {
                        return false;
                    }

                    m_Mixers.DeviceId = mixer.DeviceId;
                    MixerLines destinationLines = m_Mixers.UserLines;
                    if (null == destinationLines)
                    {
                        return false;
                    }

                    // Writes the same volume to every line of the device.
                    for (int k = 0; k < destinationLines.Count; k++)
                    {
                        MixerLine mixerLine = destinationLines[k];
                        mixerLine.Volume = nVolume;

                        //因為帶有Mute flag, 無論輸出的音量為多少, 給外面的應用程式讀到的音量值都是0
                        //所以音量要設回時需還原mute flag
                        if (nVolume == 0)
                        {
                            mixerLine.Mute = true;
                        }
                        else if (mixerLine.Mute)
                        {
                            mixerLine.Mute = false;
                        }
               
                    }

                    CAVerDebug.Log("nVolume: {0}", nVolume);
                    bRes = true;
                }
                catch (MixerException ex)
                {
                    CAVerDebug.Log("MixerException: {0}", ex);
                    bRes = false;
                }

                return bRes;
            }
        }

        /// <summary>
        /// Returns a map from mixer name to DeviceId for every mixer whose name contains
        /// strDeviceName, using a case-sensitive ordinal match. An empty string matches every named
        /// mixer. strDeviceName must not be null, because Contains is called with it.
        /// </summary>
        public Dictionary<string, int> GetAudioDevice(string strDeviceName)
        {
            lock (this)
            {
                bool bRes = false;
                Dictionary<string, int> deviceDict;
                bRes = Uninit();
                if (!bRes)
                {
                    CAVerDebug.Log("Uninit is Fail.");
                }

                bRes = Init();
                if (!bRes)
                {
                    CAVerDebug.Log("Init is Fail.");
                }

                if (null == m_Mixers)
                {
                    return null;
                }

                try
                {
                    if (null == m_Mixers.Devices)
                    {
                        CAVerDebug.Log("No Audio In Device.");
                        return null;
                    }

                    deviceDict = new Dictionary<string, int>();
                    for (int mixNum = 0; mixNum < m_Mixers.Devices.Count; mixNum++)
                    {
                        MixerDetail mixer = m_Mixers.Devices.GetMixerByIndex(mixNum);
                        if (null != mixer)
                        {
                            CAVerDebug.Log("MixerName = {0}, Id = {1}", mixer.MixerName, mixer.DeviceId);
                            // If two mixers share a name, the first one's DeviceId is kept and the
                            // later one is skipped.
                            if (!string.IsNullOrEmpty(mixer.MixerName) && mixer.MixerName.Contains(strDeviceName) && !deviceDict.ContainsKey(mixer.MixerName))
                            {
                                deviceDict.Add(mixer.MixerName, mixer.DeviceId);
                            }
                        }
                    }

                    // Returns null rather than an empty dictionary when nothing matches. Null is
                    // also returned when no Mixer or device list exists, or when a MixerException
                    // occurs.
                    if (deviceDict.Count > 0)
                    {
                        return deviceDict;
                    }

                }
                catch (MixerException ex)
                {
                    CAVerDebug.Log("MixerException: {0}", ex);
                }

                return null;
            }
        }
    }
}
