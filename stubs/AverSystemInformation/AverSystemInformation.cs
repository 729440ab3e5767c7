// Stand-in for the maker's AverSystemInformation library (not available here): reads what this machine
// reports about its processor, memory, OS and region; the parts it cannot read (display/sound cards,
// base board, computer type) stay empty.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace AverSystemInformation
{
    public enum OS_ENUM
    {
        Init = 0,
        Other = 1,
        [Description("Windows Vista 32-bit")]
        Windows_Vista32 = 60000,
        [Description("Windows Vista 64-bit")]
        Windows_Vista64 = 60100,
        [Description("Windows 7 32-bit")]
        Windows_7_32 = 61000,
        [Description("Windows 7 64-bit")]
        Windows_7_64 = 61100,
        [Description("Windows 8 32-bit")]
        Windows_8_32 = 62000,
        [Description("Windows 8 64-bit")]
        Windows_8_64 = 62100,
        [Description("Windows 10 32-bit")]
        Windows_10_32 = 100000,
        [Description("Windows 10 64-bit")]
        Windows_10_64 = 100100,
        [Description("Windows 11")]
        Windows_11 = 110000,
    }

    public class OsInfo
    {
        public OS_ENUM eTag = OS_ENUM.Init;
        public string strOsProductName = "";
        public string strOsFormatName = "";
        public bool bIsX64;
        public string strReleaseId = "";
        public string strBuild = "";
        public string strCsdVersion = "";
        public string strException = "";
    }

    public class HardwareInfo
    {
        public string strName = "";
        public string strDriverVersion = "";
        public string strException = "";
    }

    public class BaseBoardInfo
    {
        public string strManufacturer = "";
        public string strProductName = "";
        public string strId = "";
    }

    public class ComputerTypeInfo
    {
        public string strResult = "";
    }

    public class SystemInfo
    {
        public double dPhysicalMemory;
        public OsInfo oOsInfo = new OsInfo();
        public List<HardwareInfo> oProcessorInfoList = new List<HardwareInfo>();
        public List<HardwareInfo> oDisplayCardInfoList = new List<HardwareInfo>();
        public List<HardwareInfo> oSoundCardInfoList = new List<HardwareInfo>();
        public BaseBoardInfo oBaseBoardInfo = new BaseBoardInfo();
        public ComputerTypeInfo oComputerTypeInfo = new ComputerTypeInfo();

        public SystemInfo()
        {
            ReadOsInfo();
            ReadProcessorInfo();
            ReadPhysicalMemory();
        }

        private void ReadOsInfo()
        {
            OperatingSystem objOs = Environment.OSVersion;
            oOsInfo.eTag = OS_ENUM.Other;
            oOsInfo.strOsProductName = objOs.VersionString;
            oOsInfo.strOsFormatName = objOs.VersionString;
            oOsInfo.strBuild = objOs.Version.Build.ToString(CultureInfo.InvariantCulture);
            oOsInfo.strCsdVersion = objOs.ServicePack;
            oOsInfo.bIsX64 = Environment.Is64BitOperatingSystem;
        }

        private void ReadProcessorInfo()
        {
            string strName = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
            try
            {
                if (string.IsNullOrEmpty(strName) && File.Exists("/proc/cpuinfo"))
                {
                    foreach (string strLine in File.ReadAllLines("/proc/cpuinfo"))
                    {
                        if (strLine.StartsWith("model name", StringComparison.Ordinal))
                        {
                            strName = strLine.Substring(strLine.IndexOf(':') + 1).Trim();
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(strName))
                {
                    strName = string.Format("{0} x {1}", RuntimeInformation.OSArchitecture, Environment.ProcessorCount);
                }
            }
            catch (Exception ex)
            {
                oProcessorInfoList.Add(new HardwareInfo() { strException = ex.Message });
                return;
            }

            if (!string.IsNullOrEmpty(strName))
            {
                oProcessorInfoList.Add(new HardwareInfo() { strName = strName });
            }
        }

        // In GB, as the callers read it.
        private void ReadPhysicalMemory()
        {
            try
            {
                dPhysicalMemory = new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory / 1024d / 1024d / 1024d;
            }
            catch (Exception)
            {
                dPhysicalMemory = 0;
            }
        }
    }

    public class CountryInfo
    {
        public string strFormatCountryName = "";
    }

    public static class Tools
    {
        // The country this machine is set to, from the current culture's region.
        public static CountryInfo GetCountry()
        {
            CountryInfo objInfo = new CountryInfo();
            try
            {
                CultureInfo objCulture = CultureInfo.CurrentCulture;
                if (!objCulture.IsNeutralCulture && !string.IsNullOrEmpty(objCulture.Name))
                {
                    objInfo.strFormatCountryName = new RegionInfo(objCulture.Name).EnglishName;
                }
            }
            catch (ArgumentException)
            {
            }
            return objInfo;
        }
    }
}
