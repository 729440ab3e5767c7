/*
 * Keeps one DtvScreenNode per monitor name and places users onto them. UserJoinIn looks up a
 * screen by the user's strFocusScreen, creating, initialising and starting it as needed, then
 * stores the user and replaces any entry with the same ID. UserLeave removes the user and stops
 * the screen once it has no users left. Position and transparency updates go to the stored user
 * with the same unCurrentID, and GRAPH_READY events for one fixed display identifier switch
 * m_bCanMerge on every screen. Changes to DtvScreenList run under browserLock; C# locks are
 * reentrant, so the private helpers can take it again while a public method holds it.
 */
using InfoTracker;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Controllayer.DTV_LIB
{
    public class DtvScreenResourceControll
    {
        /// <summary>
        /// Keyed by each node's strCurrentMonitorName, compared case-insensitively. CreateDtv
        /// refuses a second node with the same name.
        /// </summary>
        private List<DtvScreenNode> DtvScreenList = new List<DtvScreenNode>();
        private object browserLock = new object();
        /// <summary>
        /// Last value pushed to the screens. OnGraphIsReady compares against it so nodes change
        /// only on a real change, and UserJoinIn overwrites it with its argument.
        /// </summary>
        public bool m_bCanMerge = false;
        public DtvScreenResourceControll()
        {
            // The handler stays registered for the life of this object and is removed only by the
            // finalizer.
            CGraphEventManager.Singleton.RegEvent(CTRL_EVENT_ID.GRAPH_READY, OnGraphIsReady);
        }

        ~DtvScreenResourceControll()
        {
            CGraphEventManager.Singleton.UnRegEvent(CTRL_EVENT_ID.GRAPH_READY, OnGraphIsReady);
        }

        #region Main Function
        private void OnGraphIsReady(object sender, EventArgs e)
        {
            CAVerDebug.Log("+");
            // The casts assume e is a CtrlArgs whose CtrlCode is a STATE_PARAM; any other payload
            // throws InvalidCastException.
            CtrlArgs cAgs = (CtrlArgs)e;
            STATE_PARAM stateParam = (STATE_PARAM)cAgs.CtrlCode;
            string tempDisplayName = stateParam.strDisplayName;
            DeviceState tempState = stateParam.eNowState;
            DeviceState tempPreState = stateParam.ePreState;

            // Only events whose display name contains this fixed identifier change merging; others
            // are just logged.
            if (stateParam.strDisplayName.Contains("680D5FEE-EA3B-4D5C-A668-4180FCBB510A") == true)
            {
                //Check new mode and old mode
                bool bNewCanMergeValue = (tempState == DeviceState.BLANK_STATE || tempState == DeviceState.NO_DEVICE) ? false : true;
                // Merging is allowed in every state except BLANK_STATE and NO_DEVICE. For example,
                // a move from NO_DEVICE to any other state turns it on for all listed screens.
                if (m_bCanMerge != bNewCanMergeValue)
                {
                    m_bCanMerge = bNewCanMergeValue;
                    SetCanMergeValue(m_bCanMerge);
                }
            }
            CAVerDebug.Log("ePreDeviceState = {0}, eNowDeviceState = {1}", tempPreState, tempState);
            CAVerDebug.Log("-");
        }

        #region Function in Host to set Dtv window 
        public void SetCanMergeValue(bool bCanMerge = false)
        {
            try
            {
                // Null entries are skipped. Every other node gets the same flag, which its
                // VideoCallBackFunction reads on the next buffer.
                foreach (var node in DtvScreenList)
                {
                    if (node != null)
                    {
                        node.m_bCanMerge = bCanMerge;
                    }
                }             
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch
        }
        #endregion Function in Host to set Dtv window            

        /// <summary>
        /// Returns the first node whose name matches case-insensitively, or null when none matches
        /// or the scan throws.
        /// </summary>
        private DtvScreenNode GetScreenNode(string strScreenName)
        {
            try
            {
                foreach (var node in DtvScreenList)
                {
                    if (node.strCurrentMonitorName.Equals(strScreenName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return node;
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return null;
        }

        /// <summary>
        /// Returns null both when the name already exists and when Init fails, so callers look the
        /// name up first, as UserJoinIn does. Only an initialised node enters the list.
        /// </summary>
        private DtvScreenNode CreateDtv(string strScreenName)
        {
            try
            {
                lock (browserLock)
                {
                    if (GetScreenNode(strScreenName) != null)
                    {
                        return null;
                    }

                    DtvScreenNode newScreenNode = new DtvScreenNode(strScreenName);

                    if (newScreenNode.Init() == true)
                    {
                        DtvScreenList.Add(newScreenNode);
                        return newScreenNode;
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return null;
        } //CreateDtv

        /// <summary>
        /// Holds the lock around the node's Start. A null node gives false without any call.
        /// </summary>
        private bool StartDtv(DtvScreenNode ScreenNode)
        {
            try
            {
                lock (browserLock)
                {
                    if (ScreenNode == null) return false;
                    return ScreenNode.Start();
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        private bool StopDtv(DtvScreenNode ScreenNode)
        {
            try
            {
                lock (browserLock)
                {
                    if (ScreenNode == null) return false;
                    return ScreenNode.Stop();
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        /// <summary>
        /// The node leaves the list even when DiposeObject reports failure; the return value
        /// reports only the disposal.
        /// </summary>
        private bool RemoveDtv(DtvScreenNode ScreenNode)
        {
            try
            {
                lock (browserLock)
                {
                    if (ScreenNode == null) return false;
                    bool res = ScreenNode.DiposeObject();
                    DtvScreenList.Remove(ScreenNode);
                    return res;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        public bool UserJoinIn(DtvUserNode UserNode, bool bCanMergeInitValue = false)
        {
            try
            {
                // Set before taking the lock, replacing whatever OnGraphIsReady stored. The value
                // is then copied to the chosen screen only, not to the others.
                m_bCanMerge = bCanMergeInitValue;
                lock (browserLock)
                {
                    DtvScreenNode ScreenNode = GetScreenNode(UserNode.strFocusScreen);
                    if (ScreenNode == null)
                    {
                        // A missing screen is created and initialised here. If that fails, the
                        // user is not added.
                        if ((ScreenNode = CreateDtv(UserNode.strFocusScreen)) == null) return false;
                    }

                    // A screen that is not running is started, and the user is added whatever
                    // Start returns. Because m_bIsStart stays false after a failed start, the next
                    // join retries it.
                    if ((ScreenNode != null) && (!ScreenNode.m_bIsStart))
                    {
                        StartDtv(ScreenNode);
                    }

                    int id_index = -1;
                    // An earlier entry with the same unCurrentID is removed before the new one is
                    // added, so rejoining replaces the stored node object.
                    if ((id_index = ScreenNode.UserList.FindIndex(x => x.unCurrentID == UserNode.unCurrentID)) >= 0)
                    {
                        ScreenNode.SafeRemoveUser(id_index);
                    }

                    ScreenNode.m_bCanMerge = m_bCanMerge;
                    ScreenNode.UserList.Add(UserNode);
                    return true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        public bool UpdateUserPosition(DtvUserNode UserNode)
        {
            try
            {
                lock (browserLock)
                {
                    DtvScreenNode ScreenNode = GetScreenNode(UserNode.strFocusScreen);
                    if (ScreenNode == null)
                    {
                        return false;
                    }

                    int id_index = -1;
                    if ((id_index = ScreenNode.UserList.FindIndex(x => x.unCurrentID == UserNode.unCurrentID)) >= 0)
                    {
                        // The stored node, which may be a different object from the argument,
                        // takes the argument's rcMixPosition. The method returns true even when no
                        // user with that ID is on the screen.
                        ScreenNode.UserList[id_index].SetRect(UserNode.objInfo.rcMixPosition);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        public bool UpdateUserVisibility(DtvUserNode UserNode)
        {
            try
            {
                lock (browserLock)
                {
                    DtvScreenNode ScreenNode = GetScreenNode(UserNode.strFocusScreen);
                    if (ScreenNode == null)
                    {
                        return false;
                    }

                    int id_index = -1;
                    if ((id_index = ScreenNode.UserList.FindIndex(x => x.unCurrentID == UserNode.unCurrentID)) >= 0)
                    {
                        // Same lookup as UpdateUserPosition, applying dwTransparency instead. A
                        // missing user still returns true.
                        ScreenNode.UserList[id_index].SetVisibility((uint)UserNode.objInfo.dwTransparency);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        public bool UserLeave(DtvUserNode UserNode)
        {
            try
            {
                lock (browserLock)
                {
                    // UserNode.Remove runs before any lookup, so it happens even when the screen
                    // is not found and false is returned.
                    UserNode.Remove();

                    DtvScreenNode ScreenNode = GetScreenNode(UserNode.strFocusScreen);
                    if (ScreenNode == null)
                    {
                        return false;
                    }

                    int id_index = -1;
                    if ((id_index = ScreenNode.UserList.FindIndex(x => x.unCurrentID == UserNode.unCurrentID)) >= 0)
                    {
                        ScreenNode.SafeRemoveUser(id_index);
                        // The last user leaving stops capture but keeps the node in DtvScreenList.
                        // A later UserJoinIn finds it there and restarts it through the m_bIsStart
                        // check.
                        if (ScreenNode.UserList.Count == 0)
                        {
                            StopDtv(ScreenNode);
                        }
                        // Runs only when the user was found on the screen.
                        GarbageCollect(UserNode);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error occur: " + ex.Message);
            } // catch

            return false;
        }

        /// <summary>
        /// GC.Collect(gen) collects generations 0 through the one obj is currently in; any
        /// exception is swallowed.
        /// </summary>
        public void GarbageCollect(object obj)
        {
            try
            {
                int gen = GC.GetGeneration(obj);
                GC.Collect(gen);
            }
            catch (Exception)
            {


            } // catch
        }
        #endregion Main Function
    }
}
