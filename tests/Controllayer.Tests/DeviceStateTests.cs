/*
 * Drives shared capture devices through preview, record, stream, timeshift and live-edit jobs via
 * CControllayer and CCapDevice, then inspects the graph objects that CStandInDevice.GraphsOf keeps
 * per display name. Each test gets its device with Device, starts a job and checks graph
 * parameters, sub-graphs, events or the device state. In finally, each test puts the device back
 * in BLANK_STATE, so the next test, sharing the fixture's singleton, starts from a blank device.
 * Event tests register a handler that keeps only one display name's entry of CtrlArgs.CtrlCode in
 * a concurrent collection, and poll it with SpinWait.SpinUntil under a timeout.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using Controllayer.CapDevice;
using Controllayer.GraphManagerParam;
using Controllayer.REGISTRY.CONSTANCES;
using Controllayer.REGISTRY.STRUCTURE;
using Controllayer.StateParam;
using GraphServer;
using Xunit;

namespace Controllayer.Tests
{
    // The jobs of a device (preview, record, stream, timeshift, live-edit export) driven through the device's
    // state machine as the application drives them; what the library computed is read back from the stand-in graph.
    // Structs of the graph server are embedded interop types, read here through dynamic.
    [Collection("Controllayer")]
    public class DeviceStateTests
    {
        /// <summary>
        /// GetActiveDevice must match these display names exactly; UVC and HDMI are full device
        /// paths, the others plain names.
        /// </summary>
        private const string UVC = @"@device:pnp:\\?\usb#vid_0000&pid_0001&mi_00#standin01#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global";
        private const string HDMI = @"@device:pnp:\\?\pci#ven_0000&dev_0002#standin02#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global";
        private const string MIC = "Microphone (Stand-in USB Microp";
        private const string PIP = "DorteRo PIP Capture";
        private const string DESKTOP = "DorteRo Desktop Capture";

        private readonly CControllayer m_objCtrl;
        private readonly string m_strSaveFolder;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test recreates the save folder and
        /// rewrites SaveFolder in HKCU. Because the fixture's home folder holds HKCU, this value
        /// stays inside the run's folder.
        /// </summary>
        public DeviceStateTests(ControllayerFixture objFixture)
        {
            m_objCtrl = objFixture.Ctrl;
            m_strSaveFolder = Path.Combine(objFixture.TempFolder, "controllayer-device-jobs");
            Directory.CreateDirectory(m_strSaveFolder);
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\DorteRo\RECentral 3").SetValue("SaveFolder", m_strSaveFolder);
        }

        #region Jobs

        [Fact]
        public void PreviewRunsThePreviewGraphAtTheProfileSizeAndRate()
        {
            CCapDevice objDevice = Device(UVC);
            try
            {
                // StartUvcTestPreview is expected to run a preview graph with bSpeedTestMode 1.
                // GraphFormat reads width, height and rate back from the device: 1280, 720 and 30,
                // taken from the profile.
                Assert.True(m_objCtrl.StartUvcTestPreview(Preview(UVC, "1280x720", 30)));

                SingleControl objGraph = Graph<SingleControl>(UVC);
                Assert.Equal((uint)AVGraphMode.GRAPH_PREV, objGraph.GraphMode);
                Assert.Equal(GRAPH_STATE.RUNNING, objGraph.State);
                Assert.Equal(new uint[] { 1280, 720, 30 }, GraphFormat(objDevice));
                Assert.Equal(1, (int)((dynamic)objGraph.GraphParam).prevParam.bSpeedTestMode);
                Assert.Equal(DeviceState.PREVIEW_STATE, objDevice.DeviceState);
            }
            finally
            {
                Blank(objDevice);
            }
        }

        [Fact]
        public void RecordAddsAnH264SubGraphWithTheFileNameAndAtLeastTheDeviceMinimumBitrate()
        {
            CCapDevice objDevice = Device(UVC);
            try
            {
                Assert.True(m_objCtrl.StartUvcTestPreview(Preview(UVC, "1280x720", 30)));
                RECORD_PARAM objRecord = new RECORD_PARAM { strDisplayName = UVC, strPath = m_strSaveFolder, strFileName = "clip", objUserProfile = Profile("1280x720", 30) };
                // The profile asks for 500 kbps, yet the H.264 sub-graph must get 1000, the device
                // minimum the test name refers to.
                objRecord.objUserProfile.nVideoBitrate = 500;
                Assert.True(objDevice.StartRecordMode(objRecord));

                dynamic objRec = ((dynamic)Graph<SingleControl>(UVC).SubGraphParams((uint)AVGraphMode.GRAPH_REC).Single()).recParam;
                // The file name is strPath + "\\" + strFileName + ".mp4". Style 1 and a GOP of 60
                // frames are expected for the 30 fps profile.
                Assert.Equal(m_strSaveFolder + "\\clip.mp4", (string)objRec.bstrFileName);
                Assert.Equal(1u, (uint)objRec.style);
                Assert.Equal(1000u, (uint)objRec.h264.nVideo_RcAverageBitrate);
                Assert.Equal(60u, (uint)objRec.h264.nVideo_GopLength);
                Assert.Equal(DeviceState.RECORD_STATE, objDevice.DeviceState);
            }
            finally
            {
                Blank(objDevice);
            }
        }

        [Fact]
        public void StreamSendsToEveryUrlOfTheProfileWithItsKey()
        {
            CCapDevice objDevice = Device(UVC);
            try
            {
                // Two URLs, with the keys "key-a" and an empty one. The single stream sub-graph
                // must carry both URLs joined with "][", send the empty key as "NULL" and number
                // the senders 0 and 1 by list position.
                Assert.True(StartStream(objDevice, false, new[] { "rtmp://localhost/live", "rtmp://localhost/backup" }, new[] { "key-a", "" }));

                dynamic objSent = ((dynamic)Graph<SingleControl>(UVC).SubGraphParams((uint)AVGraphMode.GRAPH_STREAM).Single()).streamParam;
                Assert.Equal("rtmp://localhost/live][rtmp://localhost/backup", (string)objSent.bstrStreamURL);
                Assert.Equal("key-a][NULL", (string)objSent.bstrStreamKey);
                Assert.Equal("0][1", (string)objSent.bstrSenderIdArray);
                Assert.Equal(DeviceState.STREAM_STATE, objDevice.DeviceState);
            }
            finally
            {
                Blank(objDevice);
            }
        }

        [Fact]
        public void StreamInfoReportsTheRatesAndTheBytesSentOfTheStream()
        {
            CCapDevice objDevice = Device(UVC);
            ConcurrentQueue<dynamic> queueInfo = new ConcurrentQueue<dynamic>();
            EventHandler objHandler = (s, e) =>
            {
                // Keeps only this device's entry of the STREAM_INFO dictionary; events for other
                // devices are dropped.
                IDictionary dictInfo = ((CtrlArgs)e).CtrlCode as IDictionary;
                if (dictInfo != null && dictInfo.Contains(UVC))
                {
                    queueInfo.Enqueue(dictInfo[UVC]);
                }
            };
            m_objCtrl.RegEvent(CTRL_EVENT_ID.STREAM_INFO, objHandler);
            try
            {
                // the profile's bitrates: 12000 kbps video, 128 kbps audio
                Assert.True(StartStream(objDevice, false, new[] { "rtmp://localhost/live" }, new[] { "key-a" }));

                // Waits up to 4 s for two reports and checks the latest. Send and receive rates
                // must be 12128 = 12000 + 128 kbps, with video at 12000. At 12128 * 1000 / 8 =
                // 1516000 bytes per second, the buffer must hold half a second to five seconds of
                // data: 758000 to 7580000 bytes.
                Assert.True(SpinWait.SpinUntil(() => queueInfo.Count >= 2, 4000));
                dynamic objLast = queueInfo.Last();
                Assert.Equal(new[] { 12128.0, 12128.0, 12000.0 }, new double[] { objLast.fSendBitrate, objLast.fReceiveBitrate, objLast.fVideoBitrate });
                Assert.InRange((int)objLast.nBufferSize, 12128 * 1000 / 8 / 2, 12128 * 1000 / 8 * 5);
            }
            finally
            {
                m_objCtrl.UnRegEvent(CTRL_EVENT_ID.STREAM_INFO, objHandler);
                Blank(objDevice);
            }
        }

        [Fact]
        public void TimeshiftBuffersTheBufferTimeInTenSecondFilesUnderTheSavePath()
        {
            CCapDevice objDevice = Device(PIP);
            ConcurrentQueue<KeyValuePair<int, double>> queueInfo = new ConcurrentQueue<KeyValuePair<int, double>>();
            EventHandler objHandler = (s, e) =>
            {
                Dictionary<string, KeyValuePair<int, double>> dictInfo = ((CtrlArgs)e).CtrlCode as Dictionary<string, KeyValuePair<int, double>>;
                if (dictInfo != null && dictInfo.ContainsKey(PIP))
                {
                    queueInfo.Enqueue(dictInfo[PIP]);
                }
            };
            m_objCtrl.RegEvent(CTRL_EVENT_ID.RECORD_INFO, objHandler);
            try
            {
                Assert.True(m_objCtrl.StartPIPPreview(Timeshift(GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_H264)));

                SinkControl objGraph = Graph<SinkControl>(PIP);
                dynamic objTimeshift = ((dynamic)objGraph.GraphParam).tsParam;
                // A 600 s timeshift: the sink graph buffers into the save folder's Tmp subfolder
                // in 10 s files, so 600 / 10 = 60 files.
                Assert.Equal(m_strSaveFolder + "\\Tmp", (string)objTimeshift.bstrBackingFolder);
                Assert.Equal(10u, (uint)objTimeshift.dwFileDuration);
                Assert.Equal(60u, (uint)objTimeshift.dwFileCount);
                Assert.Equal((uint)AVGraphMode.GRAPH_SBE_SNK, objGraph.GraphMode);
                Assert.Equal(DeviceState.TIMESHIFT_STATE, objDevice.DeviceState);
                // the time left to record is the buffer's
                Assert.True(SpinWait.SpinUntil(() => queueInfo.Count >= 1, 4000));
                uint unBufferTime;
                objGraph.GetSbeRemainingTime(out unBufferTime);
                // The last RECORD_INFO key must lie within 5% of the graph's remaining time; a
                // remaining time of 600 would allow 570 to 630.
                Assert.InRange(queueInfo.Last().Key, unBufferTime * 0.95, unBufferTime * 1.05);
            }
            finally
            {
                m_objCtrl.UnRegEvent(CTRL_EVENT_ID.RECORD_INFO, objHandler);
                Blank(objDevice);
            }
        }

        [Fact]
        public void LiveEditExportMergesTheMarkedSegmentsIntoATimestampedMp4()
        {
            CCapDevice objDevice = Device(UVC);
            try
            {
                PREVIEW_PARAM objPreview = Preview(UVC, "1280x720", 30);
                objPreview.bIsLiveEditMode = true;
                Assert.True(m_objCtrl.StartUvcTestPreview(objPreview));
                // Two marked segments, 1–3 s and 5–6 s, are exported into one MP4 whose name is
                // the prefix "cut_" followed by 14 digits.
                LIVE_EDIT_PARAM objEdit = new LIVE_EDIT_PARAM { bIsMP4 = true, strPath = m_strSaveFolder, strFileName = "cut_" };
                objEdit.listExport = new List<KeyValuePair<TimeSpan, TimeSpan>>
                {
                    new KeyValuePair<TimeSpan, TimeSpan>(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(3)),
                    new KeyValuePair<TimeSpan, TimeSpan>(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(6)),
                };
                Assert.True(objDevice.ChangeState(DeviceState.LIVE_EDITING_EXPORT_STATE, objEdit, true));

                dynamic objSource = Graph<SourceControl>(UVC);
                Assert.Matches("^" + Regex.Escape(Path.Combine(m_strSaveFolder, "cut_")) + @"\d{14}\.mp4$", (string)objSource.Mp4RecordParam.bstrFileName);
                List<long> listTime = new List<long>();
                foreach (dynamic objNode in objSource.Mp4RecordNodes)
                {
                    listTime.Add(objNode.llStartTime);
                    listTime.Add(objNode.llStopTime);
                }
                // The bounds are in 100 ns ticks, where 1 s = 10000000, so 1, 3, 5 and 6 s give
                // these four values in segment order.
                Assert.Equal(new[] { 10000000L, 30000000L, 50000000L, 60000000L }, listTime);
                Assert.Equal(DeviceState.LIVE_EDITING_EXPORT_STATE, objDevice.DeviceState);
            }
            finally
            {
                Blank(objDevice);
            }
        }

        [Fact]
        public void RecordWritesTheMicrophoneAndTheSideFilesAsMp3BesideTheRecord()
        {
            CCapDevice objDevice = Device(UVC);
            // the microphone the app samples for its meter; the device's own audio saved as a side file
            object objMic = new Dictionary<string, int> { { MIC, 0 } };
            // Must succeed before recording; the MP3 record of MIC expected below relies on this
            // microphone having been sampled.
            Assert.True(m_objCtrl.GetCommand(CTRL_CMD.GET_SAMPLE_STRENGTH, ref objMic));
            Assert.True(m_objCtrl.SetAudioSaveMp3(UVC, true));
            // the PIP device has no side file of its own
            Assert.False(m_objCtrl.SetAudioSaveMp3(PIP, true));
            try
            {
                Assert.True(m_objCtrl.StartUvcTestPreview(Preview(UVC, "1280x720", 30)));
                CREG_USER_PROFILE objProfile = Profile("1280x720", 30);
                objProfile.eFormat = GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_TS;
                objProfile.nAudioBitrate = 192;
                Assert.True(objDevice.StartRecordMode(new RECORD_PARAM { strDisplayName = UVC, strPath = m_strSaveFolder, strFileName = "night_run", bIsRecordMP3 = true, objUserProfile = objProfile }));

                // The microphone's MP3 takes the record name. The device's own audio goes to an
                // AV_MP3_RECORD sub-graph named record name + "_" + the device name from the
                // feature table, at the profile's 192 kbps, even though the record itself is TS.
                Assert.Equal(m_strSaveFolder + "\\night_run.mp3", SourceControl.Mp3Records[MIC]);
                dynamic objSide = ((dynamic)Graph<SingleControl>(UVC).SubGraphParams((uint)GraphManagerLib.AVER_GRAPH_TYPE.AV_MP3_RECORD).Single()).recParam;
                Assert.Equal(m_strSaveFolder + "\\night_run_Stand-in UVC Capture.mp3", (string)objSide.bstrFileName);
                Assert.Equal(192u, (uint)objSide.mp3.nAudio_BitRate);

                // the microphone stops with the record
                Assert.True(objDevice.ChangeState(DeviceState.PREVIEW_STATE, null, true));
                Assert.False(SourceControl.Mp3Records.ContainsKey(MIC));
            }
            finally
            {
                // Reset in finally so the side-file setting enabled above does not carry into
                // later tests.
                m_objCtrl.SetAudioSaveMp3(UVC, false);
                Blank(objDevice);
            }
        }

        [Fact]
        public void StoppingAnFtlStreamClosesItsSubGraph()
        {
            CCapDevice objDevice = Device(UVC);
            try
            {
                // bFtlMode adds a GRAPH_FTL_STREAM sub-graph. Going back to preview must remove it
                // while the main graph stays built, since Graph<SingleControl> needs exactly one
                // built graph.
                Assert.True(StartStream(objDevice, true, new[] { "rtmp://localhost/live" }, new[] { "key-a" }));
                Assert.True(Graph<SingleControl>(UVC).HasSubGraph((uint)AVGraphMode.GRAPH_FTL_STREAM));

                Assert.True(objDevice.ChangeState(DeviceState.PREVIEW_STATE, null, true));

                Assert.False(Graph<SingleControl>(UVC).HasSubGraph((uint)AVGraphMode.GRAPH_FTL_STREAM));
            }
            finally
            {
                Blank(objDevice);
            }
        }

        [Fact]
        public void TimeshiftRecordWritesTheFileTheRecordParamNames()
        {
            CCapDevice objDevice = Device(PIP);
            try
            {
                PREVIEW_PARAM objPreview = Timeshift(GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_TS);
                // objRecord is built once and used twice: it fails from a plain preview, then
                // succeeds once the timeshift preview has been switched to TIMESHIFT_LIVE_STATE.
                RECORD_PARAM objRecord = new RECORD_PARAM { strDisplayName = PIP, strPath = m_strSaveFolder, strFileName = "replay", bIsTimeShiftMode = true, objUserProfile = objPreview.objUserProfile };
                // a preview has no timeshift buffer to record from
                Assert.True(m_objCtrl.StartPIPPreview(Preview(PIP, "1280x720", 30)));
                Assert.False(objDevice.StartRecordMode(objRecord));
                Blank(objDevice);
                Assert.True(m_objCtrl.StartPIPPreview(objPreview));
                Assert.True(objDevice.ChangeState(DeviceState.TIMESHIFT_LIVE_STATE, null, true));

                Assert.True(objDevice.StartRecordMode(objRecord));

                // The TS file is strPath\strFileName + ".ts", the format the Timeshift helper set.
                Assert.Equal(m_strSaveFolder + "\\replay.ts", Graph<SinkControl>(PIP).TsRecordFile);
                Assert.Equal(DeviceState.TIMESHIFT_RECORD_STATE, objDevice.DeviceState);
            }
            finally
            {
                Blank(objDevice);
            }
        }

        [Fact]
        public void LiveEditTsExportRecordsTheAskedRangeWithinTheBuffer()
        {
            CCapDevice objDevice = Device(PIP);
            try
            {
                Assert.True(m_objCtrl.StartPIPPreview(LiveEdit(PIP)));
                // Lets about 1.5 s of buffer build up before the export.
                Thread.Sleep(1500);
                LIVE_EDIT_PARAM objEdit = new LIVE_EDIT_PARAM { strPath = m_strSaveFolder, strFileName = "cut_", lStartTime = TimeSpan.FromSeconds(1).Ticks, lStopTime = TimeSpan.FromSeconds(9).Ticks };

                Assert.True(objDevice.ChangeState(DeviceState.LIVE_EDITING_EXPORT_STATE, objEdit, true));

                GraphManagerLib.AVMSBE_TSFILE_INFO objRange = Graph<SinkControl>(PIP).TsRecordInfo;
                // The asked range is 1–9 s. The start stays at 1 s (10000000 ticks), but the stop
                // must fall between 1.5 s and 3 s, cut to what the buffer held after the sleep.
                Assert.Equal(10000000L, objRange.llStartTime);
                Assert.InRange(objRange.llStopTime, 15000000L, 30000000L);
            }
            finally
            {
                Blank(objDevice);
            }
        }

        [Fact]
        public void LiveEditImageIsOneBlankFrameOfThePIPGraph()
        {
            CCapDevice objDevice = Device(PIP);
            try
            {
                Assert.True(m_objCtrl.StartPIPPreview(LiveEdit(PIP)));
                // The first call writes the size into objSize, and the second fills a byte array
                // of that size. 1280 x 720 x 2 = 1843200 bytes, with every even byte 16 and every
                // odd byte 128.
                object objSize = 0u;
                Assert.True(m_objCtrl.GetCommand(CTRL_CMD.GET_LIVE_EDITING_IMAGE_BUFFER_SIZE, ref objSize));
                object objImage = new byte[(uint)objSize];

                Assert.True(m_objCtrl.GetCommand(CTRL_CMD.GET_LIVE_EDITING_IMAGE_BUFFER, ref objImage));

                Assert.Equal(1280u * 720 * 2, (uint)objSize);
                Assert.True(((byte[])objImage).Select((b, i) => b == (i % 2 == 0 ? 16 : 128)).All(b => b));
            }
            finally
            {
                Blank(objDevice);
            }
        }

        [Fact]
        public void LiveEditingReportsTheRingBufferLengthThatWasSet()
        {
            CCapDevice objDevice = Device(UVC);
            ConcurrentQueue<TIMESHIFT_EVENT_INFO> queueInfo = new ConcurrentQueue<TIMESHIFT_EVENT_INFO>();
            EventHandler objHandler = (s, e) =>
            {
                TIMESHIFT_EVENT_INFO objInfo = ((CtrlArgs)e).CtrlCode as TIMESHIFT_EVENT_INFO;
                if (objInfo != null && objInfo.strDisplayName == UVC)
                {
                    queueInfo.Enqueue(objInfo);
                }
            };
            m_objCtrl.RegEvent(CTRL_EVENT_ID.TIMESHIFT_INFO, objHandler);
            try
            {
                PREVIEW_PARAM objPreview = Preview(UVC, "1280x720", 30);
                objPreview.bIsLiveEditMode = true;
                Assert.True(m_objCtrl.StartUvcTestPreview(objPreview));

                // 90 s, in 100 ns
                Assert.True(m_objCtrl.SetCommand(CTRL_CMD.SET_SBE_CALLBACK, new Dictionary<bool, long> { { true, 900000000L } }));

                TIMESHIFT_EVENT_INFO objLast;
                // Drains events from before the change, so the two awaited below come after it.
                while (queueInfo.TryDequeue(out objLast)) { }
                Assert.True(SpinWait.SpinUntil(() => queueInfo.Count >= 2, 3000));
                objLast = queueInfo.Last();
                Assert.True(objLast.bIsRingBuffer);
                Assert.Equal(900000000L, objLast.lDuration);
            }
            finally
            {
                m_objCtrl.UnRegEvent(CTRL_EVENT_ID.TIMESHIFT_INFO, objHandler);
                Blank(objDevice);
            }
        }

        #endregion

        #region Rules

        [Fact]
        public void PreviewRequestsThatCannotBeMetFail()
        {
            CCapDevice objDevice = Device(PIP);
            try
            {
                // a display name must match a device exactly
                Assert.False(m_objCtrl.StartPIPPreview(Preview("DorteRo PIP", "1280x720", 30)));

                // timeshift and live editing exclude each other
                PREVIEW_PARAM objPreview = Preview(PIP, "1280x720", 30);
                objPreview.bIsTimeShiftMode = true;
                objPreview.bIsLiveEditMode = true;
                Assert.False(m_objCtrl.StartPIPPreview(objPreview));

                // Both refused requests leave the device blank, with no PIP graph built.
                Assert.Equal(DeviceState.BLANK_STATE, objDevice.DeviceState);
                Assert.DoesNotContain(CStandInDevice.GraphsOf(PIP), g => g.IsGraphBuilt);
            }
            finally
            {
                Blank(objDevice);
            }
        }

        [Fact]
        public void PreviewWithTheSameProfileKeepsTheGraphAndAnotherRateRebuildsIt()
        {
            CCapDevice objDevice = Device(UVC);
            try
            {
                Assert.True(objDevice.StartPreviewMode(Preview(UVC, "1280x720", 30)));
                // the stand-in keeps one graph object per device: mark the graph, building a graph clears the mark
                Graph<SingleControl>(UVC).SetCurrentPos(100);

                // Same resolution and rate: the graph is kept, so the position marked with
                // SetCurrentPos(100) stays at 100 or above.
                Assert.True(objDevice.StartPreviewMode(Preview(UVC, "1280x720", 30)));
                Assert.True(Position(objDevice) >= 100);

                // A new rate rebuilds the graph, which resets the position below 100 and reports
                // 60 fps.
                Assert.True(objDevice.StartPreviewMode(Preview(UVC, "1280x720", 60)));
                Assert.True(Position(objDevice) < 100);
                Assert.Equal(new uint[] { 1280, 720, 60 }, GraphFormat(objDevice));
            }
            finally
            {
                Blank(objDevice);
            }
        }

        [Fact]
        public void StopWhileRecordingGoesBackToBlankAndClosesTheGraph()
        {
            CCapDevice objDevice = Device(UVC);
            try
            {
                Assert.True(m_objCtrl.StartUvcTestPreview(Preview(UVC, "1280x720", 30)));
                Assert.True(objDevice.StartRecordMode(new RECORD_PARAM { strDisplayName = UVC, strPath = m_strSaveFolder, strFileName = "clip", objUserProfile = Profile("1280x720", 30) }));

                // Going straight from recording to BLANK must close both the record and the main
                // graph, leaving none built.
                Assert.True(objDevice.ChangeState(DeviceState.BLANK_STATE, null, true));

                Assert.Equal(DeviceState.BLANK_STATE, objDevice.DeviceState);
                Assert.DoesNotContain(CStandInDevice.GraphsOf(UVC), g => g.IsGraphBuilt);
            }
            finally
            {
                Blank(objDevice);
            }
        }

        [Fact]
        public void RecordIntoAFolderThatIsGoneFallsBackToPreview()
        {
            CCapDevice objDevice = Device(UVC);
            try
            {
                Assert.True(m_objCtrl.StartUvcTestPreview(Preview(UVC, "1280x720", 30)));
                // The "gone" folder is never created, yet StartRecordMode still returns true; the
                // fallback to preview comes later.
                Assert.True(objDevice.StartRecordMode(new RECORD_PARAM { strDisplayName = UVC, strPath = Path.Combine(m_strSaveFolder, "gone"), strFileName = "clip", objUserProfile = Profile("1280x720", 30) }));

                // the device's once-a-second check finds the folder gone; let that check finish
                Assert.True(SpinWait.SpinUntil(() => objDevice.DeviceState == DeviceState.PREVIEW_STATE, 3000));
                // The state and the sub-graph each get their own 3 s wait, so the test does not
                // depend on which of them changes first.
                Assert.True(SpinWait.SpinUntil(() => !Graph<SingleControl>(UVC).HasSubGraph((uint)AVGraphMode.GRAPH_REC), 3000));
            }
            finally
            {
                Blank(objDevice);
            }
        }

        [Fact]
        public void DesktopCapturePreviewsASourceTheSinkListsAndFailsWithProcessNotFoundForAnother()
        {
            CCapDevice objDevice = Device(DESKTOP);
            ConcurrentBag<uint> bagCode = new ConcurrentBag<uint>();
            // GRAPH_INFO codes of the desktop device collect in bagCode for the failure check at
            // the end.
            EventHandler objHandler = RegGraphInfo(DESKTOP, bagCode);
            try
            {
                // stubs/GraphServer/GraphServerDesktop.txt: the source "Desktop" (1920x1080) and one microphone
                object objList = new List<DTVCAP_PRCSINFO>();
                // The call fills the list passed by ref; the test expects exactly one listed
                // source.
                Assert.True(m_objCtrl.GetCommand(CTRL_CMD.SCREENCAPTURE_PROCESS_INFO, ref objList));
                DTVCAP_PRCSINFO objDesktop = Assert.Single((List<DTVCAP_PRCSINFO>)objList);
                Assert.Equal(new object[] { "Desktop", 1920u, 1080u }, new object[] { objDesktop.strProcessName, objDesktop.unWidth, objDesktop.unHeight });

                PREVIEW_PARAM objPreview = Preview(DESKTOP, "1280x720", 30);
                objPreview.bIsScreenCapture = true;
                objPreview.objPrcInfo = objDesktop;
                objPreview.strMicName = "Microphone (Stand-in USB Microphone)";
                // The sink graph's desktop parameters must carry the profile's 1280x720 at 30 fps
                // and the chosen microphone name.
                Assert.True(m_objCtrl.StartPIPPreview(objPreview));
                SinkControl objGraph = Graph<SinkControl>(DESKTOP);
                dynamic objDesktopParam = ((dynamic)objGraph.GraphParam).dtParam;
                Assert.Equal(GRAPH_STATE.RUNNING, objGraph.State);
                Assert.Equal(new uint[] { 1280, 720, 30 }, new uint[] { objDesktopParam.VideoFormat.dwWidth, objDesktopParam.VideoFormat.dwHeight, objDesktopParam.VideoFormat.dwFrameRate });
                Assert.Equal(objPreview.strMicName, (string)objDesktopParam.AudioDevInfo.bstrName);
                Assert.Equal(DeviceState.PREVIEW_STATE, objDevice.DeviceState);
                Blank(objDevice);

                // A window the list does not hold: StartPreviewMode fails, GRAPH_INFO must report
                // code 128, and the device stays blank.
                objPreview.objPrcInfo = new DTVCAP_PRCSINFO { strProcessName = "no-such-window" };
                Assert.False(objDevice.StartPreviewMode(objPreview));

                Assert.Contains(128u, bagCode);
                Assert.Equal(DeviceState.BLANK_STATE, objDevice.DeviceState);
            }
            finally
            {
                m_objCtrl.UnRegEvent(CTRL_EVENT_ID.GRAPH_INFO, objHandler);
                Blank(objDevice);
            }
        }

        [Fact]
        public void CoppFailureOfTheSourceGraphRaisesTheCoppFlag()
        {
            // a device whose COPP no earlier job started: the device keeps a started session
            CCapDevice objDevice = Device(HDMI);
            ConcurrentBag<uint> bagFlag = new ConcurrentBag<uint>();
            EventHandler objHandler = RegGraphInfo(HDMI, bagFlag);
            try
            {
                PREVIEW_PARAM objPreview = Preview(HDMI, "1280x720", 60);
                Assert.True(objDevice.StartPreviewMode(objPreview));
                // the device's first check has run; live editing brings the source graph, which stops before the next
                Assert.True(SpinWait.SpinUntil(() => !bagFlag.IsEmpty, 3000));
                // The timer is paused while live editing starts and the source graph stops, and
                // resumed afterwards, so the next check sees the stopped source graph.
                objDevice.PauseCheckGraphTimer(true);
                CTIMESHIFT_STATE_PARAM objTimeshift;
                // SetTimeShiftParam turns the preview parameters into the CTIMESHIFT_STATE_PARAM
                // that LIVE_EDITING_STATE takes.
                Assert.True(objDevice.SetTimeShiftParam(objPreview, out objTimeshift));
                Assert.True(objDevice.ChangeState(DeviceState.LIVE_EDITING_STATE, objTimeshift, true));
                Assert.True(objDevice.ChangeAction(DeviceAction.STOP));
                objDevice.PauseCheckGraphTimer(false);

                // The COPP flag is one bit of the GRAPH_INFO code: the code ANDed with 1 <<
                // BIT_FLAG_COPP must be non-zero.
                Assert.True(SpinWait.SpinUntil(() => bagFlag.Any(f => (f & (1u << (int)CALLBACK_BIT_FLAG.BIT_FLAG_COPP)) != 0), 5000));
            }
            finally
            {
                m_objCtrl.UnRegEvent(CTRL_EVENT_ID.GRAPH_INFO, objHandler);
                Blank(objDevice);
            }
        }

        #endregion

        // collects the GRAPH_INFO codes of a device until the handler is unregistered
        private EventHandler RegGraphInfo(string strDisplayName, ConcurrentBag<uint> bagCode)
        {
            EventHandler objHandler = (s, e) =>
            {
                Dictionary<string, uint> dictInfo = ((CtrlArgs)e).CtrlCode as Dictionary<string, uint>;
                uint unCode;
                // TryGetValue skips events that carry no code for this device.
                if (dictInfo != null && dictInfo.TryGetValue(strDisplayName, out unCode))
                {
                    bagCode.Add(unCode);
                }
            };
            // The caller must pass the returned handler to UnRegEvent, as each caller does in
            // finally.
            m_objCtrl.RegEvent(CTRL_EVENT_ID.GRAPH_INFO, objHandler);
            return objHandler;
        }

        private CCapDevice Device(string strDisplayName)
        {
            CCapDevice objDevice;
            // Fails the test if the library has no active device with exactly this name.
            Assert.True(m_objCtrl.GetActiveDevice(strDisplayName, out objDevice));
            return objDevice;
        }

        private PREVIEW_PARAM Preview(string strDisplayName, string strResolution, int nFPS)
        {
            // Every preview saves under the run's save folder as "capture"; callers change flags
            // on the returned object.
            return new PREVIEW_PARAM { strDisplayName = strDisplayName, strPath = m_strSaveFolder, strFileName = "capture", objUserProfile = Profile(strResolution, nFPS) };
        }

        // previews the UVC device, then streams it to the URLs with their keys
        private bool StartStream(CCapDevice objDevice, bool bFtlMode, string[] arrUrl, string[] arrKey)
        {
            // The preview is asserted here, so a false return from StartStream means the stream
            // step itself failed. Keys pair with URLs by index, and the same profile is also the
            // only entry of the multi-stream list.
            Assert.True(m_objCtrl.StartUvcTestPreview(Preview(UVC, "1280x720", 30)));
            CREG_USER_PROFILE objProfile = Profile("1280x720", 30);
            objProfile.bFtlMode = bFtlMode;
            objProfile.AllStreamKeyUrlInfo.StreamUrlList.AddRange(arrUrl);
            objProfile.AllStreamKeyUrlInfo.StreamKeyList.AddRange(arrKey);
            return objDevice.StartStreamMode(new STREAM_PARAM { strDisplayName = UVC, strFileName = "live", objUserProfile = objProfile, objMultiStreamProfileList = new List<CREG_USER_PROFILE> { objProfile } });
        }

        private PREVIEW_PARAM LiveEdit(string strDisplayName)
        {
            PREVIEW_PARAM objPreview = Preview(strDisplayName, "1280x720", 30);
            objPreview.bIsLiveEditMode = true;
            // Live editing gets the same 600 s buffer that Timeshift uses.
            objPreview.unBufferTime = 600;
            return objPreview;
        }

        // a timeshift of the PIP device, buffering 600 s
        private PREVIEW_PARAM Timeshift(GARVIDEX_PROFILE_RECORD_FORMAT eFormat)
        {
            PREVIEW_PARAM objPreview = Preview(PIP, "1280x720", 30);
            objPreview.bIsTimeShiftMode = true;
            objPreview.unBufferTime = 600;
            objPreview.objUserProfile.eFormat = eFormat;
            return objPreview;
        }

        private static CREG_USER_PROFILE Profile(string strResolution, int nFPS)
        {
            return new CREG_USER_PROFILE(false) { strResolution = strResolution, nFPS = nFPS };
        }

        private static T Graph<T>(string strDisplayName) where T : CStandInGraph
        {
            // Single throws unless exactly one graph of type T is built for the device, so a built
            // graph left over from an earlier step fails the test.
            return CStandInDevice.GraphsOf(strDisplayName).OfType<T>().Single(g => g.IsGraphBuilt);
        }

        private static uint[] GraphFormat(CCapDevice objDevice)
        {
            uint unWidth = 0, unHeight = 0, unFps = 0;
            // The cast throws InvalidCastException for a device that is not a
            // CCapSingleGraphDevice; GraphFormat and Position are only used on the UVC device.
            Assert.True(((CCapSingleGraphDevice)objDevice).GetDeviceGraphParameter(ref unWidth, ref unHeight, ref unFps));
            return new[] { unWidth, unHeight, unFps };
        }

        private static double Position(CCapDevice objDevice)
        {
            double dPos = 0, dDuration = 0;
            Assert.True(((CCapSingleGraphDevice)objDevice).GetMediaPosition(ref dPos, ref dDuration));
            return dPos;
        }

        private static void Blank(CCapDevice objDevice)
        {
            // Asserted, so a device that cannot return to blank fails the test in its finally
            // rather than leaving state for the next test.
            Assert.True(objDevice.ChangeState(DeviceState.BLANK_STATE, null, true));
        }
    }
}
