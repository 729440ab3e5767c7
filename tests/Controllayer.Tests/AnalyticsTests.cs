/*
 * These tests check what the GA4 sender posts for the language event. The constructor opens an
 * HttpListener for each test and points the sender's URL setting at it through a registry value
 * under the current user. Each request's query and JSON body are then read back and checked. A
 * test must start the shared static sender, either through the header init or StartSending, before
 * any request can arrive. Dispose turns reporting off, shuts the dispatcher down with a bounded
 * wait, replaces it with a fresh one and deletes the registry value, so the next test starts from
 * the same static state.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Controllayer.EMBWEB;
using Controllayer.USER_COLLECT_API;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Controllayer.Tests
{
    // The GA4 endpoint is a listener on this machine, named by the Ga4Url setting as the app's settings would.
    [Collection("Controllayer")]
    public class AnalyticsTests : IDisposable
    {
        private const string REG_PATH = "SOFTWARE\\DorteRo\\RECentral 3";
        private readonly ControllayerFixture m_objFixture;
        private readonly HttpListener m_objListener = new HttpListener();
        private string m_strQuery;

        public AnalyticsTests(ControllayerFixture objFixture)
        {
            m_objFixture = objFixture;

            // The setting is written before the test sends anything, so the sender posts to this
            // listener's address with mp/collect appended.
            string strUrl = ControllayerFixture.Listen(m_objListener);
            using (RegistryKey objKey = Registry.CurrentUser.CreateSubKey(REG_PATH))
            {
                objKey.SetValue(Ga4Sender.REG_GA4_URL, strUrl + "mp/collect");
            }
        }

        public void Dispose()
        {
            Ga4Sender.bIsAccesstoUse = false;
            // Shutdown waits for the sending thread, which a failed test may never have started
            Task.Run(Ga4Sender.sendingDispatcher.Shutdown).Wait(5000);
            // The old dispatcher has been shut down, so a new one is put in place for the next
            // test's StartSending or header init to start.
            Ga4Sender.sendingDispatcher = new SimpleDispatcher();
            m_objListener.Close();
            using (RegistryKey objKey = Registry.CurrentUser.CreateSubKey(REG_PATH))
            {
                objKey.DeleteValue(Ga4Sender.REG_GA4_URL, false);
            }
        }

        private JObject Receive()
        {
            // Each call takes exactly one request, so a test expecting two events calls this
            // twice, in order. The 15-second wait turns a missing request into a failed assertion
            // instead of a hang.
            Task<HttpListenerContext> objTask = m_objListener.GetContextAsync();
            Assert.True(objTask.Wait(15000), "no GA4 request arrived");
            HttpListenerContext objContext = objTask.Result;
            // The query is kept because the measurement ID is sent in the URL, not in the body.
            m_strQuery = objContext.Request.Url.Query;
            string strBody;
            using (StreamReader objReader = new StreamReader(objContext.Request.InputStream))
            {
                strBody = objReader.ReadToEnd();
            }
            // Answering and closing the response lets the sender's request complete.
            objContext.Response.StatusCode = 204;
            objContext.Response.Close();
            return JObject.Parse(strBody);
        }

        private void StartSending()
        {
            // This sets the IDs the header init would otherwise fill and enables reporting before
            // starting the dispatcher, so the events a test queues are sent.
            Ga4Library.mUserInfo.strClientId = "client-1";
            Ga4Library.mUserInfo.strUserId = "client-1";
            Ga4Sender.bIsAccesstoUse = true;
            Ga4Sender.sendingDispatcher.Start();
        }

        [Fact]
        public void LanguageEventCarriesTheUserAndTheCulture()
        {
            // as the app starts analytics: the header init fills the user and starts the sending thread
            m_objFixture.Ctrl.Ga4Controller.GoogleAnalyzeHeaderInit("{5d1c-77}", "4.0.1", "ja-JP", "JP", true);
            m_objFixture.Ctrl.Ga4Controller.SendGaUserInfoEvent("ja-JP");

            JObject objBody = Receive();
            Assert.Contains("measurement_id=" + Ga4Sender.GA4_MEASUREMENT_ID, m_strQuery);
            // The braces around the client ID given to the header init are dropped, so {5d1c-77}
            // is sent as 5d1c-77 for both IDs.
            Assert.Equal("5d1c-77", (string)objBody["client_id"]);
            Assert.Equal("5d1c-77", (string)objBody["user_id"]);
            Assert.Equal("RECentralV4", (string)objBody["user_properties"]["Application_Name"]["value"]);
            Assert.Equal("4.0.1", (string)objBody["user_properties"]["Application_Version"]["value"]);
            Assert.Equal("ja-JP", (string)objBody["user_properties"]["Current_Language"]["value"]);
            Assert.Equal("JP", (string)objBody["user_properties"]["System_Country"]["value"]);

            JObject objEvent = (JObject)objBody["events"][0];
            Assert.Equal(Ga4Library.GA_EVENT_LANGUAGE_SETTING, (string)objEvent["name"]);
            Assert.Equal("AP Operations", (string)objEvent["params"]["Device_Name"]);
            Assert.Equal("ja-JP", (string)objEvent["params"]["Event_Description"]);
        }

        [Fact]
        public void LanguageEventIsSentOnlyWhenTheCultureChanged()
        {
            StartSending();
            m_objFixture.Ctrl.Ga4Controller.SendGaUserInfoEvent("fr-FR");
            // FR-fr differs from fr-FR only in case, and no request is expected for it: the second
            // Receive gets de-DE. The culture is therefore compared without regard to case.
            m_objFixture.Ctrl.Ga4Controller.SendGaUserInfoEvent("FR-fr");
            m_objFixture.Ctrl.Ga4Controller.SendGaUserInfoEvent("de-DE");

            Assert.Equal("fr-FR", (string)Receive()["events"][0]["params"]["Event_Description"]);
            Assert.Equal("de-DE", (string)Receive()["events"][0]["params"]["Event_Description"]);
        }

        [Fact]
        public void NothingIsSentWhileUsageReportingIsOff()
        {
            StartSending();
            // The ko-KR event, sent while reporting is off, must produce no request; the only
            // request received carries it-IT.
            Ga4Sender.bIsAccesstoUse = false;
            m_objFixture.Ctrl.Ga4Controller.SendGaUserInfoEvent("ko-KR");
            Ga4Sender.bIsAccesstoUse = true;
            m_objFixture.Ctrl.Ga4Controller.SendGaUserInfoEvent("it-IT");

            Assert.Equal("it-IT", (string)Receive()["events"][0]["params"]["Event_Description"]);
        }
    }
}
