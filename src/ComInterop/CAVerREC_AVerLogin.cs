/*
 * Wraps a COM login object from RECentralServiceLib behind methods that report success as a bool.
 * CoCreateInstance has to succeed first, because each other method returns false without calling
 * anything while the interface field is still null. Any exception from a COM call is caught and
 * logged through CAVerDebug and comes back as false, so callers learn only whether a call worked,
 * never why. Login and FinishCreatingCommunication both return a string ID and a port through ref
 * parameters.
 */
using System;
using InfoTracker;
using RECentralServiceLib;

namespace Controllayer.ComInterop
{
    public sealed class CAVerREC_AVerLogin
    {
        protected IAVerLogin m_iAVerLogin = null;
        protected bool m_bIsCreateInstance = false;

        /// <summary>
        /// Creates the COM object only while the field is null, so a second call returns false even
        /// though an instance exists; false can mean either "creation failed" or "already created".
        /// </summary>
        public bool CoCreateInstance()
        {
            bool bRet = false;

            if (m_iAVerLogin == null)
            {
                try
                {
                    m_iAVerLogin = new AVerLogin();
                    m_bIsCreateInstance = true;

                    bRet = true;
                }
                catch (Exception e)
                {
                    CAVerDebug.Log("+:{0}", e);
                }
            }

            return bRet;
        }

        public bool EnableUvcPooling(bool bEnable)
        {
            bool bRet = false;

            if (m_iAVerLogin == null)
                return bRet;

            try
            {
                if (m_iAVerLogin != null)
                {        
                    // The bool is sent as an int through Convert.ToInt32, so true becomes 1 and
                    // false becomes 0.
                    m_iAVerLogin.EnableUvcPooling(Convert.ToInt32(bEnable));
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:{0}", e);
            }
            
            return bRet;
        }

        public bool FinishCreatingCommunication(ref string strUnID, ref int nPort)
        {
            bool bRet = false;
            if (m_iAVerLogin == null)
                return bRet;

            try
            {
                if (m_iAVerLogin != null)
                {        
                    m_iAVerLogin.FinishCreatingCommunication(ref strUnID, ref nPort);
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:{0}", e);
            }
            
            return bRet;
        }

        /// <summary>
        /// strID and strKey go in by reference, while strUnID and nPort are out parameters of the
        /// COM call, so their incoming values are ignored; trust them only when the method returns
        /// true.
        /// </summary>
        public bool Login(ref string strID, ref string strKey, ref string strUnID, ref int nPort)
        {
            bool bRet = false;
            if(m_iAVerLogin == null)
                return bRet;

            try
            {
                if (m_iAVerLogin != null)
                {
                   
                    m_iAVerLogin.Login(ref strID, ref strKey, out strUnID, out nPort);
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
