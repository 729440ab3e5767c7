/*
 * Keeps a list of DtvNode objects and forwards host commands to the node whose unCurrentID
 * matches. CreateDtv builds and initialises a node, copies the caller's frame rate, pixel format,
 * monitor name and rectangle onto it, and stores it. Start, Stop, Remove, UpdateScreenInfoDtv and
 * UpdatePosition find the node by ID and call into it. Every method holds browserLock, and the
 * lookups return false when the ID is unknown or an exception is thrown.
 */
using DTVLIB;
using GraphManagerLib;
using InfoTracker;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Controllayer.DTV_LIB.TEST
{
    public class DtvResourceController
    {
        #region DTV NODE FUNCTION


        public DtvResourceController()
        {
        }

        #region Objects

        /// <summary>
        /// Searched linearly in order, so the first node with a given ID wins. CreateDtv does not
        /// check for an existing ID.
        /// </summary>
        private List<DtvNode> DtvList = new List<DtvNode>();
        private object browserLock = new object();
        #endregion Objects

        #region Function in Host to set Dtv window 
        public bool CreateDtv(DtvVideoSetting DtvSetting)
        {
            try
            {
                lock (browserLock)
                {
                    DtvNode dNode = new DtvNode(DtvSetting.unCurrentID);
                    // A node whose Init fails is not stored, and false is returned.
                    if (dNode.Init())
                    {

                        // Frame rate is stored times 100: nFPS 30 gives 3000.
                        dNode.VideoOutputSetting.nFramerate = DtvSetting.nFPS * 100;
                        dNode.VideoOutputSetting.nPixelFormat = (int)DtvSetting.ePixelFormat;
                        dNode.VideoOutputSetting.nVersion = 1;

                        dNode.strCurrentMonitorName = DtvSetting.strMonitorName;
                        dNode.Rect = DtvSetting.rRect;

                        // The node is stored but not started; capture begins only when Start is
                        // called with this ID.
                        DtvList.Add(dNode);

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        public bool Start(uint unCurrentID)
        {
            try
            {
                lock (browserLock)
                {
                    int nId = -1;
                    for (int i = 0; i < DtvList.Count; i++)
                    {
                        if (DtvList[i].unCurrentID == unCurrentID)
                        {
                            nId = i;
                            break;
                        }
                    }

                    if (nId >= 0)
                    {
                        // Returns true once the ID is found; DtvNode.Start's own result is not
                        // passed on.
                        DtvList[nId].Start();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        public bool Stop(uint unCurrentID)
        {
            try
            {
                lock (browserLock)
                {
                    int nId = -1;
                    for (int i = 0; i < DtvList.Count; i++)
                    {
                        if (DtvList[i].unCurrentID == unCurrentID)
                        {
                            nId = i;
                            break;
                        }
                    }

                    if (nId >= 0)
                    {
                        // Returns true once the ID is found; DtvNode.Stop's own result is not
                        // passed on.
                        DtvList[nId].Stop();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        public bool Remove(uint unCurrentID)
        {
            try
            {
                lock (browserLock)
                {
                    int nId = -1;
                    for (int i = 0; i < DtvList.Count; i++)
                    {
                        if (DtvList[i].unCurrentID == unCurrentID)
                        {
                            nId = i;
                            break;
                        }
                    }

                    if (nId >= 0)
                    {
                        // DtvNode.Remove hands its shutdown to a background thread, so the node
                        // leaves the list before DtvLib has necessarily stopped.
                        DtvList[nId].Remove();
                        DtvList.RemoveAt(nId);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        public bool UpdateScreenInfoDtv(DtvVideoSetting DtvSetting)
        {
            try
            {
                lock (browserLock)
                {
                    foreach (var dNode in DtvList)
                    {
                        if (dNode.unCurrentID == DtvSetting.unCurrentID)
                        {
                            // Stop, change settings, then Start. The new monitor and output
                            // settings reach DtvLib only through SetMonitorByName in Start, and
                            // the rectangle is left as it was. A failed stop or start returns
                            // false with the node still listed.
                            bool res = dNode.Stop();
                            if (!res) return false;

                            dNode.VideoOutputSetting.nFramerate = DtvSetting.nFPS * 100;
                            dNode.VideoOutputSetting.nPixelFormat = (int)DtvSetting.ePixelFormat;
                            dNode.VideoOutputSetting.nVersion = 1;

                            dNode.strCurrentMonitorName = DtvSetting.strMonitorName;

                            res = dNode.Start();
                            if (!res) return false;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        public bool UpdatePosition(uint unCurrentID, Rectangle NewRect)
        {
            try
            {
                lock (browserLock)
                {
                    int nId = -1;
                    for (int i = 0; i < DtvList.Count; i++)
                    {
                        if (DtvList[i].unCurrentID == unCurrentID)
                        {
                            nId = i;
                            break;
                        }
                    }

                    if (nId >= 0)
                    {
                        // Only objInfo's mix position changes. Capture keeps running, and the next
                        // buffer is merged at NewRect.
                        DtvList[nId].SetRect(NewRect);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }
        #endregion Function in Host to set Dtv window
        #endregion DTV NODE FUNCTION
    }
}
