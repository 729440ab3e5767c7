/*
 * Builds capture device objects from the device list reported by a service COM object.
 * DetectDevices rebuilds the whole list, dropping entries whose hardware info is zero and picking
 * a screen capture, picture-in-picture or single-graph device type by device name. GetTargetDevice
 * instead appends single-graph devices whose display name contains a given text, initialising each
 * one and giving it a pipe id. Both fill a device info record from the service entry and ask the
 * controller's feature parser for the webcam and no-single flags, keyed by display name.
 * GetOccupiedProcessName asks the same service which process holds a device.
 */
using Controllayer.CapDevice;
using Controllayer.ComInterop;
using System;
using System.Collections.Generic;
using InfoTracker;

namespace Controllayer.DeviceFactory
{
    internal class CDeviceFactory
    {
        public CDeviceFactory()
        {
            CAVerDebug.Log("+");
            CAVerDebug.Log("-");
        }

        /// <summary>
        /// Both out values are set before any call, so the caller gets UNKNOW and an empty name
        /// when creation fails or an exception is thrown.
        /// </summary>
        public bool GetOccupiedProcessName(string strDisplayName, out CAVerREC_DeviceService.OCCUPIED_STATE state, out string strName)
        {
            bool bIsOk = false;
            CAVerDebug.Log("+");
            state = CAVerREC_DeviceService.OCCUPIED_STATE.UNKNOW;
            strName = "";
            try
            {
                CAVerREC_DeviceService objRECService = new CAVerREC_DeviceService();
                bIsOk = objRECService.CoCreateInstance();
                if (!bIsOk)
                {
                    return bIsOk;
                }
                bIsOk = objRECService.GetOccupyProcessName(strDisplayName, out state, out strName);
            }
            catch(Exception ex)
            {
                // Returns whatever bIsOk held when the exception was thrown.
                CAVerDebug.ExceptionLog("CocreateInstance AVerRECService Fail : {0}", ex);
                return bIsOk;
            }

            return bIsOk;
        }

        /// <summary>
        /// Matching is by substring, so "Cam" also picks "Cam 2". Every match becomes a
        /// single-graph device regardless of its device name. The list is not cleared and matches
        /// are appended, so repeated calls add duplicates. The result is true once the service list
        /// is read, even when nothing matched.
        /// </summary>
        public bool GetTargetDevice(string strDisplayName, ref List<Controllayer.CapDevice.CCapDevice> objDeviceList)
        {
            bool bIsOk = false;
            CAVerDebug.Log("+");

            RECentralServiceLib.AVER_DEVICE_CONTROL_INFO[] aryDeviceInfo = null;
            CAVerREC_DeviceService objRECService;
            try
            {
                objRECService = new CAVerREC_DeviceService();
                bIsOk = objRECService.CoCreateInstance();
                if (!bIsOk)
                {
                    return bIsOk;
                }
                bIsOk = objRECService.GetDeviceInfoList(out aryDeviceInfo);
                if (!bIsOk)
                {
                    return bIsOk;
                }
                // The array goes by ref, so the service may replace or change its entries before
                // the loop reads them.
                objRECService.UpdateDeviceInfoListWithMultiOutPin(ref aryDeviceInfo);
            }
            catch (Exception ex)
            {
                CAVerDebug.ExceptionLog("CocreateInstance AVerRECService Fail : {0}", ex);
                return bIsOk;
            }

            foreach (var avDevInfo in aryDeviceInfo)
            {
                if (avDevInfo.bstrDisplayName.Contains(strDisplayName))
                {
                    AVER_DEVICE_INFO avDevInfoTemp = new AVER_DEVICE_INFO();
                    avDevInfoTemp.strDeviceName = avDevInfo.bstrDeviceName;
                    avDevInfoTemp.strDisplayName = avDevInfo.bstrDisplayName;
                    avDevInfoTemp.strDriverName = avDevInfo.bstrDriverName;
                    avDevInfoTemp.strPnpID = avDevInfo.bstrPnpID;
                    avDevInfoTemp.unHWInfo = avDevInfo.dwHWInfo;
                    avDevInfoTemp.bIsAVerCapDevice = Convert.ToBoolean(avDevInfo.bIsAVerCapDevice);

                    avDevInfoTemp.bIsInListWebcam = CControllayer.Singleton.FeatureParser.GetDeviceInfo<bool>(avDevInfoTemp.strDisplayName, CDeviceFeatureParser.DeviceFeature.IS_WEBCAM);
                    avDevInfoTemp.bNotSupportSingle = CControllayer.Singleton.FeatureParser.GetDeviceInfo<bool>(avDevInfoTemp.strDisplayName, CDeviceFeatureParser.DeviceFeature.NOT_SUPPORT_SINGLE);

                    Controllayer.CapDevice.CCapDevice objDevice = null;
                    objDevice = new CCapSingleGraphDevice(avDevInfoTemp);
                    // Unlike DetectDevices, each device here is initialised and given a pipe id.
                    objDevice.InitDevice();

                    objDeviceList.Add(objDevice);
                    // The pipe id comes from the system millisecond timer, so devices built in the
                    // same call may share a value.
                    objDevice.PipeID = CPlusHelp.timeGetTime();
                }
            }

            CAVerDebug.Log("-");
            return bIsOk;
        }

