/*
 * Builds a capture device from its device info; on uninitialization it signals application close
 * on the LED, stops any sample microphone graph, then returns the base teardown's result.
 */
using InfoTracker;

namespace Controllayer.CapDevice
{
    class CCapHwEncodeDevice : CCapDevice
    {
        public override string ClassName()
        {
            return "CCapHwEncodeDevice";
        }
        public CCapHwEncodeDevice(AVER_DEVICE_INFO info)
        {
            CAVerDebug.Log("+");
            m_objDeviceInfo = info;
            CAVerDebug.Log("-");
        }
        public override bool UnInitDevice()
        {
            CAVerDebug.Log("+");
            bool bRet = false;
            SetDeviceLEDStatus(GraphManagerParam.AVLED_STATUS.AVLED_STATUS_AP_CLOSE, false, false);

            // The flag is cleared even when stopping fails, so a later call won't retry the stop.
            if (m_bIsCreateSampleMicGraph && m_objSrcCtrl != null)
            {
                bRet = m_objSrcCtrl.StopAudioCaptureGraph();
                if (!bRet)
                {
                    CAVerDebug.Log("+[StopAudioCaptureGraph] is Fail.");
                }
                m_bIsCreateSampleMicGraph = false;
            }
            // This overwrites bRet, so a failed audio stop is only logged and never changes the
            // return value.
            bRet = base.UnInitDevice();

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }
    }
}
