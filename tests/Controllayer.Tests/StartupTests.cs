/*
 * Checks the state the shared fixture leaves after InitService and Init: both succeed, four
 * devices are listed, and each is found by display name with a nonzero PipeID and is in
 * BLANK_STATE.
 */
using System.Collections.Generic;
using Controllayer.CapDevice;
using Xunit;

namespace Controllayer.Tests
{
    [Collection("Controllayer")]
    public class StartupTests
    {
        private readonly ControllayerFixture m_objFixture;

        public StartupTests(ControllayerFixture objFixture)
        {
            m_objFixture = objFixture;
        }

        [Fact]
        public void InitServiceAndInitListTheStandInDevices()
        {
            Assert.True(m_objFixture.InitServiceResult);
            Assert.True(m_objFixture.InitResult);

            object objNum = 0;
            Assert.True(m_objFixture.Ctrl.GetCommand(CTRL_CMD.GET_DEVICE_NUM, ref objNum));
            Assert.Equal(4, (int)objNum);

            // each listed device is reached by its display name, initialised (Init gives it a pipe id) and idle
            object objList = new List<string>();
            Assert.True(m_objFixture.Ctrl.GetCommand(CTRL_CMD.GET_CAPTURE_LIST, ref objList));
            foreach (string strDisplayName in (List<string>)objList)
            {
                CCapDevice objDevice;
                Assert.True(m_objFixture.Ctrl.GetActiveDevice(strDisplayName, out objDevice));
                Assert.NotEqual(0u, objDevice.PipeID);

                // The -1 entry names the device to ask about, and DEVICE_STATE overwrites it with
                // that device's state.
                object objState = new Dictionary<string, int> { { strDisplayName, -1 } };
                Assert.True(m_objFixture.Ctrl.GetCommand(CTRL_CMD.DEVICE_STATE, ref objState));
                Assert.Equal(DeviceState.BLANK_STATE, (DeviceState)((Dictionary<string, int>)objState)[strDisplayName]);
            }
        }
    }
}
