/*
 * Asks a COM device creator for the list of capture devices and for which process holds a given
 * device. CoCreateInstance must run before the other methods, which use m_iDeviceCreater directly
 * and turn any resulting exception into a log entry and a false return. GetDeviceInfoList reads a
 * count and then each entry by index. UpdateDeviceInfoListWithMultiOutPin can then widen that
 * array so that a device with several video output pins gets one entry per pin.
 * GetOccupyProcessName maps the raw occupied flag and the process names onto OCCUPIED_STATE.
 */
using System;
using System.Runtime.InteropServices;
using InfoTracker;
using RECentralServiceLib;

namespace Controllayer.ComInterop
{
    public sealed class CAVerREC_DeviceService
    {
        private IDeviceCreater m_iDeviceCreater = null;
        /// <summary>
        /// Unlike the login wrapper, each call creates a new instance and replaces any earlier one.
        /// </summary>
        public bool CoCreateInstance()
        {
            bool bRet = false;

            try
            {
                m_iDeviceCreater = new DeviceCreater();
                bRet = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:{0}", e);
            }

            return bRet;
        }

        /// <summary>
        /// Both outputs are set to an empty name and UNKNOW first, so they are defined even when
        /// the COM call throws. True is returned only after a state has been chosen.
        /// </summary>
        public bool GetOccupyProcessName(string strDisplayName, out OCCUPIED_STATE eOccupiedState, out string strName)
        {
            bool bRet = false;
            strName = "";
            eOccupiedState = OCCUPIED_STATE.UNKNOW;

            try
            {
                int nOccupied;
                string strOccupyProcessNameSet = "";
                string strDshowName;
                m_iDeviceCreater.isDeviceOccupiedByProcess(strDisplayName, out nOccupied, out strOccupyProcessNameSet, out strDshowName);
                
                string strCurrentProcess;

                // Contains is a substring test, so a short current process name that appears
                // inside a longer entry also clears the set. If reading the name throws, the set
                // is kept unchanged.
                try
                {
                    strCurrentProcess = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
                    if (strCurrentProcess.Length > 0
                        && strOccupyProcessNameSet.Contains(strCurrentProcess))  //when camera test opened by backround task(FaceBeauty), it will report itself as occupying process
                        strOccupyProcessNameSet = "";
                }
                catch (Exception) { }

                // Any nonzero nOccupied counts as occupied.
                bool bisDeviceOccupied = Convert.ToBoolean(nOccupied);

                // The cases are: occupied with a non-blank set gives OCCUPY and the set as the
                // name. Occupied with a blank set gives OCCUPY_BY_UNCERTAIN_PROCESS, and the name
                // is strDshowName when that is not blank. Not occupied gives NO_OCCUPY with an
                // empty name.
                if (bisDeviceOccupied)  //campus lab does not have valid OccupiedProcessNameSet.
                {
                    if (!string.IsNullOrWhiteSpace(strOccupyProcessNameSet))
                    {
                        eOccupiedState = OCCUPIED_STATE.OCCUPY;
                        strName = strOccupyProcessNameSet;
                    }
                    else
                    {
                        eOccupiedState = OCCUPIED_STATE.OCCUPY_BY_UNCERTAIN_PROCESS;
                        if (!string.IsNullOrWhiteSpace(strDshowName))
                            strName = strDshowName;
                    }
                }
                else
                {
                    eOccupiedState = OCCUPIED_STATE.NO_OCCUPY;
                }

                bRet = true;
            }
            catch (Exception e) { CAVerDebug.Log("+:{0}, call RecentralService Instance [GetDeviceInfoCount] FAIL", e); }

            return bRet;
        }

        public bool GetDeviceInfoList(out RECentralServiceLib.AVER_DEVICE_CONTROL_INFO[] objDeviceInfo)
        {
            bool bRet = false;
            // -1 marks "count never received". If GetDeviceInfoCount throws, the method returns an
            // empty array and false without asking for any entry.
            int nCount = -1;
            try
            {
                m_iDeviceCreater.GetDeviceInfoCount(out nCount);
            }
            catch (Exception e) { CAVerDebug.Log("+:{0}, call RecentralService Instance [GetDeviceInfoCount] FAIL",e); }

            CAVerDebug.Log("[TestDevice] GetDeviceInfoCount = {0}", nCount);
            if (nCount != -1)
            {
                objDeviceInfo = new RECentralServiceLib.AVER_DEVICE_CONTROL_INFO[nCount];
            }
            else
            {
                objDeviceInfo = new RECentralServiceLib.AVER_DEVICE_CONTROL_INFO[0];
                return false;
            }

            try
            {
                RECentralServiceLib.AVER_DEVICE_CONTROL_INFO stDeviceInfo = new RECentralServiceLib.AVER_DEVICE_CONTROL_INFO();
                // If a call by index throws partway through, the earlier slots stay filled, the
                // later ones keep default values and the method returns false.
                for (int i = 0; i < nCount; i++)
                {
                    m_iDeviceCreater.GetDeviceInfoByIndex(i, out stDeviceInfo);

                    objDeviceInfo[i] = stDeviceInfo;
                    CAVerDebug.Log("[TestDevice] i = {0} dev = {1}", i , stDeviceInfo.bstrDeviceName);
                }
                bRet = true;
            }
            catch (Exception excepError)
            {
                CAVerDebug.Log("[TestDevice] call RecentralService Instance [GetDeviceInfoCount] FAIL", excepError);
                CAVerDebug.Log("+:{0}, call RecentralService Instance [GetDeviceInfoCount] FAIL", excepError);
            }

            return bRet;
        }

