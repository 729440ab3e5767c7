/*
 * Wraps a COM LED controller for one device, which is named by the display name passed to the
 * constructor. CoCreateInstance creates the COM object and stores a service ID. SetADeviceLEDStat
 * sends a status only when the object exists and that ID is non-empty, while ClearHIDQueue needs
 * only a created instance. Every call logs any exception and returns false instead.
 */
using System;
using InfoTracker;
using RECentralServiceLib;

namespace Controllayer.ComInterop
{
    public sealed class CAVerREC_LEDControler
    {
        private IAVerLEDController m_iLEDController = null;
        private bool m_bIsCreateInstance = false;
        private string m_strDisplayName = string.Empty;
        private string m_strUnServiceID = string.Empty;

        public CAVerREC_LEDControler(string strDisplayName)
        {
            m_strDisplayName = strDisplayName;
        }

        public bool CoCreateInstance(string strUnServiceID)
        {
            bool bRet = false;

            try
            {
                // The object is created and flagged before the ID is checked. An empty ID
                // therefore returns false but still leaves an instance that ClearHIDQueue and
                // UnInitialize can use.
                m_iLEDController = new AVerLEDController();
                m_bIsCreateInstance = true;

                if (string.IsNullOrEmpty(strUnServiceID))
                    return bRet;

                m_strUnServiceID = strUnServiceID;

                bRet = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:{0}", e);
            }
            
            return bRet;
        }

        public bool ClearHIDQueue()
        {
            bool bRet = false;
            try
            {
                // The test is the creation flag, not the interface field. The flag is set only
                // after a successful CoCreateInstance.
                if (m_bIsCreateInstance)
                {
                    m_iLEDController.ClearHIDQueue(ref m_strDisplayName);
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:{0}", e);
            }

            return bRet;
        }

        public bool SetADeviceLEDStat(GraphManagerParam.AVLED_STATUS eStatus)
        {
            bool bRet = false;
            CAVerDebug.Log("+ UnID = {0}, DeivceDisplayName = {1}, eStatus = {2}", m_strUnServiceID, m_strDisplayName, eStatus);

            try
            {
                if (m_iLEDController != null && !string.IsNullOrEmpty(m_strUnServiceID))
                {
                    CAVerDebug.Log("+ ");
                    // The status enum goes to COM as its int value. The "+" and "-" log lines on
                    // either side of the call show whether it returned.
                    m_iLEDController.SetADeviceLEDStat(ref m_strUnServiceID, ref m_strDisplayName, (int) eStatus);
                    CAVerDebug.Log("- ");
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:{0}", e);
            }

            CAVerDebug.Log("- bRet = {0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Passes the caller's ID through, not m_strUnServiceID.
        /// </summary>
        public bool UnInitialize(ref string pbstrUnID)
        {
            bool bRet = false;
            try
            {
                if (m_iLEDController != null)
                {
                    m_iLEDController.UnInitialize(ref pbstrUnID);
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:{0}", e);
            }

            return bRet;
        }
    }
}
