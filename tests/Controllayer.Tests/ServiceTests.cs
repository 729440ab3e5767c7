/*
 * Checks that plug and click messages sent through AVerLogin reach the library as REFLASH_DEVICE
 * and HOT_BUTTON events, and that a plug message changes the device count. Each test registers a
 * handler that records the event's CtrlCode and signals a wait handle, sends the message, waits up
 * to 5 s and unregisters in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace Controllayer.Tests
{
    // Messages of the RECentral service (the stand-in in stubs/GraphServer/AVerLogin.cs) reach the library
    // through the IAverCallback connection that InitService opened.
    [Collection("Controllayer")]
    public class ServiceTests
    {
        private const string UVC_PNP = "USB\\VID_0000&PID_0001&MI_00\\STANDIN01";
        private readonly ControllayerFixture m_objFixture;

        public ServiceTests(ControllayerFixture objFixture)
        {
            m_objFixture = objFixture;
            // Waits up to 250 × 20 ms = 5 s for the callback connection to appear, and carries on
            // without failing if none does.
            for (int i = 0; i < 250 && GraphServer.AVerLogin.ConnectionCount == 0; i++)
            {
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void PlugMessageRefreshesTheDeviceList()
        {
            const string strPnpID = "USB\\VID_0000&PID_0002\\STANDIN02";
            string strDevices = Path.Combine(Path.GetTempPath(), "svctests-devices-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(strDevices, File.ReadAllLines(GraphServer.CStandInDevice.DeviceFilePath));
            // The temporary list is the default one plus a second device with strPnpID, so
            // GET_DEVICE_NUM should go from 4 to 5.
            File.AppendAllText(strDevices, "Stand-in Cam Two | Stand-in Cam Two | Stand-in Cam Two | " + strPnpID + " | 01000101 | 1 | 1280 | 720 | 30 | 1280x720@30 | 48000 | 2 | 16\n");

            List<object> listRefresh = new List<object>();
            SemaphoreSlim objSignal = new SemaphoreSlim(0);
            // The semaphore counts events, so each Wait takes exactly one refresh even if it
            // arrived earlier; the list is locked because both the handler and the test thread use
            // it.
            EventHandler eHandler = (s, e) => { lock (listRefresh) { listRefresh.Add(((CtrlArgs)e).CtrlCode); } objSignal.Release(); };
            m_objFixture.Ctrl.RegEvent(CTRL_EVENT_ID.REFLASH_DEVICE, eHandler);
            try
            {
                // the device is plugged in: the service now lists it and says so
                Environment.SetEnvironmentVariable(GraphServer.CStandInDevice.ENV_DEVICE_FILE, strDevices);
                // The list is switched before the message is sent, so the refresh the message
                // causes already reads the new device.
                Assert.Equal(1, GraphServer.AVerLogin.SendPlug(strPnpID, true));
                Assert.True(objSignal.Wait(5000));
                Assert.Equal(new object[] { strPnpID }, listRefresh);
                object objNum = 0;
                Assert.True(m_objFixture.Ctrl.GetCommand(CTRL_CMD.GET_DEVICE_NUM, ref objNum));
                Assert.Equal(5, (int)objNum);
                CapDevice.CCapDevice objDevice;
                Assert.True(m_objFixture.Ctrl.GetActiveDevice("Stand-in Cam Two", out objDevice));

                // and unplugged again
                Environment.SetEnvironmentVariable(GraphServer.CStandInDevice.ENV_DEVICE_FILE, null);
                // With the variable cleared the refresh reads the default list again, and the
                // count falls back to 4.
                Assert.Equal(1, GraphServer.AVerLogin.SendPlug(strPnpID, false));
                Assert.True(objSignal.Wait(5000));
                // Both refresh events carry the same PnP id as their CtrlCode.
                Assert.Equal(new object[] { strPnpID, strPnpID }, listRefresh);
                objNum = 0;
                Assert.True(m_objFixture.Ctrl.GetCommand(CTRL_CMD.GET_DEVICE_NUM, ref objNum));
                Assert.Equal(4, (int)objNum);
            }
            finally
            {
                Environment.SetEnvironmentVariable(GraphServer.CStandInDevice.ENV_DEVICE_FILE, null);
                m_objFixture.Ctrl.UnRegEvent(CTRL_EVENT_ID.REFLASH_DEVICE, eHandler);
                File.Delete(strDevices);
            }
        }

        [Fact]
        public void ClickMessageIsPostedAsHotButtonOfTheDevice()
        {
            Dictionary<string, string> dicClick = null;
            ManualResetEventSlim objSignal = new ManualResetEventSlim(false);
            EventHandler eHandler = (s, e) => { dicClick = (Dictionary<string, string>)((CtrlArgs)e).CtrlCode; objSignal.Set(); };
            m_objFixture.Ctrl.RegEvent(CTRL_EVENT_ID.HOT_BUTTON, eHandler);
            try
            {
                Assert.Equal(1, GraphServer.AVerLogin.SendClick(UVC_PNP, "2"));
                Assert.True(objSignal.Wait(5000));
                // The event carries a one-entry dictionary that maps the PnP id to the button
                // value sent, here "2".
                Assert.Equal(new Dictionary<string, string>() { { UVC_PNP, "2" } }, dicClick);
            }
            finally
            {
                m_objFixture.Ctrl.UnRegEvent(CTRL_EVENT_ID.HOT_BUTTON, eHandler);
            }
        }
    }
}
