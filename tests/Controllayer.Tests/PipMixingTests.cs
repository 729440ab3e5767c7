/*
 * Checks picture-in-picture mixing as the controller drives it. A main PIP device and slave
 * devices start previewing, and a slave list is handed to the controller. What the controller
 * merged is then read back from the main device's sink graph, keyed by stream ID. Helpers build
 * preview parameters and slave entries, measure text through a LOGFONT placed in unmanaged memory,
 * and read stream priorities. Each test ends in Reset, because the fixture's controller and its
 * devices are shared by the whole collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Controllayer.CapDevice;
using Controllayer.REGISTRY.STRUCTURE;
using GraphManagerLib;
using GraphServer;
using InfoTracker;
using Xunit;

namespace Controllayer.Tests
{
    // PIP mixing as the application drives it: the PIP device previews, slave devices / images are merged into
    // its sink graph from a PIP_SLAVE_INFO; what the library handed on is read back from the sink graph stand-in.
    [Collection("Controllayer")]
    public class PipMixingTests
    {
        /// <summary>
        /// Same device names as in LedTests, here written as verbatim strings.
        /// </summary>
        private const string UVC = @"@device:pnp:\\?\usb#vid_0000&pid_0001&mi_00#standin01#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global";
        private const string HDMI = @"@device:pnp:\\?\pci#ven_0000&dev_0002#standin02#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global";
        /// <summary>
        /// Display name of the main PIP device into whose sink graph the slaves are merged.
        /// </summary>
        private const string PIP = "DorteRo PIP Capture";

        private readonly CControllayer m_objCtrl;
        private readonly string m_strSaveFolder;

        public PipMixingTests(ControllayerFixture objFixture)
        {
            m_objCtrl = objFixture.Ctrl;
            // xUnit builds a new instance for each test, so the folder is created and the per-user
            // registry save-folder value is set before every test.
            m_strSaveFolder = Path.Combine(objFixture.TempFolder, "controllayer-pip-jobs");
            Directory.CreateDirectory(m_strSaveFolder);
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\DorteRo\RECentral 3").SetValue("SaveFolder", m_strSaveFolder);
        }

        #region Job

        [Fact]
        public void SlaveDeviceIsMergedAtItsRectWithTheClippedSourceSize()
        {
            try
            {
                // The main device previews with bIsPIPMode false and the slave with true; both
                // must be previewing before the merge.
                Assert.True(m_objCtrl.StartPIPPreview(Preview(PIP, "1920x1080", false)));
                Assert.True(m_objCtrl.StartPIPPreview(Preview(UVC, "1280x720", true)));
                PIP_SLAVE_INFO objInfo = Slave(UVC, 7, 100, 50, 740, 410);
                // Clips 40 pixels off left and right and 20 off top and bottom.
                objInfo.stImmediateVideoMirrorStatus = new PIP_VIDEO_MIRROR_STATUS { nClipLeft = 40, nClipRight = 40, nClipTop = 20, nClipBottom = 20 };
                m_objCtrl.SetPIPMergeList(new List<PIP_SLAVE_INFO> { objInfo });

                Assert.True(m_objCtrl.MergePIPDevice(objInfo, true));

                // before Windows 10 (GetWindowsVersion() here) the clip is cut off the 1280x720 the slave graph runs at
                AV_VIDEO_STREAM objMerged = Merged(7);
                Assert.Equal(1, objMerged.bEnableMix);
                Assert.Equal(new[] { 100, 50, 740, 410 }, Rect(objMerged.rcMixPosition));
                // 1280 - 40 - 40 = 1200 and 720 - 20 - 20 = 680.
                Assert.Equal(new uint[] { 1200, 680 }, new[] { objMerged.dwWidth, objMerged.dwHeight });
                // Rect returns left, top, right, bottom, so the clip reads back as 40, 20, 40, 20.
                Assert.Equal(new[] { 40, 20, 40, 20 }, Rect(objMerged.rcClipRect));
                // The only entry in a one-item merge list gets priority 1, the lowest step of the
                // scheme shown in FirstItemOfTheMergeListIsOnTop.
                Assert.Equal(1u, Priority(7));
            }
            finally
            {
                Reset();
            }
        }

        [Fact]
        public void TwoSlavesMergeEachTheirOwnAudio()
        {
            try
            {
                Assert.True(m_objCtrl.StartPIPPreview(Preview(PIP, "1920x1080", false)));
                Assert.True(m_objCtrl.StartPIPPreview(Preview(UVC, "1280x720", true)));
                Assert.True(m_objCtrl.StartPIPPreview(Preview(HDMI, "1280x720", true)));
                CCapDevice objPIP, objUvc, objHdmi;
                Assert.True(m_objCtrl.GetPIPMainDevice(out objPIP));
                Assert.True(m_objCtrl.GetActiveDevice(UVC, out objUvc));
                Assert.True(m_objCtrl.GetActiveDevice(HDMI, out objHdmi));
                AV_AUDIO_DATA objUvcAudio = new AV_AUDIO_DATA(), objHdmiAudio = new AV_AUDIO_DATA();
                // The && stops at the first failure, so the HDMI audio info is only fetched if the
                // UVC one succeeded.
                Assert.True(objUvc.GetMergeAudioInfo(ref objUvcAudio) && objHdmi.GetMergeAudioInfo(ref objHdmiAudio));

                // The sockets must differ, or removing one device's audio could not be told apart
                // from removing the other's.
                Assert.NotEqual(objUvcAudio.guidSocket, objHdmiAudio.guidSocket);
                Assert.True(objPIP.MergeAudioSample(new AV_AUDIO_STREAM { guidSocket = objUvcAudio.guidSocket }));
                Assert.True(objPIP.MergeAudioSample(new AV_AUDIO_STREAM { guidSocket = objHdmiAudio.guidSocket }));

                Assert.True(m_objCtrl.RemovePipMergeAudioInfo(UVC));
                // Once UVC's merge audio info is removed, a sample under its socket is refused
                // while HDMI's socket still merges.
                Assert.False(objPIP.MergeAudioSample(new AV_AUDIO_STREAM { guidSocket = objUvcAudio.guidSocket }));
                Assert.True(objPIP.MergeAudioSample(new AV_AUDIO_STREAM { guidSocket = objHdmiAudio.guidSocket }));
            }
            finally
            {
                // Reset blanks only UVC and PIP, so the HDMI slave started here is blanked
                // separately.
                m_objCtrl.StartPIPBlank(HDMI);
                Reset();
            }
        }

        [Fact]
        public void MarqueeTextIsMeasuredInItsFont()
        {
            try
            {
                Assert.True(m_objCtrl.StartPIPPreview(Preview(PIP, "1920x1080", false)));

                // A negative lfHeight gives the character height, so -52 asks for a font twice the
                // size of -26.
                uint[] arrShort = TextSize(-26, "Live"), arrLong = TextSize(-26, "Live from the stage"), arrLarge = TextSize(-52, "Live");

                // Longer text in the same font must be wider but not taller.
                Assert.True(arrShort[0] > 0 && arrLong[0] > arrShort[0] && arrLong[1] == arrShort[1]);
                // Doubling the font size must grow the measured width and height together.
                Assert.True(arrLarge[0] > arrShort[0] && arrLarge[1] > arrShort[1]);
            }
            finally
            {
                Reset();
            }
        }

        #endregion

        #region Rules

        [Fact]
        public void FirstItemOfTheMergeListIsOnTop()
        {
            try
            {
                Assert.True(m_objCtrl.StartPIPPreview(Preview(PIP, "1920x1080", false)));

                // The names are not real devices; only the list order decides the priorities.
                m_objCtrl.UpdatePIPMergeList(new List<PIP_SLAVE_INFO> { Slave("a", 21, 0, 0, 10, 10), Slave("b", 22, 0, 0, 10, 10), Slave("c", 23, 0, 0, 10, 10) });

                // Priorities fall by 100 along the list: the first of three gets 201, then 101,
                // then 1.
                Assert.Equal(new uint[] { 201, 101, 1 }, new[] { Priority(21), Priority(22), Priority(23) });
            }
            finally
            {
                Reset();
            }
        }

        [Fact]
        public void SlaveThatStopsPreviewingLeavesTheMix()
        {
            try
            {
                Assert.True(m_objCtrl.StartPIPPreview(Preview(PIP, "1920x1080", false)));
                Assert.True(m_objCtrl.StartPIPPreview(Preview(UVC, "1280x720", true)));
                PIP_SLAVE_INFO objInfo = Slave(UVC, 8, 0, 0, 640, 360);
                m_objCtrl.SetPIPMergeList(new List<PIP_SLAVE_INFO> { objInfo });
                Assert.True(m_objCtrl.MergePIPDevice(objInfo, true));

                // Blanking the slave turns mixing off for its stream 8 without removing it from
                // the merge list.
                Assert.True(m_objCtrl.StartPIPBlank(UVC));

                Assert.Equal(0, Merged(8).bEnableMix);
            }
            finally
            {
                Reset();
            }
        }

        [Fact]
        public void SlavesOfTheMergeListAreMergedAgainWhenThePIPPreviewRestarts()
        {
            try
            {
                Assert.True(m_objCtrl.StartPIPPreview(Preview(PIP, "1920x1080", false)));
                Assert.True(m_objCtrl.StartPIPPreview(Preview(UVC, "1280x720", true)));
                PIP_SLAVE_INFO objInfo = Slave(UVC, 9, 960, 540, 1920, 1080);
                m_objCtrl.SetPIPMergeList(new List<PIP_SLAVE_INFO> { objInfo });
                Assert.True(m_objCtrl.MergePIPDevice(objInfo, true));

                Assert.True(m_objCtrl.StartPIPBlank(PIP));
                // The main device restarts at 1280x720 rather than 1920x1080. The slave's rect of
                // 960, 540, 1920, 1080 must come back unchanged, not rescaled.
                Assert.True(m_objCtrl.StartPIPPreview(Preview(PIP, "1280x720", false)));

                AV_VIDEO_STREAM objMerged = Merged(9);
                Assert.Equal(1, objMerged.bEnableMix);
                Assert.Equal(new[] { 960, 540, 1920, 1080 }, Rect(objMerged.rcMixPosition));
            }
            finally
            {
                Reset();
            }
        }

        [Fact]
        public void EnabledImageIsMergedOnlyOnceTheGraphIsReady()
        {
            try
            {
                Assert.True(m_objCtrl.StartPIPPreview(Preview(PIP, "1920x1080", false)));
                PIP_SLAVE_INFO objImage = Slave(Path.Combine(m_strSaveFolder, "logo.png"), 31, 10, 10, 110, 60);
                // bIsImage marks the entry as an image whose file path is the display name; the
                // test writes no such file.
                objImage.bIsImage = true;

                // With default arguments the merge is refused; with (false, true) it succeeds and
                // the path is passed on as bstrImgFileName.
                Assert.False(m_objCtrl.MergePIPImage(objImage));
                Assert.True(m_objCtrl.MergePIPImage(objImage, false, true));

                AV_VIDEO_STREAM objMerged = Merged(31);
                Assert.Equal(objImage.strDisplayName, objMerged.bstrImgFileName);
                Assert.Equal(new[] { 10, 10, 110, 60 }, Rect(objMerged.rcMixPosition));
            }
            finally
            {
                Reset();
            }
        }

        [Fact]
        public void MergeFailsWhileThePIPDeviceDoesNotPreview()
        {
            try
            {
                Assert.True(m_objCtrl.StartPIPPreview(Preview(UVC, "1280x720", true)));

                // Only a slave is previewing here; the main PIP device was never started.
                Assert.False(m_objCtrl.MergePIPDevice(Slave(UVC, 10, 0, 0, 640, 360)));
            }
            finally
            {
                Reset();
            }
        }

        #endregion

        private PREVIEW_PARAM Preview(string strDisplayName, string strResolution, bool bIsPIPMode)
        {
            // Captures go to the temp save folder under the base file name "capture".
            PREVIEW_PARAM objPreview = new PREVIEW_PARAM { strDisplayName = strDisplayName, strPath = m_strSaveFolder, strFileName = "capture", bIsPIPMode = bIsPIPMode };
            objPreview.objUserProfile = new CREG_USER_PROFILE(false) { strResolution = strResolution, nFPS = 30 };
            return objPreview;
        }

        private static PIP_SLAVE_INFO Slave(string strDisplayName, uint unStreamID, int nLeft, int nTop, int nRight, int nBottom)
        {
            // Each slave has mixing enabled and a transparency of 30; rcRect takes the corners in
            // left, top, right, bottom order.
            return new PIP_SLAVE_INFO
            {
                strDisplayName = strDisplayName,
                unStreamID = unStreamID,
                bEnableMix = true,
                unTransparency = 30,
                rcRect = new RECT { Left = nLeft, Top = nTop, Right = nRight, Bottom = nBottom },
            };
        }

        // the marquee font is handed on as a pointer to its LOGFONT
        private uint[] TextSize(int nHeight, string strText)
        {
            // Unmanaged memory sized for one LOGFONT; the finally block frees it even when the
            // assert throws.
            IntPtr pFont = Marshal.AllocHGlobal(Marshal.SizeOf<LOGFONT>());
            try
            {
                // The memory is freshly allocated, so no old structure is released first (false).
                // 400 is the normal font weight.
                Marshal.StructureToPtr(new LOGFONT { lfHeight = nHeight, lfWeight = 400, lfFaceName = "DejaVu Sans" }, pFont, false);
                uint unWidth = 0, unHeight = 0;
                // The controller takes the font pointer as a 64-bit integer.
                Assert.True(m_objCtrl.GetTextFontSize(pFont.ToInt64(), strText, ref unWidth, ref unHeight));
                return new[] { unWidth, unHeight };
            }
            finally
            {
                Marshal.FreeHGlobal(pFont);
            }
        }

        private AV_VIDEO_STREAM Merged(uint unStreamID)
        {
            CCapDevice objPIP;
            Assert.True(m_objCtrl.GetPIPMainDevice(out objPIP));
            // Setting dwStreamID selects which merged stream GetMergeVideoInfo fills in.
            AV_VIDEO_STREAM objMerged = new AV_VIDEO_STREAM { dwStreamID = unStreamID };
            Assert.True(objPIP.PipeSinkGraph.GetMergeVideoInfo(ref objMerged));
            return objMerged;
        }

        private uint Priority(uint unStreamID)
        {
            uint unPriority = 0;
            Assert.True(m_objCtrl.GetVideoStreamPriority(unStreamID, ref unPriority));
            return unPriority;
        }

        private static int[] Rect(AV_RECT rc)
        {
            // Turns an AV_RECT into an array in left, top, right, bottom order, so one assert can
            // compare a whole rect.
            return new[] { rc.lleft, rc.ltop, rc.lright, rc.lbottom };
        }

        private void Reset()
        {
            // Clears the merge list before blanking, so no slave is merged into a main device that
            // is stopping.
            m_objCtrl.SetPIPMergeList(null, true);
            m_objCtrl.StartPIPBlank(UVC);
            // The main PIP device is blanked last, after its slave.
            m_objCtrl.StartPIPBlank(PIP);
        }
    }
}
