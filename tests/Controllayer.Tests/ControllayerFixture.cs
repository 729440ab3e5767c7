using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Controllayer.Tests
{
    // Starts the library once, as the application does; Mono's HKCU and the tests' files go to the home folder
    // that the test project gives the test process, a folder of the run.
    public sealed class ControllayerFixture : IDisposable
    {
        private readonly string m_strParserFile = Path.GetDirectoryName(typeof(CControllayer).Assembly.Location) + "\\DeviceInfoParser.dll";

        public CControllayer Ctrl { get; }
        public bool InitServiceResult { get; }
        public bool InitResult { get; }
        public string TempFolder { get; } = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public ControllayerFixture()
        {
            if (!Path.GetFileName(TempFolder).StartsWith("controllayer-tests-"))
            {
                throw new InvalidOperationException("HKCU would be the user's own: run the tests with dotnet test on Controllayer.Tests.csproj");
            }
            // CDeviceFeatureParser looks for <library folder> + "\DeviceInfoParser.dll" before it loads the DLL
            // (libDeviceInfoParser.so here): give the check the file it looks for, as the installed app has it.
            File.Create(m_strParserFile).Dispose();
            Ctrl = CControllayer.Singleton;
            InitServiceResult = Ctrl.InitService();
            InitResult = Ctrl.Init();
        }

        // Starts objListener on a free port of this machine and answers its base URL.
        public static string Listen(HttpListener objListener)
        {
            TcpListener objPort = new TcpListener(IPAddress.Loopback, 0);
            objPort.Start();
            int nPort = ((IPEndPoint)objPort.LocalEndpoint).Port;
            objPort.Stop();

            string strUrl = string.Format("http://127.0.0.1:{0}/", nPort);
            objListener.Prefixes.Add(strUrl);
            objListener.Start();
            return strUrl;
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
