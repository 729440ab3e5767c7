/*
 * Checks that device settings pass through the controller to the device's graph-server control and
 * come back unchanged. Per-device values such as temperature, firmware version, VRR and HDR
 * support must stay apart by device. A setting for an unknown name is refused, and the audio
 * volume range is reported per input. A device in use by this process's own preview is reported as
 * occupied by an unknown process. Tests that change a setting restore it in finally, because the
 * device objects live on the shared fixture.
 */
using System.Collections.Generic;
using Controllayer.CapDevice;
using Controllayer.ComInterop;
using GraphManagerLib;
using Xunit;

namespace Controllayer.Tests
{
    // Device settings the app sets through CControllayer: they reach the device's graph-server control
    // (the stand-in keeps them) and the library reads them back from there.
    [Collection("Controllayer")]
    public class DeviceSettingsTests
    {
        private const string UVC = @"@device:pnp:\\?\usb#vid_0000&pid_0001&mi_00#standin01#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global";
        private const string HDMI = @"@device:pnp:\\?\pci#ven_0000&dev_0002#standin02#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global";
        private const uint SOURCE_FORMAT_NV12 = 8;  // GraphManagerLib.SOURCE_VIDEO_FORMAT, an embedded interop type
        /// <summary>
        /// Controller from the shared fixture. Its devices keep their settings between tests.
        /// </summary>
        private readonly CControllayer m_objCtrl;

        public DeviceSettingsTests(ControllayerFixture objFixture)
        {
            m_objCtrl = objFixture.Ctrl;
        }

        [Fact]
        public void SettingsSetOnTheDeviceAreReadBack()
        {
            // Zero and false starting values, so a Get that returns true without writing fails the
            // comparisons.
            uint unFormat = 0, unVol = 0, unLuminance = 0;
            bool bHDCP = false, bRelink = false, b4kp144 = false;
            try
            {
                Assert.True(m_objCtrl.SetVideoFormat(UVC, SOURCE_FORMAT_NV12));
                Assert.True(m_objCtrl.SetHDCP(UVC, true));
                Assert.True(m_objCtrl.SetDeviceLinkMode(UVC, true));
                Assert.True(m_objCtrl.SetEnable4kp144(UVC, true));
                // Volume is set per audio input, so the same LINEIN value must be passed to the
                // Get below.
                Assert.True(m_objCtrl.SetDeviceAudioVol(UVC, (uint)AV_AUDIO_DEVICE.AV_AUDIO_DEVICE_LINEIN, 40));
                Assert.True(m_objCtrl.SetHdrToSdrMaxLuminance(UVC, 1000));

                Assert.True(m_objCtrl.GetVideoFormat(UVC, ref unFormat));
                Assert.True(m_objCtrl.GetHDCP(UVC, ref bHDCP));
                Assert.True(m_objCtrl.GetDeviceLinkMode(UVC, ref bRelink));
                Assert.True(m_objCtrl.GetEnable4kp144(UVC, ref b4kp144));
                Assert.True(m_objCtrl.GetDeviceAudioVol(UVC, (uint)AV_AUDIO_DEVICE.AV_AUDIO_DEVICE_LINEIN, ref unVol));
                Assert.True(m_objCtrl.GetHdrToSdrMaxLuminance(UVC, ref unLuminance));
                Assert.Equal(SOURCE_FORMAT_NV12, unFormat);
                Assert.True(bHDCP && bRelink && b4kp144);
                Assert.Equal(40u, unVol);
                Assert.Equal(1000u, unLuminance);
            }
            finally
            {
                // Puts back the values the other tests expect: format 0, every switch off, line-in
                // volume 100 and luminance 0.
                m_objCtrl.SetVideoFormat(UVC, 0);
                m_objCtrl.SetHDCP(UVC, false);
                m_objCtrl.SetDeviceLinkMode(UVC, false);
                m_objCtrl.SetEnable4kp144(UVC, false);
                m_objCtrl.SetDeviceAudioVol(UVC, (uint)AV_AUDIO_DEVICE.AV_AUDIO_DEVICE_LINEIN, 100);
                m_objCtrl.SetHdrToSdrMaxLuminance(UVC, 0);
            }
        }

