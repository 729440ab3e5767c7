/*
 * Checks how users who join a desktop capture screen are handled. A user's capture area and window
 * rectangle become merge settings of the PIP device's sink graph. The shared screen capture keeps
 * running until the last user on its monitor leaves. Both tests remove their users in finally
 * blocks, because the controller and its user list are shared with the other tests of the
 * collection.
 */
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using Controllayer.CapDevice;
using Controllayer.DTV_LIB;
using Controllayer.REGISTRY.STRUCTURE;
using GraphManagerLib;
using Xunit;

namespace Controllayer.Tests
{
    // Desktop capture users over the DTVLib stand-in (monitors in stubs/native/DTVLib.ini: \\.\DISPLAY1 is 1920x1080).
    [Collection("Controllayer")]
    public class DesktopCaptureTests
    {
        private const string PIP = "DorteRo PIP Capture";
        private const string MONITOR = "\\\\.\\DISPLAY1";
        private readonly ControllayerFixture m_objFixture;

        public DesktopCaptureTests(ControllayerFixture objFixture)
        {
            m_objFixture = objFixture;
        }

        /// <summary>
        /// The ratios are fractions of the monitor. On the 1920x1080 monitor this user captures
        /// from (480, 540) with a size of 960x270, and the opacity becomes the merge transparency.
        /// </summary>
        private DtvVideoSetting User(uint unID)
        {
            return new DtvVideoSetting
            {
                unCurrentID = unID,
                strMonitorName = MONITOR,
                nFPS = 60,
                StartPointRatio = new Point(0.25, 0.5),
                WidthHeightRatio = new Point(0.5, 0.25),
                rMdiRect = new System.Drawing.Rectangle(10, 20, 300, 200),
                unOpacity = 30,
            };
        }

        [Fact]
        public void UserOnTheScreenIsMergedIntoThePIPPreview()
        {
            PREVIEW_PARAM objPreview = new PREVIEW_PARAM { strDisplayName = PIP, objUserProfile = new CREG_USER_PROFILE(false) };
            objPreview.objUserProfile.strResolution = "1920x1080";
            objPreview.objUserProfile.nFPS = 30;
            // The PIP preview must be running before the user joins, so that a sink graph exists
            // to merge into.
            Assert.True(m_objFixture.Ctrl.StartPIPPreview(objPreview));
            try
            {
                Assert.True(m_objFixture.Ctrl.DtvControll.UserJoinScreen(User(901)));

                CCapDevice objPIP;
                Assert.True(m_objFixture.Ctrl.GetPIPMainDevice(out objPIP));
                AV_VIDEO_STREAM objMerged = new AV_VIDEO_STREAM { dwStreamID = 901 };
                Stopwatch objWatch = Stopwatch.StartNew();
                // The merge info is filled in some time after the join, so this polls every 20 ms
                // for up to 5 s until a width is reported.
                while (!(objPIP.PipeSinkGraph.GetMergeVideoInfo(ref objMerged) && objMerged.dwWidth > 0) && objWatch.ElapsedMilliseconds < 5000)
                {
                    Thread.Sleep(20);
                    // The call takes the struct by ref and may overwrite the stream id, so the id
                    // is set again before each retry.
                    objMerged.dwStreamID = 901;
                }

                Assert.Equal(1, objMerged.bEnableMix);
                Assert.Equal(1920u, objMerged.dwWidth);
                Assert.Equal(1080u, objMerged.dwHeight);
                Assert.Equal(30u, objMerged.dwTransparency);
                // Clip rectangle as left, top, right, bottom: 480 + 960 = 1440 and 540 + 270 =
                // 810.
                Assert.Equal(new[] { 480, 540, 1440, 810 }, new[] { objMerged.rcClipRect.lleft, objMerged.rcClipRect.ltop, objMerged.rcClipRect.lright, objMerged.rcClipRect.lbottom });
                // Mix position is the window rectangle (10, 20, 300, 200) turned into edges: 10 +
                // 300 = 310 and 20 + 200 = 220.
                Assert.Equal(new[] { 10, 20, 310, 220 }, new[] { objMerged.rcMixPosition.lleft, objMerged.rcMixPosition.ltop, objMerged.rcMixPosition.lright, objMerged.rcMixPosition.lbottom });
            }
            finally
            {
                m_objFixture.Ctrl.DtvControll.UserLeaveScreen(901);
                // Returns the PIP device to blank for the next test.
                m_objFixture.Ctrl.StartPIPBlank(PIP);
            }
        }

        [Fact]
        public void LastUserLeavingStopsTheScreen()
        {
            DtvUserControll objUsers = m_objFixture.Ctrl.DtvControll;
            try
            {
                Assert.True(objUsers.UserJoinScreen(User(911)));
                Assert.True(objUsers.UserJoinScreen(User(912)));

                Assert.True(objUsers.UserLeaveScreen(911));
                // User 912 is still on the same monitor, so the screen keeps running.
                Assert.True(IsScreenStarted(objUsers));
                Assert.True(objUsers.UserLeaveScreen(912));
                Assert.False(IsScreenStarted(objUsers));
            }
            finally
            {
                // Leaving again only matters if an assertion failed midway. The results are
                // ignored.
                objUsers.UserLeaveScreen(911);
                objUsers.UserLeaveScreen(912);
            }
        }

        private static bool IsScreenStarted(DtvUserControll objUsers)
        {
            // Reads private fields by reflection, so renaming m_objScreenResource or DtvScreenList
            // breaks this helper.
            object objResource = typeof(DtvUserControll).GetField("m_objScreenResource", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objUsers);
            IList listScreen = (IList)typeof(DtvScreenResourceControll).GetField("DtvScreenList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objResource);
            foreach (DtvScreenNode objNode in listScreen)
            {
                if (objNode.strCurrentMonitorName == MONITOR)
                {
                    return objNode.m_bIsStart;
                }
            }
            // If no node exists for the monitor, the screen counts as not started.
            return false;
        }
    }
}
