/*
 * Reads and writes per-device int values kept by a COM registry manager. Each value is addressed
 * by the display name fixed at construction plus a key name. The constructor already creates the
 * COM object outside any try, so an exception there reaches the caller, and Get and Set work
 * without CoCreateInstance. CoCreateInstance replaces that object with a new one and stores a
 * service ID. Failures in the other methods are logged and returned as false.
 */
using System;
using InfoTracker;
using RECentralServiceLib;

namespace Controllayer.ComInterop
{
    public sealed class CAVerREC_RegMgr
    {
        private IAVerRegManager m_iRegMgr = null;
        private bool m_bIsCreateInstance = false;
        private string m_strDisplayName = string.Empty;
        private string m_strUnServiceID = string.Empty;

        public CAVerREC_RegMgr(string strDisplayName)
        {
            m_strDisplayName = strDisplayName;

            m_iRegMgr = new AVerRegManager();
        }

        /// <summary>
        /// Creates a new COM instance before checking the ID. An empty ID returns false, but the
        /// replacement instance stays in use.
        /// </summary>
        public bool CoCreateInstance(string strUnServiceID)
        {
            bool bRet = false;

            try
            {
                m_iRegMgr = new AVerRegManager();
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

        public bool SetADeviceRegStat(string strKeyName, int nValue)
        {
            bool bRet = false;
            try
            {
                if (m_iRegMgr != null)
                {
                    CAVerDebug.Log("[TestReg] SetADeviceRegStat DisplayName = {0} strKey = {1} value = {2}", m_strDisplayName, strKeyName, nValue);
                    // strKeyName is this method's own parameter, so if the COM call changes it by
                    // ref, the caller's string does not change.
                    m_iRegMgr.SetADeviceReg(ref m_strDisplayName, ref strKeyName, nValue);
                    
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

        public bool GetADeviceRegStat(string strKeyName, ref int nValue)
        {
            bool bRet = false;
            try
            {
                if (m_iRegMgr != null)
                {
                    CAVerDebug.Log("+ ");
                    // The key is copied to a local for the ref call. nValue is written only after
                    // the COM call returns normally, so on failure it keeps the value the caller
                    // passed in.
                    string strKey = strKeyName;
                    int value = 0;
                    CAVerDebug.Log("[TestReg] GetADeviceRegStat DisplayName = {0} strKey = {1}", m_strDisplayName, strKeyName);
                    m_iRegMgr.GetADeviceReg(ref m_strDisplayName, ref strKey, out value);
                    CAVerDebug.Log("[TestReg] GetADeviceRegStat DisplayName = {0} strKey = {1} value = {2}", m_strDisplayName, strKeyName, value);
                    nValue = value;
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

        public bool UnInitialize(ref string pbstrUnID)
        {
            bool bRet = false;
            try
            {
                if (m_iRegMgr != null)
                {
                    // The COM call takes no arguments, and pbstrUnID is not passed on.
                    m_iRegMgr.UnInitialize();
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
