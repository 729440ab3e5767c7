/*
 * Defines the kind of a user feedback report and the fields it carries, plus a struct holding PCIe
 * and USB description strings.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;

namespace Controllayer.USER_COLLECT_API.CybeRa
{
    /// <summary>
    /// PROBLEM_REPORT has value 0, so a default UserInfo has eType PROBLEM_REPORT.
    /// </summary>
    public enum ReportType { PROBLEM_REPORT, ADVICE_REPORT };
    public struct UserInfo {
        public ReportType eType;
        public string strProductName;
        public string strDeviceName;
        public string strDescription;
        public bool bCanSendSystemInfo;
        public string strReporter;
        public string strEmail;
        public string strDriver;
    };
    public struct PCIEUSBInfo
    {
        public string PCIEInfo;
        public string USBInfo;
    };
}
