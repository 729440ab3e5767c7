/*
 * Checks what the library reports about devices, using the CControllayer that the shared fixture
 * started once. The feature tests ask CDeviceFeatureParser.GetDeviceInfo<T> for a display name and
 * a DeviceFeature and compare the typed value. One test builds its own parser from a temporary INI
 * named by an environment variable. The monitor tests build a DtvScreenNode, call Init then Start,
 * and release it with DiposeObject in finally.
 */
using System;
using System.IO;
using Controllayer.DTV_LIB;
using Xunit;
using DeviceFeature = Controllayer.CDeviceFeatureParser.DeviceFeature;

namespace Controllayer.Tests
{
    // What the library reads about the machine's devices: the device feature table (DeviceInfoParser stand-in,
    // stubs/native/DeviceInfoParser.ini) and the monitors for desktop capture (DTVLib stand-in, stubs/native/DTVLib.ini).
    [Collection("Controllayer")]
    public class DeviceInfoTests
    {
        /// <summary>
        /// Same display name as the UVC constant of DeviceStateTests, written with escapes instead
        /// of as a verbatim string. The feature table has a row for it, since REBUILD_DUETIME comes
        /// back as 3000 where a device without a row gets 0.
        /// </summary>
        private const string UVC = "@device:pnp:\\\\?\\usb#vid_0000&pid_0001&mi_00#standin01#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\\global";
        private readonly ControllayerFixture m_objFixture;

        public DeviceInfoTests(ControllayerFixture objFixture)
        {
            m_objFixture = objFixture;
        }

        [Fact]
        public void FeaturesOfTheDeviceAreTyped()
        {
            CDeviceFeatureParser objParser = m_objFixture.Ctrl.FeatureParser;

            // Each feature comes back as the type asked for: the UVC switch as bool, the due time
            // and format mask as uint, and the device name as string.
            Assert.True(objParser.GetDeviceInfo<bool>(UVC, DeviceFeature.IS_UVC_DEVICE));
            Assert.Equal(3000u, objParser.GetDeviceInfo<uint>(UVC, DeviceFeature.REBUILD_DUETIME));
            Assert.Equal(4u, objParser.GetDeviceInfo<uint>(UVC, DeviceFeature.SUPPORT_VIDEO_FORMAT));
            Assert.Equal("Stand-in UVC Capture", objParser.GetDeviceInfo<string>(UVC, DeviceFeature.DEVICE_NAME));
        }

        [Fact]
        public void DeviceMissingFromTheTableGetsTheFeatureDefaults()
        {
            CDeviceFeatureParser objParser = m_objFixture.Ctrl.FeatureParser;
            const string strOther = "usb#vid_1234&pid_0001";
            const string strAVer = "usb#vid_07ca&pid_0001";

            // Neither device has a row, so the values come from per-feature defaults. The
            // video-format default is 4 for both devices. The webcam default depends on the vendor
            // id: true for 07ca and false for 1234.
            Assert.Equal(4u, objParser.GetDeviceInfo<uint>(strOther, DeviceFeature.SUPPORT_VIDEO_FORMAT));
            Assert.False(objParser.GetDeviceInfo<bool>(strOther, DeviceFeature.IS_WEBCAM));
            Assert.True(objParser.GetDeviceInfo<bool>(strAVer, DeviceFeature.IS_WEBCAM));
            // no default for it: the type's default
            Assert.Equal(0u, objParser.GetDeviceInfo<uint>(strOther, DeviceFeature.REBUILD_DUETIME));
        }

        [Fact]
        public void FeatureNumbersAreReadInTheirFeaturesBase()
        {
            // A uniquely named temporary INI whose section matches the vid/pid part of strDevice
            // below.
            string strSettings = Path.Combine(Path.GetTempPath(), "svctests-features-" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllText(strSettings, "[vid_1234&pid_5678]\nDeviceType=USB\nRebuildDueTime=10\nSupportVideoFormat=10\nFixAudioPtsJump=1F\nOpenBufferSwitch=1\nAutoResetAudioMixer=1\n");
            CDeviceFeatureParser objParser;
            string strCurrentFolder = Directory.GetCurrentDirectory();
            // The parser must take its settings path from this variable, not from the current
            // folder. Both are restored in finally so later tests use the normal table. The INI is
            // deleted before any query, so the asserts can only pass if the constructor has
            // already read it.
            Environment.SetEnvironmentVariable("CONTROLLAYER_DEVICEINFOPARSER_SETTINGS", strSettings);
            try
            {
                // the app started from another folder (a shortcut, autostart)
                Directory.SetCurrentDirectory(Path.GetTempPath());
                objParser = new CDeviceFeatureParser();
            }
            finally
            {
                Directory.SetCurrentDirectory(strCurrentFolder);
                Environment.SetEnvironmentVariable("CONTROLLAYER_DEVICEINFOPARSER_SETTINGS", null);
                File.Delete(strSettings);
            }
            const string strDevice = "usb#vid_1234&pid_5678";

            // DeviceType=USB, so the device is not a UVC device.
            Assert.False(objParser.GetDeviceInfo<bool>(strDevice, DeviceFeature.IS_UVC_DEVICE));
            // Each number is read in its feature's base. RebuildDueTime "10" stays 10, but
            // SupportVideoFormat "10" becomes 16 and FixAudioPtsJump "1F" becomes 31, so those two
            // are read as hex.
            Assert.Equal(10u, objParser.GetDeviceInfo<uint>(strDevice, DeviceFeature.REBUILD_DUETIME));
            Assert.Equal(16u, objParser.GetDeviceInfo<uint>(strDevice, DeviceFeature.SUPPORT_VIDEO_FORMAT));
            Assert.Equal(31, objParser.GetDeviceInfo<int>(strDevice, DeviceFeature.FIX_AUDIO_PTS_JUMP));
            // switches stored as numbers, read as bool as their defaults are
            Assert.True(objParser.GetDeviceInfo<bool>(strDevice, DeviceFeature.OPEN_BUFFER_SWITCH));
            Assert.True(objParser.GetDeviceInfo<bool>(strDevice, DeviceFeature.RESET_AUDIO_MIXER));
        }

        [Fact]
        public void DesktopCaptureWithoutMonitorNameCapturesTheMainMonitor()
        {
            // With an empty monitor name, Start captures the first display, and
            // strCurrentMonitorName reports which one it took.
            DtvScreenNode objScreen = new DtvScreenNode("");
            try
            {
                Assert.True(objScreen.Init());
                Assert.True(objScreen.Start());
                Assert.Equal("\\\\.\\DISPLAY1", objScreen.strCurrentMonitorName);
            }
            finally
            {
                objScreen.DiposeObject();
            }
        }

        [Fact]
        public void DesktopCaptureOfAnUnlistedMonitorIsRefused()
        {
            // Init still succeeds with this name; only Start fails, because the name is not among
            // the listed monitors.
            DtvScreenNode objScreen = new DtvScreenNode("\\\\.\\DISPLAY3");
            try
            {
                Assert.True(objScreen.Init());
                Assert.False(objScreen.Start());
            }
            finally
            {
                objScreen.DiposeObject();
            }
        }
    }
}
