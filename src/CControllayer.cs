/*
 * Asks the active capture device for the named display whether it supports VRR, which works only
 * for a single-graph device; the return value reports whether the query succeeded and bSupport
 * carries the answer.
 */
using System;
using System.Management;
using System.Web;
using Controllayer.CapDevice;
using Newtonsoft.Json.Linq;
using InfoTracker;


namespace Controllayer
{
    public sealed unsafe partial class CControllayer
    {
        #region Singleton
        #endregion


        public bool GetIsDeviceSupportVRR(string strDisplayName, ref bool bSupport)
        {
            bool bRet = false;

            try
            {
                CapDevice.CCapDevice objActiveDevice = null;

                bRet = GetActiveDevice(strDisplayName, out objActiveDevice, false);
                if (!bRet)
                {
                    return bRet;
                }

                CCapSingleGraphDevice objDevice = objActiveDevice as CCapSingleGraphDevice;
                // Any other device kind returns false, leaving bSupport as the caller passed it.
                if (objDevice == null)
                {
                    return false;
                }

                bRet = objDevice.GetIsDeviceSupportVRR(ref bSupport);
            }
            catch (System.Exception ex)
            {
                bRet = false;
                CAVerDebug.Log("Exception : {0}", ex.Message);
            }

            // The early returns skip this log, but it runs after an exception, when bSupport may
            // still hold the caller's value.
            CAVerDebug.Log("GetIsDeviceSupportVRR = {0}", bSupport);
            return bRet;
        }
    }
}
