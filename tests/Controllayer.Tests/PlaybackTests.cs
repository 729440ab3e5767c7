/*
 * Drives a video file through the library's playback calls and checks the result on the file's
 * built graph, then does the same for a cut export and for the timeshift position of a capture
 * device. Each file test opens the file with OpenFile, which adds a line for it to a copy of
 * CStandInDevice's device list, registers it, sets its range and last saved time and starts its
 * preview. Each file test then closes it in a finally with CloseFile, so later tests find the
 * default list again. Graph and Position read the state back, and all tests work on the fixture's
 * one CControllayer.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Controllayer.CapDevice;
using Controllayer.GraphManagerParam;
using Controllayer.REGISTRY.STRUCTURE;
using Controllayer.StateParam;
using Controllayer.VideoParam;
using GraphServer;
using Xunit;

namespace Controllayer.Tests
{
    // Playback of a video file (a device named <file> + VIDEO_FILE_SPLIT + <id>, as the application adds it), its
    // cut export, and the timeshift position of the PIP device. The file is one more line in a stand-in device list.
    [Collection("Controllayer")]
    public class PlaybackTests
    {
        /// <summary>
        /// Display name of the capture device used by the test that checks playback commands are
        /// refused.
        /// </summary>
        private const string UVC = @"@device:pnp:\\?\usb#vid_0000&pid_0001&mi_00#standin01#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global";
        private const string PIP = "DorteRo PIP Capture";
        /// <summary>
        /// Playback modes passed to SetPlaybackParam: with STOP_END the tests expect a pause at the
        /// end time, with REPLAY a jump back to the start time while the graph keeps running.
        /// </summary>
        private const int STOP_END = 1;
        private const int REPLAY = 3;

        private readonly CControllayer m_objCtrl;
        private readonly string m_strSaveFolder;
        private readonly string m_strFile;

        public PlaybackTests(ControllayerFixture objFixture)
        {
            m_objCtrl = objFixture.Ctrl;
            m_strSaveFolder = Path.Combine(objFixture.TempFolder, "controllayer-playback-jobs");
            Directory.CreateDirectory(m_strSaveFolder);
            // The cut export writes into the folder stored here as SaveFolder, which is why the
            // export test expects its file at m_strSaveFolder\cut.mp4.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\DorteRo\RECentral 3").SetValue("SaveFolder", m_strSaveFolder);
            // The device name is the file path, then VIDEO_FILE_SPLIT, then the id 1; OpenFile
            // cuts the suffix off again to get the bare path.
            m_strFile = Path.Combine(m_strSaveFolder, "clip.mp4") + ControllayerConstance.VIDEO_FILE_SPLIT + "1";
        }

        #region Jobs

        [Fact]
        public void FilePlaybackOpensPausedAtTheLastSavedTimeThenPlaysAndSeeks()
        {
            try
            {
                // Autoplay is off, so the preview must open paused at the 5 s last saved time and
                // not at the 2 s start time.
                OpenFile(STOP_END, false);

                Assert.Equal(DeviceAction.PAUSE, m_objCtrl.GetPlaybackAction(m_strFile));
                Assert.Equal(GRAPH_STATE.PAUSED, Graph().State);
                Assert.InRange(Position(), 5.0, 5.1);

                Assert.True(m_objCtrl.SetMediaPlaybackAction(m_strFile, true));
                Assert.Equal(DeviceAction.RUN, m_objCtrl.GetPlaybackAction(m_strFile));
                Assert.Equal(GRAPH_STATE.RUNNING, Graph().State);

                Assert.True(m_objCtrl.SetMediaPosition(m_strFile, 6.5));
                // The upper bound of 7.0 leaves room for the running graph to move past 6.5 before
                // the position is read.
                Assert.InRange(Position(), 6.5, 7.0);
            }
            finally
            {
                CloseFile();
            }
        }

        [Fact]
        public void CutExportEncodesTheRangeIntoAnH264FileOfTheAskedSize()
        {
            try
            {
                OpenFile(STOP_END, false);
                VideoParameter objVideo = new VideoParameter { nWidth = 1280, nHeight = 720, nFps = 30, nVideoBitrate = 500, strFileName = "cut" };

                Assert.True(m_objCtrl.StartCutVideoExport(m_strFile, objVideo, 3, 6, false));

                // The export subgraph's parameters are read through dynamic, and Single fails the
                // test unless exactly one export subgraph exists.
                dynamic objRec = ((dynamic)Graph().SubGraphParams((uint)AVSUBGRAPH_TYPE.ASG_EXPORT_VIDEO).Single()).recParam;
                Assert.Equal(m_strSaveFolder + "\\cut.mp4", (string)objRec.bstrFileName);
                // 500 kbps is asked for, and the test expects 1000 as the encoder's average
                // bitrate.
                Assert.Equal(new uint[] { 1280, 720, 1000 }, new uint[] { objRec.h264.nVideo_Width, objRec.h264.nVideo_Height, objRec.h264.nVideo_RcAverageBitrate });
                double dPos = 0, dDuration = 0;
                // With the last argument true the duration is the cut range, 6 - 3 = 3.0 s;
                // without it the answer is one second less.
                Assert.True(m_objCtrl.GetMediaPosition(m_strFile, ref dPos, ref dDuration, true));
                Assert.Equal(3.0, dDuration);

                Assert.True(m_objCtrl.StopCutVideoExport(m_strFile));
                // Stopping the export must also remove its subgraph from the file's graph.
                Assert.False(Graph().HasSubGraph((uint)AVSUBGRAPH_TYPE.ASG_EXPORT_VIDEO));
            }
            finally
            {
                CloseFile();
            }
        }

        #endregion

        #region Rules

        [Fact]
        public void PlaybackReportsTheDurationLessOneSecond()
        {
            try
            {
                OpenFile(STOP_END, false);
                // Same 3..6 cut as the export test, so the full range is 3 s and the plain
                // GetMediaPosition call must answer 3 - 1 = 2.0.
                Assert.True(m_objCtrl.StartCutVideoExport(m_strFile, new VideoParameter { nWidth = 1280, nHeight = 720, nFps = 30, strFileName = "cut" }, 3, 6, false));

                double dPos = 0, dDuration = 0;
                Assert.True(m_objCtrl.GetMediaPosition(m_strFile, ref dPos, ref dDuration));
                Assert.Equal(2.0, dDuration);
            }
            finally
            {
                CloseFile();
            }
        }

        [Fact]
        public void SeekPastTheEndTimeLandsOneSecondBeforeIt()
        {
            try
            {
                OpenFile(STOP_END, false);

                // The end time is 8 s, so a seek to 9 is past it and is held at 8 - 1 = 7 s.
                Assert.True(m_objCtrl.SetMediaPosition(m_strFile, 9));

                Assert.InRange(Position(), 7.0, 7.1);
            }
            finally
            {
                CloseFile();
            }
        }

        [Fact]
        public void StopGoesBackToTheStartTimeAndPauses()
        {
            try
            {
                OpenFile(STOP_END, true);

                // Autoplay is on, so the graph is running; stopping it (false) seeks back to the 2
                // s start time and pauses instead of stopping the graph.
                Assert.True(m_objCtrl.SetMediaPlaybackAction(m_strFile, false));

                Assert.Equal(DeviceAction.PAUSE, m_objCtrl.GetPlaybackAction(m_strFile));
                Assert.Equal(GRAPH_STATE.PAUSED, Graph().State);
                Assert.InRange(Position(), 2.0, 2.1);
            }
            finally
            {
                CloseFile();
            }
        }

        [Fact]
        public void PlaybackThatReachesTheEndTimePausesJustBeforeIt()
        {
            try
            {
                OpenFile(STOP_END, true);
                // The seek and 1.1 s of running carry playback to the 8 s end time, and
                // CheckPlaybackState, called by the test itself, turns that into a pause with the
                // position within 7.99..8.05.
                Assert.True(m_objCtrl.SetMediaPosition(m_strFile, 8));
                Thread.Sleep(1100);

                Assert.True(m_objCtrl.CheckPlaybackState(m_strFile));

                Assert.Equal(DeviceAction.PAUSE, m_objCtrl.GetPlaybackAction(m_strFile));
                Assert.Equal(GRAPH_STATE.PAUSED, Graph().State);
                Assert.InRange(Position(), 7.99, 8.05);
            }
            finally
            {
                CloseFile();
            }
        }

        [Fact]
        public void PlaybackWithoutEndTimeEndsAtTheLengthOfTheFile()
        {
            try
            {
                // An end time of -1 means no end, so the range runs to the file's length: the 10 s
                // of the device line's last field.
                OpenFile(STOP_END, true, -1);
                double dPos = 0, dDuration = 0;
                Assert.True(m_objCtrl.GetMediaPosition(m_strFile, ref dPos, ref dDuration, true));
                Assert.Equal(10.0, dDuration);

                Assert.True(m_objCtrl.CheckPlaybackState(m_strFile));
                // 9.8 s plus 400 ms of running goes past 10 s; the check then pauses the playback
                // with the position held within 9.98..10.0.
                Assert.True(m_objCtrl.SetMediaPosition(m_strFile, 9.8));
                Thread.Sleep(400);
                Assert.True(m_objCtrl.CheckPlaybackState(m_strFile));

                Assert.Equal(DeviceAction.PAUSE, m_objCtrl.GetPlaybackAction(m_strFile));
                Assert.InRange(Position(), 9.98, 10.0);
            }
            finally
            {
                CloseFile();
            }
        }

        [Fact]
        public void ReplayGoesBackToTheStartTimeOneSecondBeforeTheEndAndKeepsPlaying()
        {
            try
            {
                OpenFile(REPLAY, true);
                // 8 s is within one second of the 8 s end time, so the check sends playback back
                // to 2 s and leaves it running; 2.5 allows for the time it runs before the read.
                Assert.True(m_objCtrl.SetMediaPosition(m_strFile, 8));

                Assert.True(m_objCtrl.CheckPlaybackState(m_strFile));

                Assert.Equal(DeviceAction.RUN, m_objCtrl.GetPlaybackAction(m_strFile));
                Assert.Equal(GRAPH_STATE.RUNNING, Graph().State);
                Assert.InRange(Position(), 2.0, 2.5);
            }
            finally
            {
                CloseFile();
            }
        }

        [Fact]
        public void PlaybackCommandsAreRefusedForACaptureDevice()
        {
            try
            {
                PREVIEW_PARAM objPreview = new PREVIEW_PARAM { strDisplayName = UVC, strPath = m_strSaveFolder, strFileName = "capture", objUserProfile = new CREG_USER_PROFILE(false) { strResolution = "1280x720", nFPS = 30 } };
                Assert.True(m_objCtrl.StartPIPPreview(objPreview));

                Assert.False(m_objCtrl.SetMediaPlaybackAction(UVC, true));

                // The capture graph is looked up by the device's own name and must still be
                // running after the refused command.
                Assert.Equal(GRAPH_STATE.RUNNING, CStandInDevice.GraphsOf(UVC).OfType<SingleControl>().Single(g => g.IsGraphBuilt).State);
            }
            finally
            {
                // Returns the device to blank so later tests find it idle.
                m_objCtrl.StartPIPBlank(UVC);
            }
        }

        [Fact]
        public void TimeshiftInfoReportsTheSourcePositionInWholeSecondsOf100ns()
        {
            CCapDevice objDevice;
            // The device object is fetched first so the test can stop it and seek it directly,
            // without going through the controller.
            Assert.True(m_objCtrl.GetActiveDevice(PIP, out objDevice));
            ConcurrentQueue<TIMESHIFT_EVENT_INFO> queueInfo = new ConcurrentQueue<TIMESHIFT_EVENT_INFO>();
            // Keeps only the TIMESHIFT_INFO events of the PIP device; the ConcurrentQueue lets the
            // handler add events while the test thread drains and counts them.
            EventHandler objHandler = (s, e) =>
            {
                TIMESHIFT_EVENT_INFO objInfo = ((CtrlArgs)e).CtrlCode as TIMESHIFT_EVENT_INFO;
                if (objInfo != null && objInfo.strDisplayName == PIP)
                {
                    queueInfo.Enqueue(objInfo);
                }
            };
            m_objCtrl.RegEvent(CTRL_EVENT_ID.TIMESHIFT_INFO, objHandler);
            try
            {
                PREVIEW_PARAM objPreview = new PREVIEW_PARAM { strDisplayName = PIP, strPath = m_strSaveFolder, strFileName = "capture", objUserProfile = new CREG_USER_PROFILE(false) { strResolution = "1280x720", nFPS = 30 } };
                objPreview.bIsTimeShiftMode = true;
                objPreview.unBufferTime = 600;
                Assert.True(m_objCtrl.StartPIPPreview(objPreview));
                // 2.6 s of timeshift preview builds up the buffered length that lDuration is later
                // checked against (at least 26000000).
                Thread.Sleep(2600);
                Assert.True(objDevice.ChangeAction(DeviceAction.STOP));

                // 15000000 is 1.5 s in 100 ns units, and the device must report it back exactly.
                Assert.True(objDevice.SetCurrentPosition(15000000, true));
                long lPos = 0;
                Assert.True(objDevice.GetCurrentPosition(ref lPos));
                Assert.Equal(15000000L, lPos);

                TIMESHIFT_EVENT_INFO objLast;
                // Events queued before the seek are dropped, so the two awaited events are new
                // ones and the last of them carries the new position.
                while (queueInfo.TryDequeue(out objLast)) { }
                Assert.True(SpinWait.SpinUntil(() => queueInfo.Count >= 2, 3000));
                objLast = queueInfo.Last();
                // The event gives the 1.5 s position in whole seconds: 10000000, that is 1 s.
                Assert.Equal(10000000L, objLast.lCurrentPos);
                // The duration must be at least the 2.6 s buffered and at most 10 s.
                Assert.InRange(objLast.lDuration, 26000000L, 100000000L);
                Assert.True(objLast.bIsTimeShiftMode);
            }
            finally
            {
                // The handler is removed before the device is blanked, and on failure as well.
                m_objCtrl.UnRegEvent(CTRL_EVENT_ID.TIMESHIFT_INFO, objHandler);
                m_objCtrl.StartPIPBlank(PIP);
            }
        }

        #endregion

        // the app adds the file (10s long) as a device, sets its range 2s..8s (or to no end, -1) and the time it left
        // it at (5s), then previews it
        private void OpenFile(int nPlaybackMode, bool bAutoPlay, int nEndTime = 8)
        {
            // The copy is written to the save folder, and ENV_DEVICE_FILE points CStandInDevice at
            // it in place of its default list.
            string strList = Path.Combine(m_strSaveFolder, "devices.txt");
            string strPath = m_strFile.Substring(0, m_strFile.IndexOf(ControllayerConstance.VIDEO_FILE_SPLIT));
            // The default lines plus one more, whose name is m_strFile and whose second field is
            // the bare path; its last field, 10, is the file length the no-end-time test expects.
            File.WriteAllLines(strList, File.ReadAllLines(CStandInDevice.DeviceFilePath).Concat(new[] { m_strFile + "|" + strPath + "|File Source|FILE\\CLIP|00000000|1|1280|720|30|1280x720@30|48000|2|16||||10" }));
            Environment.SetEnvironmentVariable(CStandInDevice.ENV_DEVICE_FILE, strList);

            // The device has to be listed before its parameters are set, and the 2 s start, the
            // end time and the 5 s saved time are all set before StartFilePreview, so the preview
            // opens with them.
            Assert.True(m_objCtrl.RefreshVideoDeviceList(m_strFile));
            Assert.True(m_objCtrl.SetPlaybackParam(m_strFile, TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(nEndTime), nPlaybackMode, bAutoPlay, false, false, 100));
            Assert.True(m_objCtrl.SetMediaLastSavingTime(m_strFile, TimeSpan.FromSeconds(5)));
            Assert.True(m_objCtrl.StartFilePreview(m_strFile, new VideoParameter { nWidth = 1280, nHeight = 720, nFps = 30 }, new EVR_PARAM()));
        }

        private void CloseFile()
        {
            // The preview is blanked first, then the device is removed and the environment
            // variable is cleared, so CStandInDevice reads its default list again.
            m_objCtrl.StartPIPBlank(m_strFile);
            m_objCtrl.RefreshVideoDeviceList(m_strFile, false);
            Environment.SetEnvironmentVariable(CStandInDevice.ENV_DEVICE_FILE, null);
        }

        private SingleControl Graph()
        {
            // The file can have more than one graph; only a built SingleControl counts, and Single
            // fails if there is none or more than one.
            return CStandInDevice.GraphsOf(m_strFile).OfType<SingleControl>().Single(g => g.IsGraphBuilt);
        }

        private double Position()
        {
            double dPos = 0, dDuration = 0;
            // The call must succeed; the duration it also returns is not used.
            Assert.True(m_objCtrl.GetMediaPosition(m_strFile, ref dPos, ref dDuration));
            return dPos;
        }
    }
}
