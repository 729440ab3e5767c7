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
            Assert.Equal(3, (int)objNum);
        }
    }
}