        [Fact]
        public void TemperatureFirmwareAndSignalSupportAreThoseOfEachDevice()
        {
            int nUvcTemperature = 0, nHdmiTemperature = 0;
            // The VRR and HDR flags start at the opposite of the expected result, so a Get that
            // leaves them untouched fails.
            bool bUvcVrr = true, bHdmiVrr = false, bUvcHdr = true, bHdmiHdr = false;
            object objVersion = new Dictionary<string, string>(), objNumber = new Dictionary<string, int>();

            Assert.True(m_objCtrl.GetHwTemperature(UVC, ref nUvcTemperature) && m_objCtrl.GetHwTemperature(HDMI, ref nHdmiTemperature));
            // One command gives two answers: the dictionary type passed in decides whether the
            // firmware version comes back as text or as a number.
            Assert.True(m_objCtrl.GetCommand(CTRL_CMD.GET_FW_VERSION, ref objVersion) && m_objCtrl.GetCommand(CTRL_CMD.GET_FW_VERSION, ref objNumber));
            Assert.True(m_objCtrl.GetIsDeviceSupportVRR(UVC, ref bUvcVrr) && m_objCtrl.GetIsDeviceSupportVRR(HDMI, ref bHdmiVrr));
            Assert.True(m_objCtrl.IsHdrSrc(UVC, ref bUvcHdr) && m_objCtrl.IsHdrSrc(HDMI, ref bHdmiHdr));

            Assert.Equal(new[] { 42, 55 }, new[] { nUvcTemperature, nHdmiTemperature });
            // The UVC device reports two versions joined by a semicolon.
            Assert.Equal(new[] { "1.0.2.7;0.1.7.6", "2.1.0.3" }, new[] { ((Dictionary<string, string>)objVersion)[UVC], ((Dictionary<string, string>)objVersion)[HDMI] });
            Assert.Equal(new[] { 0x01000207, 0x02010003 }, new[] { ((Dictionary<string, int>)objNumber)[UVC], ((Dictionary<string, int>)objNumber)[HDMI] });
            Assert.Equal(new[] { false, true, false, true }, new[] { bUvcVrr, bHdmiVrr, bUvcHdr, bHdmiHdr });
        }

        [Fact]
        public void SettingsOfAnUnknownDeviceAreRefused()
        {
            bool bHDCP = false;
            // A device name is not a device id. Only the full device path string is accepted.
            Assert.False(m_objCtrl.SetHDCP("Stand-in UVC Capture", true));
            Assert.False(m_objCtrl.SetHdrToSdrMaxLuminance("Stand-in UVC Capture", 1000));
            // The refused call must not have reached the device, so HDCP is still off.
            Assert.True(m_objCtrl.GetHDCP(UVC, ref bHDCP));
            Assert.False(bHDCP);
        }

        [Fact]
        public void VolumeRangeIsMinimumAndMaximumPerAudioInput()
        {
            // The method replaces the null with a dictionary from input number to a (minimum,
            // maximum) pair.
            object objRange = null;
            Assert.True(m_objCtrl.GetDeviceAudioVolRange(UVC, (uint)AV_AUDIO_DEVICE.AV_AUDIO_DEVICE_HDMI, ref objRange));
            // Asking for the HDMI input gives a single entry, key 1, with range 0 to 100.
            Assert.Equal(new Dictionary<uint, KeyValuePair<uint, uint>> { { 1, new KeyValuePair<uint, uint>(0, 100) } }, objRange);

            // all inputs: one range each
            Assert.True(m_objCtrl.GetDeviceAudioVolRange(UVC, (uint)AV_AUDIO_DEVICE.AV_AUDIO_DEVICE_ALL, ref objRange));
            // The earlier dictionary is passed back in and replaced by one holding a key for each
            // input.
            Assert.Equal(new uint[] { 1, 2, 3 }, ((Dictionary<uint, KeyValuePair<uint, uint>>)objRange).Keys);
        }

        [Fact]
        public void DeviceInUseByThisAppIsReportedOccupiedWithoutNamingTheApp()
        {
            CCapDevice objDevice;
            Assert.True(m_objCtrl.GetActiveDevice(UVC, out objDevice));
            CAVerREC_DeviceService.OCCUPIED_STATE eState;
            string strName;
            // Before the preview starts, nothing holds the device.
            Assert.True(m_objCtrl.GetOccupiedProcessName(UVC, out eState, out strName));
            Assert.Equal(CAVerREC_DeviceService.OCCUPIED_STATE.NO_OCCUPY, eState);
            try
            {
                Assert.True(m_objCtrl.StartUvcTestPreview(new PREVIEW_PARAM { strDisplayName = UVC, strFileName = "capture", objUserProfile = new REGISTRY.STRUCTURE.CREG_USER_PROFILE(false) { strResolution = "1280x720", nFPS = 30 } }));

                Assert.True(m_objCtrl.GetOccupiedProcessName(UVC, out eState, out strName));
                // The device is held by this very process, yet it is reported as an uncertain
                // process with an empty name.
                Assert.Equal(CAVerREC_DeviceService.OCCUPIED_STATE.OCCUPY_BY_UNCERTAIN_PROCESS, eState);
                Assert.Equal(string.Empty, strName);
            }
            finally
            {
                // Blanking through the device object stops the test preview.
                objDevice.ChangeState(DeviceState.BLANK_STATE, null, true);
            }
        }
    }
}