        /// <summary>
        /// Clears the caller's list first, so on any service failure the list comes back empty with
        /// false. unActiveDevice is not used. Devices are created but not initialised here.
        /// </summary>
        public bool DetectDevices(ref List<Controllayer.CapDevice.CCapDevice> listDevices, uint unActiveDevice = 0)
        {
            CAVerDebug.Log("+");
            bool bIsOk = false;
            listDevices.Clear();
            Controllayer.CapDevice.CCapDevice objDevice = null;

            RECentralServiceLib.AVER_DEVICE_CONTROL_INFO[] aryDeviceInfo = null;
            CAVerREC_DeviceService objRECService;
            try
            {
                objRECService = new CAVerREC_DeviceService();
                bIsOk = objRECService.CoCreateInstance();
                if (!bIsOk)
                {
                    return bIsOk;
                }
                bIsOk = objRECService.GetDeviceInfoList(out aryDeviceInfo);
                if (!bIsOk)
                {
                    return bIsOk;
                }
                objRECService.UpdateDeviceInfoListWithMultiOutPin(ref aryDeviceInfo);
            }
            catch (Exception ex)
            {
                CAVerDebug.ExceptionLog("CocreateInstance AVerRECService Fail : {0}", ex);
                return bIsOk;
            }

            foreach (var avDevInfo in aryDeviceInfo)
            {
                // Any non-zero hardware info counts as support; for example 0 is skipped and 5 is
                // kept.
                bool bSupportCaptureControl = Convert.ToBoolean(avDevInfo.dwHWInfo);
                if (!bSupportCaptureControl)
                {
                    CAVerDebug.Log("[TestDevice] EnumDevice: DeviceName = {0}, HWInfo = {1} does not support.",
                        avDevInfo.bstrDeviceName, avDevInfo.dwHWInfo);
                    continue;
                }

                AVER_DEVICE_INFO avDevInfoTemp = new AVER_DEVICE_INFO();
                avDevInfoTemp.strDeviceName = avDevInfo.bstrDeviceName;
                avDevInfoTemp.strDisplayName = avDevInfo.bstrDisplayName;
                avDevInfoTemp.strDriverName = avDevInfo.bstrDriverName;
                avDevInfoTemp.strPnpID = avDevInfo.bstrPnpID;
                avDevInfoTemp.unHWInfo = avDevInfo.dwHWInfo;
                avDevInfoTemp.bIsAVerCapDevice = Convert.ToBoolean(avDevInfo.bIsAVerCapDevice);

                avDevInfoTemp.bIsInListWebcam = CControllayer.Singleton.FeatureParser.GetDeviceInfo<bool>(avDevInfoTemp.strDisplayName, CDeviceFeatureParser.DeviceFeature.IS_WEBCAM);
                avDevInfoTemp.bNotSupportSingle = CControllayer.Singleton.FeatureParser.GetDeviceInfo<bool>(avDevInfoTemp.strDisplayName, CDeviceFeatureParser.DeviceFeature.NOT_SUPPORT_SINGLE);

                // Device names equal to the screen capture or picture-in-picture constants get
                // their own types; every other name is treated as a hardware device.
                if (avDevInfoTemp.strDeviceName == ControllayerConstance.SCREEN_CAPTURE)
                {
                    objDevice = new CCapVirtualDevice(avDevInfoTemp);
                }
                else if (avDevInfoTemp.strDeviceName == ControllayerConstance.PIP_BASE_CAPTURE)
                {
                    objDevice = new CCapPIPDevice(avDevInfoTemp);
                }
                else //hw device
                {
                    objDevice = new CCapSingleGraphDevice(avDevInfoTemp);
                }
                CAVerDebug.Log("[TestDevice] EnumDevice: DeviceName = {0}, DisplayName = {1}", avDevInfoTemp.strDeviceName, avDevInfoTemp.strDisplayName);
                listDevices.Add(objDevice);
            }
            CAVerDebug.Log("-");
            return bIsOk;
        }

    }
}
