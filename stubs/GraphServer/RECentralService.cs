// Stand-in for the maker's RECentral service (not available here): device list, export graph, LED and
// per-device registry of the service. The device list comes from the stand-in's settings file (CStandInDevice);
// what is set is kept for the life of the process, as the service keeps it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using RECentralServiceLib;

namespace GraphServer
{
    public class DeviceCreater : RECentralServiceLib.DeviceCreater
    {
        public void GetDeviceInfoCount(out int pnCount)
        {
            pnCount = CStandInDevice.ReadDevices().Count;
        }

        public void GetDeviceInfoByIndex(int nIndex, out AVER_DEVICE_CONTROL_INFO pDeviceCtrl)
        {
            CStandInDevice objDevice = CStandInDevice.ReadDevices()[nIndex];
            pDeviceCtrl = new AVER_DEVICE_CONTROL_INFO();
            pDeviceCtrl.bstrDisplayName = objDevice.strDisplayName;
            pDeviceCtrl.bstrDeviceName = objDevice.strDeviceName;
            pDeviceCtrl.bstrDriverName = objDevice.strDriverName;
            pDeviceCtrl.bstrPnpID = objDevice.strPnpID;
            pDeviceCtrl.bIsAVerCapDevice = Convert.ToInt32(objDevice.unHWInfo != 0);
            pDeviceCtrl.dwHWInfo = objDevice.unHWInfo;
            pDeviceCtrl.nVideoOutPinCount = objDevice.nVideoOutPinCount;
        }

        public void isDeviceOccupiedByProcess(string strDisplayName, out int pbIsDeviceOccupied, out string strProcessName, out string strPackagedProcessList)
        {
            // only graphs of this process are known to the stand-in
            bool bOccupied = CStandInDevice.IsOccupied(strDisplayName);
            pbIsDeviceOccupied = Convert.ToInt32(bOccupied);
            strProcessName = bOccupied ? System.Diagnostics.Process.GetCurrentProcess().ProcessName : string.Empty;
            strPackagedProcessList = string.Empty;
        }
    }

    public class SourceGraphCtrl : RECentralServiceLib.SourceGraphCtrl
    {
        private SBE_RECORDING_STATE m_eState = SBE_RECORDING_STATE.UNKNOWN;
        private SBE_MP4REC_PARAM m_objMp4Param;
        private List<SBE_CUTOFF_POSITION_NODE> m_listNode = new List<SBE_CUTOFF_POSITION_NODE>();

        public void StartSbeMp4Record(string bstrDeviceName, SBE_MP4REC_PARAM mp4RecInfo, long lhwnd, int lMsg)
        {
            m_objMp4Param = mp4RecInfo;
            m_listNode.Clear();
            m_eState = SBE_RECORDING_STATE.RECORDING;
        }

        public void CloseSbeMp4RecordGraph()
        {
            if (m_eState == SBE_RECORDING_STATE.RECORDING)
            {
                m_eState = SBE_RECORDING_STATE.COMPLETED;
            }
        }

        public void GetSbeRecordProgress(out uint pdwProgress)
        {
            pdwProgress = m_eState == SBE_RECORDING_STATE.COMPLETED ? 100u : 0u;
        }

        public void GetGraphState(out SBE_RECORDING_STATE nState)
        {
            nState = m_eState;
        }

        public void InsertSBEMp4RecordNode(SBE_CUTOFF_POSITION_NODE RecordNode)
        {
            m_listNode.Add(RecordNode);
        }
    }

    public class AVerLEDController : RECentralServiceLib.AVerLEDController
    {
        // display name -> (service id, LED status)
        private static readonly Dictionary<string, KeyValuePair<string, int>> m_dictStatus = new Dictionary<string, KeyValuePair<string, int>>();

        public void SetADeviceLEDStat(ref string pbstrUnID, ref string pbstrDisplayName, int nStatus)
        {
            lock (m_dictStatus)
            {
                m_dictStatus[pbstrDisplayName] = new KeyValuePair<string, int>(pbstrUnID, nStatus);
            }
        }

        public void ClearHIDQueue(ref string pbstrDisplayName)
        {
            lock (m_dictStatus)
            {
                m_dictStatus.Remove(pbstrDisplayName);
            }
        }

        public void UnInitialize(ref string pbstrUnID)
        {
            string strUnID = pbstrUnID;
            lock (m_dictStatus)
            {
                foreach (string strName in m_dictStatus.Where(p => p.Value.Key == strUnID).Select(p => p.Key).ToList())
                {
                    m_dictStatus.Remove(strName);
                }
            }
        }

        #region Service side

        // the status the device's LED shows, -1 when none is set
        public static int LEDStatus(string strDisplayName)
        {
            lock (m_dictStatus)
            {
                KeyValuePair<string, int> objStatus;
                return m_dictStatus.TryGetValue(strDisplayName, out objStatus) ? objStatus.Value : -1;
            }
        }

        #endregion
    }

    public class AVerRegManager : RECentralServiceLib.AVerRegManager
    {
        // (display name, key) -> value
        private static readonly Dictionary<string, int> m_dictValue = new Dictionary<string, int>();

        public void SetADeviceReg(ref string pbstrDisplayName, ref string pbstrKeyName, int nValue)
        {
            lock (m_dictValue)
            {
                m_dictValue[pbstrDisplayName + "\\" + pbstrKeyName] = nValue;
            }
        }

        public void GetADeviceReg(ref string pbstrDisplayName, ref string pbstrKeyName, out int pnValue)
        {
            lock (m_dictValue)
            {
                if (!m_dictValue.TryGetValue(pbstrDisplayName + "\\" + pbstrKeyName, out pnValue))
                {
                    // ERROR_FILE_NOT_FOUND, as the registry answers for a missing value
                    throw new COMException("no such value", unchecked((int)0x80070002));
                }
            }
        }

        public void UnInitialize()
        {
        }
    }
}
