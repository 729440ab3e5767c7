/*
 * Checks a device's LED colour and speed through the controller. A set colour and speed must read
 * back unchanged. A device without LED control must fail the capability query, set and get.
 * Setting the two driver-load colour groups must make the second group current. A refused switch
 * to recording must leave the failed-record status in the LED controller. The collection shares
 * one fixture's controller across tests, so the test that changes device state puts it back to
 * blank in its finally block.
 */
using Controllayer.GraphManagerParam;
using Xunit;

namespace Controllayer.Tests
{
    // The LED of the stand-in UVC device: its colour through the graph server, its status through the
    // RECentral service's LED controller (stubs/GraphServer/RECentralService.cs).
    [Collection("Controllayer")]
    public class LedTests
    {
        /// <summary>
        /// Display name by which the controller finds the device with LED control; PipMixingTests
        /// spells the same name as a verbatim string.
        /// </summary>
        private const string UVC = "@device:pnp:\\\\?\\usb#vid_0000&pid_0001&mi_00#standin01#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\\global";
        private const string HDMI = "@device:pnp:\\\\?\\pci#ven_0000&dev_0002#standin02#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\\global";
        private readonly ControllayerFixture m_objFixture;

        public LedTests(ControllayerFixture objFixture)
        {
            m_objFixture = objFixture;
        }

        [Fact]
        public void LedColorSpeedSetIsAnsweredBack()
        {
            // The capability query comes first, so a failure here separates missing support from a
            // failing set.
            Assert.True(m_objFixture.Ctrl.CheckSupportLedColorSpeedControl(UVC));
            Assert.True(m_objFixture.Ctrl.SetLedColorSpeed(UVC, 255, 128, 0, 3));

            // Starting from zero means the equality below only holds if the get wrote all four
            // values.
            int nRed = 0, nGreen = 0, nBlue = 0, nSpeed = 0;
            Assert.True(m_objFixture.Ctrl.GetLedColorSpeed(UVC, ref nRed, ref nGreen, ref nBlue, ref nSpeed));
            // Comparing arrays checks red, green, blue and speed in one assert, in that order.
            Assert.Equal(new[] { 255, 128, 0, 3 }, new[] { nRed, nGreen, nBlue, nSpeed });
        }

        [Fact]
        public void DeviceWithoutLedRefusesColorSpeed()
        {
            // the stand-in HDMI device has no LED: the graph server fails its LED calls
            Assert.False(m_objFixture.Ctrl.CheckSupportLedColorSpeedControl(HDMI));
            // The refusal covers the set and get calls as well, not just the capability query.
            Assert.False(m_objFixture.Ctrl.SetLedColorSpeed(HDMI, 255, 128, 0, 3));
            int nRed = 0, nGreen = 0, nBlue = 0, nSpeed = 0;
            Assert.False(m_objFixture.Ctrl.GetLedColorSpeed(HDMI, ref nRed, ref nGreen, ref nBlue, ref nSpeed));
        }

        [Fact]
        public void ApDriverLoadColorsMakeTheDriverColorCurrent()
        {
            // The values form two groups of red, green, blue and speed, (10, 20, 30, 1) and (40,
            // 50, 60, 2). The get below must return the second group.
            Assert.True(m_objFixture.Ctrl.SetApDriverLoadLedColorSpeed(UVC, 10, 20, 30, 1, 40, 50, 60, 2));

            int nRed = 0, nGreen = 0, nBlue = 0, nSpeed = 0;
            Assert.True(m_objFixture.Ctrl.GetLedColorSpeed(UVC, ref nRed, ref nGreen, ref nBlue, ref nSpeed));
            Assert.Equal(new[] { 40, 50, 60, 2 }, new[] { nRed, nGreen, nBlue, nSpeed });
        }

        [Fact]
        public void FailedRecordShowsTheRecordFailureOnTheLed()
        {
            CapDevice.CCapDevice objDevice;
            // The device is put in blank state first, so the record attempt starts from a known
            // state.
            Assert.True(m_objFixture.Ctrl.GetActiveDevice(UVC, out objDevice));
            objDevice.ChangeState(DeviceState.BLANK_STATE);
            try
            {
                // no record parameters: the record cannot start
                Assert.False(objDevice.ChangeState(DeviceState.RECORD_STATE, null));
                // The LED controller reports its status as an int, so the enum value is cast for
                // the comparison.
                Assert.Equal((int)AVLED_STATUS.AVLED_ERROR_FAILED_RECORD, GraphServer.AVerLEDController.LEDStatus(UVC));
            }
            finally
            {
                // Whatever the asserts did, the device is previewed and then blanked, so later
                // tests find it blank.
                objDevice.ChangeState(DeviceState.PREVIEW_STATE, PreviewParam());
                objDevice.ChangeState(DeviceState.BLANK_STATE);
            }
        }

        /// <summary>
        /// Minimal preview parameters for the LED device: display name, a 1280x720 resolution and
        /// 30 fps.
        /// </summary>
        private static PREVIEW_PARAM PreviewParam()
        {
            PREVIEW_PARAM objParam = new PREVIEW_PARAM();
            objParam.strDisplayName = UVC;
            objParam.objUserProfile = new REGISTRY.STRUCTURE.CREG_USER_PROFILE(false);
            objParam.objUserProfile.strResolution = "1280x720";
            objParam.objUserProfile.nFPS = 30;
            return objParam;
        }
    }
}