        /// <summary>
        /// Because some devices has more than one video outputPins,
        /// so we need to create entry for the other video outputPins manually.
        /// </summary>
        /// <param name="objDeviceInfoList">device info</param>
        /// <returns>true: the query info is update, false: no need to update</returns>
        public bool UpdateDeviceInfoListWithMultiOutPin(ref AVER_DEVICE_CONTROL_INFO[] objDeviceInfoList)
        {
            // Works in two passes: the first counts the new length and the second copies entries
            // into it. Example: two entries, where the first has bit 0x00200000 and
            // nVideoOutPinCount 3 and the second has no flag bits. The first pass counts 2 extra
            // slots plus 1 for the first entry, then 1 for the second, giving 4. The second pass
            // writes the first device, its copies "(1)" and "(2)", then the second device.
            bool bIsNeedToExtend = false;
            int newArrayLength = 0;

            //run through device info, if video output pin count more than one, then extend array to new one
            Boolean isUVCDevice;
            Boolean isATokoDevice;
            Boolean isISOCUVCDevice;

            foreach (AVER_DEVICE_CONTROL_INFO nDeviceInfo in objDeviceInfoList)
            {
                isUVCDevice = Convert.ToBoolean(nDeviceInfo.dwHWInfo & 0x00200000u);
                isATokoDevice = Convert.ToBoolean(nDeviceInfo.dwHWInfo & 0x01000000u);
                isISOCUVCDevice = Convert.ToBoolean(nDeviceInfo.dwHWInfo & 0x00002000u);

                // Bit 0x00002000 qualifies even when the pin count is 1 or less, but then the
                // inner loop adds nothing. Such a device alone leaves bIsNeedToExtend false.
                if (((isUVCDevice || isATokoDevice) && nDeviceInfo.nVideoOutPinCount > 1) || isISOCUVCDevice)
                {
                    for (int i = 1; i < nDeviceInfo.nVideoOutPinCount; i++)
                    {
                        bIsNeedToExtend = true;
                        newArrayLength += 1;
                    }
                }

                newArrayLength += 1;
            }

            // When no device has more than one qualifying pin, the caller's array is left
            // untouched and false is returned.
            if (!bIsNeedToExtend)
                return false;

            AVER_DEVICE_CONTROL_INFO[] arry_TempDeviceInfo = new AVER_DEVICE_CONTROL_INFO[newArrayLength];
            int nIndex = 0;

            //copy device info to new array, , and extenst videoPin device entry if need
            Boolean isUSBCAMERA;
            Boolean isHDUSBCAMERA;
            int video_out_count;
            foreach (AVER_DEVICE_CONTROL_INFO nDeviceInfo in objDeviceInfoList)
            {
                arry_TempDeviceInfo[nIndex] = nDeviceInfo;
                nIndex += 1;

                isUSBCAMERA = Convert.ToBoolean(nDeviceInfo.dwHWInfo & 0x00200000u);
                isHDUSBCAMERA = Convert.ToBoolean(nDeviceInfo.dwHWInfo & 0x01000000u);

                // Uses the same three bits and the same count test as the first pass, so the
                // number of copies written here matches the slots counted there.
                if (isUSBCAMERA || isHDUSBCAMERA || Convert.ToBoolean(nDeviceInfo.dwHWInfo & 0x00002000u))
                {
                    if (nDeviceInfo.nVideoOutPinCount > 1)
                    {
                        for (int i = 1; i < nDeviceInfo.nVideoOutPinCount; i++)
                        {
                            video_out_count = i;
                            arry_TempDeviceInfo[nIndex] = nDeviceInfo;
                            // Copy i of a device named "Cam" becomes "Cam (i)". The driver name
                            // gets the same suffix, and the display name gets the fixed marker
                            // text plus "_(i)", so each pin has its own display name.
                            arry_TempDeviceInfo[nIndex].bstrDeviceName = string.Format("{0} ({1})",
                                arry_TempDeviceInfo[nIndex].bstrDeviceName, video_out_count);

                            arry_TempDeviceInfo[nIndex].bstrDriverName = string.Format("{0} ({1})",
                                arry_TempDeviceInfo[nIndex].bstrDriverName, video_out_count);

                            arry_TempDeviceInfo[nIndex].bstrDisplayName = string.Format("{0}_%DorteRoRECWebCamID%_({1})",
                                arry_TempDeviceInfo[nIndex].bstrDisplayName, video_out_count);

                            nIndex += 1;
                        }
                    }
                }
            }

            objDeviceInfoList = arry_TempDeviceInfo;
            return true;
        }

        /// <summary>
        /// UNKNOW is the value GetOccupyProcessName leaves in place when the COM query fails.
        /// </summary>
        public enum OCCUPIED_STATE
        {
            UNKNOW = 0,
            NO_OCCUPY = 1,
            OCCUPY = 2,
            OCCUPY_BY_UNCERTAIN_PROCESS = 3,
        }
    }
}
