/*
 * Keeps a per-ID registry of users attached to one shared DtvScreenResourceControll, and makes
 * every change under a single lock. UserJoinScreen creates the resource controller on first use
 * and releases any node already registered for the same ID. It then builds a fresh DtvUserNode
 * from the video setting, checks the PIP device state to decide whether merging is possible, and
 * hands the node to UserJoinIn. UserLeaveScreen undoes a join. Both methods log any exception and
 * return false instead of throwing.
 */
using InfoTracker;
using System;
using System.Collections.Generic;

namespace Controllayer.DTV_LIB
{
    public class DtvUserControll
    {
        /// <summary>
        /// Created by the first join and never cleared here, so a leave before any join returns
        /// false.
        /// </summary>
        private DtvScreenResourceControll m_objScreenResource = null;
        private Dictionary<uint, DtvUserNode> m_dicUser = new Dictionary<uint, DtvUserNode>();
        /// <summary>
        /// Guards both fields; each dictionary change and each call into the resource controller
        /// happens while it is held.
        /// </summary>
        private object m_objLock = new object();

        public bool UserJoinScreen(DtvVideoSetting DtvSetting)
        {
            CAVerDebug.Log("UserJoinScreen ID = {0}, Monitor = {1}", DtvSetting.unCurrentID, DtvSetting.strMonitorName);
            try
            {
                lock (m_objLock)
                {
                    if (m_objScreenResource == null)
                    {
                        m_objScreenResource = new DtvScreenResourceControll();
                    }

                    DtvUserNode objOldUser = null;
                    // Rejoining with a known ID releases the old node first, so the resource
                    // controller never holds two nodes for one ID.
                    if (m_dicUser.TryGetValue(DtvSetting.unCurrentID, out objOldUser))
                    {
                        m_dicUser.Remove(DtvSetting.unCurrentID);
                        m_objScreenResource.UserLeave(objOldUser);
                    }

                    DtvUserNode UserNode = new DtvUserNode(DtvSetting.unCurrentID);
                    UserNode.strFocusScreen = DtvSetting.strMonitorName ?? "";
                    UserNode.nMode = DtvSetting.nMode;
                    UserNode.StartPointRatio = DtvSetting.StartPointRatio;
                    UserNode.WidthHeightRatio = DtvSetting.WidthHeightRatio;
                    UserNode.ApplicationInfo = DtvSetting.ApplicationInfo;
                    UserNode.SetRect(DtvSetting.rMdiRect);
                    UserNode.SetVisibility(DtvSetting.unOpacity);
                    // Stored as an int flag: bIsHidden false gives Convert.ToInt32(true), which is
                    // 1; a hidden user gives 0.
                    UserNode.objInfo.bEnableMix = Convert.ToInt32(!DtvSetting.bIsHidden);

                    // as DtvScreenResourceControll.OnGraphIsReady: the PIP graph takes merged video unless it is blank or gone
                    DeviceState ePIPState = CControllayer.Singleton.GetPIPDeviceState();
                    bool bCanMerge = !(ePIPState == DeviceState.BLANK_STATE || ePIPState == DeviceState.NO_DEVICE);

                    m_objScreenResource.UserJoinIn(UserNode, bCanMerge);
                    // Registered only after UserJoinIn returns; if it throws, no entry remains for
                    // this ID.
                    m_dicUser[DtvSetting.unCurrentID] = UserNode;
                }
                return true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        public bool UserLeaveScreen(uint unCurrentID)
        {
            CAVerDebug.Log("UserLeaveScreen ID = {0}", unCurrentID);
            try
            {
                lock (m_objLock)
                {
                    DtvUserNode UserNode = null;
                    if (m_objScreenResource == null || !m_dicUser.TryGetValue(unCurrentID, out UserNode))
                    {
                        return false;
                    }

                    // Removed before UserLeave, so the ID is unregistered even if UserLeave throws
                    // and the method returns false.
                    m_dicUser.Remove(unCurrentID);
                    m_objScreenResource.UserLeave(UserNode);
                }
                return true;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }
    }
}
