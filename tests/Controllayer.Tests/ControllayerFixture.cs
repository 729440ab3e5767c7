using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Controllayer.Tests
{
    // Starts the library once, as the application does; Mono's registry goes to a folder of its own.
    public sealed class ControllayerFixture
    {
        public CControllayer Ctrl { get; }
        public bool InitServiceResult { get; }
        public bool InitResult { get; }

        public ControllayerFixture()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "controllayer-tests-" + Guid.NewGuid().ToString("N")));
            // CDeviceFeatureParser looks for <current folder> + "\DeviceInfoParser.dll" before it loads the DLL
            // (libDeviceInfoParser.so here): give the check the file it looks for, as the installed app has it.
            File.Create(Directory.GetCurrentDirectory() + "\\DeviceInfoParser.dll").Dispose();
            Ctrl = CControllayer.Singleton;
            InitServiceResult = Ctrl.InitService();
            InitResult = Ctrl.Init();
        }
    }

    [CollectionDefinition("Controllayer")]
    public class ControllayerCollection : ICollectionFixture<ControllayerFixture>
    {
    }
}
