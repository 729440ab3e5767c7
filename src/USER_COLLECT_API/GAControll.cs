/*
 * Collects usage statistics for the capture and streaming application and sends them as analytics
 * events. It also keeps per-device USB and PCI compatibility scores in the current user's
 * registry. GoogleAnalyzeHeaderInit must run first: it sets the shared permission flag that
 * bAllow2Send reads, fills the shared GALibrary header, and starts a background thread that
 * collects a hardware profile and then starts the dispatcher that Send posts to. Each public Send
 * method checks that flag, and often checks that the device is recording, streaming or live
 * editing. It then turns enum values into text through their Description attributes and queues one
 * event of label, action, name and value. Counters such as child PIP numbers, device tallies and
 * audio delays build up in setters and lists and are flushed by their own send calls, while
 * compatibility scores are written to the registry first and uploaded later by the ReadAll
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Management;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;
using System.Threading;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using InfoTracker;
using AverSystemInformation;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using System.Net.NetworkInformation;
using System.Windows.Interop;
using Controllayer.StreamPlug;

namespace Controllayer.USER_COLLECT_API
{
    public class GAControll
    {
        #region For UsbCompatibilityReg

        /// <summary>
        /// Root hive for both compatibility trees; every compatibility read and write opens s_path
        /// or s_pathPci under the current user, so results are kept per Windows account.
        /// </summary>
        protected static RegistryKey s_category = Registry.CurrentUser;
        /// <summary>
        /// USB tree layout: device ID, then USB device or port ID, then the driver name with '.'
        /// and ',' turned into '_'. Each driver key holds one integer score per "WxH_fps" value
        /// name plus a NeedSend flag.
        /// </summary>
        protected static string s_path = "SOFTWARE\\DorteRo\\UsbCompatibility";
        /// <summary>
        /// PCI tree with the same layout as s_path. The device key also carries a MotherBoard
        /// string value, and the port ID is sanitized the same way as the driver name.
        /// </summary>
        protected static string s_pathPci = "SOFTWARE\\DorteRo\\PciCompatibility";
        /// <summary>
        /// One score read back from a compatibility tree. The ReadAll methods fill DeviceID,
        /// PortName and strDriver from the three key levels and strResolution_Fps from the value
        /// name.
        /// </summary>
        public struct CompatibilityInfo
        {
            public string DeviceID;
            public string PortName;
            public string strDriver;
            public string strResolution_Fps;
            /// <summary>
            /// Score as stored by the write methods, an integer percentage from 0 to 100 after
            /// their rounding and capping.
            /// </summary>
            public double dResult;
            /// <summary>
            /// Taken from the driver key's NeedSend text at read time; only entries where it parses
            /// as true are uploaded.
            /// </summary>
            public bool bIsNeedSend;
        }
        /// <summary>
        /// Board and system strings read from the local machine's BIOS registry key by
        /// GetSysBiosInfo. A missing value stays null, and the senders use the System field when
        /// the BaseBoard field is blank.
        /// </summary>
        public struct BiosInfo
        {
            public string BaseBoardManufacturer;
            public string BaseBoardProduct;
            public string BaseBoardVersion;
            public string SystemManufacturer;
            public string SystemProductName;
            public string SystemVersion;
        }
        #endregion

        #region Google Analyze Enums

        /// <summary>
        /// GA 初始化資訊
        /// </summary>
        public struct GaHeaderInfo
        {
            public string strDeviceDisplayName;
            /// <summary>
            /// An empty or whitespace ID makes GoogleAnalyzeHeaderInit restore or create one
            /// through CreateNewClientID; any other value is used as given and also saved.
            /// </summary>
            public string strClientID;
            public string strCulture;
            /// <summary>
            /// Sent unchanged as the application version in the shared header.
            /// </summary>
            public string strApVersion;
            public List<string> strDeviceList;
            public bool bIsInternetConnect;
            /// <summary>
            /// Copied into the static GALibrary.bIsAccesstoUse, which bAllow2Send returns, so it
            /// gates every send method that tests either of them.
            /// </summary>
            public bool bIsAccesstoUse;
            /// <summary>
            /// A null or non-positive value is replaced by 1 during initialization.
            /// </summary>
            public int? nIsGATest;
        }

        /// <summary>
        /// 主類別
        /// </summary>
        public enum EventType
        {
            /// <summary>
            /// Record
            /// </summary>
            [Description("Record")]
            RECORD = 0,
            /// <summary>
            /// Live Editing
            /// </summary>
            [Description("Live Editing")]
            LIVEEDITING = 1,
            /// <summary>
            /// Stream
            /// </summary>
            [Description("Stream")]
            STREAM = 2,
            /// <summary>
            /// Steam Backup
            /// </summary>
            [Description("Steam Backup")]
            STREAM_BACKUP = 3,
            /// <summary>
            /// FIle Manager
            /// </summary>
            [Description("File Manager")]
            FILE_MANAGER = 4,
            /// <summary>
            /// Single_Device_Decoder_Setting
            /// </summary>
            [Description("Single Device Decoder Setting")]
            SINGLE_DEVICE_DECODER_SETTING = 5,
            /// <summary>
            /// Single_Device_Resolution_Setting
            /// </summary>
            [Description("Single Device Resolution Setting")]
            SINGLE_DEVICE_RESOLUTION_SETTING = 6,
            /// <summary>
            /// Single_Device_FPS_Setting
            /// </summary>
            [Description("Single Device FPS Setting")]
            SINGLE_DEVICE_FPS_SETTING = 7,
            /// <summary>
            /// Single_Source_Setting(device)
            /// </summary>
            [Description("Single Source Setting (Device)")]
            SINGLE_SOURCE_SETTING_DEVICE = 8,
            /// <summary>
            /// PIP_Device_Decoder_Setting
            /// </summary>
            [Description("PIP Device Decoder Setting")]
            PIP_DEVICE_DECODER_SETTING = 9,
            /// <summary>
            /// PIP_Device_Resolution_Setting
            /// </summary>
            [Description("PIP Device Resolution Setting")]
            PIP_DEVICE_RESOLUTION_SETTING = 10,
            /// <summary>
            /// PIP_Device_FPS_Setting
            /// </summary>
            [Description("PIP Device FPS Setting")]
            PIP_DEVICE_FPS_SETTING = 11,
            /// <summary>
            /// PIP_Source_Setting (Device)
            /// </summary>
            [Description("PIP Source Setting (Device)")]
            PIP_SOURCE_SETTING_DEVICE = 12,
            /// <summary>
            /// PIP_Source_Setting (Web)
            /// </summary>
            [Description("PIP Source Setting (Web)")]
            PIP_SOURCE_SETTING_WEB = 13,
            /// <summary>
            /// PIP_Source_Setting (DTV)
            /// </summary>
            [Description("PIP Source Setting (DTV)")]
            PIP_SOURCE_SETTING_DTV = 14,
            /// <summary>
            /// PIP_Source_Setting (Text)
            /// </summary>
            [Description("PIP Source Setting (Text)")]
            PIP_SOURCE_SETTING_TEXT = 15,
            /// <summary>
            /// Filter_Setting
            /// </summary>
            [Description("Filter Setting")]
            FILTER_SETTING = 16,
            /// <summary>
            /// Multi_Filter_Setting
            /// </summary>
            [Description("Multi-Filter Setting")]
            MULTI_FILTER_SETTING = 17,
            /// <summary>
            /// cut_info
            /// </summary>
            [Description("Cut Info")]
            CUT_INFO = 18,
            /// <summary>
            /// background_removed
            /// </summary>
            [Description("Background removed")]
            BACKGROUND_REMOVED = 19,
            /// <summary>
            /// function_action
            /// </summary>
            [Description("Function action")]
            FUNCTION_ACTION = 20,
            /// <summary>
            /// Video_Source_Input type
            /// </summary>
            [Description("Video Source Input type")]
            VIDEO_SOURCE_INPUT_TYPE = 21,
            /// <summary>
            /// Audio_Source_Input type
            /// </summary>
            [Description("Audio Source Input type")]
            AUDIO_SOURCE_INPUT_TYPE = 22,
            /// <summary>
            /// Device_Source_Information_Resolution
            /// </summary>
            [Description("Device Source Information (Resolution)")]
            DEVICE_SOURCE_INFORMATION_RESOLUTION = 23,
            /// <summary>
            /// Device_Source_Information_FPS
            /// </summary>
            [Description("Device Source Information (FPS)")]
            DEVICE_SOURCE_INFORMATION_FPS = 24,
            /// <summary>
            /// Device_Source_Information_Audio_Type
            /// </summary>
            [Description("Device Source Information (Audio Type)")]
            DEVICE_SOURCE_INFORMATION_AUDIO_TYPE = 25,
            /// <summary>
            /// Device_Source_Information_Bit_Depth
            /// </summary>
            [Description("Device Source Information (Bit Depth)")]
            DEVICE_SOURCE_INFORMATION_BIT_DEPTH = 26,
            /// <summary>
            /// Multi_Stream_Information
            /// </summary>
            [Description("Multi-Stream Information")]
            MULTI_STREAM_INFORMATION = 27,
            /// <summary>
            /// USB_Compatibility_Info
            /// </summary>
            [Description("USB Compatibility")]
            USB_COMPATIBILITY_INFO = 28,
            /// <summary>
            /// PCI_Compatibility_Info
            /// </summary>
            [Description("PCI Compatibility")]
            PCI_COMPATIBILITY_INFO = 29,
            /// <summary>
            /// Speed Test Result
            /// </summary>
            [Description("SpeedTestResult")]
            SPEED_TEST_RESULT = 30,
            /// <summary>
            /// end of stream
            /// </summary>
            [Description("End of Stream")]
            END_OF_STREAM = 31,

        }

        /// <summary>
        /// Second-level category for the multi-stream senders; a member's Description becomes the
        /// event action. SendMultiStreamInformation has bucketing rules only for CDN_NUMBER,
        /// NET_SPEED_SETTING_NUMBER and CDN_USAGE_PREDICTION, while CDN_PLATFORM and
        /// CDN_COMBINATION are used by SendMultiStreamPlatformInfo.
        /// </summary>
        public enum eMultiStream : uint
        {
            /// <summary>
            /// CDN_Number
            /// </summary>
            [Description("CDN Number")]
            CDN_NUMBER = 0,
            /// <summary>
            /// CDN_Platform
            /// </summary>
            [Description("CDN Platform")]
            CDN_PLATFORM = 1,
            /// <summary>
            /// CDN_Combination
            /// </summary>
            [Description("CDN Combination")]
            CDN_COMBINATION = 2,
            /// <summary>
            /// CPU_Usage_Prediction
            /// </summary>
            [Description("CPU Usage Prediction")]
            CDN_USAGE_PREDICTION = 3,
            /// <summary>
            /// Net_Speed_Setting_Number
            /// </summary>
            [Description("Net Speed Setting Number")]
            NET_SPEED_SETTING_NUMBER = 4,
        }

        /// <summary>
        /// Action values for function-action events. The senders report the Description text, not
        /// the number, so changing a Description changes the reported data, while reordering
        /// members does not.
        /// </summary>
        public enum FunctionAction
        {
            /// <summary>
            /// snap_shot
            /// </summary>
            [Description("Snap Shot")]
            SNAP_SHOT = 0,
            /// <summary>
            /// audio_controll
            /// </summary>
            [Description("Audio Controll")]
            AUDIO_CONTROLL = 1,
            /// <summary>
            /// full_screen
            /// </summary>
            [Description("Full Screen")]
            FULL_SCREEN = 2,
            /// <summary>
            /// profile_action
            /// </summary>
            [Description("Profile Action")]
            PROFILE_ACTION = 3,
            /// <summary>
            /// scenes_action
            /// </summary>
            [Description("Scenes Action")]
            SCENES_ACTION = 4,
            /// <summary>
            /// source_action
            /// </summary>
            [Description("Source Action")]
            SOURCE_ACTION = 5,
            /// <summary>
            /// profile_import_export
            /// </summary>
            [Description("Profile Import Export")]
            PROFILE_IMPORT_EXPORT = 6,
            /// <summary>
            /// hot_key_setting
            /// </summary>
            [Description("Hot Key Setting")]
            HOT_KEY_SETTING = 7,
            /// <summary>
            /// faq_button
            /// </summary>
            [Description("FAQ Click")]
            FAQ_BUTTON = 8,
            /// <summary>
            /// problem_and_advice
            /// </summary>
            [Description("Problem and Advice")]
            PROBLEM_AND_ADVICE = 9,
            /// <summary>
            /// news_click
            /// </summary>
            [Description("News Click")]
            NEWS_CLICK = 10,
            /// <summary>
            /// multi_single_mode
            /// </summary>
            [Description("Multi/Single Mode")]
            MULTI_SINGLE_MODE = 11,
            /// <summary>
            /// file_manager_action
            /// </summary>
            [Description("File Manager Action")]
            FILE_MANAGER_ACTION = 12,
            /// <summary>
            /// pcfree_count
            /// </summary>
            [Description("PC-Free Count")]
            OTHER_PCFREE_COUNT = 13,
            /// <summary>
            /// audio_device_delay_setting
            /// </summary>
            [Description("Audio Device Delay Setting")]
            OTHER_AUDIO_DEVICE_DELAY_SETTING = 14,
            /// <summary>
            /// external_device_delay_setting
            /// </summary>
            [Description("External source Delay Setting")]
            OTHER_EXTERNAL_SOURCE_DELAY_SETTING = 15,
            /// <summary>
            /// faq_send_problem_and_advice
            /// </summary>
            [Description("FAQ Send Problem and Advice")]
            OTHER_PROBLEM_AND_ADVICE = 16,
            /// <summary>
            /// language_setting
            /// </summary>
            [Description("Language Setting")]
            OTHER_LANGUAGE_SETTING = 17,
            /// <summary>
            /// multi_stream_function_click
            /// </summary>
            [Description("Multi-Stream Function Click")]
            MULTI_STREAM_FUNCTION_CLICK = 18,
            /// <summary>
            /// end of stream (image)
            /// </summary>
            [Description("End of Stream (Image)")]
            END_OF_STREAM_IMAGE = 19,
            /// <summary>
            /// end of stream (video)
            /// </summary>
            [Description("End of Stream (Video)")]
            END_OF_STREAM_VIDEO = 20,
            /// <summary>
            /// end of stream (other)
            /// </summary>
            [Description("End of Stream (Other)")]
            END_OF_STREAM_OTHER = 21,
        }

        /// <summary>
        /// Name values paired with FunctionAction in SendGaFunction. Several Descriptions state
        /// what nValue means, such as 0/1 for on/off or add/remove, so callers pass that state as
        /// the event value.
        /// </summary>
        public enum FunctionLabel
        {
            /// <summary>
            /// audio_contorl_window_click
            /// </summary>
            [Description("Audio Contorl Window Click")]
            AUDIO_CONTORL_WINDOW_CLICK = 0,
            /// <summary>
            /// device_sound_preview_click
            /// </summary>
            [Description("Device Sound Preview On/Off (0/1)")]
            DEVICE_SOUND_PREVIEW_CLICK = 1,
            /// <summary>
            /// all_audio_mute_switch
            /// </summary>
            [Description("All Audio Mute/Not Mut (0/1)")]
            ALL_AUDIO_MUTE_SWITCH = 2,
            /// <summary>
            /// dta
            /// </summary>
            [Description("DTA On/Off (0/1)")]
            DTA = 3,
            /// <summary>
            /// full_screen
            /// </summary>
            [Description("Full Screen On/Off (0/1)")]
            FULL_SCREEN = 4,
            /// <summary>
            /// external_source_add_click
            /// </summary>
            [Description("External Source Add Click")]
            EXTERNAL_SOURCE_ADD_CLICK = 5,
            /// <summary>
            /// external_source_delete_click
            /// </summary>
            [Description("External Source Delete Click")]
            EXTERNAL_SOURCE_DELETE_CLICK = 6,
            /// <summary>
            /// all_external_source_mute_switch
            /// </summary>
            [Description("All External Source Mute/Not Mut (0/1)")]
            ALL_EXTERNAL_SOURCE_MUTE_SWITCH = 7,
            /// <summary>
            /// record_profile
            /// </summary>
            [Description("Record Profile Add/Remove (0/1)")]
            RECORD_PROFILE = 8,
            /// <summary>
            /// stream_profile
            /// </summary>
            [Description("Stream Profile Add/Remove (0/1)")]
            STREAM_PROFILE = 9,
            /// <summary>
            /// backup_profile
            /// </summary>
            [Description("Backup Profile Add/Remove (0/1)")]
            BACKUP_PROFILE = 10,
            /// <summary>
            /// dxva_switch
            /// </summary>
            [Description("DXVA On/Off (0/1)")]
            DXVA_SWITCH = 11,
            /// <summary>
            /// scenes_add_normal
            /// </summary>
            [Description("Scenes Action (Normal Add)")]
            SCENES_ADD_NORMAL = 12,
            /// <summary>
            /// scenes_add_basic
            /// </summary>
            [Description("Scenes Action (Basic Add)")]
            SCENES_ADD_BASIC = 13,
            /// <summary>
            /// scenes_add_record
            /// </summary>
            [Description("Scenes Action (Record Add)")]
            SCENES_ADD_RECORD = 14,
            /// <summary>
            /// scenes_add_stream
            /// </summary>
            [Description("Scenes Action (Stream Add)")]
            SCENES_ADD_STREAM = 15,
            /// <summary>
            /// scenes_add_chat
            /// </summary>
            [Description("Scenes Action (Chat Add)")]
            SCENES_ADD_CHAT = 16,
            /// <summary>
            /// scenes_add_away
            /// </summary>
            [Description("Scenes Action (Away Add)")]
            SCENES_ADD_AWAY = 17,
            /// <summary>
            /// scenes_add_auto_stream_word
            /// </summary>
            [Description("Scenes Action (Auto Stream Plus Word Add)")]
            SCENES_ADD_AUTO_STREAM_WORD = 18,
            /// <summary>
            /// scenes_add_auto_stream
            /// </summary>
            [Description("Scenes Action (Auto Stream Add)")]
            SCENES_ADD_AUTO_STREAM = 19,
            /// <summary>
            /// scenes_add_auto_basic
            /// </summary>
            [Description("Scenes Action (Auto Basic Add)")]
            SCENES_ADD_AUTO_BASIC = 20,
            /// <summary>
            /// scenes_delete
            /// </summary>
            [Description("Scenes Delete Click")]
            SCENES_DELETE_CLICK = 21,
            /// <summary>
            /// profile_import_export
            /// </summary>
            [Description("Profile Import/Export (0/1)")]
            PROFILE_IMPORT_EXPORT = 22,
            /// <summary>
            /// hot_key_start_stop_record_stream
            /// </summary>
            [Description("Hot Key (Start/Stop Record/Stream)")]
            HOT_KEY_START_STOP_RECORD_STREAM = 23,
            /// <summary>
            /// hot_key_mic
            /// </summary>
            [Description("Hot Key (On/Off Mic)")]
            HOT_KEY_ON_OFF_MIC = 24,
            /// <summary>
            /// hot_key_snapshot
            /// </summary>
            [Description("Hot Key (Snapshot)")]
            HOT_KEY_SNAPSHOT = 25,
            /// <summary>
            /// hot_key_live_editing_mark
            /// </summary>
            [Description("Hot Key (Live Editing Mark)")]
            HOT_KEY_LIVE_EDITING_MARK = 26,
            /// <summary>
            /// hot_key_hold_for_speak
            /// </summary>
            [Description("Hot Key (Hold for Speak)")]
            HOT_KEY_HOLD_FOR_SPEAK = 27,
            /// <summary>
            /// multi_mode_click
            /// </summary>
            [Description("Multi-Mode Click")]
            MULTI_MODE_CLICK = 28,
            /// <summary>
            /// single_mode_click
            /// </summary>
            [Description("Single-Mode Click")]
            SINGLE_MODE_CLICK = 29,
            /// <summary>
            /// file_manager_edit_click
            /// </summary>
            [Description("File Manager Edit Click")]
            FILE_MANAGER_EDIT_CLICK = 30,
            /// <summary>
            /// file_manager_delte_click
            /// </summary>
            [Description("File Manager Delete Click")]
            FILE_MANAGER_DELETE_CLICK = 31,
            /// <summary>
            /// retord_times
            /// </summary>
            [Description("Record Times")]
            OTHER_RECORD_TIMES = 32,
            /// <summary>
            /// Send_problem
            /// </summary>
            [Description("Send Problem")]
            OTHER_SEND_PROBLEM = 33,
            /// <summary>
            /// Send_advice
            /// </summary>
            [Description("Send Advice")]
            OTHER_SEND_ADVICE = 34,
            /// <summary>
            /// multi_stream_create_profile
            /// </summary>
            [Description("Multi-Stream Create Profile")]
            MULTI_STREAM_CREATE_PROFILE = 35,
            /// <summary>
            /// multi_stream_edit_profile
            /// </summary>
            [Description("Multi-Stream Edit Profile")]
            MULTI_STREAM_EDIT_PROFILE = 36,
            /// <summary>
            /// multi_stream_delete_profile
            /// </summary>
            [Description("Multi-Stream Delete Profile")]
            MULTI_STREAM_DELETE_PROFILE = 37,
            /// <summary>
            /// multi_stream_add_stream_platform
            /// </summary>
            [Description("Multi-Stream Add Stream Platform")]
            MULTI_STREAM_ADD_STREAM_PLATFORM = 38,
            /// <summary>
            /// multi_stream_speed_test_link
            /// </summary>
            [Description("Multi-Stream Speed Test Link")]
            MULTI_STREAM_SPEED_TEST_LINK = 39,
            /// <summary>
            /// multi_stream_smart_analytic
            /// </summary>
            [Description("Multi-Stream Smart Analytic")]
            MULTI_STREAM_SMART_ANALYTIC = 40,
            /// <summary>
            /// multi_stream_manual_editing
            /// </summary>
            [Description("Multi-Stream Manual editing")]
            MULTI_STREAM_MANUAL_EDITING = 41,
            /// <summary>
            /// multi_stream_add_encoder_profile
            /// </summary>
            [Description("Multi-Stream Add Encoder Profile")]
            MULTI_STREAM_ADD_ENCODER_PROFILE = 42,
            /// <summary>
            /// multi_stream_add_encoder_des_info
            /// </summary>
            [Description("Multi-Stream Add Encoder Des Info")]
            MULTI_STREAM_ADD_ENCODER_DES_INFO = 43,
            /// <summary>
            /// multi_stream_manual_caculate
            /// </summary>
            [Description("Multi-Stream Manual Caculate")]
            MULTI_STREAM_MANUAL_CACULATE = 44,
            /// <summary>
            /// multi_stream_manual_delete_encoder_profile
            /// </summary>
            [Description("Multi-Stream Manual Delete Encoder Profile")]
            MULTI_STREAM_MANUAL_DELETE_ENCODER_PROFILE = 45,
        }

        /// <summary>
        /// Mirror of the registry profile audio-input enum. SendGaAudioTypeInfo converts by numeric
        /// value, so each member here must keep the same number as its counterpart for the
        /// Description lookup to match.
        /// </summary>
        public enum eAudioSourceSetting : uint
        {
            [Description("HDMI")]
            PROFILE_AUDIO_CAPTURE_INPUT_HDMI = 0,
            [Description("Audio In")]
            PROFILE_AUDIO_CAPTURE_INPUT_AUDIO_LINE_IN = 1,
            [Description("Stereo")]
            PROFILE_AUDIO_CAPTURE_INPUT_COMPONENT_LR = 2,
            [Description("Desktop Audio")]
            PROFILE_AUDIO_CAPTURE_INPUT_DESKTOP = 3,
            [Description("HDMI and MIC")]
            PROFILE_AUDIO_CAPTURE_INPUT_HDMI_MIC = 4,
            [Description("HDMI and AUX")]
            PROFILE_AUDIO_CAPTURE_INPUT_HDMI_AUX = 5,
            [Description("Stereo and MIC")]
            PROFILE_AUDIO_CAPTURE_INPUT_LR_MIC = 6,
            [Description("Stereo and AUX")]
            PROFILE_AUDIO_CAPTURE_INPUT_LR_AUX = 7,
            /// <summary>
            /// Only an input whose number equals uint.MaxValue lands here. Any other unmatched
            /// number becomes an undefined value, and GetEnumDescription then returns that number
            /// as text.
            /// </summary>
            [Description("Unknow")]
            PROFILE_AUDIO_CAPTURE_INPUT_UNKNOWN = uint.MaxValue
        }

        /// <summary>
        /// Effect names reported by SendAdjustEffectInfo and, through the eBackGroundRemove field,
        /// by SendGaBackgroundRemoveInfo.
        /// </summary>
        public enum AdjustEffect
        {
            /// <summary>
            /// CUT
            /// </summary>
            [Description("Cut")]
            CUT = 0,
            /// <summary>
            /// ROTATE
            /// </summary>
            [Description("Rotate")]
            ROTATE = 1,
            /// <summary>
            /// BACKGROUND_NO_REMOVE
            /// </summary>
            [Description("Background Remove (Null)")]
            BACKGROUND_NO_REMOVE = 2,
            /// <summary>
            /// BACKGROUND_REMOVE_COLOR
            /// </summary>
            [Description("Background Remove (Color)")]
            BACKGROUND_REMOVE_COLOR = 3,
            /// <summary>
            /// BACKGROUND_REMOVE_TRIDEF
            /// </summary>
            [Description("Background Remove (TriDef)")]
            BACKGROUND_REMOVE_TRIDEF = 4,

        }

        /// <summary>
        /// DTV presentation mode; its Description is the action of a PIP DTV event in
        /// SendPIPSourceInfo.
        /// </summary>
        public enum DTVMode
        {
            /// <summary>
            /// NULL
            /// </summary>
            [Description("DTV Mode (NULL)")]
            NULL = 0,
            /// <summary>
            /// FULLSCREEN
            /// </summary>
            [Description("DTV Mode (Full Screen)")]
            FULLSCREEN = 1,
            /// <summary>
            /// PARTSCREEN
            /// </summary>
            [Description("DTV Mode (Patr Screen)")]
            PARTSCREEN = 2,

        }

        /// <summary>
        /// Text overlay mode. SendPIPSourceInfo uses it as the action text and to choose which
        /// numeric setting becomes the event value.
        /// </summary>
        public enum TextMode
        {
            /// <summary>
            /// NORMAL
            /// </summary>
            [Description("Text Mode (Normal)")]
            NORMAL = 0,
            /// <summary>
            /// MARQUEE
            /// </summary>
            [Description("Text Mode (Marquee)")]
            MARQUEE = 1,
            /// <summary>
            /// FADEOUT
            /// </summary>
            [Description("Text Mode (Fade Out)")]
            FADEOUT = 2,

        }

        /// <summary>
        /// PIP source kind, indexed by the integer nPIPType in the filter, adjust and
        /// background-remove senders, which accept only 1 to 9. Several kinds share the Description
        /// "Device Source", so they are reported under one action.
        /// </summary>
        public enum PIP_TYPE
        {
            /// <summary>
            /// UNKNOWN
            /// </summary>
            [Description("UnKnown")]
            UNKNOWN = 0,
            /// <summary>
            /// AVER_DEVICE
            /// </summary>
            [Description("Device Source")]
            AVER_DEVICE = 1,
            /// <summary>
            /// PC
            /// </summary>
            [Description("Device Source")]
            AVER_PC = 2,
            /// <summary>
            /// OTHER_DEVICE
            /// </summary>
            [Description("Device Source")]
            OTHER_DEVICE = 3,
            /// <summary>
            /// MEDIA_PHOTO
            /// </summary>
            [Description("Image Source")]
            MEDIA_PHOTO = 4,
            /// <summary>
            /// MEDIA_VIDEO
            /// </summary>
            [Description("Video Source")]
            MEDIA_VIDEO = 5,
            /// <summary>
            /// WEBCAM
            /// </summary>
            [Description("Device Source")]
            WEBCAM = 6,
            /// <summary>
            /// TEXT_MARQUEE
            /// </summary>
            [Description("Text Source")]
            TEXT_MARQUEE = 7,
            /// <summary>
            /// WEB_BROSWER
            /// </summary>
            [Description("Web Source")]
            WEB_BROSWER = 8,
            /// <summary>
            /// DTV_CAPTURE
            /// </summary>
            [Description("DTV Source")]
            DTV_CAPTURE = 9,

        }

        /// <summary>
        /// PIP Source 類型
        /// </summary>
        public enum PIPSourceType
        {
            /// <summary>
            /// Selects which fields of a cPIPSource SendPIPSourceInfo reports. NULL makes it return
            /// at once, and Image and Video reach the default branch, which sends nothing.
            /// </summary>
            NULL = 0,
            Device_Name = 1,
            Device_OutputFormat = 2,
            Device_SourceResolution = 3,
            Image = 4,
            Web = 5,
            Desktop = 6,
            Video = 7,
            Text = 8,
        }

        /// <summary>
        /// Single Device Source 類型
        /// </summary>
        public enum SingleDeviceSourceType
        {
            /// <summary>
            /// Selects the fields SendSingleSourceSetting reports; NULL sends nothing.
            /// </summary>
            NULL = 0,
            Device_Name = 1,
            Device_OutputFormat = 2,
            Device_SourceResolution = 3,
        }

        /// <summary>
        /// Windows 版本
        /// </summary>
        public enum WindowsVersion
        {
            /// <summary>
            /// Values match GetWindowsVersion's number built from the major and minor version
            /// digits written side by side, so 6.1 gives 61 and 10.0 gives 100. None marks an
            /// unparsed or unlisted version.
            /// </summary>
            None = -1,
            VISTA = 60,
            WIN_7 = 61,
            WIN_8 = 62,
            WIN_81 = 63,
            WIN_10 = 100,
        }

        /// <summary>
        /// cSingleSource
        /// </summary>
        public class cSingleSource
        {
            /// <summary>
            /// strDisplayName
            /// </summary>
            public string strDisplayName = "";

            /// <summary>
            /// strOutputForMat
            /// </summary>
            public string strOutputForMat = "";

            /// <summary>
            /// strResolution
            /// </summary>
            public string strResolution = "";

            /// <summary>
            /// strFPS
            /// </summary>
            public string strFPS = "0";

        }

        /// <summary>
        /// cPIPSource
        /// </summary>
        public class cPIPSource
        {
            /// <summary>
            /// eDtvMode
            /// </summary>
            public DTVMode eDtvMode;

            /// <summary>
            /// eTextMode
            /// </summary>
            public TextMode eTextMode;

            /// <summary>
            /// dRunSpeed
            /// </summary>
            public double dRunSpeed;

            /// <summary>
            /// dTimeInterval
            /// </summary>
            public double dTimeInterval;

            /// <summary>
            /// strDisplayName
            /// </summary>
            public string strDisplayName = "";

            /// <summary>
            /// strOutputForMat
            /// </summary>
            public string strOutputForMat = "";

            /// <summary>
            /// strResolution
            /// </summary>
            public string strResolution = "";

            /// <summary>
            /// strFPS
            /// </summary>
            public string strFPS = "0";

            /// <summary>
            /// strWebUrl
            /// </summary>
            public string strWebUrl = "";

        }

        /// <summary>
        /// Per-session tally of PIP sources by kind. SendDeviceCount sends one event per counter
        /// and then replaces the whole object with a fresh, zeroed one.
        /// </summary>
        public class DeviceCounter
        {
            /// <summary>
            /// nDevice
            /// </summary>
            public int nDevice;

            /// <summary>
            /// nImage
            /// </summary>
            public int nImage;

            /// <summary>
            /// nWeb
            /// </summary>
            public int nWeb;

            /// <summary>
            /// nDesktop
            /// </summary>
            public int nDesktop;

            /// <summary>
            /// nVideo
            /// </summary>
            public int nVideo;

            /// <summary>
            /// nText
            /// </summary>
            public int nText;

            public DeviceCounter()
            {
                // All six counters start at zero, so a new object is empty for bIsAllZero.
                this.nDevice = 0;
                this.nImage = 0;
                this.nWeb = 0;
                this.nDesktop = 0;
                this.nVideo = 0;
                this.nText = 0;
            }

            /// <summary>
            /// True when no counter is positive, so negative counts are treated as empty too;
            /// SendDeviceCount uses it to skip sending.
            /// </summary>
            public bool bIsAllZero()
            {
                return (nDevice <= 0) && (nImage <= 0) && (nWeb <= 0) && (nDesktop <= 0) && (nVideo <= 0) && (nText <= 0);
            }
        }

        /// <summary>
        /// Latest audio delay settings for one device and input side. SendAudioDelayForEachDevice
        /// keys entries by display name plus bIsExternal, and its timer thread sends the newest
        /// nDelay entry while bAlreadySend is false.
        /// </summary>
        public class AudioDelayInfo
        {
            /// <summary>
            /// strDeviceDisplayName
            /// </summary>
            public string strDeviceDisplayName;

            /// <summary>
            /// bIsExternal
            /// </summary>
            public bool bIsExternal;

            /// <summary>
            /// bAlreadySend
            /// </summary>
            public bool bAlreadySend;

            /// <summary>
            /// nDelay
            /// </summary>
            public List<int> nDelay = new List<int>();

            public AudioDelayInfo()
            {
            }
        }
        #endregion


        /// <summary>
        /// Background-removal effect and level that SendGaBackgroundRemoveInfo reads at send time,
        /// so callers set these fields before calling it. A negative level is sent as 0.
        /// </summary>
        public AdjustEffect eBackGroundRemove = AdjustEffect.BACKGROUND_NO_REMOVE;
        public int nBackGroundRemoveLevel = 0;
        /// <summary>
        /// Fallback text settings for SendPIPSourceInfo when a Text event arrives with no
        /// cPIPSource and the caller asks for the inner parameters.
        /// </summary>
        public cPIPSource PIPTextInfo = new cPIPSource();
        public void SetPIPTextInfo(cPIPSource _PIPTextInfo)
        {
            // Copies only the text mode, run speed and interval; the other fields of the argument
            // are not used for the fallback.
            PIPTextInfo.eTextMode = _PIPTextInfo.eTextMode;
            PIPTextInfo.dRunSpeed = _PIPTextInfo.dRunSpeed;
            PIPTextInfo.dTimeInterval = _PIPTextInfo.dTimeInterval;

        }
        /// <summary>
        /// Last culture reported by SendGAUserInfoEvent. It starts empty, so the first non-empty
        /// culture counts as a change and is sent.
        /// </summary>
        private string m_strCulture = "";
        /// <summary>
        /// Backing fields for the child PIP counters; the nCurrentChildNumber setter moves them
        /// together, and InitChildCountParameter clears the maximum and the total.
        /// </summary>
        private int m_nCurrentChildNumber = 0;
        private int m_nTotalChildNum = 0;
        private int m_nMaxChildNum = 0;
        private Thread m_GaSendingThread;

        public DeviceCounter oDeviceCounter = new DeviceCounter();

        /// <summary>
        /// Guards the bIsAlreadySetInfo check and the thread start in GoogleAnalyzeHeaderInit.
        /// </summary>
        private object oLock = new object();

        /// <summary>
        /// Set true by the hardware-fill thread only after every header extension field is set. An
        /// exception there leaves it false, so a later initialization call starts another fill.
        /// </summary>
        private bool bIsAlreadySetInfo = false;
        private Thread ThreadToFillExtension = null;
        /// <summary>
        /// Hardware profile collected on the fill thread; its memory figure may be corrected there
        /// before it is sent.
        /// </summary>
        private SystemInfo SystemBaseInfo = null;
        /// <summary>
        /// Created lazily on the first SendAudioDelayForEachDevice call and left running as a
        /// background polling loop.
        /// </summary>
        private Thread tAudioDelayTimerThread = null;


        #region PUBLIC API

        #region Google Analyze Infomation Property



        /// <summary>
        /// nCurrentChildNumber
        /// </summary>
        public int nCurrentChildNumber
        {
            get
            {
                return m_nCurrentChildNumber;
            }
            set
            {
                m_nCurrentChildNumber = value;

                // In preview the maximum follows the current count, even downward, while in other
                // states it only rises. Example: during recording, setting 2, then 3, then 1
                // leaves nMaxChildNum at 3.
                if (eDeviceState == DeviceState.PREVIEW_STATE)
                {
                    nMaxChildNum = m_nCurrentChildNumber;
                }
                else if(nMaxChildNum < m_nCurrentChildNumber)
                {
                    nMaxChildNum = m_nCurrentChildNumber;
                }

                // Outside preview every assignment adds the current count to the running total, so
                // the total sums updates rather than counting distinct children: the sequence 2,
                // 3, 1 gives nTotalChildNum 6.
                if(eDeviceState != DeviceState.PREVIEW_STATE)
                {
                    nTotalChildNum += m_nCurrentChildNumber;
                }

                CAVerDebug.Log("[GALibrary] Set nCurrentChildNum : {0}", m_nCurrentChildNumber);
            }
        }

        /// <summary>
        /// nTotalChildNum
        /// </summary>
        public int nTotalChildNum
        {
            get
            {
                return m_nTotalChildNum;
            }
            set
            {
                m_nTotalChildNum = value;
                CAVerDebug.Log("[GALibrary] Set nAverageChildNum : {0}", m_nTotalChildNum);
            }
        }

        /// <summary>
        /// Current max child amounts of PIPs in a device. (__add 3.6.0)
        /// </summary>
        public int nMaxChildNum
        {
            get
            {
                return m_nMaxChildNum;
            }
            set
            {
                m_nMaxChildNum = value;
                CAVerDebug.Log("[GALibrary] Set nMaxChildNum : {0}", m_nMaxChildNum);
            }
        }

        /// <summary>
        /// strCulture
        /// </summary>
        public string strCulture
        {
            get
            {
                return m_strCulture;
            }
            set
            {
                m_strCulture = value;
                CAVerDebug.Log("[GALibrary] Set Culture : {0}", m_strCulture);
            }
        }

        /// <summary>
        /// eDeviceState
        /// </summary>
        public DeviceState eDeviceState
        {
            get
            {
                return m_eDeviceState;
            }
            set
            {
                m_eDeviceState = value;
                CAVerDebug.Log("[GALibrary] Set eState : {0}", Enum.GetName(typeof(DeviceState), m_eDeviceState));
            }
        }

        /// <summary>
        /// bAllow2Send
        /// </summary>
        public bool bAllow2Send
        {
            get
            {
                // Reads the static flag set by GoogleAnalyzeHeaderInit, so every GAControll
                // instance shares the same permission.
                return GALibrary.bIsAccesstoUse;
            }
        }




        /// <summary>
        /// Starts in preview, so child totals and the display-name container do not build up until
        /// the state is changed.
        /// </summary>
        private DeviceState m_eDeviceState = DeviceState.PREVIEW_STATE;
        private string m_strDeviceDisplayNameContainer = "";

        public string strDeviceDisplayNameContainer
        {
            get
            {
                return m_strDeviceDisplayNameContainer;
            }

            set
            {
                // Assignments made in preview are ignored, which keeps the last name set while
                // recording, streaming or live editing.
                if(eDeviceState != DeviceState.PREVIEW_STATE)
                {
                    m_strDeviceDisplayNameContainer = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// 初始化GA類別
        /// </summary>
        /// <param name="HeaderInfo"></param>
        public void GoogleAnalyzeHeaderInit(GaHeaderInfo HeaderInfo)
        {
            // Permission is stored first, so sends gated by bAllow2Send follow the new setting
            // even while the hardware fill below is still running.
            GALibrary.bIsAccesstoUse = HeaderInfo.bIsAccesstoUse;

            string strVersion = HeaderInfo.strApVersion;
            string strClientID = HeaderInfo.strClientID;
            // A blank ID is replaced by a stored or newly generated one through CreateNewClientID;
            // a supplied ID is kept as is.
            if (string.IsNullOrWhiteSpace(strClientID))
            {
                CreateNewClientID(ref strClientID);
            }
            else
            {
                try
                {
                    // The supplied ID goes to the same backup key CreateNewClientID reads, so a
                    // later start with a blank ID restores it. Registry errors are swallowed.
                    using (RegistryKey oAVerKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\DorteRoBackup\"))
                    {
                        if (oAVerKey != null)
                        {
                            oAVerKey.SetValue("CLIENTID", strClientID, RegistryValueKind.String);
                        }
                    }
                }
                catch (System.Exception oEx)
                {
                }
            }
            // Normalizes the test flag on this method's copy of the struct: null, zero and below
            // all become 1.
            if ( (HeaderInfo.nIsGATest == null) || (HeaderInfo.nIsGATest <= 0))
                HeaderInfo.nIsGATest = 1;

            // These header fields are set synchronously on the caller's thread; only the
            // hardware-dependent fields are left to the thread below.
            GALibrary.GAHeader.SetApplicationVersion(strVersion);
            GALibrary.GAHeader.SetApplicationName("RECentral4");
            GALibrary.GAHeader.SetClientID(strClientID);
            GALibrary.GAHeader.SetDataSource("app");
            // The OS is sent as the GetWindowsVersion number plus the bitness of the operating
            // system, not of the process.
            GALibrary.GAHeader.SetdWindowNT_OS((int)GetWindowsVersion(), Environment.Is64BitOperatingSystem ? eOS_x86x64.x64 : eOS_x86x64.x86);
            GALibrary.GAHeader.SetProtocolVersion("1");
            GALibrary.GAHeader.SetTrackingID("UA-00000000-0");
            GALibrary.GAHeader.SetGeographical("AUTO");

            // Monitor.Enter with a lockTaken flag lets the finally block release the lock only if
            // it was actually acquired.
            bool isLockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(oLock, ref isLockTaken);

                // A fill thread is started only while no earlier fill has completed. A fill that
                // failed resets the flag, so the next call starts a new one.
                if (bIsAlreadySetInfo == false)
                {
                    ThreadToFillExtension = new Thread(
                        (o) =>
                        {
                            try
                            {
                                #region 取得系統硬體資訊
                                // SystemInfo is built on this worker thread, so its hardware
                                // queries do not run on the caller's thread.
                                SystemBaseInfo = new SystemInfo();
                                #region Memory
                                
                                try
                                {
                                    double ss = SystemBaseInfo.dPhysicalMemory;
                                    // A figure of 0 or less, or of 120 and above, is treated as
                                    // implausible and replaced from
                                    // ComputerInfo.TotalPhysicalMemory; a value in between is
                                    // kept.
                                    if (SystemBaseInfo.dPhysicalMemory <= 0 || SystemBaseInfo.dPhysicalMemory >= 120)
                                    {
                                        ulong availablePhysicalMemory = new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory;
                                        if(availablePhysicalMemory >0)
                                        {
                                            // Bytes divided by 1024 three times gives GiB:
                                            // 17179869184 bytes gives 16.0.
                                            SystemBaseInfo.dPhysicalMemory = availablePhysicalMemory/1024.0/1024.0/1024.0;
                                            // A result above 1024 is divided by 1024 once more.
                                            if (SystemBaseInfo.dPhysicalMemory > 1024)
                                            {
                                                SystemBaseInfo.dPhysicalMemory /= 1024;
                                            }
                                        }
                                        else
                                        {
                                            SystemBaseInfo.dPhysicalMemory = 0;
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    
                                    // Any failure in the memory probe reports 0 instead of
                                    // stopping the fill.
                                    SystemBaseInfo.dPhysicalMemory=0;
                                }
                                #endregion
                                // Truncates to one decimal: 15.87 becomes (int)158.7 = 158, then
                                // 15.8. Replacing ',' with '.' keeps a dot as separator when the
                                // current culture writes decimals with a comma.
                                GALibrary.GAHeader.SetMemoryCapacity(((int)(SystemBaseInfo.dPhysicalMemory*10)/10.0 + "").Replace(",", "."));
                                // Only the first processor entry is reported; an empty list
                                // throws, and control goes to the catch below with the fill marked
                                // as not done.
                                GALibrary.GAHeader.SetCpuVender(SystemBaseInfo.oProcessorInfoList[0].strName);

                                // Adapters are searched with the three substrings tested below, in
                                // that order and case-insensitively, among adapters with non-blank
                                // names. If none matches, the first adapter with a non-blank name
                                // is used.
                                if (SystemBaseInfo.oDisplayCardInfoList.Exists(x => string.IsNullOrWhiteSpace(x.strName) == false && x.strName.ToLower().Contains("nvidia")) == true)
                                {
                                    GALibrary.GAHeader.SetDisplayCardVender(SystemBaseInfo.oDisplayCardInfoList.Find(x => string.IsNullOrWhiteSpace(x.strName) == false && x.strName.ToLower().Contains("nvidia")).strName);
                                }
                                else if (SystemBaseInfo.oDisplayCardInfoList.Exists(x => string.IsNullOrWhiteSpace(x.strName) == false && x.strName.ToLower().Contains("amd")) == true)
                                {
                                    GALibrary.GAHeader.SetDisplayCardVender(SystemBaseInfo.oDisplayCardInfoList.Find(x => string.IsNullOrWhiteSpace(x.strName) == false && x.strName.ToLower().Contains("amd")).strName);
                                }
                                else if (SystemBaseInfo.oDisplayCardInfoList.Exists(x => string.IsNullOrWhiteSpace(x.strName) == false && x.strName.ToLower().Contains("intel")) == true)
                                {
                                    GALibrary.GAHeader.SetDisplayCardVender(SystemBaseInfo.oDisplayCardInfoList.Find(x => string.IsNullOrWhiteSpace(x.strName) == false && x.strName.ToLower().Contains("intel")).strName);
                                }
                                else if (SystemBaseInfo.oDisplayCardInfoList.Count > 0)
                                {
                                    GALibrary.GAHeader.SetDisplayCardVender(SystemBaseInfo.oDisplayCardInfoList.Find(x => string.IsNullOrWhiteSpace(x.strName) == false).strName);
                                }

                                // Formats the board as "[maker][product]". If that text is longer
                                // than 20 UTF-8 bytes, only the product is kept, as "[ product ]".
                                string strMotherBoardName = "[" + SystemBaseInfo.oBaseBoardInfo.strManufacturer + "]" + "[" + SystemBaseInfo.oBaseBoardInfo.strProductName + "]";
                                byte[] GAMotherBoardBytes = Encoding.UTF8.GetBytes(strMotherBoardName);

                                if (GAMotherBoardBytes.Length > 20)
                                {
                                    strMotherBoardName = "[ " + SystemBaseInfo.oBaseBoardInfo.strProductName + " ]";
                                }

                                GALibrary.GAHeader.SetMotherBoardVendorModel(strMotherBoardName);


                                // Marked done only after every header field above was set without
                                // an exception.
                                bIsAlreadySetInfo = true;

                                #endregion
                            }
                            catch (Exception ex)
                            {
                                CAVerDebug.Log(ex.Message);
                                bIsAlreadySetInfo = false;
                            }

                            // The dispatcher starts whether or not the fill succeeded. Send queues
                            // every event on it, so events sent before this point are dropped.
                            GALibrary.GaDispatcher.Start();
                        });

                    ThreadToFillExtension.Start();
                }
            }
            finally
            {
                // Ensure that the lock is released.
                if (isLockTaken)
                    System.Threading.Monitor.Exit(oLock);
            }
        }

        /// <summary>
        /// 計算Streaming/Live Editing/Recording Time，並且發送統計數值至Google Analyze
        /// </summary>
        /// <param name="oTime"></param>
        public void SendTimeLength(TimeSpan oTime)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }
                // Sessions shorter than 5 seconds are not reported.
                if (oTime.TotalSeconds < 5)
                {
                    return;
                }
                EventTracking oEvent = new EventTracking();
                // Only recording, streaming or live-editing sessions are reported; the state
                // decides the label.
                if ((eDeviceState != DeviceState.RECORD_STATE) && (eDeviceState != DeviceState.STREAM_STATE) && (eDeviceState != DeviceState.LIVE_EDITING_STATE))
                {
                    return;
                }
                // RECORD_STATE maps to RECORD, LIVE_EDITING_STATE to LIVEEDITING, and the
                // remaining allowed state, streaming, to STREAM; the Description of that value is
                // the label.
                EventType eLabelType = (eDeviceState == DeviceState.RECORD_STATE) ? EventType.RECORD : (eDeviceState == DeviceState.LIVE_EDITING_STATE) ? EventType.LIVEEDITING : EventType.STREAM;
                string strLabel = GetEnumDescription(eLabelType);
                string strAction = "Time Length";

                string strName = "";
                // Buckets by total minutes with inclusive upper bounds: 45.0 minutes gives "30 to
                // 60 Min", exactly 60 also gives "30 to 60 Min", and 400 gives "More than 360
                // Min".
                if (oTime.TotalMinutes < 1)
                {
                    strName = "0 to 1 Min";
                }
                else if (oTime.TotalMinutes <= 10)
                {
                    strName = "1 to 10 Min";
                }
                else if (oTime.TotalMinutes <= 30)
                {
                    strName = "10 to 30 Min";
                }
                else if (oTime.TotalMinutes <= 60)
                {
                    strName = "30 to 60 Min";
                }
                else if (oTime.TotalMinutes <= 60 * 2)
                {
                    strName = "60 to 120 Min";
                }
                else if (oTime.TotalMinutes <= 60 * 3)
                {
                    strName = "120 to 180 Min";
                }
                else if (oTime.TotalMinutes <= 60 * 4)
                {
                    strName = "180 to 240 Min";
                }
                else if (oTime.TotalMinutes <= 60 * 5)
                {
                    strName = "240 to 300 Min";
                }
                else if (oTime.TotalMinutes <= 60 * 6)
                {
                    strName = "300 to 360 Min";
                }
                else
                {
                    strName = "More than 360 Min";
                }
                // The value is whole minutes, truncated: 45.9 minutes is sent as 45.
                oEvent.SetEventValue(strLabel, strAction, strName, (int)oTime.TotalMinutes);

                Send(oEvent);
                CAVerDebug.Log("GASend");
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex.Message);
            }
        }

        /// <summary>
        /// 統計多子畫面使用量，同時也發送計算值
        /// </summary>
        public void SendTotalMaxCount()
        {
            try
            {
                // When sending is disabled or no child was recorded, both counters are cleared so
                // they do not carry into the next session.
                if (bAllow2Send == false || nMaxChildNum <= 0)
                {
                    InitChildCountParameter();
                    return;
                }
                // Outside the three active states it returns without clearing, so the counts keep
                // building up for a later call.
                if ((eDeviceState != DeviceState.RECORD_STATE) && (eDeviceState != DeviceState.STREAM_STATE) && (eDeviceState != DeviceState.LIVE_EDITING_STATE))
                {
                    return;
                }

                EventTracking oEvent = new EventTracking();

                EventType eLabelType = (eDeviceState == DeviceState.RECORD_STATE) ? EventType.RECORD : (eDeviceState == DeviceState.LIVE_EDITING_STATE) ? EventType.LIVEEDITING : EventType.STREAM;
                string strLabel = GetEnumDescription(eLabelType);

                string strAction = "PIP Total Child Count";
                // The name is the peak child count and the value the running sum from the
                // nCurrentChildNumber setter: a peak of 3 and a sum of 6 send name "3" with value
                // 6.
                string strName = nMaxChildNum.ToString();
                oEvent.SetEventValue(strLabel, strAction, strName, nTotalChildNum);
                Send(oEvent);
                CAVerDebug.Log("GASend");
                // Clears both counters after queuing, so the next session starts from zero.
                InitChildCountParameter();

            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex.Message);
            }
        }

        /// <summary>
        /// 統計各PIP Device的使用量，同時也發送計算值
        /// </summary>
        public void SendDeviceCount()
        {
            try
            {
                if (bAllow2Send == false)
                {
                    // With sending disabled, the tally is thrown away.
                    oDeviceCounter = new DeviceCounter();
                    return;
                }
                // Nothing is sent when no counter is positive.
                if (oDeviceCounter.bIsAllZero() == true)
                {
                    return;
                }

                // In an inactive state the tally is kept for a later call.
                if ((eDeviceState != DeviceState.RECORD_STATE) && (eDeviceState != DeviceState.STREAM_STATE) && (eDeviceState != DeviceState.LIVE_EDITING_STATE))
                {
                    return;
                }
                EventTracking oEvent1 = new EventTracking();
                EventTracking oEvent2 = new EventTracking();
                EventTracking oEvent3 = new EventTracking();
                EventTracking oEvent4 = new EventTracking();
                EventTracking oEvent5 = new EventTracking();
                EventTracking oEvent6 = new EventTracking();
                EventType eLabelType = (eDeviceState == DeviceState.RECORD_STATE) ? EventType.RECORD : (eDeviceState == DeviceState.LIVE_EDITING_STATE) ? EventType.LIVEEDITING : EventType.STREAM;
                string strLabel = GetEnumDescription(eLabelType);

                // All six counters are sent under one label and action, one event each, including
                // counters that are zero.
                string strAction = "PIP Device Count";
                string strName = "Device";
                oEvent1.SetEventValue(strLabel, strAction, strName, oDeviceCounter.nDevice);
                Send(oEvent1);

                strName = "Image";
                oEvent2.SetEventValue(strLabel, strAction, strName, oDeviceCounter.nImage);
                Send(oEvent2);

                strName = "Text";
                oEvent3.SetEventValue(strLabel, strAction, strName, oDeviceCounter.nText);
                Send(oEvent3);

                strName = "Video";
                oEvent4.SetEventValue(strLabel, strAction, strName, oDeviceCounter.nVideo);
                Send(oEvent4);

                strName = "Web";
                oEvent5.SetEventValue(strLabel, strAction, strName, oDeviceCounter.nWeb);
                Send(oEvent5);

                // The desktop counter is reported under the name "DTV".
                strName = "DTV";
                oEvent6.SetEventValue(strLabel, strAction, strName, oDeviceCounter.nDesktop);
                Send(oEvent6);

                // Replacing the object resets every counter; code still holding the old object no
                // longer changes what gets sent.
                oDeviceCounter = new DeviceCounter();

                CAVerDebug.Log("GASend");
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex.Message);
            }
        }

        /// <summary>
        /// 統計串流數量的平台使用量，同時發送計算值
        /// </summary>
        /// <param name="oStream"></param>
        public void SendStreamPlatformInfo(STREAM_PARAM oStream)
        {
            if (bAllow2Send == false)
            {
                return;
            }
            // A missing stream or user profile sends nothing.
            if ((oStream == null) || (oStream.objUserProfile == null))
            {
                return;
            }

            // The service is mapped to the analytics platform enum. Unlisted services become
            // UNKNOW and reach the default branch, which leaves strAction empty, so nothing is
            // sent.
            eStreamPlatform eStreamPlatformType = ConvertPlatform(oStream.objUserProfile.eStreamService);
            EventTracking oEvent = new EventTracking();
            string strLabel = GetEnumDescription(EventType.STREAM);
            string strAction = "";
            string strName = "";
            switch (eStreamPlatformType)
            {
                case eStreamPlatform.MIXER:
                    strAction = "Stream platform (Mixer)";
                    // This platform's name records whether FTL mode is on.
                    if (oStream.objUserProfile.bFtlMode == true)
                    {
                        strName = "Mixer Type (FTL)";
                    }
                    else
                    {
                        strName = "Mixer Type (Normal)";
                    }

                    break;
                case eStreamPlatform.FACEBOOK:
                    strAction = "Stream platform (Facebook)";
                    int nType = -1;
                    // strStreamType holds the numeric target type as text. A non-numeric value
                    // leaves the name empty, and the event is still sent with the action alone.
                    if (int.TryParse(oStream.objUserProfile.strStreamType, out nType))
                    {
                        try
                        {
                            FACEBOOK_TARGET_TYPE facebookType = ((FACEBOOK_TARGET_TYPE)nType);
                            // Target types other than the two listed leave the name empty.
                            switch (facebookType)
                            {
                                case FACEBOOK_TARGET_TYPE.FB_SELF_WALL:
                                    strName = "Facebook Type (Personal)";
                                    break;
                                case FACEBOOK_TARGET_TYPE.FB_ACOUNTS:
                                    strName = "Facebook Type (Fan club)";
                                    break;
                                default:
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            CAVerDebug.Log(e.Message);
                        }
                    }
                    break;
                case eStreamPlatform.LIVEHOUSEIN:
                    strAction = "Stream platform (LiveHouseIn)";
                    break;
                case eStreamPlatform.NICONICO:
                    strAction = "Stream platform (NicoNico)";
                    break;
                case eStreamPlatform.DOUYU:
                    strAction = "Stream platform (DouYu)";
                    break;
                case eStreamPlatform.RTMP:
                    strAction = "Stream platform (RTMP)";
                    strName = ("Unknow");
                    if (string.IsNullOrWhiteSpace(oStream.strStreamURL) == false)
                    {
                        if (oStream.strStreamURL.ToLower().Contains("rtmp") == true)
                        {
                            string strLocation = oStream.strStreamURL.ToLower().Replace("rtmps://", "").Replace("rtmp://", "");
                            string[] strLocations = strLocation.Split('/');
                            if(strLocations.Length > 0)
                            {
                                strName = strLocations[0];
                            }
                            if(string.IsNullOrWhiteSpace(strName))
                            {
                                strName = "Unknow";
                            }
                        }
                    }
                    
                    break;
                case eStreamPlatform.SMASHCAST:
                    strAction = "Stream platform (SmashCast)";
                    break;
                case eStreamPlatform.TWITCH:
                    strAction = "Stream platform (Twitch)";
                    break;
                case eStreamPlatform.USTREAM:
                    strAction = "Stream platform (Ustream)";
                    break;
                case eStreamPlatform.KUAI_SHOU:
                    strAction = "Stream platform (KuaiShou)";
                    break;
                case eStreamPlatform.SOOP:
                    strAction = "Stream platform (SOOP)";
                    break;
                case eStreamPlatform.YOUTUBE:
                    strAction = "Stream platform (Youtube)";

                    // nType was declared in an earlier case section. All switch sections share one
                    // scope, and the out argument assigns it here before it is read.
                    if (int.TryParse(oStream.objUserProfile.strStreamType, out nType) == true)
                    {
                        try
                        {
                            YOUTUBE_TARGET_TYPE youtubeType = ((YOUTUBE_TARGET_TYPE)nType);
                            switch (youtubeType)
                            {
                                // Both event-broadcast target types report the same name.
                                case YOUTUBE_TARGET_TYPE.YT_EVENT_BROADCAST:
                                case YOUTUBE_TARGET_TYPE.YT_EVENT_BROADCAST_EX:
                                    strName = "YouTube Type (Event Broadcast)";
                                    break;
                                case YOUTUBE_TARGET_TYPE.YT_NOW_LIVE:
                                    strName = "YouTube Type (Stream now)";
                                    break;
                                default:
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            CAVerDebug.Log(e.Message);
                        }
                    }

                    break;
                default:
                    break;
            }
            // Platforms left without action text are not sent.
            if ((string.IsNullOrWhiteSpace(strAction) == true) || (string.IsNullOrWhiteSpace(strLabel) == true))
            {
                return;
            }
            // The value is fixed at 0; the platform is in the action and the detail in the name.
            oEvent.SetEventValue(strLabel, strAction, strName, (int)0);
            Send(oEvent);
            CAVerDebug.Log("GASend");
        }

        /// <summary>
        /// 統計Streaming Backup Information的資訊，同時也發送計算值
        /// </summary>
        /// <param name="oStream"></param>
        public void SendStreamingBackUpInfo(STREAM_PARAM oStream)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }
                // Sends only when a backup profile is present.
                if ((oStream == null) || (oStream.objBackupProfile == null))
                {
                    return;
                }
                EventTracking oEvent = new EventTracking();
                string strLabel = GetEnumDescription(EventType.STREAM_BACKUP);
                // The action joins the backup resolution text and the frame rate in parentheses,
                // e.g. "<resolution> ( 30 )".
                string strAction = oStream.objBackupProfile.strResolution + " ( " + oStream.objBackupProfile.nFPS + " )";
                // The bitrate is divided by 1000 before the "(Mbps)" suffix: 6000 gives "6 (Mbps)"
                // and 2500 gives "2.5 (Mbps)". The number is formatted with the current culture.
                string strName = oStream.objBackupProfile.nVideoBitrate / 1000.0 + " (Mbps)";
                oEvent.SetEventValue(strLabel, strAction, strName, 0);
                Send(oEvent);
                CAVerDebug.Log("GASend");
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex.Message);
            }
        }
        /// <summary>
        /// 統計派給File Manager上傳檔案的平台數量，同時也發送計算值
        /// </summary>
        /// <param name="nPlatform"></param>
        /// <param name="strFileName"></param>
        public void SendFileManagerUploadInfo(int nPlatform, string strFileName)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }
                // Negative platform numbers and blank file names are ignored.
                if ((nPlatform < 0) || (string.IsNullOrWhiteSpace(strFileName) == true))
                {
                    return;
                }
                EventTracking oEvent = new EventTracking();
                string strLabel = GetEnumDescription(EventType.FILE_MANAGER);
                // Files are classed by a case-insensitive substring anywhere in the name:
                // "clip.MP4" and "a.avi.bak" both count as Video, and everything else counts as
                // Image.
                string strAction = strFileName.ToLower().Contains(".mp4") || strFileName.ToLower().Contains(".avi") ? "Video" : "Image";
                // The name is the eUploadPlatform member name for the number; a number with no
                // member gives null.
                string strName = Enum.GetName(typeof(eUploadPlatform), nPlatform);
                oEvent.SetEventValue(strLabel, strAction, strName, 0);
                Send(oEvent);
                CAVerDebug.Log("GASend");
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex.Message);
            }
        }

        /// <summary>
        /// 統計原始訊號的解析度，以及FPS資訊

        /// </summary>
        /// <param name="SindeviceType"></param>
        /// <param name="SingelSourceInfo"></param>
        public void SendSingleSourceSetting(SingleDeviceSourceType SindeviceType, cSingleSource SingelSourceInfo)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }
                if (SingelSourceInfo == null)
                {
                    return;
                }
                // A NULL source type sends nothing. Device_Name sends one event,
                // Device_OutputFormat two and Device_SourceResolution three.
                if (SindeviceType == SingleDeviceSourceType.NULL)
                {
                    return;
                }

                EventTracking oEvent1 = new EventTracking();
                EventTracking oEvent2 = new EventTracking();
                EventTracking oEvent3 = new EventTracking();
                string strLabel = "";
                string strAction = "";
                string strName = "";
                switch (SindeviceType)
                {
                    case SingleDeviceSourceType.Device_OutputFormat:
                        strLabel = GetEnumDescription(EventType.SINGLE_SOURCE_SETTING_DEVICE);
                        strAction = "Device Decoder/ Output Format";
                        // A combined "<device>__<format>" entry goes under the single-source
                        // label, followed by a decoder event whose action is the device name
                        // alone.
                        strName = GetDeviceName(SingelSourceInfo.strDisplayName) + "__" + SingelSourceInfo.strOutputForMat;
                        oEvent1.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent1);

                        strLabel = GetEnumDescription(EventType.SINGLE_DEVICE_DECODER_SETTING);
                        strAction = GetDeviceName(SingelSourceInfo.strDisplayName);
                        strName = SingelSourceInfo.strOutputForMat;
                        oEvent2.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent2);

                        break;
                    case SingleDeviceSourceType.Device_Name:
                        strLabel = GetEnumDescription(EventType.SINGLE_SOURCE_SETTING_DEVICE);
                        strAction = "DeviceName/DisplayName";
                        strName = GetDeviceName(SingelSourceInfo.strDisplayName);
                        oEvent1.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent1);

                        break;
                    case SingleDeviceSourceType.Device_SourceResolution:
                        strLabel = GetEnumDescription(EventType.SINGLE_SOURCE_SETTING_DEVICE);
                        strAction = "Devicr Source Resolution";
                        // The combined entry uses four underscores, "<device>____<resolution> (
                        // <fps> )". The two events after it report resolution and fps separately
                        // under their own labels, with the device as the action.
                        strName = GetDeviceName(SingelSourceInfo.strDisplayName) + "____" + SingelSourceInfo.strResolution + " ( " + SingelSourceInfo.strFPS + " )";
                        oEvent1.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent1);

                        strLabel = GetEnumDescription(EventType.SINGLE_DEVICE_RESOLUTION_SETTING);
                        strAction = GetDeviceName(SingelSourceInfo.strDisplayName);
                        strName = SingelSourceInfo.strResolution;
                        oEvent2.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent2);

                        strLabel = GetEnumDescription(EventType.SINGLE_DEVICE_FPS_SETTING);
                        strAction = GetDeviceName(SingelSourceInfo.strDisplayName);
                        strName = SingelSourceInfo.strFPS;
                        oEvent3.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent3);
                        break;
                    default:
                        break;
                }

                CAVerDebug.Log("GASend");
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex.Message);
            }

        }

        /// <summary>
        /// 統計DTV、Video、Web、Text的資訊，同時也會發送
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="strDeviceDisplayName"></param>
        /// <param name="strValue"></param>
        public void SendSourceInfo(EventType Type, string strDeviceDisplayName, string strValue)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }
                // Blank device names are skipped; strValue is sent as given, with no check of its
                // own.
                if (string.IsNullOrWhiteSpace(strDeviceDisplayName) == true)
                {
                    return;
                }
                EventTracking oEvent = new EventTracking();
                string strLabel = "";
                string strAction = "";
                string strName = "";
                // The caller's EventType picks the label, so this one method serves any source
                // category.
                strLabel = GetEnumDescription(Type);
                strAction = GetDeviceName(strDeviceDisplayName);
                strName = strValue;
                oEvent.SetEventValue(strLabel, strAction, strName, 0);
                Send(oEvent);
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex.Message);
            }
        }

        /// <summary>
        /// 統計各PIP Source的資訊，同時也發送計算值
        /// </summary>
        /// <param name="PIPType"></param>
        /// <param name="PIPSourceInfo"></param>
        public void SendPIPSourceInfo(PIPSourceType PIPType, cPIPSource PIPSourceInfo, bool bIsUsedinnerParameter = false)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }
                // A null cPIPSource is accepted only when the caller asks for the inner
                // parameters, which only the Text branch substitutes.
                if ((PIPSourceInfo == null) && (bIsUsedinnerParameter == false))
                {
                    return;
                }
                if (PIPType == PIPSourceType.NULL)
                {
                    return;
                }

                EventTracking oEvent1 = new EventTracking();
                EventTracking oEvent2 = new EventTracking();
                EventTracking oEvent3 = new EventTracking();
                string strLabel = "";
                string strAction = "";
                string strName = "";
                int nValue = 0;
                switch (PIPType)
                {
                    case PIPSourceType.Desktop:
                        strLabel = GetEnumDescription(EventType.PIP_SOURCE_SETTING_DTV);
                        // DTV events: the action is the DTV mode Description, and the name is the
                        // resolution text.
                        strAction = GetEnumDescription(PIPSourceInfo.eDtvMode);
                        strName = PIPSourceInfo.strResolution;
                        oEvent1.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent1);

                        break;
                    case PIPSourceType.Device_OutputFormat:
                        strLabel = GetEnumDescription(EventType.PIP_SOURCE_SETTING_DEVICE);
                        strAction = "Device Decoder/ Output Format";
                        // Same pattern as SendSingleSourceSetting, using the PIP labels instead of
                        // the single-source ones.
                        strName = GetDeviceName(PIPSourceInfo.strDisplayName) + "__" + PIPSourceInfo.strOutputForMat;
                        oEvent1.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent1);

                        strLabel = GetEnumDescription(EventType.PIP_DEVICE_DECODER_SETTING);
                        strAction = GetDeviceName(PIPSourceInfo.strDisplayName);
                        strName = PIPSourceInfo.strOutputForMat;
                        oEvent2.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent2);

                        break;
                    case PIPSourceType.Device_Name:
                        strLabel = GetEnumDescription(EventType.PIP_SOURCE_SETTING_DEVICE);
                        strAction = "DeviceName/DisplayName";
                        strName = GetDeviceName(PIPSourceInfo.strDisplayName);
                        oEvent1.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent1);

                        break;
                    case PIPSourceType.Device_SourceResolution:
                        strLabel = GetEnumDescription(EventType.PIP_SOURCE_SETTING_DEVICE);
                        strAction = "Devicr Source Resolution";
                        strName = GetDeviceName(PIPSourceInfo.strDisplayName) + "____" + PIPSourceInfo.strResolution + " ( " + PIPSourceInfo.strFPS + " )";
                        oEvent1.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent1);

                        strLabel = GetEnumDescription(EventType.PIP_DEVICE_RESOLUTION_SETTING);
                        strAction = GetDeviceName(PIPSourceInfo.strDisplayName);
                        strName = PIPSourceInfo.strResolution;
                        oEvent2.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent2);

                        strLabel = GetEnumDescription(EventType.PIP_DEVICE_FPS_SETTING);
                        strAction = GetDeviceName(PIPSourceInfo.strDisplayName);
                        strName = PIPSourceInfo.strFPS;
                        oEvent3.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent3);
                        break;
                    case PIPSourceType.Text:
                        {
                            strLabel = GetEnumDescription(EventType.PIP_SOURCE_SETTING_TEXT);

                            // Uses the settings stored by SetPIPTextInfo.
                            if (PIPSourceInfo == null)
                            {
                                PIPSourceInfo = PIPTextInfo;
                            }
                            strAction = GetEnumDescription(PIPSourceInfo.eTextMode);
                            // NORMAL sends an empty name with value 0. MARQUEE sends the run speed
                            // truncated to an int. FADEOUT sends the interval times 1000, so 1.25
                            // becomes 1250.
                            switch (PIPSourceInfo.eTextMode)
                            {
                                case TextMode.NORMAL:
                                    strName = "";
                                    break;
                                case TextMode.MARQUEE:
                                    strName = "Average Run Speed (s)";
                                    nValue = (int)PIPSourceInfo.dRunSpeed;
                                    break;
                                case TextMode.FADEOUT:
                                    strName = "Average Interval (ms)";
                                    nValue = (int)(PIPSourceInfo.dTimeInterval * 1000);
                                    break;
                                default:
                                    break;
                            }
                            oEvent1.SetEventValue(strLabel, strAction, strName, nValue);
                            Send(oEvent1);
                        }
                        break;
                    case PIPSourceType.Web:
                        strLabel = GetEnumDescription(EventType.PIP_SOURCE_SETTING_WEB);
                        // Web events need a URL. The action is only its host from SplitWebUrl, so
                        // paths and queries are not sent, and the name stays empty.
                        if (string.IsNullOrWhiteSpace(PIPSourceInfo.strWebUrl) == true)
                        {
                            return;
                        }
                        string strGaWebUrl = SplitWebUrl(PIPSourceInfo.strWebUrl);
                        if (string.IsNullOrWhiteSpace(strGaWebUrl) == true)
                        {
                            return;
                        }
                        strAction = strGaWebUrl;
                        oEvent1.SetEventValue(strLabel, strAction, strName, 0);
                        Send(oEvent1);
                        break;
                    default:
                        // Image, Video and any other type return here without sending or logging.
                        return;
                }

                CAVerDebug.Log("GASend");
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex.Message);
            }

        }

        /// <summary>
        /// 統計Page View的資訊，同時也發送計算值
        /// </summary>
        /// <param name="strPageName"></param>
        public int SendGAPageViewInfo(string strPageName = "")
        {
            int iReturnValue = -1;
            try
            {
                // The page path and screen name are written into the shared header before the
                // permission check. Later events sent with that header carry this page even when
                // this call sends nothing.
                if (!string.IsNullOrWhiteSpace(strPageName))
                {
                    GALibrary.GAHeader.SetcDocumentPath("/" + strPageName);
                    GALibrary.GAHeader.SetcScreenName(strPageName);
                }

                if (GALibrary.bIsAccesstoUse == true)
                {
                    EventTracking oEvent = new EventTracking();
                    string strLabel = GetEnumDescription(EventType.FUNCTION_ACTION);
                    string strAction = "PageAction";
                    string strName = strPageName;
                    oEvent.SetEventValue(strLabel, strAction, strName, 0);
                    // The header is passed explicitly, and Send reads its fields when the queued
                    // task runs, not at this moment.
                    Send(oEvent, GALibrary.GAHeader);
                    CAVerDebug.Log("GASend");
                }
                // Returns -1 on every path, so the result does not tell success from failure.
                return iReturnValue;
            }
            catch (System.Exception ex)
            {
                CAVerDebug.Log("[GALibrary] Error occur: Message      {0}", ex.Message);
                CAVerDebug.Log("[GALibrary] Error occur: InnerMessage {0}", ex.InnerException);
                return iReturnValue;
            }
        }

        public int SendGAStreamTailInfo(int nEndStreamType, bool bIsDefault)
        {
            int iReturnValue = -1;
            try
            {
                // 初始化GA功能要先打開
                if (bAllow2Send == true)
                {
                    EventTracking oEvent = new EventTracking();
                    string strLabel = GetEnumDescription(EventType.END_OF_STREAM);
                    // An nEndStreamType of 1 is video, 0 is image, and any other number is other.
                    string strAction = (nEndStreamType == 1) ? GetEnumDescription(FunctionAction.END_OF_STREAM_VIDEO) :
                        ((nEndStreamType == 0) ? GetEnumDescription(FunctionAction.END_OF_STREAM_IMAGE) : GetEnumDescription(FunctionAction.END_OF_STREAM_OTHER));
                    // For a negative type with bIsDefault set, the action is replaced by a fixed
                    // default-tail text.
                    if (nEndStreamType < 0)
                    {
                        if (bIsDefault == true)
                        {
                            strAction = "DorteRo Default Stream Tail";
                        }
                    }
                    // nValue defalut 為 0，發送 Yes = 1
                    oEvent.SetEventValue(strLabel, strAction, "", (bIsDefault == true) ? 0 : 1);
                    Send(oEvent, GALibrary.GAHeader);
                    CAVerDebug.Log("GASend");
                }
                return iReturnValue;
            }
            catch (System.Exception ex)
            {
                CAVerDebug.Log("[GALibrary] Error occur: Message      {0}", ex.Message);
                CAVerDebug.Log("[GALibrary] Error occur: InnerMessage {0}", ex.InnerException);
                return iReturnValue;
            }
        }

        /// <summary>
        /// 統計語系的資訊，同時也發送計算值
        /// </summary>
        /// <param name="_strCulture"></param>
        public void SendGAUserInfoEvent(string _strCulture)
        {
            try
            {
                // Sends only when the culture changes, compared case-insensitively, so "en-US"
                // after "EN-us" sends nothing. The stored value is updated before the event is
                // built, so a failure below still counts the change as seen.
                if (GALibrary.bIsAccesstoUse == true && !strCulture.Equals(_strCulture, StringComparison.InvariantCultureIgnoreCase))
                {
                    strCulture = _strCulture;

                    EventTracking oEvent = new EventTracking();
                    string strLabel = GetEnumDescription(EventType.FUNCTION_ACTION);
                    string strAction = GetEnumDescription(FunctionAction.OTHER_LANGUAGE_SETTING);
                    string strName = strCulture;
                    oEvent.SetEventValue(strLabel, strAction, strName, 0);
                    Send(oEvent);
                    CAVerDebug.Log("GASend");
                }
            }
            catch (System.Exception ex)
            {
                CAVerDebug.Log("[GALibrary] Error occur: Message      {0}", ex.Message);
                CAVerDebug.Log("[GALibrary] Error occur: InnerMessage {0}", ex.InnerException);
            }
        }

        /// <summary>
        /// 當Single mode時，統計選擇device的DisplayName資訊
        /// </summary>
        /// <param name="_strDeviceDisplayName"></param>
        public void SendSingleModeDeviceDisplayName(string _strDeviceDisplayName)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }

                // Only reported while recording, streaming or live editing, with the label chosen
                // the same way as in SendTimeLength.
                if ((eDeviceState != DeviceState.RECORD_STATE) && (eDeviceState != DeviceState.STREAM_STATE) && (eDeviceState != DeviceState.LIVE_EDITING_STATE))
                {
                    return;
                }
                EventType eLabelType = (eDeviceState == DeviceState.RECORD_STATE) ? EventType.RECORD : (eDeviceState == DeviceState.LIVE_EDITING_STATE) ? EventType.LIVEEDITING : EventType.STREAM;
                string strLabel = GetEnumDescription(eLabelType);

                EventTracking oEvent = new EventTracking();
                string strAction = "DeviceName/DisplayName (Single Mode)";
                // Events whose resolved device name is blank are dropped.
                string strName = GetDeviceName(_strDeviceDisplayName);
                if(string.IsNullOrWhiteSpace(strName))
                {
                    return;
                }
                oEvent.SetEventValue(strLabel, strAction, strName, 0);
                Send(oEvent);
                CAVerDebug.Log("GASend");
            }
            catch (System.Exception ex)
            {
                CAVerDebug.Log("[GALibrary] Error occur: Message      {0}", ex.Message);
                CAVerDebug.Log("[GALibrary] Error occur: InnerMessage {0}", ex.InnerException);
            }
        }

        /// <summary>
        /// 發送Adjust的動作
        /// </summary>
        /// <param name="nPIPType"></param>
        /// <param name="eAdjustEffect"></param>
        public void SendAdjustEffectInfo(int nPIPType, AdjustEffect eAdjustEffect)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }

                // Only PIP_TYPE values 1 to 9 are reported: 0 is UNKNOWN, and numbers outside 0 to
                // 9 have no member.
                if ((nPIPType < 0) || (nPIPType > 9))
                {
                    return;
                }
                if (nPIPType == 0)
                {
                    return;
                }

                EventTracking oEvent = new EventTracking();
                string strLabel = GetEnumDescription(EventType.CUT_INFO);
                string strAction = GetEnumDescription(((PIP_TYPE)nPIPType));
                // The effect's Description is the name; the label is the cut-info category for
                // every effect.
                string strName = GetEnumDescription(eAdjustEffect);

                if (string.IsNullOrWhiteSpace(strName) == true)
                {
                    return;
                }
                oEvent.SetEventValue(strLabel, strAction, strName, 0);
                Send(oEvent);
                CAVerDebug.Log("GASend");
            }
            catch (System.Exception ex)
            {
                CAVerDebug.Log("[GALibrary] Error occur: Message      {0}", ex.Message);
                CAVerDebug.Log("[GALibrary] Error occur: InnerMessage {0}", ex.InnerException);
            }
        }

        /// <summary>
        /// 統計Multi Stream的使用者現況
        /// </summary>
        /// <param name="eClass"></param>
        /// <param name="oLabel"></param>
        /// <param name="nValue"></param>
        public void SendMultiStreamInformation(eMultiStream eClass, object oLabel, int nValue)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }
                EventTracking oEvent = new EventTracking();
                string strLabel = GetEnumDescription(EventType.MULTI_STREAM_INFORMATION);
                string strAction = GetEnumDescription(eClass);
                string strName = "";
                // oLabel must box an int for these branches. Another boxed type fails the cast,
                // and the exception is caught and logged without sending.
                switch (eClass)
                {
                    case eMultiStream.CDN_NUMBER:
                        // Two-digit zero-padded count: 3 gives "03", and 12 gives "12".
                        strName = string.Format("{0:00}", (int)oLabel);
                        break;
                    case eMultiStream.NET_SPEED_SETTING_NUMBER:
                        // oLabel is divided by 1000 and bucketed with exclusive upper bounds:
                        // 45000 gives 45 and "040~060 Mbps", and exactly 20000 gives "020~040
                        // Mbps".
                        double dNetSpeedValue = (int)oLabel;
                        dNetSpeedValue /= 1000.0;

                        if (dNetSpeedValue < 20)
                        {
                            strName = "000~020 Mbps";
                        }
                        else if (dNetSpeedValue < 40)
                        {
                            strName = "020~040 Mbps";
                        }
                        else if (dNetSpeedValue < 60)
                        {
                            strName = "040~060 Mbps";
                        }
                        else if (dNetSpeedValue < 80)
                        {
                            strName = "060~080 Mbps";
                        }
                        else if (dNetSpeedValue < 100)
                        {
                            strName = "080~100 Mbps";
                        }
                        else if (dNetSpeedValue < 200)
                        {
                            strName = "100~200 Mbps";
                        }
                        else if (dNetSpeedValue < 400)
                        {
                            strName = "200~400 Mbps";
                        }
                        else if (dNetSpeedValue < 600)
                        {
                            strName = "400~600 Mbps";
                        }
                        else if (dNetSpeedValue < 800)
                        {
                            strName = "600~800 Mbps";
                        }
                        else if (dNetSpeedValue >= 800)
                        {
                            strName = "800~    Mbps";
                        }
                        break;
                    case eMultiStream.CDN_USAGE_PREDICTION:
                        // Buckets of ten percent: 57 gives "50~59 %", and 95 or 100 gives "90~
                        // %". A value above 100 leaves the name empty, and nothing is sent.
                        int nPredictValue = (int)oLabel;

                        if (nPredictValue < 10)
                        {
                            strName = "00~09 %";
                        }
                        else if (nPredictValue < 20)
                        {
                            strName = "10~19 %";
                        }
                        else if (nPredictValue < 30)
                        {
                            strName = "20~29 %";
                        }
                        else if (nPredictValue < 40)
                        {
                            strName = "30~39 %";
                        }
                        else if (nPredictValue < 50)
                        {
                            strName = "40~49 %";
                        }
                        else if (nPredictValue < 60)
                        {
                            strName = "50~59 %";
                        }
                        else if (nPredictValue < 70)
                        {
                            strName = "60~69 %";
                        }
                        else if (nPredictValue < 80)
                        {
                            strName = "70~79 %";
                        }
                        else if (nPredictValue < 90)
                        {
                            strName = "80~89 %";
                        }
                        else if (nPredictValue <= 100)
                        {
                            strName = "90~   %";
                        }
                        break;
                    default:
                        break;
                }
                // Classes without a rule here, such as CDN_PLATFORM and CDN_COMBINATION, leave the
                // name empty and are not sent.
                if (string.IsNullOrWhiteSpace(strName) == true)
                {
                    return;
                }

                oEvent.SetEventValue(strLabel, strAction, strName, nValue);
                Send(oEvent);
                CAVerDebug.Log("GASend");
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex.Message);
            }
        }

        /// <summary>
        /// 統計Multi Stream的使用者現況
        /// </summary>
        /// <param name="PlatformList"></param>
        public void SendMultiStreamPlatformInfo(List<STREAM_SERVICE> PlatformList)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }

                // Works on a sorted copy, so the caller's list is unchanged and equal services sit
                // next to each other.
                List<STREAM_SERVICE> PlatformSortList = new List<STREAM_SERVICE>(PlatformList);
                PlatformSortList.Sort();


                // Appending SERVICE_NONE as a sentinel makes the last real run differ from the
                // element after it, so the loop flushes that run. Example with sorted [A, A, B]: A
                // is sent with 2 at index 2, B with 1 at index 3, and the count ends at 1 for the
                // sentinel's own run.
                PlatformSortList.Add(STREAM_SERVICE.SERVICE_NONE);
                int nPlatformNumber = 0;
                STREAM_SERVICE ePlatform = STREAM_SERVICE.SERVICE_NONE;
                for (int nIndex = 0; nIndex < PlatformSortList.Count; nIndex++)
                {
                    // At the start, and after the run switches to SERVICE_NONE, the current
                    // element becomes the run being counted.
                    if (ePlatform == STREAM_SERVICE.SERVICE_NONE)
                    {
                        ePlatform = PlatformSortList[nIndex];
                    }
                    if (ePlatform != PlatformSortList[nIndex])
                    {
                        EventTracking oEvent1 = new EventTracking();
                        string strLabel = GetEnumDescription(EventType.MULTI_STREAM_INFORMATION);
                        string strAction = GetEnumDescription(eMultiStream.CDN_PLATFORM);
                        string strName = GetEnumDescription(ePlatform);

                        oEvent1.SetEventValue(strLabel, strAction, strName, nPlatformNumber);
                        Send(oEvent1);

                        ePlatform = PlatformSortList[nIndex];
                        nPlatformNumber = 1;
                    }
                    else
                    {
                        nPlatformNumber++;
                    }
                }
                // The sentinel and any SERVICE_NONE entries are removed and duplicates merged
                // before the combination text is built.
                PlatformSortList.RemoveAll(x => x == STREAM_SERVICE.SERVICE_NONE);
                PlatformSortList = PlatformSortList.Distinct().ToList();

                string strCombinationName = "";
                for (int nIndex = 0; nIndex < PlatformSortList.Count; nIndex++)
                {
                    // Descriptions are joined with "_" in sorted order, with no leading separator.
                    strCombinationName += (string.IsNullOrWhiteSpace(strCombinationName) == true ? "" : "_") + GetEnumDescription(PlatformSortList[nIndex]);
                }
                // Removes the words "Custom" and "Live" and every space from the joined text.
                strCombinationName = strCombinationName.Replace("Custom", "").Replace("Live", "").Replace(" ", "");

                EventTracking oEvent = new EventTracking();
                string strLabelCombination = GetEnumDescription(EventType.MULTI_STREAM_INFORMATION);
                string strActionCombination = GetEnumDescription(eMultiStream.CDN_COMBINATION);
                string strNameCombination = strCombinationName;
                // An empty list leaves no combination text, so no combination event is sent.
                if (string.IsNullOrWhiteSpace(strNameCombination) == true)
                {
                    return;
                }
                // The value is nPlatformNumber as the loop above left it.
                oEvent.SetEventValue(strLabelCombination, strActionCombination, strNameCombination, nPlatformNumber);
                Send(oEvent);
                CAVerDebug.Log("GASend");
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex.Message);
            }
        }

        /// <summary>
        /// 統計各PIP使用濾鏡的名稱以及效果
        /// </summary>
        /// <param name="nPIPType"></param>
        /// <param name="strFilterName"></param>
        public void SendGaFilterInfo(int nPIPType, string strFilterName, int nFilterLevel)
        {
            if (bAllow2Send == false)
            {
                return;
            }

            // Only PIP kinds 1 to 9 with a non-blank filter name are reported; the filter level
            // becomes the event value.
            if ((nPIPType < 0) || (nPIPType > 9) || (string.IsNullOrWhiteSpace(strFilterName) == true))
            {
                return;
            }
            if (nPIPType == 0)
            {
                return;
            }

            EventTracking oEvent = new EventTracking();
            string strLabel = GetEnumDescription(EventType.FILTER_SETTING);
            string strAction = GetEnumDescription((PIP_TYPE)nPIPType);
            string strName = strFilterName;
            oEvent.SetEventValue(strLabel, strAction, strName, nFilterLevel);
            Send(oEvent);
            CAVerDebug.Log("GASend");
        }

        /// <summary>
        /// 統計PIP是否有啟用BackGround Remove Function
        /// </summary>
        /// <param name="nPIPType"></param>
        public void SendGaBackgroundRemoveInfo(int nPIPType)
        {
            if (bAllow2Send == false)
            {
                return;
            }

            if ((nPIPType < 0) || (nPIPType > 9))
            {
                return;
            }
            if (nPIPType == 0)
            {
                return;
            }

            EventTracking oEvent = new EventTracking();
            string strLabel = GetEnumDescription(EventType.BACKGROUND_REMOVED);
            string strAction = GetEnumDescription((PIP_TYPE)nPIPType);
            // The effect and level come from the public fields rather than parameters; a negative
            // level is reported as 0.
            string strName = GetEnumDescription(eBackGroundRemove);
            if (nBackGroundRemoveLevel >= 0)
            {
                oEvent.SetEventValue(strLabel, strAction, strName, nBackGroundRemoveLevel);
            }
            else
            {
                oEvent.SetEventValue(strLabel, strAction, strName, 0);
            }
            Send(oEvent);
            CAVerDebug.Log("GASend");
        }

        /// <summary>
        /// 統計各使用者對於功能的使用狀況
        /// </summary>
        /// <param name="eFunctionAction"></param>
        /// <param name="eFunctionLabel"></param>
        /// <param name="nValue"></param>
        public void SendGaFunction(FunctionAction eFunctionAction, FunctionLabel eFunctionLabel, int nValue = 0)
        {
            if (bAllow2Send == false)
            {
                return;
            }

            // The label is fixed to the function-action category; the action and the name are the
            // Descriptions of the two enums.
            EventTracking oEvent = new EventTracking();
            string strLabel = GetEnumDescription(EventType.FUNCTION_ACTION);
            string strAction = GetEnumDescription(eFunctionAction);
            string strName = GetEnumDescription(eFunctionLabel);
            oEvent.SetEventValue(strLabel, strAction, strName, nValue);
            Send(oEvent);
            CAVerDebug.Log("GASend");
        }

        /// <summary>
        /// 統計各使用者對於功能的使用狀況
        /// </summary>
        /// <param name="eFunctionAction"></param>
        /// <param name="_strLabel"></param>
        /// <param name="nValue"></param>
        public void SendGaFunction(FunctionAction eFunctionAction, string _strLabel, int nValue = 0)
        {
            if (bAllow2Send == false)
            {
                return;
            }

            // Same as the enum overload, except that the name is the caller's free text.
            EventTracking oEvent = new EventTracking();
            string strLabel = GetEnumDescription(EventType.FUNCTION_ACTION);
            string strAction = GetEnumDescription(eFunctionAction);
            string strName = _strLabel;
            oEvent.SetEventValue(strLabel, strAction, strName, nValue);
            Send(oEvent);
            CAVerDebug.Log("GASend");
        }

        /// <summary>
        /// The name joins the label Description and the caller's text with a space:
        /// HOT_KEY_SNAPSHOT with "F5" gives "Hot Key (Snapshot) F5".
        /// </summary>
        public void SendGaFunction(FunctionAction eFunctionAction, FunctionLabel eFunctionLabel, string _strLabel, int nValue = 0)
        {
            if (bAllow2Send == false)
            {
                return;
            }

            EventTracking oEvent = new EventTracking();
            string strLabel = GetEnumDescription(EventType.FUNCTION_ACTION);
            string strAction = GetEnumDescription(eFunctionAction);
            string strName = GetEnumDescription(eFunctionLabel) + " " + _strLabel;
            oEvent.SetEventValue(strLabel, strAction, strName, nValue);
            Send(oEvent);
            CAVerDebug.Log("GASend");
        }

        /// <summary>
        /// 統計各Stand-Alone的使用次數 (ex. Pc-Free)
        /// </summary>
        /// <param name="strDeviceDisplayName"></param>
        public void SendStandAloneCounter(string strDeviceDisplayName)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }

                UInt32 ulStandAloneCnt = 0;
                // The count is read from the controller singleton; only values from 1 to 128 are
                // sent.
                if (CControllayer.Singleton.GetUVCStandAloneCount(strDeviceDisplayName, ref ulStandAloneCnt) == true)
                {
                    if ((ulStandAloneCnt <= 128) && (ulStandAloneCnt > 0))
                    {
                        string strDisplayName = GetDeviceName(strDeviceDisplayName);
                        if (string.IsNullOrWhiteSpace(strDisplayName) == false)
                        {
                            EventTracking oEvent = new EventTracking();
                            string strLabel = GetEnumDescription(EventType.FUNCTION_ACTION);
                            // Action and name put the device name directly in front of the
                            // Descriptions, with no separator.
                            string strAction = strDisplayName + GetEnumDescription(FunctionAction.OTHER_PCFREE_COUNT);
                            string strName = strDisplayName + GetEnumDescription(FunctionLabel.OTHER_RECORD_TIMES);
                            int nValus = (int)ulStandAloneCnt;
                            oEvent.SetEventValue(strLabel, strAction, strName, nValus);
                            Send(oEvent);
                            CAVerDebug.Log("GASend");
                        }
                    }
                }

                // Once sending is allowed, the stored count is reset to 0 even when the read
                // failed or the value was out of range.
                CControllayer.Singleton.SetUVCStandAloneCount(strDeviceDisplayName, 0);
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// 紀錄原始訊號的類型 (ex. HDMI, AUX, AUDIO IN)
        /// </summary>
        /// <param name="eInput"></param>
        /// <param name="_strDeviceDisplayName"></param>
        public void SendSourceSettingInfo(Controllayer.GraphManagerParam.AV_VIDEO_SOURCE eInput, string _strDeviceDisplayName)
        {
            try
            {
                // Logs the input before the permission check, so the setting is traced even when
                // nothing is sent.
                CAVerDebug.Log("[GALibrary] SourceSetting : {0}", Enum.GetName(typeof(Controllayer.GraphManagerParam.AV_VIDEO_SOURCE), eInput));
                if (bAllow2Send == false)
                {
                    return;
                }
                string strVideoInputType = Enum.GetName(typeof(Controllayer.GraphManagerParam.AV_VIDEO_SOURCE), eInput);

                EventTracking oEvent = new EventTracking();
                string strLabel = GetEnumDescription(EventType.VIDEO_SOURCE_INPUT_TYPE);
                string strAction = GetDeviceName(_strDeviceDisplayName);
                // The video source's Description is the name, and the value is fixed at 1 for each
                // selection.
                string strName = GetEnumDescription(eInput);
                oEvent.SetEventValue(strLabel, strAction, strName, 1);
                Send(oEvent);
                CAVerDebug.Log("GASend");
            }
            catch (System.Exception ex)
            {
                CAVerDebug.Log("[GALibrary] Error occur: Message      {0}", ex.Message);
                CAVerDebug.Log("[GALibrary] Error occur: InnerMessage {0}", ex.InnerException);
            }
        }

        /// <summary>
        /// 各裝置的延遲設定資訊
        /// </summary>
        public List<AudioDelayInfo> AudioDelayInfoList = new List<AudioDelayInfo>();
        /// <summary>
        /// Measures quiet time since the last delay change; the sender thread waits for more than
        /// 10 seconds of it.
        /// </summary>
        private Stopwatch AudioDelaySendingTimer = new Stopwatch();
        /// <summary>
        /// 紀錄各外部訊號的延遲設定，只會記錄最後一次值
        /// </summary>
        /// <param name="bIsExternal"></param>
        /// <param name="strDeviceDisplayName"></param>
        /// <param name="nDelay"></param>
        public void SendAudioDelayForEachDevice(bool bIsExternal, string strDeviceDisplayName, int nDelay)
        {
            // Every call restarts the quiet-time measurement, so a burst of changes is reported
            // once, about 10 seconds after the last one.
            AudioDelaySendingTimer.Reset();
            AudioDelaySendingTimer.Start();

            // Entries match on the exact display name and on the external flag, so one device can
            // hold separate internal and external entries.
            int nIndex = AudioDelayInfoList.FindIndex(x => x != null && x.strDeviceDisplayName.Equals(strDeviceDisplayName) && x.bIsExternal == bIsExternal);
            if (nIndex < 0)
            {
                AudioDelayInfo pAudio = new AudioDelayInfo();
                pAudio.bIsExternal = bIsExternal;
                pAudio.strDeviceDisplayName = strDeviceDisplayName;
                pAudio.nDelay.Add(nDelay);
                pAudio.bAlreadySend = false;

                AudioDelayInfoList.Add(pAudio);
            }
            else if (AudioDelayInfoList[nIndex].strDeviceDisplayName.Equals(strDeviceDisplayName))
            {
                // The history is cleared once it holds more than two values, so it holds at most
                // three; only the newest value is sent.
                if (AudioDelayInfoList[nIndex].nDelay.Count > 2)
                {
                    AudioDelayInfoList[nIndex].nDelay.Clear();
                }

                AudioDelayInfoList[nIndex].nDelay.Add(nDelay);
                // A new value marks the entry for sending again.
                AudioDelayInfoList[nIndex].bAlreadySend = false;
            }

            // Starts the single polling thread on first use; later calls only update the list and
            // the timer.
            if (tAudioDelayTimerThread == null)
            {
                tAudioDelayTimerThread = new Thread(
                    (o) =>
                    {
                        while (true)
                        {
                            // Every 500 ms it checks for unsent entries and more than 10000 ms of
                            // quiet. When both hold, each unsent entry with a name is flagged as
                            // sent and reported with its latest delay.
                            if (AudioDelaySendingTimer != null && AudioDelayInfoList != null)
                            {
                                if (AudioDelayInfoList.Exists(x => x != null && x.bAlreadySend == false) == true && AudioDelaySendingTimer.ElapsedMilliseconds > 10000)
                                {
                                    for (int nCount = 0; nCount < AudioDelayInfoList.Count; nCount++)
                                    {
                                        if (AudioDelayInfoList[nCount] != null && AudioDelayInfoList[nCount].bAlreadySend == false && string.IsNullOrWhiteSpace(AudioDelayInfoList[nCount].strDeviceDisplayName) == false)
                                        {
                                            AudioDelayInfoList[nCount].bAlreadySend = true;
                                            SendAudioDelay(AudioDelayInfoList[nCount].bIsExternal, AudioDelayInfoList[nCount].strDeviceDisplayName, AudioDelayInfoList[nCount].nDelay.LastOrDefault());
                                        }
                                    }
                                    // Restarting the timer after a batch, then looping without a
                                    // sleep, means the next batch needs another 10 seconds of
                                    // quiet.
                                    AudioDelaySendingTimer.Reset();
                                    AudioDelaySendingTimer.Start();
                                    continue;
                                }
                            }
                            Thread.Sleep(500);
                        }
                    }
                    );
                // As a background thread it does not keep the process alive at exit.
                tAudioDelayTimerThread.IsBackground = true;
                tAudioDelayTimerThread.Start();
            }
        }

        /// <summary>
        /// 紀錄各外部訊號的延遲設定，只會記錄最後一次值 (Use For IAP)
        /// </summary>
        /// <param name="bIsExternal"></param>
        /// <param name="strDeviceDisplayName"></param>
        /// <param name="nDelay"></param>
        public void SendAudioDelay(bool bIsExternal, string strDeviceDisplayName, int nDelay)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }
                EventTracking oEvent = new EventTracking();
                string strLabel = GetEnumDescription(EventType.FUNCTION_ACTION);
                string strAction = GetEnumDescription(FunctionAction.OTHER_AUDIO_DEVICE_DELAY_SETTING);
                // The name is the device. The action switches to the external-source Description
                // when bIsExternal is set, and the delay is the value.
                string strName = GetDeviceName(strDeviceDisplayName);
                if (bIsExternal == true)
                {
                    strAction = GetEnumDescription(FunctionAction.OTHER_EXTERNAL_SOURCE_DELAY_SETTING);
                }
                oEvent.SetEventValue(strLabel, strAction, strName, nDelay);
                Send(oEvent);
                CAVerDebug.Log("GASend");
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Error: " + ex.Message);
            }
        }


        /// <summary>
        /// 紀錄Audio Source的類型 (ex. HDMI, AUX, AUDIO IN)
        /// </summary>
        /// <param name="eInput"></param>
        /// <param name="_strDeviceDisplayName"></param>
        public void SendGaAudioTypeInfo(REGISTRY.CONSTANCES.GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT eInput, string _strDeviceDisplayName)
        {
            try
            {
                CAVerDebug.Log("[GALibrary] AudioSetting : {0}", Enum.GetName(typeof(REGISTRY.CONSTANCES.GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT), eInput));
                if (bAllow2Send == false)
                {
                    return;
                }
                // Numeric conversion through uint. The profile enum and eAudioSourceSetting must
                // keep matching numbers for the Description to be correct.
                eAudioSourceSetting eAudioInput = (eAudioSourceSetting)((uint)eInput);

                EventTracking oEvent = new EventTracking();
                string strLabel = GetEnumDescription(EventType.AUDIO_SOURCE_INPUT_TYPE);
                string strAction = GetDeviceName(_strDeviceDisplayName);
                string strName = GetEnumDescription(eAudioInput);
                // The value is fixed at 1 for each selection.
                oEvent.SetEventValue(strLabel, strAction, strName, 1);
                Send(oEvent);
                CAVerDebug.Log("GASend");
            }
            catch (System.Exception ex)
            {
                CAVerDebug.Log("[GALibrary] Error occur: Message      {0}", ex.Message);
                CAVerDebug.Log("[GALibrary] Error occur: InnerMessage {0}", ex.InnerException);
            }
        }

        /// <summary>
        /// Latest lists built by the ReadAll methods; each read replaces its list with a new one.
        /// </summary>
        private List<CompatibilityInfo> CompatibilityInfoList = new List<CompatibilityInfo>();
        private List<CompatibilityInfo> CompatibilityPciInfoList = new List<CompatibilityInfo>();
        /// <summary>
        /// 寫入 USB 相容性結果至登錄檔
        /// </summary>
        /// <param name="DeviceID"></param>
        /// <param name="UsbDeviceId"></param>
        /// <param name="strDriver"></param>
        /// <param name="strResolution"></param>
        /// <param name="nFps"></param>
        /// <param name="dResult"></param>
        public void WirteUsbCompatibilityReg(string DeviceID, string UsbDeviceId, string strDriver, string strResolution, int nFps, double dResult)
        {
            try
            {
                // All identifiers must be non-blank and the fps and score positive; otherwise
                // nothing is written.
                if (string.IsNullOrWhiteSpace(DeviceID) || string.IsNullOrWhiteSpace(UsbDeviceId) || string.IsNullOrWhiteSpace(strDriver) || string.IsNullOrWhiteSpace(strResolution) || nFps <= 0 || dResult <= 0)
                {
                    return;
                }
                // The resolution must be exactly "WxH" with integers. Anything below 1280*720
                // pixels is discarded, so 1280x720 is kept and 1024x768 (786432 pixels) is not.
                string[] strRES = strResolution.Split('x');
                if(strRES != null && strRES.Count() == 2)
                {
                    try
                    {
                        int x = int.Parse(strRES[0]);
                        int y = int.Parse(strRES[1]);
                        if(x*y < 1280*720)
                        {
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
 
                

                // Opens or creates the nested key path root, DeviceID, UsbDeviceId, driver; each
                // level is opened writable and created when missing.
                RegistryKey oAC = s_category.OpenSubKey(s_path, true);
                using (oAC)
                {
                    if (oAC == null)
                    {
                        oAC = s_category.CreateSubKey(s_path);
                    }

                    RegistryKey oDeviceID = oAC.OpenSubKey(DeviceID, true);
                    using (oDeviceID)
                    {
                        if (oDeviceID == null)
                        {
                            oDeviceID = oAC.CreateSubKey(DeviceID);
                        }

                        RegistryKey oPort = oDeviceID.OpenSubKey(UsbDeviceId, true);
                        using (oPort)
                        {
                            if (oPort == null)
                            {
                                oPort = oDeviceID.CreateSubKey(UsbDeviceId);
                            }
                            // Dots and commas in the driver name become underscores; the ReadAll
                            // methods turn underscores back into dots for the report.
                            strDriver = strDriver.Replace(".", "_").Replace(",", "_");

                            RegistryKey oDriver = oPort.OpenSubKey(strDriver, true);
                            using (oDriver)
                            {
                                if (oDriver == null)
                                {
                                    oDriver = oPort.CreateSubKey(strDriver);
                                }

                                // Reads the existing score for this "WxH_fps" value and the
                                // NeedSend flag with as-casts, which give null when the value is
                                // missing or has another type.
                                int? _dResult = oDriver.GetValue(strResolution + "_" + nFps) as int?;
                                bool? bIsNeedSend = oDriver.GetValue("NeedSend") as bool?;
                                // The score is the fraction times 100, rounded half up and capped
                                // at 100: 0.874 gives 87, 0.875 gives 88, and 1.3 gives 100.
                                int nResult = (int)(dResult * 100 + 0.5);
                                if(nResult >= 100)
                                {
                                    nResult = 100;
                                }
                                // If an old score exists and the as-cast gives NeedSend false, the
                                // flag becomes true only when the new score differs from the old
                                // one; in every other case it is set true.
                                if (_dResult != null && bIsNeedSend != null && bIsNeedSend.Value == false)
                                {
                                    // 判斷若有舊資料且目前不需send，則比較新舊是否不相同
                                    oDriver.SetValue("NeedSend", _dResult.Value == nResult ? false : true);
                                }
                                else
                                {
                                    oDriver.SetValue("NeedSend", true);
                                }
                                // Stores the new score under "WxH_fps", such as "1920x1080_60",
                                // replacing any earlier one.
                                oDriver.SetValue(strResolution + "_" + nFps, nResult);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {              
            }
        }


        /// <summary>
        /// 讀取 USB 相容性的登錄檔資訊
        /// </summary>
        public void ReadAllUsbCompatibilityReg()
        {
            List<CompatibilityInfo> listCompatibilityInfo = new List<CompatibilityInfo>();
            try
            {
                // BIOS strings are read once and added to every uploaded event.
                BiosInfo oBiosInfo = GetSysBiosInfo();
                
                // Walks four levels: device keys, port keys, driver keys, then the values in each
                // driver key.
                RegistryKey oDevice = s_category.OpenSubKey(s_path, true);
                using (oDevice)
                {
                    if (oDevice == null)
                    {
                        oDevice = s_category.CreateSubKey(s_path);
                    }
                    foreach (string oDevice_ in oDevice.GetSubKeyNames())
                    {
                        if (!string.IsNullOrWhiteSpace(oDevice_))
                        {
                            RegistryKey oID = oDevice.OpenSubKey(oDevice_, true);
                            using (oID)
                            {
                                if (oID == null)
                                {
                                    oID = oDevice.CreateSubKey(oDevice_);
                                }
                                foreach (string oID_ in oID.GetSubKeyNames())
                                {
                                    if (!string.IsNullOrWhiteSpace(oID_))
                                    {
                                        RegistryKey oPort = oID.OpenSubKey(oID_, true);
                                        using (oPort)
                                        {
                                            if (oPort == null)
                                            {
                                                oPort = oID.CreateSubKey(oID_);
                                            }
                                            foreach (string oPort_ in oPort.GetSubKeyNames())
                                            {
                                                if (!string.IsNullOrWhiteSpace(oPort_))
                                                {
                                                    //strDriver有xxx_dll格式字元是因為在登錄檔輸入會將"."換成"_"
                                                    string strSubKeyDrv = oPort_.Replace(".", "_").Replace(",", "_");
                                                    RegistryKey oDriver = oPort.OpenSubKey(strSubKeyDrv, true);
                                                    using (oDriver)
                                                    {
                                                        if (oDriver == null)
                                                        {
                                                            oDriver = oPort.CreateSubKey(strSubKeyDrv);
                                                        }
                                                        // NeedSend is read as text and then reset to false
                                                        // before the values are collected, so each flag is
                                                        // consumed by one read.
                                                        var bsIsSend = oDriver.GetValue("NeedSend") as string;

                                                        oDriver.SetValue("NeedSend", false); // 初始化

                                                        // Every value name is scanned, but only values that
                                                        // read back as int are kept, which leaves out the
                                                        // NeedSend text value.
                                                        string[] sSubKeyValue=oDriver.GetValueNames();
                                                        for(int i=0;i<sSubKeyValue.Length;i++)
                                                        {
                                                            CompatibilityInfo Info;
                                                            Info = new CompatibilityInfo();

                                                            if (!string.IsNullOrWhiteSpace(sSubKeyValue[i]))
                                                            {
                                                                var dwResult = oDriver.GetValue(sSubKeyValue[i]) as int?;
                                                                if(dwResult != null && dwResult != null)
                                                                {
                                                                    {
                                                                        Info.strResolution_Fps = sSubKeyValue[i];
                                                                        Info.dResult = dwResult.Value;
                                                                        // The same NeedSend text, parsed with
                                                                        // Convert.ToBoolean, marks every score of this
                                                                        // driver key; a blank flag counts as false.
                                                                        Info.bIsNeedSend = string.IsNullOrWhiteSpace(bsIsSend) ? false : System.Convert.ToBoolean(bsIsSend);
                                                                        Info.DeviceID = oDevice_;
                                                                        Info.PortName = oID_;
                                                                        Info.strDriver = oPort_;

                                                                        listCompatibilityInfo.Add(Info);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Replaces the cached list even when nothing is uploaded.
                CompatibilityInfoList = listCompatibilityInfo;
                #region 與登錄檔對比後上傳
                if (CompatibilityInfoList.Exists(x => x.bIsNeedSend) == true)
                {
                    var oList = CompatibilityInfoList.FindAll(x => x.bIsNeedSend);
                    if (oList != null && oList.Count > 0)
                    {
                        foreach (var item in oList)
                        {
                            try
                            {
                                // Parses "WxH_fps": "2560x1440_30" gives w 2560, h 1440 and fps
                                // 30. A malformed name throws, and only that item is skipped.
                                var arr = item.strResolution_Fps.Split('_');

                                var wh = arr[0].Split('x');

                                int w = int.Parse(wh[0]);
                                int h = int.Parse(wh[1]);
                                int fps = int.Parse(arr[1]);
                                int rd = w*h;

                                // Pixel-count classes: at least 3840*2160 is 4K, above 1920*1080
                                // is 2K, above 1280*720 is 1080P, and anything else is 720P. So
                                // 1920x1080 itself is "1080P", 2560x1440 is "2K", and 1280x720 is
                                // "720P".
                                string strGASize = "720P" + " " + fps;
                                if (rd >= 3840 * 2160)
                                {
                                    strGASize = "4K" + " " + fps;
                                }
                                else if (rd > 1920 * 1080)
                                {
                                    strGASize = "2K" + " " + fps;
                                }
                                else if (rd > 1280 * 720)
                                {
                                    strGASize = "1080P" + " " + fps;
                                }
                                #region 用統計網站紀錄
                                EventTracking oEvent = new EventTracking();

                                // The label appends the device ID with '&' turned into ','.
                                string sLabelName = GetEnumDescription(EventType.USB_COMPATIBILITY_INFO) + "-" + item.DeviceID.Replace("&", ",");
                                // The action is a bracketed list: port, driver with '_' turned
                                // back into '.', board product, system product, then maker and
                                // version, each using the System field when the BaseBoard field is
                                // blank.
                                string sActionName = "[" + item.PortName.Replace("&", ",") + "] [" + item.strDriver.Replace("_", ".") + "] [" + oBiosInfo.BaseBoardProduct + "] [" + oBiosInfo.SystemProductName  + "] [" + (string.IsNullOrWhiteSpace(oBiosInfo.BaseBoardManufacturer) ? oBiosInfo.SystemManufacturer : oBiosInfo.BaseBoardManufacturer) + "] [" + (string.IsNullOrWhiteSpace(oBiosInfo.BaseBoardVersion) ? oBiosInfo.SystemVersion : oBiosInfo.BaseBoardVersion) + "] ";
                                // The name shows the score rounded down to tens, e.g. 87 gives
                                // "[1080P 60] [80]", while the exact 87 goes in the value.
                                string sValueName = "[" + strGASize + "] [" + ((int)item.dResult - (int)item.dResult % 10)  + "]";
                                int iValue = (int)item.dResult;
                                oEvent.SetEventValue(sLabelName, sActionName, sValueName, iValue);
                                Send(oEvent);

                                CAVerDebug.Log("GASend");
                                #endregion
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// 寫入 PCIE 相容性結果至登錄檔
        /// </summary>
        /// <param name="DeviceID"></param>
        /// <param name="strMotherBoardName"></param>
        /// <param name="strPciPortID"></param>
        /// <param name="strBiosDriver"></param>
        /// <param name="strResolution"></param>
        /// <param name="nFps"></param>
        /// <param name="dResult"></param>
        public void WirtePciCompatibilityReg(string DeviceID, string strMotherBoardName, string strPciPortID, string strBiosDriver, string strResolution, int nFps, double dResult)
        {
            try
            {
                // Same checks and score rule as WirteUsbCompatibilityReg; the motherboard name is
                // not checked.
                if (string.IsNullOrWhiteSpace(DeviceID) || string.IsNullOrWhiteSpace(strPciPortID) || string.IsNullOrWhiteSpace(strBiosDriver) || string.IsNullOrWhiteSpace(strResolution) || nFps <= 0 || dResult <= 0)
                {
                    return;
                }
                string[] strRES = strResolution.Split('x');
                if (strRES != null && strRES.Count() == 2)
                {
                    try
                    {
                        int x = int.Parse(strRES[0]);
                        int y = int.Parse(strRES[1]);
                        if (x * y < 1280 * 720)
                        {
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }

                RegistryKey oAC = s_category.OpenSubKey(s_pathPci, true);
                using (oAC)
                {
                    if (oAC == null)
                    {
                        oAC = s_category.CreateSubKey(s_pathPci);
                    }

                    // Each write overwrites the device's MotherBoard value with the latest name.
                    RegistryKey oDeviceID = oAC.OpenSubKey(DeviceID, true);
                    using (oDeviceID)
                    {
                        if (oDeviceID == null)
                        {
                            oDeviceID = oAC.CreateSubKey(DeviceID);
                        }

                        // 裝置內容的MotherBoard部分
                        oDeviceID.SetValue("MotherBoard", strMotherBoardName);

                        // Unlike the USB write, the port ID is sanitized too, so its dots and
                        // commas also become underscores.
                        strPciPortID = strPciPortID.Replace(".", "_").Replace(",", "_");
                        RegistryKey oPort = oDeviceID.OpenSubKey(strPciPortID, true);
                        using (oPort)
                        {
                            if (oPort == null)
                            {
                                oPort = oDeviceID.CreateSubKey(strPciPortID);
                            }
                            strBiosDriver = strBiosDriver.Replace(".", "_").Replace(",", "_");

                            RegistryKey oDriver = oPort.OpenSubKey(strBiosDriver, true);
                            using (oDriver)
                            {
                                if (oDriver == null)
                                {
                                    oDriver = oPort.CreateSubKey(strBiosDriver);
                                }

                                int? _dResult = oDriver.GetValue(strResolution + "_" + nFps) as int?;
                                bool? bIsNeedSend = oDriver.GetValue("NeedSend") as bool?;
                                int nResult = (int)(dResult * 100 + 0.5);
                                if (nResult >= 100)
                                {
                                    nResult = 100;
                                }
                                // Same NeedSend rule as the USB write.
                                if (_dResult != null && bIsNeedSend != null && bIsNeedSend.Value == false)
                                {
                                    // 判斷若有舊資料且目前不需send，則比較新舊是否不相同
                                    oDriver.SetValue("NeedSend", _dResult.Value == nResult ? false : true);
                                }
                                else
                                {
                                    oDriver.SetValue("NeedSend", true);
                                }
                                oDriver.SetValue(strResolution + "_" + nFps, nResult);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// 讀取 PCI 相容性的登錄檔資訊
        /// </summary>
        public void ReadAllPciCompatibilityReg()
        {
            List<CompatibilityInfo> listCompatibilityInfo = new List<CompatibilityInfo>();
            try
            {
                BiosInfo oBiosInfo = GetSysBiosInfo();

                // Same walk as the USB reader, but over the PCI root.
                RegistryKey oDevice = s_category.OpenSubKey(s_pathPci, true);
                using (oDevice)
                {
                    if (oDevice == null)
                    {
                        oDevice = s_category.CreateSubKey(s_pathPci);
                    }
                    foreach (string oDevice_ in oDevice.GetSubKeyNames())
                    {
                        if (!string.IsNullOrWhiteSpace(oDevice_))
                        {
                            RegistryKey oID = oDevice.OpenSubKey(oDevice_, true);
                            using (oID)
                            {
                                if (oID == null)
                                {
                                    oID = oDevice.CreateSubKey(oDevice_);
                                }

                                // 讀取裝置內容的MotherBoard部分
                                string MotherBoardName = string.Concat(oID.GetValue("MotherBoard"));

                                // A missing MotherBoard value concatenates to an empty string.
                                foreach (string oID_ in oID.GetSubKeyNames())
                                {
                                    if (!string.IsNullOrWhiteSpace(oID_))
                                    {
                                        RegistryKey oPort = oID.OpenSubKey(oID_, true);
                                        using (oPort)
                                        {
                                            if (oPort == null)
                                            {
                                                oPort = oID.CreateSubKey(oID_);
                                            }
                                            foreach (string oPort_ in oPort.GetSubKeyNames())
                                            {
                                                if (!string.IsNullOrWhiteSpace(oPort_))
                                                {
                                                    //strDriver有xxx_dll格式字元是因為在登錄檔輸入會將"."換成"_"
                                                    string strSubKeyDrv = oPort_.Replace(".", "_").Replace(",", "_");
                                                    RegistryKey oDriver = oPort.OpenSubKey(strSubKeyDrv, true);
                                                    using (oDriver)
                                                    {
                                                        if (oDriver == null)
                                                        {
                                                            oDriver = oPort.CreateSubKey(strSubKeyDrv);
                                                        }
                                                        var bsIsSend = oDriver.GetValue("NeedSend") as string;

                                                        oDriver.SetValue("NeedSend", false); // 初始化

                                                        string[] sSubKeyValue = oDriver.GetValueNames();
                                                        for (int i = 0; i < sSubKeyValue.Length; i++)
                                                        {
                                                            CompatibilityInfo Info;
                                                            Info = new CompatibilityInfo();

                                                            if (!string.IsNullOrWhiteSpace(sSubKeyValue[i]))
                                                            {
                                                                var dwResult = oDriver.GetValue(sSubKeyValue[i]) as int?;
                                                                if (dwResult != null && dwResult != null)
                                                                {
                                                                    {
                                                                        Info.strResolution_Fps = sSubKeyValue[i];
                                                                        Info.dResult = dwResult.Value;
                                                                        Info.bIsNeedSend = string.IsNullOrWhiteSpace(bsIsSend) ? false : System.Convert.ToBoolean(bsIsSend);
                                                                        Info.DeviceID = oDevice_;
                                                                        // The port name becomes "<board>][<port>", which the
                                                                        // bracketed action turns into "[<board>][<port>]".
                                                                        Info.PortName = MotherBoardName + "][" + oID_;
                                                                        Info.strDriver = oPort_;

                                                                        listCompatibilityInfo.Add(Info);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The upload step matches the USB reader, with the PCI label.
                CompatibilityPciInfoList = listCompatibilityInfo;
                #region 與登錄檔對比後上傳
                if (CompatibilityPciInfoList.Exists(x => x.bIsNeedSend) == true)
                {
                    var oList = CompatibilityPciInfoList.FindAll(x => x.bIsNeedSend);
                    if (oList != null && oList.Count > 0)
                    {
                        foreach (var item in oList)
                        {
                            try
                            {
                                var arr = item.strResolution_Fps.Split('_');

                                var wh = arr[0].Split('x');

                                int w = int.Parse(wh[0]);
                                int h = int.Parse(wh[1]);
                                int fps = int.Parse(arr[1]);
                                int rd = w * h;

                                string strGASize = "720P" + " " + fps;
                                if (rd >= 3840 * 2160)
                                {
                                    strGASize = "4K" + " " + fps;
                                }
                                else if (rd > 1920 * 1080)
                                {
                                    strGASize = "2K" + " " + fps;
                                }
                                else if (rd > 1280 * 720)
                                {
                                    strGASize = "1080P" + " " + fps;
                                }
                                #region 用統計網站紀錄
                                EventTracking oEvent = new EventTracking();

                                string sLabelName = GetEnumDescription(EventType.PCI_COMPATIBILITY_INFO) + "-" + item.DeviceID.Replace("&", ",");
                                string sActionName = "[" + item.PortName.Replace("&", ",") + "] [" + item.strDriver.Replace("_", ".") + "] [" + oBiosInfo.BaseBoardProduct + "] [" + oBiosInfo.SystemProductName + "] [" + (string.IsNullOrWhiteSpace(oBiosInfo.BaseBoardManufacturer) ? oBiosInfo.SystemManufacturer : oBiosInfo.BaseBoardManufacturer) + "] [" + (string.IsNullOrWhiteSpace(oBiosInfo.BaseBoardVersion) ? oBiosInfo.SystemVersion : oBiosInfo.BaseBoardVersion) + "] ";
                                string sValueName = "[" + strGASize + "] [" + ((int)item.dResult - (int)item.dResult % 10) + "]";
                                int iValue = (int)item.dResult;
                                oEvent.SetEventValue(sLabelName, sActionName, sValueName, iValue);
                                Send(oEvent);

                                CAVerDebug.Log("GASend");
                                #endregion
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
            }
        }

        public void SendGASpeedTestResult(string strDisplayName, string strDecoderName, string strResolution, double dResult, string strInfo)
        {
            try
            {
                if (bAllow2Send == false)
                {
                    return;
                }
                // Ampersands in the info text become commas, as in the compatibility labels.
                strInfo = strInfo.Replace("&", ",");
                string strDeviceName = GetDeviceName(strDisplayName);
                BiosInfo oBiosInfo = GetSysBiosInfo();
                EventTracking oEvent = new EventTracking();
                string strLabel = GetEnumDescription(EventType.SPEED_TEST_RESULT) + "-" + strDeviceName;
                string strAction = "[" + strInfo + "] " + "[" + oBiosInfo.BaseBoardProduct + "] [" + oBiosInfo.SystemProductName + "] [" + (string.IsNullOrWhiteSpace(oBiosInfo.BaseBoardManufacturer) ? oBiosInfo.SystemManufacturer : oBiosInfo.BaseBoardManufacturer) + "] [" + (string.IsNullOrWhiteSpace(oBiosInfo.BaseBoardVersion) ? oBiosInfo.SystemVersion : oBiosInfo.BaseBoardVersion) + "] ";
                // The name holds the decoder, the resolution and the score rounded down to tens:
                // 73.6 truncates to 73 and shows "[70]", while the value is 73.
                string strName = "[" + strDecoderName + "] [" + strResolution + "] [" + ((int)dResult - (int)dResult % 10) + "]";
                int nValue = (int)dResult;
                oEvent.SetEventValue(strLabel, strAction, strName, nValue);
                Send(oEvent);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 取得系統硬體 Bios 訊息
        /// </summary>
        /// <returns></returns>
        private BiosInfo GetSysBiosInfo()
        {
            // Returns empty fields when the key is missing or cannot be read; each value that is
            // absent or not a string stays null.
            BiosInfo oBiosInfo = new BiosInfo();
            try
            {
                using (RegistryKey oBios = Registry.LocalMachine.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\BIOS", false))
                {
                    if (oBios != null)
                    {
                        oBiosInfo.BaseBoardManufacturer = oBios.GetValue("BaseBoardManufacturer") as string;
                        oBiosInfo.BaseBoardProduct = oBios.GetValue("BaseBoardProduct") as string;
                        oBiosInfo.BaseBoardVersion = oBios.GetValue("BaseBoardVersion") as string;
                        oBiosInfo.SystemManufacturer = oBios.GetValue("SystemManufacturer") as string;
                        oBiosInfo.SystemProductName = oBios.GetValue("SystemProductName") as string;
                        oBiosInfo.SystemVersion = oBios.GetValue("SystemVersion") as string;
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
            return oBiosInfo;
        }

        #endregion

        #region Private Function
        /// <summary>
        /// 發送資料
        /// </summary>
        /// <param name="EventInfo"></param>
        private void Send(EventTracking EventInfo, GoogleAnalyzeHeader _GAHeader = null)
        {
            // Events are queued on the dispatcher started by the hardware-fill thread; if the
            // dispatcher object is null, the event is dropped.
            if (GALibrary.GaDispatcher != null)
            {
                GALibrary.GaDispatcher.PostTask(() =>
                    {
                        // The null check runs inside the task, so the shared header is read when
                        // the task executes and includes changes made after queuing.
                        if (_GAHeader == null)
                        {
                            GALibrary.SendAnalyzeEvent(GALibrary.GAHeader, EventInfo);
                        }
                        else
                        {
                            GALibrary.SendAnalyzeEvent(_GAHeader, EventInfo);
                        }
                    });
            }
        }

        /// <summary>
        /// 發送資料，有時間上的延遲性
        /// </summary>
        /// <param name="EventInfo"></param>
        private void SendDelay(EventTracking EventInfo)
        {
            // Queues on the delay dispatcher, which then queues on the normal one through Send, so
            // both must exist.
            if (GALibrary.GaDispatcher != null && GALibrary.GaDelayDispatcher != null)
            {
                GALibrary.GaDelayDispatcher.PostTask(() =>
                {
                    Send(EventInfo);
                });
            }
        }

        /// <summary>
        /// 取得Enum內的Description
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private string GetEnumDescription(object e)
        {
            // Finds the field of the value's type whose name equals the value's text and returns
            // its DescriptionAttribute. A member without one, or a value with no named member,
            // returns ToString(), so an undefined 40 gives "40".
            FieldInfo[] info = e.GetType().GetFields();
            Type _baseType = e.GetType();
            foreach (FieldInfo fi in info)
            {
                if (fi.Name != e.ToString()) continue;
                foreach (Attribute attr in fi.GetCustomAttributes(true))
                {
                    DescriptionAttribute DA = attr as DescriptionAttribute;
                    if (DA != null)
                    {
                        return DA.Description;
                    }
                }
            }

            return e.ToString();
        }

        private eStreamPlatform ConvertPlatform(STREAM_SERVICE eInput)
        {
            // Services without a case map to UNKNOW, which SendStreamPlatformInfo does not report.
            eStreamPlatform eOutput = eStreamPlatform.UNKNOW;
            switch (eInput)
            {
                case STREAM_SERVICE.SERVICE_FACEBOOK:
                    eOutput = eStreamPlatform.FACEBOOK;
                    break;
                case STREAM_SERVICE.SERVICE_MIXER:
                    eOutput = eStreamPlatform.MIXER;
                    break;
                case STREAM_SERVICE.SERVICE_TWITCH:
                    eOutput = eStreamPlatform.TWITCH;
                    break;
                case STREAM_SERVICE.SERVICE_YOUTUBE:
                    eOutput = eStreamPlatform.YOUTUBE;
                    break;
                case STREAM_SERVICE.SERVICE_SOOP:
                    eOutput = eStreamPlatform.SOOP;
                    break;
                case STREAM_SERVICE.SERVICE_KUAI_SHOU:
                    eOutput = eStreamPlatform.KUAI_SHOU;
                    break;
                case STREAM_SERVICE.SERVICE_SMASHCAST:
                    eOutput = eStreamPlatform.SMASHCAST;
                    break;
                case STREAM_SERVICE.SERVICE_NICONICO:
                    eOutput = eStreamPlatform.NICONICO;
                    break;
                case STREAM_SERVICE.SERVICE_RTMP:
                    eOutput = eStreamPlatform.RTMP;
                    break;
                case STREAM_SERVICE.SERVICE_DOUYU:
                    eOutput = eStreamPlatform.DOUYU;
                    break;
                default:
                    eOutput = eStreamPlatform.UNKNOW;
                    break;
            }
            return eOutput;
        }
        #endregion

        /// <summary>
        /// 初始化Child的參數
        /// </summary>
        private void InitChildCountParameter()
        {
            // Resets through the properties, so each reset is logged.
            nMaxChildNum = 0;
            nTotalChildNum = 0;
        }

        /// <summary>
        /// 取得DeviceName
        /// </summary>
        /// <param name="strDeviceDisplayName"></param>
        /// <returns></returns>
        private string GetDeviceName(string strDeviceDisplayName)
        {
            // Blank input gives "None Device".
            string strDeviceName = "None Device";
            if (string.IsNullOrWhiteSpace(strDeviceDisplayName) == true)
            {
                return strDeviceName;
            }
            // Display names containing this fixed identifier are reported as "PIP Device" without
            // asking the parser.
            if (strDeviceDisplayName.Contains("860BB310-5D01-11D0-BD3B-00A0C911CE86") == true)
            {
                return "PIP Device";
            }
            // Otherwise the device feature parser supplies the name.
            strDeviceName = CControllayer.Singleton.FeatureParser.GetDeviceInfo<string>(strDeviceDisplayName, CDeviceFeatureParser.DeviceFeature.DEVICE_NAME);
            if (string.IsNullOrWhiteSpace(strDeviceName) == true)
            {
                // The fallback takes the 17 characters starting at the first "vid", found
                // case-insensitively, with '&' turned into spaces: "...vid_1234&pid_5678&mi_00"
                // gives "vid_1234 pid_5678".
                int nVidIndex = strDeviceDisplayName.ToLower().IndexOf("vid");
                strDeviceName = strDeviceDisplayName.Substring(nVidIndex, 17).Replace("&", " ");

            }

            return strDeviceName;
        }

        /// <summary>
        /// 分割Web GA播放內容
        /// </summary>
        /// <param name="strUrl"></param>
        /// <returns></returns>
        private string SplitWebUrl(string strUrl)
        {
            string strGaWebUrl = "";
            if (string.IsNullOrWhiteSpace(strUrl))
            {
                return "";
            }

            // Get host (IP Cam 格式為index.html#/main?ip=[ip_addrerss])
            string strDevelopedUrl = strUrl.ToLower().Replace("https://", "").Replace("http://", "").Replace("//", "");
            if (!string.IsNullOrWhiteSpace(strDevelopedUrl))
            {
                string[] strGaWebUrlArray = strDevelopedUrl.Split('/');
                if (strGaWebUrlArray.Length > 0)
                {
                    strGaWebUrl = strGaWebUrlArray[0];
                }
            }

            if (string.IsNullOrWhiteSpace(strGaWebUrl))
            {
                strGaWebUrl = "";
            }
            return strGaWebUrl;
        }

        public GAControll.WindowsVersion GetWindowsVersion()
        {
            WindowsVersion OS = WindowsVersion.None;
            // Joins the major and minor digits as text: 6.1 gives "61" (WIN_7), 6.3 gives "63",
            // and 10.0 gives "100" (WIN_10).
            string value = Environment.OSVersion.Version.Major.ToString() + Environment.OSVersion.Version.Minor.ToString();
            int convertResult = 0;

            if (!int.TryParse(value, out convertResult))
            {
                return OS;
            }
            switch (convertResult)
            {
                case (int)WindowsVersion.VISTA:
                    OS = WindowsVersion.VISTA;
                    break;
                case (int)WindowsVersion.WIN_7:
                    OS = WindowsVersion.WIN_7;
                    break;
                case (int)WindowsVersion.WIN_8:
                case (int)WindowsVersion.WIN_81:
                    try
                    {
                        // Versions 6.2 and 6.3 are checked against the registry ProductName. A
                        // name starting with "Windows 10" is reported as WIN_10; otherwise the
                        // version number stands.
                        RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                        string ProductName = (string)key.GetValue("ProductName");
                        if (ProductName.StartsWith("Windows 10"))
                        {
                            OS = WindowsVersion.WIN_10;
                        }
                        else
                            OS = (WindowsVersion)convertResult;
                    }
                    catch
                    {
                        // Any failure reading the key, including a missing ProductName, gives
                        // WIN_8.
                        OS = WindowsVersion.WIN_8;
                    }
                    break;
                case (int)WindowsVersion.WIN_10:
                    OS = WindowsVersion.WIN_10;
                    break;
                default:
                    // Unlisted numbers, such as "51" for version 5.1, give None.
                    OS = WindowsVersion.None;
                    break;
            }
            return OS;
        }

       

        private void CreateNewClientID(ref string strClientID)
        {
            // Starts from a fresh GUID, which is kept only when the backup key has no CLIENTID
            // value.
            Guid guidUUIDResult = Guid.NewGuid();
            strClientID = guidUUIDResult.ToString();

            #region 從本機機碼讀取ClientID
            try
            {
                using (RegistryKey oAVerKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DorteRoBackup\"))
                {
                    if (oAVerKey != null)
                    {
                        // GetValue returns the fresh GUID as the default when the value is
                        // missing; a stored value that is not a string becomes null through the
                        // as-cast.
                        strClientID = oAVerKey.GetValue("CLIENTID", strClientID) as string;
                    }
                }
            }
            catch (System.Exception oEx)
            {
            }
            // An empty result falls back to the fixed ID string below.
            if (string.IsNullOrEmpty(strClientID))
            {
                strClientID = "00000000-0000-0000-0000-00000000";
            }
            try
            {
                // The chosen ID is written to two per-user keys: a second application key here
                // and, below, the backup key this method reads first. Each write fails silently on
                // its own.
                using (RegistryKey oAVerKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\DorteRo\RECentral 3"))
                {
                    if (oAVerKey != null)
                    {
                        oAVerKey.SetValue("CLIENTID", strClientID, RegistryValueKind.String);
                    }
                }
            }
            catch (System.Exception oEx)
            {
            }

            try
            {
                using (RegistryKey oAVerKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\DorteRoBackup\"))
                {
                    if (oAVerKey != null)
                    {
                        oAVerKey.SetValue("CLIENTID", strClientID, RegistryValueKind.String);
                    }
                }
            }
            catch (System.Exception oEx)
            {
            }


            #endregion
        }
    }
}
