/*
 * Holds the mixing state for one video stream. An AV_VIDEO_STREAM descriptor carries the node's
 * ID, and beside it sit the last-applied copies of size, mix rectangle, enable flag and
 * transparency. SetRect and SetVisibility write only into objInfo. CheckIsNeedUpdate then compares
 * objInfo with the last-applied copies and, on any difference, copies the new values over, so it
 * returns true once per change. Remove turns mixing off and hands the descriptor to the
 * CControllayer singleton on a background thread.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading;
using System.Windows;
using GraphManagerLib;
using InfoTracker;

namespace Controllayer.DTV_LIB
{
    public class DtvUserNode
    {
        //information for UI
        public int nForceToMergeVideoInfoTime;
        /// <summary>
        /// Seeded from objInfo in the constructor so an unchanged enable flag does not count as a
        /// change in CheckIsNeedUpdate.
        /// </summary>
        public int nLastEnableMixSetting;  //information for merge thread: enable mix or not
        public uint dLastTransparencySetting; //information for merge thread: transparency
        public int nMode;
		public String strFocusScreen = "";      //Focus Screen
        public AV_VIDEO_STREAM objInfo = new AV_VIDEO_STREAM();
        private Bitmap m_bmp = null;
        /// <summary>
        /// The node owns the bitmap: assigning a new value, including null, disposes the bitmap
        /// held before.
        /// </summary>
        public Bitmap bmp
        {
            set
            {
                if (m_bmp != null)
                {
                    m_bmp.Dispose();
                }
                m_bmp = value;
            }
            get
            {
                return m_bmp;
            }
        }

        public IntPtr PrehBitmap = IntPtr.Zero;

        private bool m_bAllowShowInAppMode = true;
        /// <summary>
        /// Setting false arms a countdown of 10. Setting the value it already holds does nothing,
        /// so repeated false assignments do not re-arm it.
        /// </summary>
        public bool bAllowShowInAppMode 
        {
            set
            {
                if (m_bAllowShowInAppMode == value)
                {
                    return;
                }
                else
                {
                    m_bAllowShowInAppMode = value;
                    if (m_bAllowShowInAppMode == false)
                    {
                        this.AllowShowInAppModeCounter = 10;
                    }
                }

            }
            // This getter has side effects, as each read while the flag is true decrements the
            // counter.
            get
            {
                if (this.AllowShowInAppModeCounter < 0)
                {
                    this.AllowShowInAppModeCounter = 0;
                }

                // While the flag is false the counter is left alone, so the full countdown is
                // still pending when it turns true again.
                if (!m_bAllowShowInAppMode)
                {
                    return false;
                }
                else
                {
                    // Example: after false then true, the counter is 10. Reads see 10 down to 1
                    // and return false ten times. The 11th read sees 0, returns true and leaves
                    // -1, which the clamp above resets to 0 on the next read.
                    if (this.AllowShowInAppModeCounter-- <= 0)
                    {
                        return m_bAllowShowInAppMode;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
        public bool m_bIsFirstMergeVideo = true;
        private int AllowShowInAppModeCounter = 0;
        public uint unLastWidth;
        public uint unLastHeight;
        public int nLastXWidthPoint;
        public int nLastHeightPoint;
        public AV_RECT rctLastMixPosition = new AV_RECT();
        private uint m_unCurrentID;
        public System.Windows.Point StartPointRatio = new System.Windows.Point(0, 0);
        public System.Windows.Point WidthHeightRatio = new System.Windows.Point(0, 0);
        public int nStartCount = 0;
        public ApplicationInfo ApplicationInfo = new ApplicationInfo();
        public uint unCurrentID
        {
            get
            {
                return m_unCurrentID;
            }
        }

        /// <summary>
        /// Written here and in SetVisibility with the same value as objInfo.dwTransparency.
        /// </summary>
        public uint deOrginalTransparency = 0;



        /// <summary>
        /// Mixing starts enabled (Convert.ToInt32(true) is 1) with transparency 0 and pixel format
        /// 2. The last-width, height and rectangle copies stay 0, so the first CheckIsNeedUpdate
        /// returns true once a nonzero size or position has been set.
        /// </summary>
        public DtvUserNode(uint _unCurrentID)
        {
            m_unCurrentID = _unCurrentID;

            objInfo.dwStreamID = m_unCurrentID;
            objInfo.dwTransparency = 0x00;
            objInfo.bEnableMix = Convert.ToInt32(true);
            nLastEnableMixSetting = objInfo.bEnableMix;
            dLastTransparencySetting = objInfo.dwTransparency;
            deOrginalTransparency = objInfo.dwTransparency;
            objInfo.dwPixelFormat = 2;
            objInfo.nColorSpace = AVColorSpace.DEFAULT;
        }

        /// <summary>
        /// Acts as compare-and-commit: a true result already records the current values as applied,
        /// so a second call without new changes returns false.
        /// </summary>
        public bool CheckIsNeedUpdate()
        {
            CAVerDebug.Log("RECT Current {0},  {1},  {2},  {3}  ", objInfo.rcMixPosition.lleft
                                                                 , objInfo.rcMixPosition.ltop
                                                                 , objInfo.rcMixPosition.lright
                                                                 , objInfo.rcMixPosition.lbottom);
            CAVerDebug.Log("RECT Last    {0},  {1},  {2},  {3}  ", rctLastMixPosition.lleft
                                                                 , rctLastMixPosition.ltop
                                                                 , rctLastMixPosition.lright
                                                                 , rctLastMixPosition.lbottom);


            // Any one differing field is enough, and then all eight are copied together, so the
            // last-applied copies always describe one consistent state.
            if (this.unLastWidth != objInfo.dwWidth ||
                this.unLastHeight != objInfo.dwHeight ||
                this.rctLastMixPosition.lleft != objInfo.rcMixPosition.lleft ||
                this.rctLastMixPosition.ltop != objInfo.rcMixPosition.ltop ||
                this.rctLastMixPosition.lright != objInfo.rcMixPosition.lright ||
                this.rctLastMixPosition.lbottom != objInfo.rcMixPosition.lbottom ||
                this.nLastEnableMixSetting != objInfo.bEnableMix ||
                this.dLastTransparencySetting != objInfo.dwTransparency)
            {
                this.unLastWidth = objInfo.dwWidth;
                this.unLastHeight = objInfo.dwHeight;
                this.rctLastMixPosition.lleft = objInfo.rcMixPosition.lleft;
                this.rctLastMixPosition.ltop = objInfo.rcMixPosition.ltop;
                this.rctLastMixPosition.lright = objInfo.rcMixPosition.lright;
                this.rctLastMixPosition.lbottom = objInfo.rcMixPosition.lbottom;
                this.nLastEnableMixSetting = objInfo.bEnableMix;
                this.dLastTransparencySetting = objInfo.dwTransparency;
                CAVerDebug.Log("Need ");
                return true;
            }
            else
            {
                CAVerDebug.Log("No need");
            }
            return false;
        }

        /// <summary>
        /// A ratio of (0,0), the unset default, counts as full screen, as does (1,1).
        /// </summary>
        public bool bIsFullScreen
        {
            get
            {
                return (WidthHeightRatio.X == 0 && WidthHeightRatio.Y == 0) ||
                       (WidthHeightRatio.X == 1 && WidthHeightRatio.Y == 1);
            }
        }

        /// <summary>
        /// System.Drawing.Rectangle gives Right and Bottom as exclusive edges. For example,
        /// Rectangle(10, 20, 100, 50) stores left 10, top 20, right 110 and bottom 70.
        /// </summary>
        public bool SetRect(System.Drawing.Rectangle Rect)
        {
            bool bRes = false;
            try
            {
                objInfo.rcMixPosition.lleft = Rect.Left;
                objInfo.rcMixPosition.ltop = Rect.Top;
                objInfo.rcMixPosition.lright = Rect.Right;
                objInfo.rcMixPosition.lbottom = Rect.Bottom;
                bRes = true;
            }
            catch (Exception e)
            {
                InfoTracker.CAVerDebug.Log("Error occur: " + e.Message);
            }
            return bRes;
        }

        /// <summary>
        /// Copies the four edges as they are. Only objInfo changes, so the next CheckIsNeedUpdate
        /// sees the difference.
        /// </summary>
        public bool SetRect(GraphManagerLib.AV_RECT Rect)
        {
            bool bRes = false;
            try
            {
                objInfo.rcMixPosition.lleft = Rect.lleft;
                objInfo.rcMixPosition.ltop = Rect.ltop;
                objInfo.rcMixPosition.lright = Rect.lright;
                objInfo.rcMixPosition.lbottom = Rect.lbottom;
                bRes = true;
            }
            catch (Exception e)
            {
                InfoTracker.CAVerDebug.Log("Error occur: " + e.Message);
            }
            return bRes;
        }

        /// <summary>
        /// Also resets the pixel format to 2, the value set by the constructor.
        /// </summary>
        public bool SetVisibility(uint dwTransparency)
        {
            bool bRes = false;
            try
            {
                objInfo.dwTransparency = dwTransparency;
                this.deOrginalTransparency = dwTransparency;
                objInfo.dwPixelFormat = 2;
                bRes = true;
            }
            catch (Exception e)
            {
                InfoTracker.CAVerDebug.Log("Error occur: " + e.Message);
            }
            return bRes;
        }

        public bool Remove()
        {
            // bRes starts true, so the method returns true even when the catch branch runs.
            bool bRes = true;
            try
            {
                // Cleared before the thread starts, so both merge calls receive a descriptor with
                // mixing disabled.
                objInfo.bEnableMix = Convert.ToInt32(false);
                // The lambda captures objInfo, so the merge calls read its state when the thread
                // runs, after Remove has already returned.
                ParameterizedThreadStart p = new ParameterizedThreadStart((o) =>
                {
                    CControllayer.Singleton.MergePIPWebDevice(objInfo, false);
                    CControllayer.Singleton.MergePIPWeb_Dtv(objInfo, IntPtr.Zero, false);
                });

                // A background thread does not keep the process alive if it is still running at
                // shutdown.
                new System.Threading.Thread(p)
                {
                    IsBackground = true,
                }.Start();
            }
            catch (Exception e)
            {
                InfoTracker.CAVerDebug.Log("Error occur: " + e.Message);
            }
            return bRes;
        }
    }
    
}
