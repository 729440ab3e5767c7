/*
 * Collects machine and session details and turns application activity (source setup, streaming,
 * recording, live editing, session length, audio volume, LED settings and generic actions) into
 * analytics events. GoogleAnalyzeHeaderInit has to run first: it settles a client ID, reading or
 * writing it in the current user's registry, and fills the shared static user-property record with
 * version, language, country, OS and screen size. It also starts a worker thread that adds memory,
 * CPU, graphics card and motherboard details and then starts the sender's dispatcher. Each Send
 * method returns at once when Ga4Sender.bIsAccesstoUse is false; otherwise it fills an EventFormat
 * with a name, a tag string made by concatenating bracketed constants, descriptions and two
 * integers, and passes it to sendEventInfo. sendEventInfo wraps the user properties and that one
 * event into a JSON object for Ga4Sender.send, and the Send methods catch their own errors, so a
 * failed event is dropped without reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using AverSystemInformation;
using Controllayer.REGISTRY.STRUCTURE;
using Controllayer.StreamPlug;
using InfoTracker;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Controllayer.USER_COLLECT_API
{
    /// <summary>
    /// Instances share one static user-property record (mUserInfo) but keep their own culture,
    /// device state and hardware-scan state; every public Send method ends in sendEventInfo, which
    /// is the only place a payload is built.
    /// </summary>
    public class Ga4Library
    {
        #region GA Type
        /// <summary>
        /// Returned by GetModeString for any mode number it does not map, so such events are still
        /// sent, just tagged "[ERROR]".
        /// </summary>
        public const string GA_TAG_ERROR = "[ERROR]";

        //mode
        public const string GA_TAG_PIP_RECORD = "[PIP][Record]";
        public const string GA_TAG_PIP_STREAM = "[PIP][Stream]";
        public const string GA_TAG_PIP_MULTI_STREAM = "[PIP][MultiStream]";
        /// <summary>
        /// Single-source mode tags; GetModeString has no single-source tag for modes 3 and 4, which
        /// fall through to [ERROR].
        /// </summary>
        public const string GA_TAG_SINGLE_RECORD = "[Single][Record]";
        public const string GA_TAG_SINGLE_STREAM = "[Single][Stream]";
        public const string GA_TAG_SINGLE_MULTI_STREAM = "[Single][MultiStream]";
        public const string GA_TAG_PIP_LIVE_EDITING = "[PIP][LiveEditing]";
        /// <summary>
        /// Reachable only through GetModeString with bIsPip true and mode 4.
        /// </summary>
        public const string GA_TAG_PIP_INSTANT_HIGH_LIGHT = "[PIP][InstantHighLight]";// v3.8709.37.44

        //source
        public const string GA_TAG_SOURCE_DEVICE = "[Source_Device]";
        /// <summary>
        /// Source-kind tags are appended after the mode tag; this one is shared by two source types
        /// in SendPipSourceInfo.
        /// </summary>
        public const string GA_TAG_SOURCE_DTV = "[Source_DTV]";
        public const string GA_TAG_SOURCE_IMAGE = "[Source_Image]";
        public const string GA_TAG_SOURCE_VIDEO = "[Source_Video]";
        public const string GA_TAG_SOURCE_TEXT = "[Source_Text]";
        public const string GA_TAG_SOURCE_WEB = "[Source_Web]";
        /// <summary>
        /// Tag of the list-count event sent by SendPipSourceType, whose Event_Value is the list
        /// length.
        /// </summary>
        public const string GA_TAG_PIP_SOURCE_NUMBER = "[PIP_Source_Number]";
        /// <summary>
        /// Added only to device-type sources: a list with more than one entry gives
        /// [PIP_Multi_Child], exactly one gives [PIP_Single_Child]; the count includes null
        /// entries.
        /// </summary>
        public const string GA_TAG_PIP_MULTI_CHILD = "[PIP_Multi_Child]";
        public const string GA_TAG_PIP_SINGLE_CHILD = "[PIP_Single_Child]";

        /// <summary>
        /// Separates the mode action count event from the source count event, because
        /// SendModeActionCount sends under the PIP_Source_Number event name.
        /// </summary>
        public const string GA_TAG_MODE_ACTION_COUNT = "[Mode_Action_Count]"; // v3.8709.37.50

        //Stream platform info
        public const string GA_TAG_STREAM_PLATFORM_INFO_FTL = "[FTL]";
        /// <summary>
        /// Facebook tags are chosen when the profile's stream type parses as an integer target
        /// type; the YouTube tags likewise, with 0 and 1 giving broadcast and 2 stream now.
        /// </summary>
        public const string GA_TAG_STREAM_PLATFORM_INFO_FB_FAN_CLUB = "[FB_FunClub]";
        public const string GA_TAG_STREAM_PLATFORM_INFO_FB_PERSONAL = "[FB_Personal]";
        public const string GA_TAG_STREAM_PLATFORM_INFO_YT_BROCAST = "[YT_Brocast]";
        public const string GA_TAG_STREAM_PLATFORM_INFO_YT_STREAM_NOW = "[YT_StreamNow]";

        //other
        public const string GA_TAG_IS_HDR = "[HDR]";
        /// <summary>
        /// Dump tags come from STREAM_PARAM in SendStreamProfileQuality; one of the two Same_As
        /// tags always follows [Dump], picked by the user profile's bIsSameWithStreamProfile flag.
        /// </summary>
        public const string GA_TAG_IS_DUMP = "[Dump]";
        public const string GA_TAG_IS_DUMP_AS_STREAM = "[Same_As_Stream]";
        public const string GA_TAG_IS_DUMP_AS_RECORD = "[Same_As_Record]";
        public const string GA_TAG_IS_RECORD_MP3 = "[Is_Record_MP3]";
        public const string GA_TAG_IS_ENDTAIL_ON = "[Is_EndTail]";
        /// <summary>
        /// Resolution tags map nResolutionMode 0, 1 and 2; any other value adds no resolution tag.
        /// </summary>
        public const string GA_TAG_RESOLUTION_HORIZONTRAL = "[Size_Horizontal]";
        public const string GA_TAG_RESOLUTION_VERTICAL = "[Size_Vertical]";
        public const string GA_TAG_RESOLUTION_CUSTOM = "[Size_Custom]";

        /// <summary>
        /// Event names become the "name" field of the single event in each payload, while the
        /// GA_TAG_* strings are joined into its Event_Tag parameter.
        /// </summary>
        public const string GA_EVENT_LANGUAGE_SETTING = "Language_Setting";
        public const string GA_EVENT_PIP_SOURCE_INFO = "PIP_Source_Info";
        public const string GA_EVENT_SINGLE_SOURCE_INFO = "Single_Source_Info";
        public const string GA_EVENT_PIP_SOURCE_NUMBER = "PIP_Source_Number";
        public const string GA_EVENT_MODE_ACTION_COUNT = "PIP_Mode_Action_Count";

        /// <summary>
        /// Stream_Info goes out once per stream destination (once per multi-stream profile),
        /// Stream_Profile once per public SendStreamPlatformInfo call.
        /// </summary>
        public const string GA_STREAM_INFO = "Stream_Info";
        public const string GA_STREAM_PROFILE = "Stream_Profile";

        /// <summary>
        /// Record events come from SendRecordInfo and SendRecordProfileQuality, both tagged with
        /// the caller's mode and PIP flag.
        /// </summary>
        public const string GA_RECORD_INFO = "Record_Info";
        public const string GA_RECORD_PROFILE = "Record_Profile";

        /// <summary>
        /// Live edit events always carry a PIP mode tag, whatever mode number is passed.
        /// </summary>
        public const string GA_LIVEEDIT_INFO = "LiveEdit_Info";
        public const string GA_LIVEEDIT_PROFILE = "LiveEdit_Profile";

        //90 min , 180 min, 360mins ... etc
        public const string GA_TIME_LENGTH = "Time_Length";
        /// <summary>
        /// Event name used by SendGaFunction; the action enum's description becomes
        /// Event_Description.
        /// </summary>
        public const string GA_FUNCTION_ACTION = "Function_Action";

        #region v3.8709.37.50 Audio Setting Volume
        /// <summary>
        /// Used by SendAudioValue, which puts the two volumes into Event_Value and Event_Value2.
        /// </summary>
        public const string GA_AUDIO_SETTING_VOL = "Audio_Setting_Vol";
        #endregion v3.8709.37.50 Audio Setting Volume

        #region v3.8709.51.75 Screen Led GA Type
        /// <summary>
        /// LED event names; all three carry the resolved device name and no mode tag.
        /// </summary>
        public const string GA_LED_MAIN_SWITCH = "Led_Main_Switch";
        public const string GA_LED_BREATH_SWITCH = "Led_Breath_Switch";
        public const string GA_LED_SETTING = "Led_Setting";
        #endregion

        #endregion

        /// <summary>
        /// Sets nothing; GoogleAnalyzeHeaderInit has to run before any event can leave, because
        /// sendEventInfo drops events while mUserInfo.strUserId is blank.
        /// </summary>
        public Ga4Library() {}

        #region public : Ga methods

        /// <summary>
        /// 取得body需要的應用情報, 重做可更新版本
        /// </summary>
        public void
        GoogleAnalyzeHeaderInit(string strClientID, string strApVersion, string strCulture, string strCountry, bool bIsAccesstoUse)
        {
            // A blank ID makes CreateNewClientID supply one (the stored backup or a fresh GUID); a
            // given ID is instead written to the backup key so a later blank call can recover it.
            if (string.IsNullOrWhiteSpace(strClientID))
            {
                CreateNewClientID(ref strClientID);
            }
            else
            {
                try
                {
                    // CreateSubKey opens or creates the key under the current user's hive; any
                    // registry failure is swallowed and the ID is still used for this session.
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\DorteRoBackup\\"))
                    {
                        if (key != null)
                        {
                            key.SetValue("CLIENTID", strClientID, RegistryValueKind.String);
                        }
                    }
                }
                catch (Exception ex)
                { }
            }

            // Set before anything else: every Send method checks this flag first, so passing false
            // silences all events without other changes.
            Ga4Sender.bIsAccesstoUse = bIsAccesstoUse;

            // check screen size
            Form activeForm = Form.ActiveForm;
            Screen screenOfForm = null;
            // Form.ActiveForm is null when no form of this application is active, for example
            // during startup, so the primary screen is measured instead.
            if (activeForm == null)
            {
                screenOfForm = Screen.PrimaryScreen;
            }
            else
            {
                screenOfForm = Screen.FromControl(activeForm);
            }
            int screenWidth = screenOfForm.Bounds.Width;
            int screenHeight = screenOfForm.Bounds.Height;
            // The detected OS becomes a short tag, e.g. Windows_10_64 gives "[Win10][x64]";
            // Windows 11 is always tagged x64, and Vista, Other or any unlisted member give
            // "[Other OS System]".
            OsInfo osInfo = GetOsInfo_CorrectVersion();
            string strOsSystemInfo = "";
            switch (osInfo.eTag)
            {
                case OS_ENUM.Windows_7_32: strOsSystemInfo = "[Win7][x86]"; break;
                case OS_ENUM.Windows_7_64: strOsSystemInfo = "[Win7][x64]"; break;

                case OS_ENUM.Windows_8_32: strOsSystemInfo = "[Win8][x32]"; break;
                case OS_ENUM.Windows_8_64: strOsSystemInfo = "[Win8][x64]"; break;

                case OS_ENUM.Windows_10_32: strOsSystemInfo = "[Win10][x86]"; break;
                case OS_ENUM.Windows_10_64: strOsSystemInfo = "[Win10][x64]"; break;
                case OS_ENUM.Windows_11: strOsSystemInfo = "[Win11][x64]"; break;
                default: strOsSystemInfo = "[Other OS System]"; break;
            }
            // Braces are stripped only from the in-memory copy, so "{1234-...}" is sent as
            // "1234-...", while any value written to the registry above keeps the form it had.
            strClientID = strClientID.Replace("{", "");
            strClientID = strClientID.Replace("}", "");

            #region v3.8709.17.9 release
            // mUserInfo is static, so these writes reach every instance and replace any earlier
            // init; the application name is fixed here and the window size is always blanked.
            mUserInfo.strApplicationVersion = strApVersion;
            mUserInfo.strApplicationName = "RECentralV4";
            mUserInfo.strApplicationWindowSize = "";
            mUserInfo.strClientId = strClientID;
            // Blank country, culture or OS strings leave the previous values in place rather than
            // clearing them.
            if (!string.IsNullOrWhiteSpace(strCountry))
            {
                mUserInfo.strCurrentCountry = strCountry;
            }
            if (!string.IsNullOrWhiteSpace(strCulture))
            {
                mUserInfo.strCurrentLanguage = strCulture;
            }
            if (!string.IsNullOrWhiteSpace(strOsSystemInfo))
            {
                mUserInfo.strOsSystemInfo = strOsSystemInfo;
            }
            // A 1920 by 1080 screen gives "1920x1080"; a size of 1 or less in either direction
            // keeps the earlier value.
            if (screenWidth > 1 && screenHeight > 1)
            {
                mUserInfo.strScreenResolution = String.Format("{0}x{1}", screenWidth, screenHeight);
            }
            // The user ID is the same brace-stripped client ID, and sendEventInfo refuses to send
            // while it is blank.
            mUserInfo.strUserId = strClientID;

            // Hardware details are collected once per instance on a worker thread, so init returns
            // at once; events sent before the thread finishes carry only the properties set above.
            // A failed collection leaves the flag false, so the next init call starts another
            // thread.
            if (!bIsAlreadySetInfo)
            {
                ThreadToFillExtension = new Thread(new ParameterizedThreadStart
                (
                    (o) =>
                    {
                        try
                        {
                            // Any exception from the constructor or the steps below lands in the
                            // outer catch, which logs it and leaves bIsAlreadySetInfo false, yet
                            // the dispatcher below is still started.
                            SystemBaseInfo = new SystemInfo();	//新建class前取得子執行緒.

                            #region Get Memory Capacity
                            try
                            {
                                // dPhysicalMemory is treated as gigabytes: zero or less, or 120
                                // and above, is taken as implausible and read again from
                                // ComputerInfo.
                                if (SystemBaseInfo.dPhysicalMemory <= 0 ||
                                  SystemBaseInfo.dPhysicalMemory >= 120)
                                {
                                    ComputerInfo CI = new ComputerInfo();
                                    ulong totalPhysicalMemory = CI.TotalPhysicalMemory;

                                    if (totalPhysicalMemory > 0)
                                    {
                                        // TotalPhysicalMemory is in bytes, so three divisions by
                                        // 1024 give GiB; 17,179,869,184 bytes becomes 16.0. A
                                        // result still above 1024 is divided once more.
                                        SystemBaseInfo.dPhysicalMemory = totalPhysicalMemory / 1024d / 1024d / 1024d;
                                        if (SystemBaseInfo.dPhysicalMemory > 1024)
                                        {
                                            SystemBaseInfo.dPhysicalMemory = SystemBaseInfo.dPhysicalMemory / 1024;
                                        }
                                    }
                                    else
                                    {
                                        SystemBaseInfo.dPhysicalMemory = 0;
                                    }
                                }
                            }
                            catch (Exception ex_processor)
                            {
                                // A failure here leaves 0, which the check further down treats as
                                // not found, so the earlier memory capacity stays.
                                SystemBaseInfo.dPhysicalMemory = 0;
                            }
                            #endregion

                            #region Get Main video card vender.
                            string strMainDisplayCardVendor = "";
                            // Picks one card by keyword in fixed priority, nvidia, rtx, geforce,
                            // amd, radeon, intel, matched on lower-cased names; a machine with
                            // both an Intel and an NVIDIA adapter reports the NVIDIA one. Without
                            // any keyword match the first entry with a non-blank name is used.
                            if (SystemBaseInfo.oDisplayCardInfoList.Exists(x => !string.IsNullOrWhiteSpace(x.strName) && x.strName.ToLower().Contains("nvidia")))
                            {
                                strMainDisplayCardVendor = SystemBaseInfo.oDisplayCardInfoList.Find(x => !string.IsNullOrWhiteSpace(x.strName) && x.strName.ToLower().Contains("nvidia")).strName;
                            }
                            else if (SystemBaseInfo.oDisplayCardInfoList.Exists(x => !string.IsNullOrWhiteSpace(x.strName) && x.strName.ToLower().Contains("rtx")))
                            {
                                strMainDisplayCardVendor = SystemBaseInfo.oDisplayCardInfoList.Find(x => !string.IsNullOrWhiteSpace(x.strName) && x.strName.ToLower().Contains("rtx")).strName;
                            }
                            else if (SystemBaseInfo.oDisplayCardInfoList.Exists(x => !string.IsNullOrWhiteSpace(x.strName) && x.strName.ToLower().Contains("geforce")))
                            {
                                strMainDisplayCardVendor = SystemBaseInfo.oDisplayCardInfoList.Find(x => !string.IsNullOrWhiteSpace(x.strName) && x.strName.ToLower().Contains("geforce")).strName;
                            }
                            else if (SystemBaseInfo.oDisplayCardInfoList.Exists(x => !string.IsNullOrWhiteSpace(x.strName) && x.strName.ToLower().Contains("amd")))
                            {
                                strMainDisplayCardVendor = SystemBaseInfo.oDisplayCardInfoList.Find(x => !string.IsNullOrWhiteSpace(x.strName) && x.strName.ToLower().Contains("amd")).strName;
                            }
                            else if (SystemBaseInfo.oDisplayCardInfoList.Exists(x => !string.IsNullOrWhiteSpace(x.strName) && x.strName.ToLower().Contains("radeon")))
                            {
                                strMainDisplayCardVendor = SystemBaseInfo.oDisplayCardInfoList.Find(x => !string.IsNullOrWhiteSpace(x.strName) && x.strName.ToLower().Contains("radeon")).strName;
                            }
                            else if (SystemBaseInfo.oDisplayCardInfoList.Exists(x => !string.IsNullOrWhiteSpace(x.strName) && x.strName.ToLower().Contains("intel")))
                            {
                                strMainDisplayCardVendor = SystemBaseInfo.oDisplayCardInfoList.Find(x => !string.IsNullOrWhiteSpace(x.strName) && x.strName.ToLower().Contains("intel")).strName;
                            }
                            else if (SystemBaseInfo.oDisplayCardInfoList.Count > 0)
                            {
                                // When every entry's name is blank, Find returns null and reading
                                // strName throws; the outer catch then logs it and leaves
                                // bIsAlreadySetInfo false.
                                strMainDisplayCardVendor = SystemBaseInfo.oDisplayCardInfoList.Find(x => !string.IsNullOrWhiteSpace(x.strName)).strName;
                            }
                            #endregion

                            //GA Mother board length >20 報錯
                            string strMotherBoardVender = "[" + SystemBaseInfo.oBaseBoardInfo.strManufacturer + "][" + SystemBaseInfo.oBaseBoardInfo.strProductName + "]";
                            // The limit is counted in UTF-8 bytes, not characters: an 8-character
                            // maker and a 10-character product give 22 bytes, so only "[ product
                            // ]" is kept. The shortened form is not measured again.
                            byte[] mb = Encoding.UTF8.GetBytes(strMotherBoardVender);
                            if (mb.Length > 20)
                            {
                                strMotherBoardVender = "[ " + SystemBaseInfo.oBaseBoardInfo.strProductName + " ]";
                            }

                            //產品的關係: (找不到值 = 0),找到值只更新不歸0
                            if (SystemBaseInfo.dPhysicalMemory > 0)
                            {
                                mUserInfo.dMemoryCapacity = SystemBaseInfo.dPhysicalMemory;
                            }
                            //產品的關係: (找不到值 = "")
                            if (SystemBaseInfo.oProcessorInfoList.Count > 0 && !string.IsNullOrWhiteSpace(SystemBaseInfo.oProcessorInfoList[0].strName))
                            {
                                // The first processor's name is used; with no processors or a
                                // blank name the earlier CPU value stays.
                                mUserInfo.strCpuVender = SystemBaseInfo.oProcessorInfoList[0].strName;
                            }
                            if (!string.IsNullOrWhiteSpace(strMainDisplayCardVendor))
                            {
                                mUserInfo.strMainDisplayCardVender = strMainDisplayCardVendor; //v3.8702.34.0.43.5
                            }
                            if (!string.IsNullOrWhiteSpace(strMotherBoardVender))
                            {
                                mUserInfo.strMotherBoardVendor = strMotherBoardVender;
                            }

                            // Set only after every property has been copied; an exception anywhere
                            // above skips this line.
                            bIsAlreadySetInfo = true;
                        }
                        catch (Exception ex)
                        {
                            CAVerDebug.Log(ex.Message);
                            bIsAlreadySetInfo = false;
                        }
                        // Reached on both success and failure, so the sender's dispatcher is
                        // always started from this worker once collection ends.
                        Ga4Sender.sendingDispatcher.Start();
                    })
                );
                // A new Thread is a foreground thread by default, so the process does not exit
                // until this collection finishes.
                ThreadToFillExtension.Start();
            }
            #endregion
        }

        /// <summary>
        /// Builds one payload: client_id and user_id, an optional user_properties object where each
        /// entry is {"value": ...}, and an events array holding this single event with its name and
        /// params. E.g. name "Time_Length", description "30  to 60  Min", value 45 gives params
        /// {"Event_Description": ..., "Event_Value": 45}. Any exception, such as a duplicate key,
        /// is swallowed and nothing is sent.
        /// </summary>
        public void sendEventInfo(ref EventFormat eventInfo)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }
            try
            {
                // Events without a name, and every event before GoogleAnalyzeHeaderInit has set a
                // user ID, are dropped here.
                if (string.IsNullOrWhiteSpace(eventInfo.strEventName) ||
                    string.IsNullOrWhiteSpace(mUserInfo.strUserId))
                {
                    return;
                }

                JObject userJsonObject = new JObject();
                JObject userPropertiesObject = new JObject();
                JArray eventsArray = new JArray();
                JObject tempEventJsonObject = new JObject();//v3.8709.22.27
                JObject customValue = new JObject();	  //v3.8709.22.27

                userJsonObject.Add("client_id", mUserInfo.strClientId);
                userJsonObject.Add("user_id", mUserInfo.strUserId);

                // Stays false only when every property is blank or zero; the user_properties key
                // is then left out entirely.
                bool bNeedGaCustomizeProcess = false;

                #region User Properties
                if (!string.IsNullOrWhiteSpace(mUserInfo.strApplicationName))
                {
                    var el = new JObject();
                    el.Add("value", mUserInfo.strApplicationName);
                    userPropertiesObject.Add("Application_Name", el);
                    bNeedGaCustomizeProcess = true;
                }

                if (!string.IsNullOrWhiteSpace(mUserInfo.strApplicationVersion))
                {
                    var el = new JObject();
                    el.Add("value", mUserInfo.strApplicationVersion);
                    userPropertiesObject.Add("Application_Version", el);
                    bNeedGaCustomizeProcess = true;
                }

                if (!string.IsNullOrWhiteSpace(mUserInfo.strCpuVender))
                {
                    var el = new JObject();
                    el.Add("value", mUserInfo.strCpuVender);
                    userPropertiesObject.Add("Cpu_Vender", el);
                    bNeedGaCustomizeProcess = true;
                }

                if (!string.IsNullOrWhiteSpace(mUserInfo.strMainDisplayCardVender))
                {
                    var el = new JObject();
                    el.Add("value", mUserInfo.strMainDisplayCardVender);
                    userPropertiesObject.Add("Main_DisplayCard_Vender", el);
                    bNeedGaCustomizeProcess = true;
                }

                if (!string.IsNullOrWhiteSpace(mUserInfo.strOsSystemInfo))
                {
                    var el = new JObject();
                    el.Add("value", mUserInfo.strOsSystemInfo);
                    userPropertiesObject.Add("OS_System_Info", el);
                    bNeedGaCustomizeProcess = true;
                }

                if (!string.IsNullOrWhiteSpace(mUserInfo.strMotherBoardVendor))
                {
                    var el = new JObject();
                    el.Add("value", mUserInfo.strMotherBoardVendor);
                    userPropertiesObject.Add("Mother_Board_Vendor", el);
                    bNeedGaCustomizeProcess = true;
                }

                if (!string.IsNullOrWhiteSpace(mUserInfo.strScreenResolution))
                {
                    var el = new JObject();
                    el.Add("value", mUserInfo.strScreenResolution);
                    userPropertiesObject.Add("Screen_Resolution", el);
                    bNeedGaCustomizeProcess = true;
                }

                if (!string.IsNullOrWhiteSpace(mUserInfo.strApplicationWindowSize))
                {
                    var el = new JObject();
                    el.Add("value", mUserInfo.strApplicationWindowSize);
                    userPropertiesObject.Add("Application_WindowSize", el);
                    bNeedGaCustomizeProcess = true;
                }

                if (!string.IsNullOrWhiteSpace(mUserInfo.strCurrentLanguage))
                {
                    var el = new JObject();
                    el.Add("value", mUserInfo.strCurrentLanguage);
                    userPropertiesObject.Add("Current_Language", el);
                    bNeedGaCustomizeProcess = true;
                }

                if (!string.IsNullOrWhiteSpace(mUserInfo.strCurrentCountry))
                {
                    var el = new JObject();
                    el.Add("value", mUserInfo.strCurrentCountry);
                    userPropertiesObject.Add("System_Country", el);
                    bNeedGaCustomizeProcess = true;
                }

                // Memory is only included once the init thread has collected a positive capacity.
                if (mUserInfo.dMemoryCapacity > 0)
                {
                    var el = new JObject();
                    el.Add("value", (double)mUserInfo.dMemoryCapacity);
                    userPropertiesObject.Add("Memory_Capacity", el);
                    bNeedGaCustomizeProcess = true;
                }

                // A null dictionary is replaced by an empty one and kept, so later calls skip this
                // step.
                if (mUserInfo.dictionaryCustomEventDimensions == null)
                {
                    mUserInfo.dictionaryCustomEventDimensions = new Dictionary<string, object>();
                }
                foreach (string key in mUserInfo.dictionaryCustomEventDimensions.Keys)
                {
                    // Empty keys and null values are skipped; a key equal to one of the fixed
                    // property names above makes JObject.Add throw, and the whole event is then
                    // lost in the catch below.
                    if (!string.IsNullOrEmpty(key) && mUserInfo.dictionaryCustomEventDimensions[key] != null)
                    {
                        var el = new JObject();
                        el.Add("value", JToken.FromObject(mUserInfo.dictionaryCustomEventDimensions[key]));
                        userPropertiesObject.Add(key, el);
                        bNeedGaCustomizeProcess = true;
                    }
                }

                if (bNeedGaCustomizeProcess)
                {
                    userJsonObject.Add("user_properties", userPropertiesObject);
                }
                #endregion

                tempEventJsonObject.Add("name", eventInfo.strEventName);
                // Blank strings are left out of params rather than sent as empty values.
                if (!string.IsNullOrWhiteSpace(eventInfo.strEventTag))
                {
                    customValue.Add("Event_Tag", eventInfo.strEventTag);
                }
                if (!string.IsNullOrWhiteSpace(eventInfo.strDeviceName))
                {
                    customValue.Add("Device_Name", eventInfo.strDeviceName);
                }
                if (!string.IsNullOrWhiteSpace(eventInfo.strEventDescription))
                {
                    customValue.Add("Event_Description", eventInfo.strEventDescription);
                }
                if (!string.IsNullOrWhiteSpace(eventInfo.strEventDescription2))
                {
                    customValue.Add("Event_Description2", eventInfo.strEventDescription2);
                }

                // Negative values count as unset, which is why callers pass -1 to leave a value
                // out; zero is still sent.
                if (eventInfo.nEventValue >= 0)
                {
                    customValue.Add("Event_Value", eventInfo.nEventValue);
                }

                if (eventInfo.nEventValue2 >= 0)
                {
                    customValue.Add("Event_Value2", eventInfo.nEventValue2);
                }

                // eventInfo arrives by ref, so replacing a null dictionary here also updates the
                // caller's variable.
                if (eventInfo.dictionaryCustomEventDimensions == null)
                {
                    eventInfo.dictionaryCustomEventDimensions = new Dictionary<string, object>();
                }
                // Custom parameters are added after the fixed ones, so reusing a name such as
                // Event_Tag throws and drops the event.
                foreach (string key in eventInfo.dictionaryCustomEventDimensions.Keys)
                {
                    if (!string.IsNullOrEmpty(key) && eventInfo.dictionaryCustomEventDimensions[key] != null)
                    {
                        customValue.Add(key, JToken.FromObject(eventInfo.dictionaryCustomEventDimensions[key]));
                    }
                }

                tempEventJsonObject.Add("params", customValue);
                eventsArray.Add(tempEventJsonObject);

                userJsonObject.Add("events", eventsArray);
                // Delivery is left to Ga4Sender; this method only builds the JSON object.
                Ga4Sender.send(userJsonObject);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Sends Language_Setting only when the culture differs, ignoring case, from the last one
        /// this instance sent; m_strCulture starts empty, so the first non-empty culture always
        /// goes out, and "en-US" followed by "EN-us" sends once.
        /// </summary>
        public void SendGaUserInfoEvent(string _strCulture)
        {
            try
            {
                if (Ga4Sender.bIsAccesstoUse && !m_strCulture.Equals(_strCulture, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Stored before sending, so a send that fails is not retried by a later call
                    // with the same culture.
                    m_strCulture = _strCulture;

                    EventFormat eventInfo = new EventFormat();
                    eventInfo.strEventName = GA_EVENT_LANGUAGE_SETTING;
                    eventInfo.strDeviceName = "AP Operations";
                    eventInfo.strEventDescription = m_strCulture;
                    eventInfo.strEventDescription2 = "";
                    eventInfo.strEventTag = "";
                    sendEventInfo(ref eventInfo);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[GALibrary] Error occur: Message      {0}", ex.Message);
                CAVerDebug.Log("[GALibrary] Error occur: InnerMessage {0}", ex.InnerException);
            }
        }

        /// <summary>
        /// Sends, in order, one PIP_Source_Info event per non-null source, one audio volume event,
        /// one mode action count event and one source count event; three sources produce six
        /// events. A null list throws at once and is only logged, so nothing is sent.
        /// </summary>
        public void SendPipSourceInfoList(int mode, ref List<CGaSourceInfo> sourceList, int nExtralVol, int nCaptureVol)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                // The count includes null entries, so nulls still decide multi versus single child
                // tags even though they send nothing.
                int nListCount = sourceList.Count;
                foreach (CGaSourceInfo source in sourceList)
                {
                    if (source != null)
                    {
                        SendPipSourceInfo(mode, source, nListCount);
                    }
                }

                SendAudioValue(mode, true, nExtralVol, nCaptureVol);

                // v3.8709.37.50
                SendModeActionCount(mode, true);

                SendPipSourceType(mode, ref sourceList);
            }
            catch (Exception e)
            {
                CAVerDebug.Log("[Ga4Library] Error occur: Message      {0}", e.Message);
                CAVerDebug.Log("[Ga4Library] Error occur: InnerMessage {0}", e.InnerException);
            }
        }

        /// <summary>
        /// What goes into descriptions and values depends on the source type; types not listed in
        /// the switch send nothing.
        /// </summary>
        private void SendPipSourceInfo(int mode, CGaSourceInfo source, int nListCount)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                if (source == null)
                {
                    return;
                }

                // Resolved before the switch, although only the device-type case uses it.
                string device_Name = GetDeviceName(source.strDisplayName, source.strDeviceName);

                switch (source.eType)
                {
                    case GA_PIP_TYPE.AVER_DEVICE:
                    case GA_PIP_TYPE.OTHER_DEVICE:
                    case GA_PIP_TYPE.WEBCAM:
                        {
                            #region AVER_DEVICE,OTHER_DEVICE,WEBCAM.
                            EventFormat eventInfo = new EventFormat();
                            eventInfo.strEventName = GA_EVENT_PIP_SOURCE_INFO;
                            eventInfo.strDeviceName = device_Name; // Device_Name
                            eventInfo.strEventDescription = source.strResolution; // Event_Description
                            eventInfo.strEventDescription2 = GetEnumDescription(source.eOutputFormat); // Event_Description2
                            eventInfo.strEventTag += GetModeString(mode, true); // 繼續以 + 累加
                            eventInfo.strEventTag += GA_TAG_SOURCE_DEVICE;
                            // Child tag: more than one list entry gives [PIP_Multi_Child], exactly
                            // one gives [PIP_Single_Child], zero adds none.
                            if (nListCount > 1)
                            {
                                eventInfo.strEventTag += GA_TAG_PIP_MULTI_CHILD;  // Event_Tag
                            }
                            else if (nListCount > 0)
                            {
                                eventInfo.strEventTag += GA_TAG_PIP_SINGLE_CHILD;  // Event_Tag
                            }
                            // Convert.ToInt32 turns a null FPS string into 0 but throws on text
                            // such as "29.97"; the catch below logs it and this source's event is
                            // not sent.
                            int nFps = Convert.ToInt32(source.strFPS);
                            eventInfo.nEventValue = nFps; // Event_Value
                            sendEventInfo(ref eventInfo);
                            break;
                            #endregion
                        }

                    case GA_PIP_TYPE.AVER_PC:
                    case GA_PIP_TYPE.DTV_CAPTURE:
                        {
                            #region AVER_PC, DTV_CAPTURE
                            EventFormat eventInfo = new EventFormat();
                            eventInfo.strEventName = GA_EVENT_PIP_SOURCE_INFO;
                            eventInfo.strDeviceName = "";
                            // Only the DTV mode description is sent for these types; device name,
                            // resolution and FPS are not.
                            eventInfo.strEventDescription = GetEnumDescription(source.eDtvMode);
                            eventInfo.strEventDescription2 = "";
                            eventInfo.strEventTag += GetModeString(mode, true);
                            eventInfo.strEventTag += GA_TAG_SOURCE_DTV;
                            sendEventInfo(ref eventInfo);
                            break;
                            #endregion
                        }


                    case GA_PIP_TYPE.MEDIA_PHOTO:
                        {
                            EventFormat eventInfo = new EventFormat();
                            eventInfo.strEventName = GA_EVENT_PIP_SOURCE_INFO;
                            eventInfo.strDeviceName = "";
                            eventInfo.strEventDescription = "";
                            eventInfo.strEventDescription2 = "";
                            eventInfo.strEventTag += GetModeString(mode, true);
                            eventInfo.strEventTag += GA_TAG_SOURCE_IMAGE;
                            sendEventInfo(ref eventInfo);
                            break;
                        }

                    case GA_PIP_TYPE.MEDIA_VIDEO:
                        {
                            EventFormat eventInfo = new EventFormat();
                            eventInfo.strEventName = GA_EVENT_PIP_SOURCE_INFO;
                            eventInfo.strDeviceName = "";
                            eventInfo.strEventDescription = "";
                            eventInfo.strEventDescription2 = "";
                            eventInfo.strEventTag += GetModeString(mode, true);
                            eventInfo.strEventTag += GA_TAG_SOURCE_VIDEO;
                            sendEventInfo(ref eventInfo);
                            break;
                        }

                    case GA_PIP_TYPE.TEXT_MARQUEE:
                        {
                            EventFormat eventInfo = new EventFormat();
                            eventInfo.strEventName = GA_EVENT_PIP_SOURCE_INFO;
                            eventInfo.strDeviceName = "";
                            eventInfo.strEventDescription = GetEnumDescription(source.eTextMode);
                            eventInfo.strEventDescription2 = "";
                            // Marquee sends its run speed as Event_Value; fade-out sends its
                            // interval as Event_Value2 instead.
                            if (source.eTextMode == GA_TEXT_MODE.MARQUEE)
                            {
                                eventInfo.nEventValue = source.nRunSpeed;
                            }

                            if (source.eTextMode == GA_TEXT_MODE.FADEOUT)
                            {
                                // The interval is multiplied by 1000 and truncated, so 1.5 becomes
                                // 1500.
                                eventInfo.nEventValue2 = (int)(1000 * source.dTimeInterval);
                            }

                            eventInfo.strEventTag += GetModeString(mode, true);
                            eventInfo.strEventTag += GA_TAG_SOURCE_TEXT;
                            sendEventInfo(ref eventInfo);
                            break;
                        }

                    case GA_PIP_TYPE.WEB_BROSWER:
                        {
                            EventFormat eventInfo = new EventFormat();
                            eventInfo.strEventName = GA_EVENT_PIP_SOURCE_INFO;
                            eventInfo.strDeviceName = "";
                            eventInfo.strEventDescription = "";
                            eventInfo.strEventDescription2 = "";
                            eventInfo.strEventTag += GetModeString(mode, true);
                            eventInfo.strEventTag += GA_TAG_SOURCE_WEB;
                            sendEventInfo(ref eventInfo);
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                CAVerDebug.Log("[Ga4Library] Error occur: Message      {0}", e.Message);
                CAVerDebug.Log("[Ga4Library] Error occur: InnerMessage {0}", e.InnerException);
            }
        }

        /// <summary>
        /// Sends the audio volume and mode action count events first, then one Single_Source_Info
        /// event with device name, resolution, output format and FPS. The first two go out even
        /// when the source is null, since that only throws inside the try below.
        /// </summary>
        public void SendSingleSourceInfo(int mode, ref CGaSourceInfo source, int nExtralVol, int nCaptureVol)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            SendAudioValue(mode, false, nExtralVol, nCaptureVol);

            // v3.8709.37.50
            SendModeActionCount(mode, false);

            try
            {
                string device_Name = GetDeviceName(source.strDisplayName, source.strDeviceName);

                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_EVENT_SINGLE_SOURCE_INFO;
                eventInfo.strDeviceName = device_Name; // Device_Name
                eventInfo.strEventDescription = source.strResolution; // Event_Description
                eventInfo.strEventDescription2 = GetEnumDescription(source.eOutputFormat); // Event_Description2
                eventInfo.strEventTag += GetModeString(mode, false);
                eventInfo.strEventTag += GA_TAG_SOURCE_DEVICE;
                // Same FPS rule as the PIP path: null becomes 0, non-integer text throws and drops
                // this event.
                int nFps = Convert.ToInt32(source.strFPS);
                eventInfo.nEventValue = nFps; // Event_Value
                sendEventInfo(ref eventInfo);

            }
            catch (Exception e)
            {
                CAVerDebug.Log("[Ga4Library] Error occur: Message      {0}", e.Message);
                CAVerDebug.Log("[Ga4Library] Error occur: InnerMessage {0}", e.InnerException);
            }
        }

        public void SendPipSourceType(int mode, ref List<CGaSourceInfo> sourceList)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_EVENT_PIP_SOURCE_NUMBER;            // Event_Name
                // Event_Value is the raw list count, null entries included.
                eventInfo.nEventValue = sourceList.Count;                       // Event_Value                            
                eventInfo.strEventTag += GetModeString(mode, true);             // Event_Tag (mode)
                eventInfo.strEventTag += GA_TAG_PIP_SOURCE_NUMBER;              // Event_Tag (source)
                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
                CAVerDebug.Log("[Ga4Library] Error occur: Message      {0}", e.Message);
                CAVerDebug.Log("[Ga4Library] Error occur: InnerMessage {0}", e.InnerException);
            }
        }

        // v3.8709.37.50
        public void SendModeActionCount(int mode, bool bIsPip)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                EventFormat eventInfo = new EventFormat();
                // The PIP_Source_Number name is used even in single mode; the [Mode_Action_Count]
                // tag appended below is what tells these events apart. No value is set here, so
                // whether Event_Value appears depends on EventFormat's default.
                eventInfo.strEventName = GA_EVENT_PIP_SOURCE_NUMBER;                // Event_Name

                eventInfo.strEventTag += GetModeString(mode, bIsPip);
                eventInfo.strEventTag += GA_TAG_MODE_ACTION_COUNT;
                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
                CAVerDebug.Log("[Ga4Library] Error occur: Message      {0}", e.Message);
                CAVerDebug.Log("[Ga4Library] Error occur: InnerMessage {0}", e.InnerException);
            }
        }

        /// <summary>
        /// Sends one Stream_Info event per destination, one per multi-stream profile or one for the
        /// single user profile, then one Stream_Profile event; a multi stream to two platforms
        /// therefore sends three events. A null parameter or user profile sends nothing.
        /// </summary>
        public void SendStreamPlatformInfo(int mode, bool bIsPip, bool bIsEndTailOn, ref STREAM_PARAM oStream)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            // objUserProfile is required even for multi stream, because the profile quality event
            // reads it in both cases.
            if (oStream == null || oStream.objUserProfile == null)
            {
                return;
            }

            try
            {
                #region Stream Platform
                if (oStream.bIsMultiStream == true)
                {
                    foreach (CREG_USER_PROFILE item in oStream.objMultiStreamProfileList)
                    {
                        // Copied into a local because a foreach iteration variable cannot be
                        // passed by ref.
                        CREG_USER_PROFILE objProfile = item;
                        SendStreamPlatformInfo(mode, bIsPip, bIsEndTailOn, oStream.bIsHdrOn, ref objProfile);
                    }
                }
                else
                {
                    SendStreamPlatformInfo(mode, bIsPip, bIsEndTailOn, oStream.bIsHdrOn, ref oStream.objUserProfile);
                }
                #endregion

                #region Stream Profile
                SendStreamProfileQuality(mode, bIsPip, ref oStream);
                #endregion
            }
            catch (Exception e)
            {
            }

            // Logged after the try block, so it appears whether or not any event was built.
            CAVerDebug.Log("GASend");
        }

        /// <summary>
        /// Builds Stream_Info for one profile: resolution and service as descriptions, FPS and
        /// video bitrate as the two values, and a tag chain such as
        /// "[PIP][Stream][Size_Horizontal][Is_EndTail][HDR][FTL][FB_Personal]".
        /// </summary>
        private void SendStreamPlatformInfo(int mode, bool bIsPip, bool bIsEndTailOn, bool bIsHdr, ref CREG_USER_PROFILE objUserProfile)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_STREAM_INFO;
                eventInfo.strEventDescription = objUserProfile.strResolution;
                // The service value is cast to GA_STREAM_SERVICE by its number, so the description
                // is only right while both enums keep the same numbering.
                eventInfo.strEventDescription2 = GetEnumDescription((GA_STREAM_SERVICE)objUserProfile.eStreamService);
                eventInfo.nEventValue = objUserProfile.nFPS;
                eventInfo.nEventValue2 = objUserProfile.nVideoBitrate;
                eventInfo.strEventTag += GetModeString(mode, bIsPip);

                if (objUserProfile.nResolutionMode == 0)
                {
                    eventInfo.strEventTag += GA_TAG_RESOLUTION_HORIZONTRAL;
                }
                else if (objUserProfile.nResolutionMode == 1)
                {
                    eventInfo.strEventTag += GA_TAG_RESOLUTION_VERTICAL;
                }
                else if (objUserProfile.nResolutionMode == 2)
                {
                    eventInfo.strEventTag += GA_TAG_RESOLUTION_CUSTOM;
                }

                // End tail is recorded only in PIP mode; the flag is ignored for single-source
                // streams.
                if (bIsPip)
                {
                    if (bIsEndTailOn)
                    {
                        eventInfo.strEventTag += GA_TAG_IS_ENDTAIL_ON;
                    }
                }

                if (bIsHdr)
                {
                    eventInfo.strEventTag += GA_TAG_IS_HDR;
                }

                if (objUserProfile.bFtlMode)
                {
                    eventInfo.strEventTag += GA_TAG_STREAM_PLATFORM_INFO_FTL;
                }

                // strStreamType holds a number as text; if it does not parse, or the number
                // matches no case, no platform tag is added.
                int p = -1;
                if (objUserProfile.eStreamService == STREAM_SERVICE.SERVICE_FACEBOOK && int.TryParse(objUserProfile.strStreamType, out p))
                {
                    // The parsed number is cast straight to the target type, so only values equal
                    // to FB_SELF_WALL or FB_ACOUNTS add a tag.
                    FACEBOOK_TARGET_TYPE eTargetType = (FACEBOOK_TARGET_TYPE)p;
                    switch (eTargetType)
                    {
                        case FACEBOOK_TARGET_TYPE.FB_SELF_WALL:
                            {
                                eventInfo.strEventTag += GA_TAG_STREAM_PLATFORM_INFO_FB_PERSONAL;
                                break;
                            }
                        case FACEBOOK_TARGET_TYPE.FB_ACOUNTS:
                            {
                                eventInfo.strEventTag += GA_TAG_STREAM_PLATFORM_INFO_FB_FAN_CLUB;
                                break;

                            }
                    }
                }
                else if (objUserProfile.eStreamService == STREAM_SERVICE.SERVICE_YOUTUBE && int.TryParse(objUserProfile.strStreamType, out p))
                {
                    switch (p)
                    {
                        case 0: // i02STREAM_TYPE_NORMAL
                        case 1:// i02STREAM_TYPE_NORMAL
                            {
                                eventInfo.strEventTag += GA_TAG_STREAM_PLATFORM_INFO_YT_BROCAST;
                                break;
                            }
                        case 2: // i02STREAM_TYPE_NOW
                            {

                                eventInfo.strEventTag += GA_TAG_STREAM_PLATFORM_INFO_YT_STREAM_NOW;
                                break;
                            }
                    }
                }

                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Sends Stream_Profile with the user profile's quality in Event_Description and, when
        /// dumping is on, the backup profile's quality in Event_Description2.
        /// </summary>
        private void SendStreamProfileQuality(int mode, bool bIsPip, ref STREAM_PARAM oStream)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_STREAM_PROFILE;
                eventInfo.strEventDescription = GetEnumDescription((GA_STREAM_QUALITY)oStream.objUserProfile.eStreamQuality);
                // objBackupProfile is read only when bIsDump is set; with bIsDump true and no
                // backup profile, the exception is swallowed and no event goes out.
                if (oStream.bIsDump)
                {
                    eventInfo.strEventDescription2 = GetEnumDescription((GA_STREAM_QUALITY)oStream.objBackupProfile.eStreamQuality);
                }

                eventInfo.strEventTag += GetModeString(mode, bIsPip);
                if (oStream.bIsDump)
                {
                    eventInfo.strEventTag += GA_TAG_IS_DUMP;
                    // The choice between the two Same_As tags reads the user profile's flag, not
                    // the backup profile's.
                    if (oStream.objUserProfile.bIsSameWithStreamProfile)
                    {
                        eventInfo.strEventTag += GA_TAG_IS_DUMP_AS_STREAM;
                    }
                    else
                    {
                        eventInfo.strEventTag += GA_TAG_IS_DUMP_AS_RECORD;
                    }
                }
                if (oStream.bIsRecordMP3)
                {
                    eventInfo.strEventTag += GA_TAG_IS_RECORD_MP3;
                }
                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Record counterpart of Stream_Info: resolution, FPS and bitrate from the user profile,
        /// mode and resolution tags, plus [HDR] when set; no service, FTL or platform tags.
        /// </summary>
        public void SendRecordInfo(int mode, bool bIsPip, ref RECORD_PARAM param)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_RECORD_INFO;
                eventInfo.strEventDescription = param.objUserProfile.strResolution;
                eventInfo.nEventValue = param.objUserProfile.nFPS;
                eventInfo.nEventValue2 = param.objUserProfile.nVideoBitrate;
                eventInfo.strEventTag += GetModeString(mode, bIsPip);

                if (param.objUserProfile.nResolutionMode == 0)
                {
                    eventInfo.strEventTag += GA_TAG_RESOLUTION_HORIZONTRAL;
                }
                else if (param.objUserProfile.nResolutionMode == 1)
                {
                    eventInfo.strEventTag += GA_TAG_RESOLUTION_VERTICAL;
                }
                else if (param.objUserProfile.nResolutionMode == 2)
                {
                    eventInfo.strEventTag += GA_TAG_RESOLUTION_CUSTOM;
                }

                if (param.bIsHdrOn)
                {
                    eventInfo.strEventTag += GA_TAG_IS_HDR;
                }

                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Quality comes from the eQuality argument; the parameter only contributes the MP3 flag.
        /// </summary>
        public void SendRecordProfileQuality(int mode, bool bIsPip, GA_GARVIDEX_DEVICE_QUALITY eQuality, ref RECORD_PARAM param)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_RECORD_PROFILE;
                eventInfo.strEventDescription = GetEnumDescription(eQuality);
                eventInfo.strEventTag += GetModeString(mode, bIsPip);

                if (param.bIsRecordMP3)
                {
                    eventInfo.strEventTag += GA_TAG_IS_RECORD_MP3;
                }
                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Same layout as SendRecordInfo but always tagged as PIP, so mode 3 gives
        /// "[PIP][LiveEditing]" followed by the resolution and HDR tags.
        /// </summary>
        public void SendLiveEditInfo(int mode, ref PREVIEW_PARAM param)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_LIVEEDIT_INFO;
                eventInfo.strEventDescription = param.objUserProfile.strResolution;
                eventInfo.nEventValue = param.objUserProfile.nFPS;
                eventInfo.nEventValue2 = param.objUserProfile.nVideoBitrate;
                eventInfo.strEventTag += GetModeString(mode, true);

                if (param.objUserProfile.nResolutionMode == 0)
                {
                    eventInfo.strEventTag += GA_TAG_RESOLUTION_HORIZONTRAL;
                }
                else if (param.objUserProfile.nResolutionMode == 1)
                {
                    eventInfo.strEventTag += GA_TAG_RESOLUTION_VERTICAL;
                }
                else if (param.objUserProfile.nResolutionMode == 2)
                {
                    eventInfo.strEventTag += GA_TAG_RESOLUTION_CUSTOM;
                }

                if (param.bIsHdrOn)
                {
                    eventInfo.strEventTag += GA_TAG_IS_HDR;
                }

                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Like SendRecordProfileQuality, but always with a PIP mode tag.
        /// </summary>
        public void SendLiveEditProfileQuality(int mode, GA_GARVIDEX_DEVICE_QUALITY eQuality, ref PREVIEW_PARAM param)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_LIVEEDIT_PROFILE;
                eventInfo.strEventDescription = GetEnumDescription(eQuality);
                eventInfo.strEventTag += GetModeString(mode, true);

                if (param.bIsRecordMP3)
                {
                    eventInfo.strEventTag += GA_TAG_IS_RECORD_MP3;
                }
                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Reports how long a session ran as a bucket label in Event_Description plus the rounded
        /// minutes in Event_Value; sessions under five seconds are not reported.
        /// </summary>
        public void SendTimeLength(int mode, bool bIsPip, TimeSpan oTime)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                //判斷
                if (oTime.TotalSeconds < 5)
                {
                    return;
                }

                // Calls made while eDeviceState is not record, stream or live editing are dropped,
                // so the owner has to update that public field before calling.
                if (eDeviceState != DeviceState.RECORD_STATE && eDeviceState != DeviceState.STREAM_STATE && eDeviceState != DeviceState.LIVE_EDITING_STATE)
                {
                    return;
                }

                string strInfo = "";
                // Each bucket includes its upper bound: exactly 60 minutes falls in "30  to 60
                // Min", 60.5 in "60  to 120 Min", and anything over 360 in "360 Min up".
                if (oTime.TotalMinutes <= 1)
                {
                    strInfo = "0   to 1   Min";
                }
                else if (oTime.TotalMinutes <= 10)
                {
                    strInfo = "1   to 10  Min";
                }
                else if (oTime.TotalMinutes <= 30)
                {
                    strInfo = "10  to 30  Min";
                }
                else if (oTime.TotalMinutes <= 60)
                {
                    strInfo = "30  to 60  Min";
                }
                else if (oTime.TotalMinutes <= 120)
                {
                    strInfo = "60  to 120 Min";
                }
                else if (oTime.TotalMinutes <= 180)
                {
                    strInfo = "120 to 180 Min";
                }
                else if (oTime.TotalMinutes <= 240)
                {
                    strInfo = "180 to 240 Min";
                }
                else if (oTime.TotalMinutes <= 300)
                {
                    strInfo = "240 to 300 Min";
                }
                else if (oTime.TotalMinutes <= 360)
                {
                    strInfo = "300 to 360 Min";
                }
                else
                {
                    strInfo = "360 Min up";
                }

                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_TIME_LENGTH;
                eventInfo.strEventDescription = strInfo;
                eventInfo.strEventTag += GetModeString(mode, bIsPip);
                // Adding 0.5 before the int cast rounds to the nearest minute: 45.4 gives 45, 45.6
                // gives 46.
                eventInfo.nEventValue = (int)(oTime.TotalMinutes + 0.5);
                sendEventInfo(ref eventInfo);
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex.Message);
            }
        }

        /// <summary>
        /// Generic action event: the action's description goes into Event_Description, the detail's
        /// into Event_Description2 unless it is UNKNOW, and the two numbers into the values, where
        /// the default -1 leaves them out.
        /// </summary>
        public void SendGaFunction(GA_FUNCTION_ACTION eAction, GA_FUNCTION_DETIAL eDetial = GA_FUNCTION_DETIAL.UNKNOW, int nValue_0 = -1, int nValue_1 = -1, string strDisplayName = "", string strDeviceName = "", int nMode = -1, bool bIsPip = true)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                string device_Name = GetDeviceName(strDisplayName, strDeviceName);
                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_FUNCTION_ACTION;// Event_Name
                // The device name is attached only when both names are given, although
                // GetDeviceName runs in every case.
                if (!string.IsNullOrWhiteSpace(strDisplayName) && !string.IsNullOrWhiteSpace(strDeviceName))
                {
                    eventInfo.strDeviceName = device_Name; // Device_Name
                }
                eventInfo.strEventDescription = GetEnumDescription(eAction); // Event_Description
                eventInfo.strEventDescription2 = eDetial == GA_FUNCTION_DETIAL.UNKNOW ? "" : GetEnumDescription(eDetial); // Event_Description2
                eventInfo.nEventValue = nValue_0; // Event_Value
                eventInfo.nEventValue2 = nValue_1; // Event_Value2
                // A negative mode, the default, adds no mode tag; bIsPip is consulted only when a
                // mode is given.
                if (nMode >= 0)
                {
                    eventInfo.strEventTag += GetModeString(nMode, bIsPip);
                }
                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
            }
        }

        public void SendAudioValue(int mode, bool bIsPip, int nExtralVol, int nCaptureVol)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_AUDIO_SETTING_VOL;          // Event_Name
                eventInfo.strEventTag += GetModeString(mode, bIsPip);          // Event_Tag (mode)

                // A negative volume is left out of the payload by sendEventInfo, since it treats
                // negatives as unset.
                eventInfo.nEventValue = nExtralVol; // Event_Value                            
                eventInfo.nEventValue2 = nCaptureVol; // Event_Value2
                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
                CAVerDebug.Log("[Ga4Library] Error occur: Message      {0}", e.Message);
                CAVerDebug.Log("[Ga4Library] Error occur: InnerMessage {0}", e.InnerException);
            }
        }

        public void SendLedMainSwitch(string strDisplayName, bool bAllOn)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                // An empty original name is passed, so the name comes only from the feature parser
                // or the "vid" slice.
                string device_Name = GetDeviceName(strDisplayName, "");
                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_LED_MAIN_SWITCH;
                eventInfo.strDeviceName = device_Name;
                eventInfo.strEventDescription = bAllOn ? "ON" : "OFF ";
                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
            }
        }

        public void SendLedBreathOnOff(string strDisplayName, bool bOn)
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                string device_Name = GetDeviceName(strDisplayName, "");
                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_LED_BREATH_SWITCH;
                eventInfo.strDeviceName = device_Name;
                eventInfo.strEventDescription = bOn ? "ON" : "OFF ";
                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Frequency, brightness and colour are optional; -1 or a blank colour keeps them out of
        /// the event.
        /// </summary>
        public void SendLedSettingInfo(string strDisplayName, GA_LED_MODE eMode, int nFrewuency = -1, int nBrightness = -1, string strSingleColor = "")
        {
            if (Ga4Sender.bIsAccesstoUse == false)
            {
                return;
            }

            try
            {
                string device_Name = GetDeviceName(strDisplayName, "");
                EventFormat eventInfo = new EventFormat();
                eventInfo.strEventName = GA_LED_SETTING;
                eventInfo.strDeviceName = device_Name;
                eventInfo.strEventDescription = GetEnumDescription(eMode);
                if (!string.IsNullOrWhiteSpace(strSingleColor))
                {
                    eventInfo.strEventDescription2 = strSingleColor;
                }
                if (nFrewuency >= 0)
                {
                    eventInfo.nEventValue = nFrewuency;
                }
                if (nBrightness >= 0)
                {
                    eventInfo.nEventValue2 = nBrightness;
                }
                sendEventInfo(ref eventInfo);
            }
            catch (Exception e)
            {
            }
        }

        #endregion

        #region private func
        /// <summary>
        /// new ClientID
        /// </summary>
        /// <param name="strClientID"></param>
        private void CreateNewClientID(ref string strClientID)
        {
            #region v3.8624.00.36 (get new)
            // A fresh GUID is made first and serves as the default for the registry read, so it
            // survives only when no backup value exists.
            Guid uuid = Guid.NewGuid();
            strClientID = uuid.ToString();
            #endregion v3.8624.00.36 (get new)

            #region v3.8624.00.36 (get ClientId)
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\DorteRoBackup\\"))
                {
                    if (key != null)
                    {
                        // GetValue returns the stored value when present; a stored value that is
                        // not a string makes "as" yield null, and the fallback below applies.
                        strClientID = key.GetValue("CLIENTID", strClientID) as string;
                    }
                }
            }
            catch (Exception ex)
            { }
            #region No guid
            // Reached only when the backup held an empty or non-string value; a fixed ID is then
            // used so every later step has a value.
            if (string.IsNullOrEmpty(strClientID))
            {
                strClientID = "00000000-0000-0000-0000-00000000";
            }
            #endregion No guid
            #region Write GUID to RE3.0
            try
            {
                // The ID is written to two keys, the second being the backup key read above, so
                // later runs reuse this ID instead of making a new one.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\DorteRo\\RECentral 3"))
                {
                    if (key != null)
                    {
                        key.SetValue("CLIENTID", strClientID, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception ex)
            { }
            #endregion Write GUID to RE3.0

            #region Write GUID to RE4.0 Back up
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\DorteRoBackup\\"))
                {
                    if (key != null)
                    {
                        key.SetValue("CLIENTID", strClientID, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception ex)
            { }
            #endregion Write GUID to RE4.0 Back up
            #endregion v3.8624.00.36 (get ClientId)
        }

        /// <summary>
        /// Window OS名稱取得,先前是在 check wow64.
        /// </summary>
        private OsInfo GetOsInfo_CorrectVersion()
        {
            // Detects the OS in three stages: build number and friendly name for Windows 11, then
            // a numeric code built from CurrentVersion, edition, service pack and bitness and cast
            // to OS_ENUM, and finally GetWindowsVersion when neither gives a usable result.
            OsInfo osInfo = new OsInfo();
            osInfo.eTag = OS_ENUM.Init;			//v3.8709.28.31
            osInfo.strOsProductName = GetOSFriendlyName();

            try
            {
                // https://blogs.msdn.microsoft.com/winsdk/2013/10/25/windows-and-windows-server-build-numbers-by-marketing-name/
                // https://en.wikipedia.org/wiki/Windows_10_version_history
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");

                // If the key cannot be opened, rk is null and this call throws; the message is
                // saved in strException and the fallback at the end decides the OS.
                string strProductName = rk.GetValue("ProductName") as string;
                string strBuild = rk.GetValue("CurrentBuild") as string;
                string strCurrentVersion = rk.GetValue("CurrentVersion") as string;
                string strReleaseId = rk.GetValue("ReleaseId") as string;
                string strCSDVersion = rk.GetValue("CSDVersion") as string;

                object objMajorNum = rk.GetValue("CurrentMajorVersionNumber");
                string strMajorNum = objMajorNum != null ? objMajorNum.ToString() : "";

                osInfo.strOsFormatName = strProductName;
                if (string.IsNullOrWhiteSpace(osInfo.strOsProductName))
                {
                    osInfo.strOsProductName = strProductName;
                }
                osInfo.bIsX64 = Environment.Is64BitOperatingSystem;
                if (!string.IsNullOrEmpty(strReleaseId))
                {
                    osInfo.strReleaseId = strReleaseId;
                }
                if (!string.IsNullOrEmpty(strBuild))
                {
                    osInfo.strBuild = strBuild;
                }

                if (!string.IsNullOrEmpty(strCSDVersion))
                {
                    osInfo.strCsdVersion = strCSDVersion;
                }

                // Without CurrentVersion the method returns here with eTag still Init, which the
                // caller's switch reports as "[Other OS System]".
                if (string.IsNullOrEmpty(strCurrentVersion))
                {
                    return osInfo;
                }

                int nTempBuild = 0;
                double dOsVersion = 0;
                OS_ENUM eOsEnum = OS_ENUM.Init;


                if (int.TryParse(osInfo.strBuild, NumberStyles.Any, CultureInfo.InvariantCulture, out nTempBuild))
                {
                    // Build 22000 or higher, or a friendly name containing "11", marks Windows 11
                    // and skips the numeric path below.
                    if (nTempBuild >= 22000 ||
                        (!string.IsNullOrWhiteSpace(osInfo.strOsProductName) && osInfo.strOsProductName.Contains("11")))
                    {
                        eOsEnum = OS_ENUM.Windows_11;
                        osInfo.eTag = eOsEnum;
                        osInfo.strOsFormatName = GetDescription(eOsEnum);
                    }
                }

                if (osInfo.eTag == OS_ENUM.Init)
                {
                    // Scaling by 10000 moves two decimal places into the integer part, so 6.1
                    // becomes about 61000 and 10.0 about 100000; the cast at the end truncates any
                    // fraction.
                    if (double.TryParse(strCurrentVersion, NumberStyles.Any, CultureInfo.InvariantCulture, out dOsVersion))
                    {
                        //6.1, 6.2, 6.3 and the new 10.0
                        dOsVersion = dOsVersion * 10000;	//小數以下2位

                        //Windows 7,Windows 8.
                        if (dOsVersion < 60000)
                        {
                            // Values below 60000 get offsets: Home 10, Professional 20, Enterprise
                            // 30, the first number in CSDVersion once from each of the two blocks
                            // below, and 100 for 64-bit.
                            if (!string.IsNullOrEmpty(strProductName))
                            {
                                //Professional, Enterprise, Home 
                                if (strProductName.Contains("Home"))
                                {
                                    dOsVersion += 10;
                                }
                                else if (strProductName.Contains("Professional"))
                                {
                                    dOsVersion += 20;
                                }
                                else if (strProductName.Contains("Enterprise"))
                                {
                                    dOsVersion += 30;
                                }
                            }

                            //SP
                            if (!string.IsNullOrEmpty(strCSDVersion))
                            {
                                string SP_str = Regex.Match(strCSDVersion, @"\d+").Value;
                                int SP_num = 0;
                                if (int.TryParse(SP_str, NumberStyles.Any, CultureInfo.InvariantCulture, out SP_num))
                                {
                                    dOsVersion += SP_num;
                                }
                            }

                            if (!string.IsNullOrEmpty(strCSDVersion))
                            {
                                string Major_str = Regex.Match(strCSDVersion, @"\d+").Value;
                                int Major_num = 0;
                                if (int.TryParse(Major_str, out Major_num))
                                {
                                    dOsVersion += Major_num;
                                }
                            }

                            //bits
                            if (osInfo.bIsX64)
                            {
                                dOsVersion += 100;
                            }
                        }
                        else	//Windows 8.1, Windows 10.
                        {
                            // From 63000 up, a product name containing "10" or a major version
                            // number of 10 replaces the value with 100000, and 64-bit then gives
                            // 100100; other values here keep their scaled version plus the bitness
                            // offset, e.g. 62000 becomes 62100.
                            if (dOsVersion >= 63000)
                            {
                                if (!string.IsNullOrEmpty(strProductName) && strProductName.Contains("10"))
                                {
                                    dOsVersion = 100000;
                                }
                                else if (objMajorNum != null && strMajorNum.Equals("10"))
                                {
                                    dOsVersion = 100000;
                                }
                            }

                            //bits
                            if (osInfo.bIsX64)
                            {
                                dOsVersion += 100;
                            }
                        }

                        // The sum is cast straight to OS_ENUM, so it names a member only when one
                        // has that exact value; otherwise GetDescription returns an empty string
                        // and the fallback below runs.
                        eOsEnum = (OS_ENUM)(int)dOsVersion;
                        osInfo.strOsFormatName = GetDescription(eOsEnum);
                        osInfo.eTag = eOsEnum;
                    }
                }
            }
            catch (Exception ex)
            {
                osInfo.strException = ex.Message;
            }

            // Fallback through GetWindowsVersion; bitness here comes from
            // Environment.Is64BitProcess, so a 32-bit process on 64-bit Windows gets the _32
            // member. Unrecognised versions, None included, are treated as Windows 10.
            if (osInfo.eTag == OS_ENUM.Init || string.IsNullOrWhiteSpace(osInfo.strOsFormatName))
            {
                osInfo.eTag = OS_ENUM.Other;
                osInfo.strOsFormatName = osInfo.strOsProductName;
                switch (GetWindowsVersion())
                {
                    case WindowsVersion.WIN_7:
                        {
                            if (Environment.Is64BitProcess)
                            {
                                osInfo.eTag = OS_ENUM.Windows_7_64;
                            }
                            else
                            {
                                osInfo.eTag = OS_ENUM.Windows_7_32;
                            }
                            break;
                        }
                    case WindowsVersion.WIN_8:
                        {
                            if (Environment.Is64BitProcess)
                            {
                                osInfo.eTag = OS_ENUM.Windows_8_64;
                            }
                            else
                            {
                                osInfo.eTag = OS_ENUM.Windows_8_32;
                            }
                            break;
                        }
                    case WindowsVersion.VISTA:
                        {
                            if (Environment.Is64BitProcess)
                            {
                                osInfo.eTag = OS_ENUM.Windows_Vista64;
                            }
                            else
                            {
                                osInfo.eTag = OS_ENUM.Windows_Vista32;
                            }
                            break;
                        }
                    case WindowsVersion.WIN_11:
                        {
                            osInfo.eTag = OS_ENUM.Windows_11;
                            break;
                        }
                    case WindowsVersion.WIN_10:
                    default:
                        {
                            //win10 or over
                            if (Environment.Is64BitProcess)
                            {
                                osInfo.eTag = OS_ENUM.Windows_10_64;
                            }
                            else
                            {
                                osInfo.eTag = OS_ENUM.Windows_10_32;
                            }
                            break;
                        }
                }
                osInfo.strOsFormatName = GetDescription(osInfo.eTag);
            }
            return osInfo;
        }

        /// <summary>
        /// Returns the DescriptionAttribute text of an enum value, its name when it has none, and
        /// an empty string when the value matches no named member (such as a number cast to the
        /// enum) or reflection fails.
        /// </summary>
        private string GetDescription(System.Enum value)
        {
            try
            {
                // 获取枚举常量的描述信息
                FieldInfo field = value.GetType().GetField(value.ToString());
                if (field == null)
                {
                    return "";
                }
                object[] objs = field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false); //获取描述属性
                if (objs != null && objs.Length > 0)
                {
                    return ((System.ComponentModel.DescriptionAttribute)objs[0]).Description;  //返回当前描述
                }
                return value.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        public WindowsVersion GetWindowsVersion()
        {
            WindowsVersion enWinVersion = WindowsVersion.None;
            //https://msdn.microsoft.com/zh-tw/library/windows/desktop/ms724834(v=vs.85).aspx?cs-lang=csharp#examples
            string strOsVersion = Environment.OSVersion.Version.Major.ToString() + Environment.OSVersion.Version.Minor.ToString();
            int nOsVersion = 0;
            if (!int.TryParse(strOsVersion, out nOsVersion)) { return enWinVersion; }
            switch (nOsVersion)
            {
                case 60:
                    enWinVersion = WindowsVersion.VISTA;
                    break;
                case 61:
                    enWinVersion = WindowsVersion.WIN_7;
                    break;
                case 62:
                case 63:
                    //Windows 8 和Windows 8.1
                    //應用程式會缺少Windows 8 和Windows 8.1的資訊清單，因為用來判斷版本的GetVersionEx（以及其他一些函數）會受到資訊列清單影響。
                    try
                    {
                        // For 62 and 63 a ProductName starting with "Windows 10" wins over the
                        // reported version; otherwise the number itself is cast to WindowsVersion,
                        // and any registry failure gives WIN_8.
                        var rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                        string strProductName = (string)rk.GetValue("ProductName");
                        if (strProductName.StartsWith("Windows 10"))
                        {
                            enWinVersion = WindowsVersion.WIN_10;
                            break;
                        }
                        enWinVersion = (WindowsVersion)nOsVersion;//WIN_8;
                    }
                    catch
                    {
                        enWinVersion = WindowsVersion.WIN_8;
                    }
                    break;
                case 100:
                    enWinVersion = WindowsVersion.WIN_10;
                    break;
                case 200:
                    enWinVersion = WindowsVersion.WIN_11;
                    break;
                default:
                    enWinVersion = WindowsVersion.None;
                    break;
            }
            return enWinVersion;
        }

        /// <summary>
        /// 取得MS系統
        /// </summary>
        /// <returns></returns>
        private string GetOSFriendlyName()
        {
            // Reads the Caption of the first Win32_OperatingSystem instance through WMI; no
            // instance or any WMI error gives an empty string, and the caller then uses the
            // registry ProductName instead.
            string result;
            try
            {
                result = string.Empty;
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
                using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = managementObjectSearcher.Get().GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        ManagementBaseObject managementBaseObject = (ManagementObject)enumerator.Current;
                        result = managementBaseObject["Caption"].ToString();
                    }
                }
            }
            catch
            {
                return "";
            }
            return result;
        }

        /// <summary>
        /// Finds the field whose name equals the value's text and returns its DescriptionAttribute
        /// text, the last one if several; without one it returns ToString(). A null argument
        /// throws, and the callers' catch blocks then drop the event.
        /// </summary>
        private string GetEnumDescription(object enumSubitem)
        {
            FieldInfo[] fieldInfos = enumSubitem.GetType().GetFields();
            string value = enumSubitem.ToString();

            foreach (FieldInfo field in fieldInfos)
            {
                if (field.Name == enumSubitem.ToString())
                {
                    object[] objs = field.GetCustomAttributes(typeof(DescriptionAttribute), true);

                    foreach (Attribute attr in objs)
                    {
                        if (attr is DescriptionAttribute)
                        {
                            value = ((DescriptionAttribute)attr).Description;
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Resolves a readable name: a blank display name gives "None Device", one containing the
        /// fixed GUID string below gives "PIP Device", then the feature parser's DEVICE_NAME, then
        /// either the original name with a fixed word removed or a 17-character slice starting at
        /// "vid".
        /// </summary>
        private string GetDeviceName(string strDeviceDisplayName, string strOrginalDeviceNmae = "")
        {
            string strDeviceName = "None Device";
            if (string.IsNullOrWhiteSpace(strDeviceDisplayName))
            {
                return strDeviceName;
            }

            // Checked before the parser lookup, so such display names never reach it.
            if (strDeviceDisplayName.Contains("860BB310-5D01-11D0-BD3B-00A0C911CE86"))
            {
                return "PIP Device";
            }

            strDeviceName = CControllayer.Singleton.FeatureParser.GetDeviceInfo<string>(strDeviceDisplayName, CDeviceFeatureParser.DeviceFeature.DEVICE_NAME);// Device_Name
            if (string.IsNullOrWhiteSpace(strDeviceName))
            {
                if (string.IsNullOrWhiteSpace(strOrginalDeviceNmae))
                {
                    int nIndex = strDeviceDisplayName.ToLower().IndexOf("vid");
                    if (nIndex >= 0)
                    {
                        // Takes "vid" and the 14 characters after it and swaps "&" for spaces:
                        // "...vid_1234&pid_5678..." gives "vid_1234 pid_5678". Fewer than 17
                        // characters from the match makes Substring throw, and the caller's catch
                        // drops the event.
                        strDeviceName = strDeviceDisplayName.Substring(nIndex, 17).Replace("&", " ");
                    }
                }
                else
                {
                    // Only when the original name contains the word in any casing; the Replace
                    // calls then strip it with a trailing space, a leading space or alone, in the
                    // two casings written.
                    if (strOrginalDeviceNmae.ToLower().Contains("dortero"))
                    {
                        strDeviceName = strOrginalDeviceNmae.Replace("DorteRo ", "").Replace("dortero ", "").Replace(" DorteRo", "").Replace(" dortero", "").Replace("DorteRo", "").Replace("dortero", "");
                    }
                    else
                    {
                        int nIndex = strDeviceDisplayName.ToLower().IndexOf("vid");
                        if (nIndex >= 0)
                        {
                            strDeviceName = strDeviceDisplayName.Substring(nIndex, 17).Replace("&", " ");
                        }
                    }
                }
            }

            return strDeviceName;
        }

        /// <summary>
        /// Maps a mode number to the leading Event_Tag; PIP accepts 0 to 4, single accepts 0 to 2,
        /// and anything else gives [ERROR].
        /// </summary>
        private string GetModeString(int nMode, bool bIsPip)
        {
            string strModeTag = "";

            if (bIsPip)
            {
                if (nMode == 0)
                {
                    strModeTag = GA_TAG_PIP_RECORD;
                }
                else if (nMode == 1)
                {
                    strModeTag = GA_TAG_PIP_STREAM;
                }
                else if (nMode == 2)
                {
                    strModeTag = GA_TAG_PIP_MULTI_STREAM;
                }
                else if (nMode == 3)
                {
                    strModeTag = GA_TAG_PIP_LIVE_EDITING;
                }
                else if (nMode == 4)
                {
                    strModeTag = GA_TAG_PIP_INSTANT_HIGH_LIGHT;
                }
                else
                {
                    strModeTag = GA_TAG_ERROR;
                }
            }
            else
            {
                if (nMode == 0)
                {
                    strModeTag = GA_TAG_SINGLE_RECORD;
                }
                else if (nMode == 1)
                {
                    strModeTag = GA_TAG_SINGLE_STREAM;
                }
                else if (nMode == 2)
                {
                    strModeTag = GA_TAG_SINGLE_MULTI_STREAM;
                }
                else
                {
                    strModeTag = GA_TAG_ERROR;
                }
            }
            return strModeTag;
        }
        #endregion

        #region variable
        /// <summary>
        /// Set by the owner and read only by SendTimeLength, which sends only in record, stream or
        /// live editing state; the default suppresses time events until it is changed.
        /// </summary>
        public DeviceState eDeviceState = DeviceState.PREVIEW_STATE;
        /// <summary>
        /// Last culture sent by SendGaUserInfoEvent; starts empty so the first non-empty culture
        /// always differs.
        /// </summary>
        private string m_strCulture = "";

        /// <summary>
        /// Static, so all instances share one set of user properties and the last
        /// GoogleAnalyzeHeaderInit call wins.
        /// </summary>
        public static USER_COLLECT_API.UserPropertyFormat mUserInfo;

        /// <summary>
        /// True once hardware details were collected; it is per instance, so a new instance
        /// collects again on its first init.
        /// </summary>
        private bool bIsAlreadySetInfo;
        private Thread ThreadToFillExtension;
        /// <summary>
        /// Result of the hardware scan, written on the worker thread and read only there.
        /// </summary>
        private SystemInfo SystemBaseInfo;
        #endregion
    }
}
