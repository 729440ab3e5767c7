/*
 * Wraps a single LED controller object, created once by init, through which all LED state changes
 * pass. IsInitCompleted reports whether that controller exists. SetLEDStatus forwards a status to
 * it and caches the status on success, so NowLEDStatus returns the last status the device
 * accepted. init must succeed before SetLEDStatus has any effect.
 */
using Controllayer.GraphManagerParam;
using Controllayer.ComInterop;
using InfoTracker;


namespace Controllayer.CapDevice
{
    public class LEDManager
    {
        private CAVerREC_LEDControler m_iLEDControler = null;
        /// <summary>
        /// Starts at DEVICE_READY without asking the device, so NowLEDStatus reports this value
        /// until the first successful SetLEDStatus.
        /// </summary>
        private AVLED_STATUS m_eNowStatus = AVLED_STATUS.AVLED_STATUS_DEVICE_READY;

        public AVLED_STATUS NowLEDStatus
        {
            get { return m_eNowStatus; }
        }

        public bool init(string strDisplayName, string strUnID)
        {
            CAVerDebug.Log("+");

            bool bRet = false;

            // A second call while a controller exists creates nothing and returns false, because
            // bRet keeps its initial value.
            if (m_iLEDControler == null)
            {
                m_iLEDControler = new CAVerREC_LEDControler(strDisplayName);
                bRet = m_iLEDControler.CoCreateInstance(strUnID);
                // Dropping the failed controller keeps IsInitCompleted false and lets a later init
                // call try again.
                if (!bRet) { m_iLEDControler = null; }
            }

            CAVerDebug.Log("- bRet");
            return bRet;
        }

        public bool IsInitCompleted()
        {
            CAVerDebug.Log("+");

            bool IsInitCompleted = false;

            if (m_iLEDControler != null)
            {
                IsInitCompleted = true;
            }

            CAVerDebug.Log("- bRet = {0}", IsInitCompleted);
            return IsInitCompleted;
        }

        public bool SetLEDStatus(AVLED_STATUS status)
        {
            CAVerDebug.Log("+ SetLEDStatus = {0}", status.GetDescription());

            bool bRet = false;

            // Before a successful init this returns false and leaves the cached status unchanged.
            if (m_iLEDControler != null)
            {
                bRet = m_iLEDControler.SetADeviceLEDStat(status);
                // The cache changes only when the device call reports success, so a failed call
                // keeps the previous status.
                if (bRet) { m_eNowStatus = status; }
            }

            CAVerDebug.Log("-");
            return bRet;
        }
    }
}
