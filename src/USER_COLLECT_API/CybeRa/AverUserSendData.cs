/*
 * Collects a user's problem or advice report, plus optional machine details, and posts them as a
 * URL-encoded form to a support endpoint. SetUserInfo stores the report, and Init resets both
 * holders and starts building SystemInfo on a side thread. Send or SendInBackground then fills
 * RequiredInfo, fills ExtensionInfo only when the user allowed system data, builds the form and
 * posts it. Both calls run on the calling thread and return false on any exception.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Threading;
using AverSystemInformation;
using System.Web;

namespace Controllayer.USER_COLLECT_API.CybeRa
{
    /// <summary>
    /// Fields sent with every report; FillRequiredInfo sets them and TransferData writes them into
    /// the form.
    /// </summary>
    public class RequiredInfo
    {
        public String strEmail;
        public String strCountry;

        //[advice report]	product =none , product_model=none
        public String strProduct;
        public String strDescription;
        public String strUserName;
        public string strTargetEmailGroup;

        /*[advice report] product_model=none*/
        public String strProductModel;
        
    }
    /// <summary>
    /// Machine details sent only when system info is allowed. When they are not filled, these
    /// strings stay null and become empty text once concatenated into the form. Phone, driver
    /// version, serial and product-other are never assigned in this class.
    /// </summary>
    public class ExtensionInfo
    {
        public String strPhone;
        public String strApVersion;
        public string strDriverVersion;
        public String strPcBaseBoardModel;
        public String strPcChipset;
        public String strPcMemorySize;
        public String strProductSerial ;
        public String strProduct_Other ;
        public String strPlatform;
        public String strPcCpu;
        public String strPcOs;
        public String strPcVga;
        public String strPcSound;
        public String strPlatform_Other ;
        public String strIsBuy ;
        public string strUSBInfo = "";
        public string strPCIEInfo = "";
    }

    public class UserReportApi
    {
        private RequiredInfo RequiredInfo = new RequiredInfo();
        private ExtensionInfo ExtensionInfo = new ExtensionInfo();
        private UserInfo m_oUserInfo = default(UserInfo);
        private PCIEUSBInfo m_oPCIEUSBInfo = default(PCIEUSBInfo);
        SystemInfo SystemBaseInfo;
        Thread ThreadToFillExtension;


        public void SetUserInfo(UserInfo oUserInfo)
        {
            m_oUserInfo = oUserInfo;
        }
        /// <summary>
        /// Also stores the raw PCIe and USB text, which FillExtensionInfo wraps in brackets and
        /// URL-encodes.
        /// </summary>
        public void SetUserInfo(UserInfo oUserInfo,string strPCIeInfo,string strUSBInfo)
        {
            m_oUserInfo = oUserInfo;
            m_oPCIEUSBInfo.PCIEInfo = strPCIeInfo;
            m_oPCIEUSBInfo.USBInfo = strUSBInfo;
        }

        /// <summary>
        /// Replaces both holders with fresh objects, so values from an earlier report do not carry
        /// over. FillExtensionInfo does not wait for the side thread: if SystemBaseInfo is still
        /// null at that point, it builds one itself.
        /// </summary>
        public void Init()
        {
            this.RequiredInfo = new RequiredInfo();
            this.ExtensionInfo = new ExtensionInfo();
            ThreadToFillExtension = new Thread(new ParameterizedThreadStart((o) =>
            {
                SystemBaseInfo = new SystemInfo();
                return;
            }));
            ThreadToFillExtension.Start();
        }
        private void FillRequiredInfo()
        {
            string strCountry = Tools.GetCountry().strFormatCountryName;
            // Falls back to a fixed country name when the lookup returns nothing or only
            // whitespace.
            if (string.IsNullOrWhiteSpace(strCountry))
            {
                strCountry = "Taiwan";
            }
            // PROBLEM_REPORT takes the product and device name from the user info, ADVICE_REPORT
            // sends "none" for both, and other types leave these fields as they were.
            switch (m_oUserInfo.eType)
            {
                case ReportType.PROBLEM_REPORT:
                    this.RequiredInfo.strProduct = m_oUserInfo.strProductName;
                    this.RequiredInfo.strProductModel = m_oUserInfo.strDeviceName;
                    break;
                case ReportType.ADVICE_REPORT:
                    this.RequiredInfo.strProduct = "none";
                    this.RequiredInfo.strProductModel = "none";
                    break;
                default:
                    break;
            }
            string strAppendCultureInfo = "";
            try
            {
                string strCultureInfo = System.Globalization.CultureInfo.CurrentCulture.EnglishName;
                // Takes the text inside the parentheses of the culture's English name; for
                // "English (United States)" with region US, the prefix becomes "United States(US)"
                // followed by four spaces. A name without parentheses gives Substring a length of
                // -1, which throws, and the prefix stays empty.
                string strShortCultureInfo = strCultureInfo.Substring((strCultureInfo.IndexOf('(') + 1), strCultureInfo.LastIndexOf(')') - strCultureInfo.IndexOf('(') - 1);
                strAppendCultureInfo = strShortCultureInfo + "(" + System.Globalization.RegionInfo.CurrentRegion.Name + ")    ";
            }
            catch (Exception ex)
            {
            }
                // Problem reports carry only the prefix and the user's text; every other type gets
                // "Advice:  " between the two.
                this.RequiredInfo.strDescription = strAppendCultureInfo + (m_oUserInfo.eType == ReportType.PROBLEM_REPORT ? "" : "Advice:  ") + m_oUserInfo.strDescription;
            this.RequiredInfo.strEmail = m_oUserInfo.strEmail;
            this.RequiredInfo.strUserName = m_oUserInfo.strReporter;
            this.RequiredInfo.strTargetEmailGroup = "SupportGroup3,<feedback@vendor.example>";
            this.RequiredInfo.strCountry = strCountry;
        }
        /// <summary>
        /// Builds the machine fields from SystemBaseInfo. Each card or CPU list becomes bracketed
        /// names, each followed by two spaces, skipping items whose strException is set; for
        /// example, sound cards A and B give "[A]  [B]  ".
        /// </summary>
        private void FillExtensionInfo()
        {
            if (SystemBaseInfo == null)
            {
                SystemBaseInfo = new SystemInfo();
            }
            string strPcVga = "";
            foreach (var item in SystemBaseInfo.oDisplayCardInfoList)
            {
                if (string.IsNullOrWhiteSpace(item.strException))
                {
                    strPcVga = strPcVga + "[" + item.strName+ "  DriverVer:" + item.strDriverVersion +" ]" + "  ";
                }
            }
            string strPcSound = "";
            foreach (var item in SystemBaseInfo.oSoundCardInfoList)
            {
                if (string.IsNullOrWhiteSpace(item.strException))
                {
                    strPcSound = strPcSound + "[" + item.strName + "]" + "  ";
                }
            }
            string strPcCpu = "";
            foreach (var item in SystemBaseInfo.oProcessorInfoList)
            {
                if (string.IsNullOrWhiteSpace(item.strException))
                {
                    strPcCpu = strPcCpu + "[" + item.strName   + "]" + "  ";
                }
            }
            this.ExtensionInfo.strPlatform = SystemBaseInfo.oComputerTypeInfo.strResult;
            // Joins the OS name, then "(x64)" or "(x32)", then " -" and the release id only when
            // one exists.
            this.ExtensionInfo.strPlatform_Other = SystemBaseInfo.oOsInfo.strOsProductName + "(" + (SystemBaseInfo.oOsInfo.bIsX64 ? "x64)" : "x32)") + (string.IsNullOrEmpty(SystemBaseInfo.oOsInfo.strReleaseId) ? "" : " -" + SystemBaseInfo.oOsInfo.strReleaseId);
            this.ExtensionInfo.strPcVga = strPcVga;
            this.ExtensionInfo.strPcSound = strPcSound;
            this.ExtensionInfo.strPcCpu = strPcCpu;
            this.ExtensionInfo.strPcOs = SystemBaseInfo.oOsInfo.strOsFormatName;

            this.ExtensionInfo.strPcMemorySize = SystemBaseInfo.dPhysicalMemory.ToString();
            this.ExtensionInfo.strPcBaseBoardModel = SystemBaseInfo.oBaseBoardInfo.strManufacturer + " = " + SystemBaseInfo.oBaseBoardInfo.strProductName;
            this.ExtensionInfo.strPcChipset = SystemBaseInfo.oBaseBoardInfo.strId;
            
            this.ExtensionInfo.strApVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
            // Encoded here because TransferData appends these two values to the description
            // without encoding them again.
            this.ExtensionInfo.strUSBInfo = HttpUtility.UrlEncode("[USB Info:" + m_oPCIEUSBInfo.USBInfo + "]");
            this.ExtensionInfo.strPCIEInfo = HttpUtility.UrlEncode("[PCIE Info:" + m_oPCIEUSBInfo.PCIEInfo + "]");
            this.ExtensionInfo.strIsBuy = "1";

        }

        /// <summary>
        /// Fills, optionally extends and posts the report on the calling thread; the result is true
        /// only when SendWebRequest reports success.
        /// </summary>
        public bool Send()
        {
            bool bReturnCode = false;
            try
            {
                FillRequiredInfo();
                if (m_oUserInfo.bCanSendSystemInfo)
                {
                    FillExtensionInfo();
                }
                bReturnCode = SendWebRequest();
            }
            catch (Exception e)
            { }
            return bReturnCode;
        }

        /// <summary>
        /// Runs the same steps as Send, synchronously on the caller's thread, returning the post
        /// result or false after an exception.
        /// </summary>
        public bool SendInBackground()
        {
            try
            {
                FillRequiredInfo();
                if (m_oUserInfo.bCanSendSystemInfo)
                {
                    FillExtensionInfo();
                }

                bool bReturnCode = SendWebRequest();
                return bReturnCode;
            }
            catch (Exception e)
            {

            }
            return false;
        }
        /// <summary>
        /// Builds the form body by hand. Only name, description and email pass through UrlEncode,
        /// while every other value is written as it stands, and every pair, the last included, ends
        /// with '&amp;'.
        /// </summary>
        private string TransferData()
        {
            string strReturn = "";
            strReturn = strReturn + "name=" + HttpUtility.UrlEncode(this.RequiredInfo.strUserName) + "&";
            strReturn = strReturn + "country=" + this.RequiredInfo.strCountry + "&";
            strReturn = strReturn + "description=" + HttpUtility.UrlEncode(this.RequiredInfo.strDescription) + this.ExtensionInfo.strUSBInfo + this.ExtensionInfo.strPCIEInfo + "&";
            strReturn = strReturn + "email=" + HttpUtility.UrlEncode(this.RequiredInfo.strEmail) + "&";
            strReturn = strReturn + "product=" + this.RequiredInfo.strProduct + "&";
            strReturn = strReturn + "product_model=" + this.RequiredInfo.strProductModel + "&";
            strReturn = strReturn + "where_buy=" + this.RequiredInfo.strTargetEmailGroup + "&";

            strReturn = strReturn + "ap_ver=" + this.ExtensionInfo.strApVersion + "&";
            strReturn = strReturn + "driver_ver=" + this.ExtensionInfo.strDriverVersion + "&";
            strReturn = strReturn + "buy_status=" + this.ExtensionInfo.strIsBuy + "&";

            strReturn = strReturn + "pc_model=" + this.ExtensionInfo.strPcBaseBoardModel + "&";
            strReturn = strReturn + "pc_chipset=" + this.ExtensionInfo.strPcChipset + "&";
            strReturn = strReturn + "pc_cpu=" + this.ExtensionInfo.strPcCpu + "&";
            strReturn = strReturn + "pc_memory=" + this.ExtensionInfo.strPcMemorySize + "&";
            strReturn = strReturn + "pc_os=" + this.ExtensionInfo.strPcOs + "&";
            strReturn = strReturn + "pc_sound=" + this.ExtensionInfo.strPcSound + "&";
            strReturn = strReturn + "pc_vga=" + this.ExtensionInfo.strPcVga + "&";
            strReturn = strReturn + "phone=" + this.ExtensionInfo.strPhone + "&";
            strReturn = strReturn + "platform=" + this.ExtensionInfo.strPlatform + "&";
            strReturn = strReturn + "other_platform=" + this.ExtensionInfo.strPlatform_Other + "&";
            strReturn = strReturn + "p_other=" + this.ExtensionInfo.strProduct_Other + "&";
            strReturn = strReturn + "p_serial=" + this.ExtensionInfo.strProductSerial + "&";
            return strReturn;
        }

        private Boolean SendWebRequest()
        {
            try
            {
                string strData = TransferData();
                string strResponseMsg = "";
                // The endpoint comes from the UserReportUrl setting, with a built-in default when
                // that setting is blank.
                string strUrl = CControllayer.Read<string>("UserReportUrl");
                if (string.IsNullOrWhiteSpace(strUrl))
                {
                    strUrl = "https://api.vendor.example/support/support_api.php";
                }

                //create web request
                HttpWebRequest WebRequest = (HttpWebRequest)HttpWebRequest.Create(strUrl);
                WebRequest.Method = "POST";
                WebRequest.ContentType = "application/x-www-form-urlencoded";

                //get data to send as bytes then add it to the request body.
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(strData);
                // The length is taken from the UTF-8 byte count rather than the string length, so
                // it still matches when the text contains non-ASCII characters.
                WebRequest.ContentLength = bytes.Length;

                StreamWriter strWriteStream = new StreamWriter(WebRequest.GetRequestStream());
                WebRequest.GetRequestStream().Write(bytes, 0, bytes.Length);
                WebRequest.GetRequestStream().Close();

                //get the response
                HttpWebResponse HttpWebResponse = (HttpWebResponse)WebRequest.GetResponse();
                using (System.IO.StreamReader sr = new System.IO.StreamReader(HttpWebResponse.GetResponseStream()))
                {
                    strResponseMsg = sr.ReadToEnd();
                }
                WebRequest.Abort();
                HttpWebResponse.Close();

                // Success requires the whole body to equal "successfully", "success" or "True",
                // ignoring case. Any other reply, including one with surrounding whitespace,
                // returns false.
                if ((strResponseMsg.Equals("successfully", StringComparison.InvariantCultureIgnoreCase)) || strResponseMsg.Equals("success", StringComparison.InvariantCultureIgnoreCase) || strResponseMsg.Equals("True", StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }
    }
}
