using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Controllayer.Tests
{
    // Starts the library once, as the application does; Mono's registry and the tests' files go to a folder of the run.
    public sealed class ControllayerFixture : IDisposable
    {
        private readonly string m_strParserFile = Directory.GetCurrentDirectory() + "\\DeviceInfoParser.dll";

        public CControllayer Ctrl { get; }
        public bool InitServiceResult { get; }
        public bool InitResult { get; }
        public string TempFolder { get; } = Path.Combine(Path.GetTempPath(), "controllayer-tests-" + Guid.NewGuid().ToString("N"));

        public ControllayerFixture()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(TempFolder, "registry"));
            // CDeviceFeatureParser looks for <current folder> + "\DeviceInfoParser.dll" before it loads the DLL
            // (libDeviceInfoParser.so here): give the check the file it looks for, as the installed app has it.
            File.Create(m_strParserFile).Dispose();
            Ctrl = CControllayer.Singleton;
            InitServiceResult = Ctrl.InitService();
            InitResult = Ctrl.Init();
        }

        public void Dispose()
        {
            Directory.Delete(TempFolder, true);
            File.Delete(m_strParserFile);
        }
    }

    [CollectionDefinition("Controllayer")]
    public class ControllayerCollection : ICollectionFixture<ControllayerFixture>
    {
    }
}
