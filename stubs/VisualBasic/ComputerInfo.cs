// Stand-in for Microsoft.VisualBasic.Devices.ComputerInfo (Microsoft.VisualBasic.dll is part of the .NET
// Framework on Windows but not of Debian's Mono): the physical memory this machine reports in /proc/meminfo.
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Microsoft.VisualBasic.Devices
{
    public class ComputerInfo
    {
        public ulong TotalPhysicalMemory
        {
            get
            {
                if (File.Exists("/proc/meminfo"))
                {
                    foreach (string strLine in File.ReadAllLines("/proc/meminfo"))
                    {
                        Match objMatch = Regex.Match(strLine, @"^MemTotal:\s*(\d+)\s*kB");
                        if (objMatch.Success)
                        {
                            return ulong.Parse(objMatch.Groups[1].Value, CultureInfo.InvariantCulture) * 1024;
                        }
                    }
                }
                return 0;
            }
        }
    }
}
