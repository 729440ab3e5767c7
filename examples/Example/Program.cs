/*
 * Drives the control layer end to end as a caller would. It starts its service, gets the device
 * count and the capture list through GetCommand, and prints each device. It then starts a UVC test
 * preview on the first device and reads back that device's state.
 */
using System;
using System.Collections.Generic;
using Controllayer;

namespace Example
{
    // The caller's part and no more: start the control layer, list the devices, preview the first one.
    internal static class Program
    {
        private static int Main()
        {
            CControllayer objCtrl = CControllayer.Singleton;
            Console.WriteLine("InitService: {0}", objCtrl.InitService());
            Console.WriteLine("Init: {0}", objCtrl.Init());

            // GetCommand returns its result through the ref object, so the boxed zero only holds
            // the place of the count it writes back.
            object objNum = 0;
            objCtrl.GetCommand(CTRL_CMD.GET_DEVICE_NUM, ref objNum);
            Console.WriteLine("Devices: {0}", objNum);

            // The list handed in gives the command the expected result type; the cast below reads
            // the filled list back out of the same ref object.
            object objList = new List<AVER_DEVICE_INFO>();
            if (!objCtrl.GetCommand(CTRL_CMD.GET_CAPTURE_LIST, ref objList))
            {
                return 1;
            }
            List<AVER_DEVICE_INFO> listDevice = (List<AVER_DEVICE_INFO>)objList;
            foreach (AVER_DEVICE_INFO objInfo in listDevice)
            {
                Console.WriteLine("  {0} (HWInfo 0x{1:X8}, screen capture: {2})", objInfo.strDeviceName, objInfo.unHWInfo, objInfo.bIsScreenCapture);
            }

            if (listDevice.Count == 0)
            {
                return 1;
            }
            PREVIEW_PARAM objPreview = new PREVIEW_PARAM();
            objPreview.strDisplayName = listDevice[0].strDisplayName;
            Console.WriteLine("Preview of {0}: {1}", listDevice[0].strDeviceName, objCtrl.StartUvcTestPreview(objPreview));

            // The state query is keyed by display name; the entry's value is replaced by the
            // device's state code, which is then cast to DeviceState for printing.
            object objState = new Dictionary<string, int> { { objPreview.strDisplayName, 0 } };
            objCtrl.GetCommand(CTRL_CMD.DEVICE_STATE, ref objState);
            Console.WriteLine("State: {0}", (DeviceState)((Dictionary<string, int>)objState)[objPreview.strDisplayName]);
            return 0;
        }
    }
}
