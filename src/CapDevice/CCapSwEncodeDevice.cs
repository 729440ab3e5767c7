/*
 * Implements a capture device for software-encode pipelines on top of CCapDevice, using its shared
 * device info, source and sink controllers, pipe ID and error-code fields. The constructor only
 * stores the device info. Frame-drop queries always report no drop and return false. Capture
 * property pages go straight to the sink's filter page, while every other page type closes the
 * source graph, shows the sink's output page, then recreates and runs the source graph as a
 * software pipe source on the stored pipe ID.
 */
using AverSystemInformation;
using GraphManagerLib;
using InfoTracker;
using System;
using Controllayer.GraphManagerParam;

namespace Controllayer.CapDevice
{
    #region SwEncode device
    internal class CCapSwEncodeDevice : CCapDevice
    {
        #region Public Methods
        public override String ClassName()
        {
            return "CCapSwEncodeDevice";
        }

        public CCapSwEncodeDevice(AVER_DEVICE_INFO info)
        {
            CAVerDebug.Log("+", new object[] { });
            m_objDeviceInfo = info;
            CAVerDebug.Log("-", new object[] { });
        }

        /// <summary>
        /// Sw Encode device not support get the frame drop from driver state.
        /// </summary>
        /// <param name="nMaxGraphID"></param>
        /// <param name="bIsDrop"></param>
        /// <returns></returns>
        public override bool CheckMultiStreamFrameState(int nMaxGraphID, out bool bIsDrop)
        {
            // Never set to true, so callers always receive false along with bIsDrop false.
            bool bRet = false;

            CAVerDebug.Log("+ DeviceAction={0}", new object[] { });

            bIsDrop = false;

            CAVerDebug.Log("-", new object[] { });

            return bRet;
        }

        public override bool OpenPropertyPage(AVER_PROPERTY_PAGE_TYPE ePageType, IntPtr pHandle)
        {
            bool bRet = false;

            // Without a sink controller the method returns false for every page type.
            if (null != m_objSinkCtrl)
            {
                if (AVER_PROPERTY_PAGE_TYPE.PROPERTY_CAPTURE == ePageType)
                {
                    bRet = m_objSinkCtrl.OpenWebcamFilterProp(pHandle);
                }
                else
                {
                    bRet = OpenWebcamOutputProp(pHandle);
                }
            }
            return bRet;
        }
        #endregion

        #region Private Methods
        private bool OpenWebcamOutputProp(IntPtr pWndHandle)
        {
            bool bRet = false;
            if (null != m_objSrcCtrl)
            {
                // Close current source graph.
                bRet = m_objSrcCtrl.CloseGraph();
                // On close failure the method returns before the output page is shown.
                if (!bRet)
                {
                    CAVerDebug.Log("Close Source Graph Failed!", new object[] { });
                    return bRet;
                }

                // The page result is held back and returned only if the source graph is rebuilt
                // and run.
                bool bPropRet = m_objSinkCtrl.OpenWebcamOutputProp(pWndHandle);
                SOURCE_PARAM stSrcParam = new SOURCE_PARAM();
                stSrcParam.nPipeId = m_unPipeID;
                long lError = 0;
                bRet = m_objSrcCtrl.CreateGraph(AVGraphMode.GRAPH_SW_PIPE_SOURCE, stSrcParam, ref lError);
                if (!bRet)
                {
                    // The driver error is recorded for callers, and the source graph stays closed.
                    lOccupiedErrorCode = lError;
                    CAVerDebug.Log("Create Source Graph Failed!", new object[] { });
                    return bRet;
                }
                bRet = m_objSrcCtrl.RunGraph(ref lError);
                if (!bRet)
                {
                    lOccupiedErrorCode = lError;
                    CAVerDebug.Log("Run Source Graph Failed!", new object[] { });
                    return bRet;
                }
                // Reached only after close, create and run all succeed.
                bRet = bPropRet;
            }

            return bRet;
        }
        #endregion
    }
    #endregion
}
