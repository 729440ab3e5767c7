/*
 * Exercises a shared CControllayer in three ways: its GetCommand quality queries, its
 * support-report sender and the Twitch server ping. Each query boxes a request object, passes it
 * by ref to GetCommand and casts back what the controller leaves there. The report tests catch the
 * posted form with an HttpListener whose URL is written to the current user's registry before each
 * test and removed after it. The ping tests start CPingServer on a URL list and then read
 * FastestIndex and the per-server results. All three classes share the "Controllayer" xUnit
 * collection, so their tests run one at a time while they change an environment variable, a
 * registry value and a fixed TCP port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Controllayer.REGISTRY.STRUCTURE;
using Controllayer.StreamPlug;
using Controllayer.USER_COLLECT_API.CybeRa;
using Microsoft.Win32;
using Xunit;

namespace Controllayer.Tests
{
    // What the library offers for a device: record qualities (GET_QUALITY_SUPPORT) and stream bitrates
    // (GET_STREAM_QUALITY_SUPPORT). GET_CARD_SUPPORT and the stream lists' resolutions go through
    // CCardSupport's WPF resource lookups (Application.Current.FindResource): PresentationFramework is absent
    // under Mono, so those parts are followed through the code, not run.
    [Collection("Controllayer")]
    public class SupportListTests
    {
        /// <summary>
        /// Device path that the quality queries name. The assertions below take its signal as
        /// 1920x1080@60 and its highest audio bitrate as 384 kbps.
        /// </summary>
        private const string UVC = @"@device:pnp:\\?\usb#vid_0000&pid_0001&mi_00#standin01#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global";
        /// <summary>
        /// Comes from the fixture. The tests only query it and never dispose it.
        /// </summary>
        private readonly CControllayer m_objCtrl;

        public SupportListTests(ControllayerFixture objFixture)
        {
            m_objCtrl = objFixture.Ctrl;
        }

        /// <summary>
        /// GetCommand takes a ref object, so the request is boxed first. A false return fails the
        /// calling test through the assert. The cast reads whatever object the command left in
        /// objParam.
        /// </summary>
        private QUALITY_PARAM Quality(string strDisplayName)
        {
            object objParam = new QUALITY_PARAM { strDisplayName = strDisplayName };
            Assert.True(m_objCtrl.GetCommand(CTRL_CMD.GET_QUALITY_SUPPORT, ref objParam));
            return (QUALITY_PARAM)objParam;
        }

        private static string Video(CREG_USER_PROFILE objProfile)
        {
            // Gives, for example, "1920x1080@60 60000kbps": resolution, fps and video bitrate in
            // kbps. Audio is left out and checked on its own.
            return string.Format("{0}@{1} {2}kbps", objProfile.strResolution, objProfile.nFPS, objProfile.nVideoBitrate);
        }

        [Fact]
        public void QualitiesFollowTheDeviceSignalAtTheBitrateItsPixelsNeed()
        {
            // Worked number: 1920 x 1080 = 2,073,600 pixels x 0.0289 gives about 59,927 kbps, so
            // 60000 is the first step at or above it.
            QUALITY_PARAM objQuality = Quality(UVC);

            // the 1920x1080@60 signal; the bitrate is the first offered step of at least 0.0289 kbps per pixel
            Assert.Equal("1920x1080@60 60000kbps", Video(objQuality.objHighQuality));
            // Mid quality matches high quality exactly, with no step down.
            Assert.Equal("1920x1080@60 60000kbps", Video(objQuality.objMidQuality));
            // 1280 x 720 = 921,600 pixels x 0.0289 gives about 26,634 kbps; 30000 is the step that
            // comes back.
            Assert.Equal("1280x720@60 30000kbps", Video(objQuality.objLowQuality));
            // audio: the device's highest bitrate (384 kbps) held to 192
            Assert.Equal(192, objQuality.objHighQuality.nAudioBitrate);
            // Two channels are expected alongside the capped audio bitrate.
            Assert.Equal(2, objQuality.objHighQuality.nAudioChannel);
        }

        [Fact]
        public void BestQualityHoldsASignalRateTheDeviceDoesNotOfferToItsHighestRate()
        {
            // The device line below gives a 1920x1080 signal at 144 fps, while its mode list goes
            // no higher than 60 fps.
            const string strName = "Stand-in 144 Capture";
            // A new GUID in the file name keeps runs from reading each other's device file.
            string strDevices = Path.Combine(Path.GetTempPath(), "settests-devices-" + Guid.NewGuid().ToString("N") + ".txt");
            // The fields are separated by " | " and the line ends in a newline.
            File.WriteAllText(strDevices, strName + " | " + strName + " | " + strName + " | USB\\VID_0000&PID_0144\\STANDIN144 | 01000101 | 1 | 1920 | 1080 | 144 | 1920x1080@60,1920x1080@30,1280x720@30 | 48000 | 2 | 16\n");
            // Points the device source at this file. It is cleared in the finally block so later
            // tests don't pick it up.
            Environment.SetEnvironmentVariable(GraphServer.CStandInDevice.ENV_DEVICE_FILE, strDevices);
            try
            {
                // Refreshing with true must succeed before the device can be queried by name. The
                // finally block repeats the call with false.
                Assert.True(m_objCtrl.RefreshVideoDeviceList(strName, true));

                // The 144 fps signal is held to the 60 fps mode, so the bitrate is the same 60000
                // as in the 1080p60 case above.
                Assert.Equal("1920x1080@60 60000kbps", Video(Quality(strName).objHighQuality));
            }
            finally
            {
                // Undoes the setup in reverse order: refresh with false, then clear the variable,
                // then delete the file.
                m_objCtrl.RefreshVideoDeviceList(strName, false);
                Environment.SetEnvironmentVariable(GraphServer.CStandInDevice.ENV_DEVICE_FILE, null);
                File.Delete(strDevices);
            }
        }

        [Fact]
        public void StreamBitratesAreTheOfferedStepsUpToTheServiceLimitAndTheDeviceAudioRange()
        {
            // Asks for the lists of offered bitrates for Twitch, as dictionaries.
            object objParam = new STREAM_SUPPORT_PARAM { strDisplayName = UVC, eServiceName = STREAM_SERVICE.SERVICE_TWITCH };
            Assert.True(m_objCtrl.GetCommand(CTRL_CMD.GET_STREAM_QUALITY_SUPPORT, ref objParam));
            STREAM_SUPPORT_PARAM objSupport = (STREAM_SUPPORT_PARAM)objParam;

            // The first listed step is 300 kbps.
            Assert.Equal(300, objSupport.dicVideoBitRateSupport.Values.First());
            // The top step is 8000 kbps, the service limit the test name refers to.
            Assert.Equal(8000, objSupport.dicVideoBitRateSupport.Values.Max());
            // 64 .. 384 kbps from the device, in 32 kbps steps
            Assert.Equal(Enumerable.Range(0, 11).Select(i => 64 + 32 * i), objSupport.dicAudioBitRateSupport.Values);
        }

        [Fact]
        public void BestStreamQualityTakesTheServiceBitrateTheDeviceOffers()
        {
            // Same command id as above, but a STREAM_QUALITY_PARAM with eReqLv returns a single
            // profile instead of lists.
            object objParam = new STREAM_QUALITY_PARAM { strDisplayName = UVC, eServiceName = STREAM_SERVICE.SERVICE_TWITCH, eReqLv = STREAM_QUALITY.QUALITY_BEST };
            Assert.True(m_objCtrl.GetCommand(CTRL_CMD.GET_STREAM_QUALITY_SUPPORT, ref objParam));
            CREG_USER_PROFILE objQuality = ((STREAM_QUALITY_PARAM)objParam).objRetQuality;

            // 4500 kbps, although the offered list goes up to 8000.
            Assert.Equal(4500, objQuality.nVideoBitrate);
            // 128 kbps, out of the device's 64 to 384 kbps range.
            Assert.Equal(128, objQuality.nAudioBitrate);
        }

        [Fact]
        public void YouTubeStreamBitrateIsTheServiceBitrateForTheResolution()
        {
            // With the 4K flag set, YouTube's bitrate for this device is 20000 kbps.
            object objParam = new STREAM_VIDEO_BITRATE_INFO { strDisplayName = UVC, eService = STREAM_SERVICE.SERVICE_YOUTUBE, bIs4KResolution = true };
            Assert.True(m_objCtrl.GetCommand(CTRL_CMD.GET_STREAM_VIDEO_BITRATE, ref objParam));
            Assert.Equal(20000, ((STREAM_VIDEO_BITRATE_INFO)objParam).nVideoBitrate);

            // A new object without the flag (false by default) gives 4500 for the same device.
            objParam = new STREAM_VIDEO_BITRATE_INFO { strDisplayName = UVC, eService = STREAM_SERVICE.SERVICE_YOUTUBE };
            Assert.True(m_objCtrl.GetCommand(CTRL_CMD.GET_STREAM_VIDEO_BITRATE, ref objParam));
            Assert.Equal(4500, ((STREAM_VIDEO_BITRATE_INFO)objParam).nVideoBitrate);
        }
    }

    // The support report (CControllayer.oUserReportApi) posts its form to the UserReportUrl setting,
    // here a listener on this machine. The report with system information (bCanSendSystemInfo) reads
    // Assembly.GetEntryAssembly(), which is null in the test runner's domain: that branch is not run here.
    [Collection("Controllayer")]
    public class SupportReportTests : IDisposable
    {
        /// <summary>
        /// Key under the current user where the controller reads UserReportUrl.
        /// </summary>
        private const string REG_PATH = "SOFTWARE\\DorteRo\\RECentral 3";
        private readonly ControllayerFixture m_objFixture;
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own listener, started
        /// in the constructor and closed in Dispose.
        /// </summary>
        private readonly HttpListener m_objListener = new HttpListener();

        public SupportReportTests(ControllayerFixture objFixture)
        {
            m_objFixture = objFixture;
            string strUrl = ControllayerFixture.Listen(m_objListener);
            using (RegistryKey objKey = Registry.CurrentUser.CreateSubKey(REG_PATH))
            {
                // Sends the report to the test listener instead of the configured server.
                objKey.SetValue("UserReportUrl", strUrl + "support_api.php");
            }
        }

        public void Dispose()
        {
            m_objListener.Close();
            using (RegistryKey objKey = Registry.CurrentUser.CreateSubKey(REG_PATH))
            {
                // Passing false means no exception is thrown if the value is already gone.
                objKey.DeleteValue("UserReportUrl", false);
            }
        }

        // sends the report as the app does, on a thread set to ja-JP; the listener answers strReply and hands back the form
        private bool Send(UserInfo objInfo, string strReply, out Dictionary<string, string> dicForm)
        {
            // The context is requested before the sender starts, so the incoming POST is caught.
            Task<HttpListenerContext> objTask = m_objListener.GetContextAsync();
            bool bResult = false;
            // The send runs on its own thread because Send waits for the reply that this thread
            // writes only after reading the form. Sending here would block both sides.
            Thread objThread = new Thread(() =>
            {
                UserReportApi objApi = m_objFixture.Ctrl.oUserReportApi;
                objApi.SetUserInfo(objInfo);
                bResult = objApi.Send();
            });
            // The ja-JP culture is what produces "Japan" in the country and description fields.
            objThread.CurrentCulture = new System.Globalization.CultureInfo("ja-JP");
            objThread.Start();

            Assert.True(objTask.Wait(15000), "no report arrived");
            HttpListenerContext objContext = objTask.Result;
            Assert.Equal("POST", objContext.Request.HttpMethod);
            Assert.Equal("application/x-www-form-urlencoded", objContext.Request.ContentType);
            string strBody;
            using (StreamReader objReader = new StreamReader(objContext.Request.InputStream))
            {
                strBody = objReader.ReadToEnd();
            }
            // Each pair is split on its first '=' and only the value is URL-decoded. A field
            // without '=' would make a[1] throw, and a repeated key would make ToDictionary throw.
            dicForm = strBody.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => WebUtility.UrlDecode(a[1]));
            // Disposing the writer flushes the reply into the response stream before Close sends
            // it.
            using (StreamWriter objWriter = new StreamWriter(objContext.Response.OutputStream))
            {
                objWriter.Write(strReply);
            }
            objContext.Response.Close();
            // Join makes sure bResult is read only after Send has returned on the other thread.
            Assert.True(objThread.Join(15000));
            return bResult;
        }

        [Fact]
        public void ProblemReportPostsTheUserTheProductAndTheDescription()
        {
            // The '&' in the description checks that the sender encodes it. Unencoded, it would
            // split the field during parsing.
            UserInfo objInfo = new UserInfo { eType = ReportType.PROBLEM_REPORT, strProductName = "RECentral", strDeviceName = "Stand-in UVC Capture", strDescription = "no picture & no sound", strReporter = "bob", strEmail = "bob@example.com" };
            Dictionary<string, string> dicForm;
            Assert.True(Send(objInfo, "success", out dicForm));

            Assert.Equal("bob", dicForm["name"]);
            Assert.Equal("bob@example.com", dicForm["email"]);
            Assert.Equal("RECentral", dicForm["product"]);
            Assert.Equal("Stand-in UVC Capture", dicForm["product_model"]);
            Assert.Equal("Japan", dicForm["country"]);
            // the region of the culture first, then the user's text
            Assert.StartsWith("Japan(", dicForm["description"]);
            // Four spaces separate the closing parenthesis from the user's text.
            Assert.EndsWith(")    no picture & no sound", dicForm["description"]);
        }

        [Fact]
        public void AdviceReportNamesNoProduct()
        {
            UserInfo objInfo = new UserInfo { eType = ReportType.ADVICE_REPORT, strProductName = "RECentral", strDeviceName = "Stand-in UVC Capture", strDescription = "dark theme", strReporter = "bob", strEmail = "bob@example.com" };
            Dictionary<string, string> dicForm;
            Assert.True(Send(objInfo, "success", out dicForm));

            // Advice reports send "none" even though a product and device were set.
            Assert.Equal("none", dicForm["product"]);
            Assert.Equal("none", dicForm["product_model"]);
            Assert.Contains(")    Advice:  dark theme", dicForm["description"]);
        }

        [Fact]
        public void SendFailsWhenTheServerDoesNotAnswerSuccess()
        {
            UserInfo objInfo = new UserInfo { eType = ReportType.PROBLEM_REPORT, strProductName = "RECentral", strDeviceName = "Stand-in UVC Capture", strDescription = "no sound", strReporter = "bob", strEmail = "bob@example.com" };
            Dictionary<string, string> dicForm;
            // Any reply other than "success" makes Send return false. The form is still captured
            // but not checked.
            Assert.False(Send(objInfo, "error: invalid email", out dicForm));
        }
    }

    // The stream-server ping (CPingServer) as the app drives it for Twitch ingest servers. TwitchPing times a TCP
    // connect to the server's IPv4 address on the code's fixed port 1935: the servers here are named by this machine's
    // names and only a listener on 127.0.0.1:1935 answers.
    [Collection("Controllayer")]
    public class StreamServerPingTests
    {
        /// <summary>
        /// Each URL gets the stream key "key". StartPingServer returns before the results exist, so
        /// callers poll.
        /// </summary>
        private static CPingServer Ping(params string[] arrUrl)
        {
            CPingServer objPing = new CPingServer { eService = STREAM_SERVICE.SERVICE_TWITCH };
            objPing.Initialize(arrUrl.Select(s => new STREAM_LIB_STREAM_INFO { strUrl = s, strStreamKey = "key" }).ToList());
            objPing.StartPingServer();
            return objPing;
        }

        [Fact]
        public void TheServerThatAnswersIsPicked()
        {
            // Started before the ping so that the connect to the loopback port can succeed.
            TcpListener objServer = new TcpListener(IPAddress.Loopback, 1935);
            objServer.Start();
            // a server listed without URL is never pinged
            CPingServer objPing = Ping("", "rtmp://localhost/app");
            try
            {
                // Waits up to 5 s for a result. FastestIndex stays negative until a server
                // answers.
                Assert.True(SpinWait.SpinUntil(() => objPing.FastestIndex >= 0, 5000));

                // Index 1, because the empty URL at index 0 is skipped.
                Assert.Equal(1, objPing.FastestIndex);
                Assert.Equal("rtmp://localhost/app", objPing.GetStreamInfo(1).strUrl);
                // The measured result must be under 3000.
                Assert.True(objPing.GetPingResult(1) < 3000);
                // the other servers keep their places
                Assert.Equal("", objPing.GetStreamInfo(0).strUrl);
            }
            finally
            {
                // The ping is shut down before the listener stops.
                objPing.Uninitialize();
                objServer.Stop();
            }
        }

        [Fact]
        public void NoServerIsPickedWhenNoneAnswers()
        {
            // No listener is started, so the connect fails unless something else on the machine
            // holds that port.
            CPingServer objPing = Ping("rtmp://localhost/app");
            try
            {
                // a failed ping leaves nothing to see: run one more the way the ping task does, and see it fail
                Assert.False(objPing.PingServerHandler(0));

                // -1 means no server was picked.
                Assert.Equal(-1, objPing.FastestIndex);
                Assert.False(objPing.IsAllTaskSuccess);
                // A server that failed reports uint.MaxValue as its result.
                Assert.Equal(uint.MaxValue, objPing.GetPingResult(0));
                Assert.Equal("rtmp://localhost/app", objPing.GetStreamInfo(0).strUrl);
            }
            finally
            {
                objPing.Uninitialize();
            }
        }
    }
}
