// Stand-in for the WaveLib AudioMixer library over the Windows waveIn/waveOut mixers (not available here):
// the recording mixers are the online wave-in devices of the AudioControlManager stand-in's settings
// (stubs/native/AudioControlManager.ini, or the file CONTROLLAYER_AUDIOCONTROLMANAGER_SETTINGS names), named
// as waveIn names them (cut to 31 characters); the playback mixers are the PCM devices this machine reports in
// /proc/asound/pcm (none elsewhere). The volume and mute of their lines live in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.IO;

namespace WaveLib.AudioMixer
{
    /// <summary>
    /// Mixer reads its device list once, when it is constructed, and numbers the devices from 0 in
    /// list order. It starts on device 0 if any devices exist; otherwise it starts on -1, and
    /// UserLines then gives null. Setting DeviceId to an index outside the list throws
    /// MixerException. Each device has exactly one line, kept in a static table keyed by mixer type
    /// and device name. Every Mixer of the same type and name therefore sees the volume and mute
    /// that another one set. Volume is clamped to the range 0 to 65535.
    /// </summary>
    public enum MixerType
    {
        Recording = 0,
        RecordingMixer = Recording,
        PlaybackDevice = 1,
    }

    public class MixerException : Exception
    {
        public MixerException(string strMessage) : base(strMessage)
        {
        }
    }

    public class MixerDetail
    {
        public int DeviceId { get; internal set; }
        public string MixerName { get; internal set; }
    }

    public class MixerLine
    {
        private const int VOLUME_MAX = 65535;
        private int m_nVolume = VOLUME_MAX;

        public int Volume
        {
            get { return m_nVolume; }
            set { m_nVolume = Math.Max(0, Math.Min(VOLUME_MAX, value)); }
        }

        public bool Mute { get; set; }
    }

    public class MixerLines
    {
        private readonly List<MixerLine> m_listLine;

        internal MixerLines(List<MixerLine> listLine)
        {
            m_listLine = listLine;
        }

        public int Count
        {
            get { return m_listLine.Count; }
        }

        public MixerLine this[int nIndex]
        {
            get { return m_listLine[nIndex]; }
        }
    }

    public class Devices
    {
        private readonly List<MixerDetail> m_listDetail;

        internal Devices(List<MixerDetail> listDetail)
        {
            m_listDetail = listDetail;
        }

        public int Count
        {
            get { return m_listDetail.Count; }
        }

        public MixerDetail GetMixerByIndex(int nIndex)
        {
            return (nIndex >= 0 && nIndex < m_listDetail.Count) ? m_listDetail[nIndex] : null;
        }

        public MixerDetail GetMixerByName(string strName)
        {
            return m_listDetail.Find(x => x.MixerName == strName);
        }
    }

    public class Mixer
    {
        private static readonly Dictionary<string, List<MixerLine>> m_dicLines = new Dictionary<string, List<MixerLine>>();
        private readonly MixerType m_eType;
        private readonly Devices m_objDevices;
        private int m_nDeviceId = -1;

        public Mixer(MixerType eType)
        {
            m_eType = eType;
            m_objDevices = new Devices(ReadDevices(eType));
            if (m_objDevices.Count > 0)
            {
                m_nDeviceId = 0;
            }
        }

        public Devices Devices
        {
            get { return m_objDevices; }
        }

        public int DeviceId
        {
            get { return m_nDeviceId; }
            set
            {
                if (m_objDevices.GetMixerByIndex(value) == null)
                {
                    throw new MixerException("Invalid mixer device id: " + value);
                }
                m_nDeviceId = value;
            }
        }

        public MixerLines UserLines
        {
            get
            {
                MixerDetail objDetail = m_objDevices.GetMixerByIndex(m_nDeviceId);
                if (objDetail == null)
                {
                    return null;
                }

                string strKey = m_eType + "|" + objDetail.MixerName;
                lock (m_dicLines)
                {
                    List<MixerLine> listLine;
                    if (!m_dicLines.TryGetValue(strKey, out listLine))
                    {
                        listLine = new List<MixerLine>() { new MixerLine() };
                        m_dicLines.Add(strKey, listLine);
                    }
                    return new MixerLines(listLine);
                }
            }
        }

        // Lines of /proc/asound/pcm read "00-00: id : name : playback 1 : capture 1".
        private static List<MixerDetail> ReadDevices(MixerType eType)
        {
            List<MixerDetail> listDetail = new List<MixerDetail>();
            string strWanted = (eType == MixerType.PlaybackDevice) ? "playback" : "capture";
            try
            {
                if (eType != MixerType.PlaybackDevice)
                {
                    foreach (string strName in ReadWaveInNames())
                    {
                        listDetail.Add(new MixerDetail() { DeviceId = listDetail.Count, MixerName = strName.Substring(0, Math.Min(31, strName.Length)) });
                    }
                    return listDetail;
                }

                if (!File.Exists("/proc/asound/pcm"))
                {
                    return listDetail;
                }

                foreach (string strLine in File.ReadAllLines("/proc/asound/pcm"))
                {
                    string[] strFields = strLine.Split(':');
                    if (strFields.Length < 4)
                    {
                        continue;
                    }

                    for (int i = 3; i < strFields.Length; i++)
                    {
                        if (strFields[i].Trim().StartsWith(strWanted, StringComparison.Ordinal))
                        {
                            listDetail.Add(new MixerDetail() { DeviceId = listDetail.Count, MixerName = strFields[2].Trim() });
                            break;
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            return listDetail;
        }

        // Sections of the AudioControlManager stand-in's settings: "[display name]", "Online=0" when unplugged.
        // The graph server stand-in (stubs/GraphServer/SingleControl.cs) reads the same list.
        internal static List<string> ReadWaveInNames()
        {
            List<string> listName = new List<string>();
            string strPath = Environment.GetEnvironmentVariable("CONTROLLAYER_AUDIOCONTROLMANAGER_SETTINGS");
            if (string.IsNullOrEmpty(strPath))
            {
                strPath = Path.Combine(Path.GetDirectoryName(typeof(Mixer).Assembly.Location), "AudioControlManager.ini");
            }
            if (!File.Exists(strPath))
            {
                return listName;
            }

            foreach (string strLine in File.ReadAllLines(strPath))
            {
                string strText = strLine.Trim();
                if (strText.StartsWith("[") && strText.EndsWith("]"))
                {
                    listName.Add(strText.Substring(1, strText.Length - 2).Trim());
                }
                else if (listName.Count > 0 && strText.Replace(" ", "") == "Online=0")
                {
                    listName.RemoveAt(listName.Count - 1);
                }
            }
            return listName;
        }
    }
}
