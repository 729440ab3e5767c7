using Controllayer;
using Xunit;

namespace Controllayer.Tests
{
    public class StartupTests
    {
        [Fact]
        public void InitServiceAndInitListTheStandInDevices()
        {
            CControllayer objCtrl = CControllayer.Singleton;
            Assert.True(objCtrl.InitService());
            objCtrl.Init();

            object objNum = 0;
            Assert.True(objCtrl.GetCommand(CTRL_CMD.GET_DEVICE_NUM, ref objNum));
            Assert.Equal(3, (int)objNum);
        }
    }
}
