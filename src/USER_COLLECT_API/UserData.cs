/*
 * Plain data holders for usage events and source details. An EventFormat starts with empty strings
 * and -1 values. A CGaSourceInfo starts with empty strings, an unknown output format, normal text
 * mode and "0" as its frame-rate text.
 */
using System.Collections.Generic;

namespace Controllayer.USER_COLLECT_API
{
    public class EventFormat
    {
        public string strEventName = "";
        public string strDeviceName = "";
        public string strEventTag = "";
        public string strEventDescription = "";
        public string strEventDescription2 = "";
        public int nEventValue = -1;
        public int nEventValue2 = -1;
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns a dictionary.
        /// </summary>
        public Dictionary<string, object> dictionaryCustomEventDimensions;
    }

    public class CGaSourceInfo
    {
        public GA_PIP_TYPE eType;
        public GA_DTV_MODE eDtvMode;
        public int nRunSpeed;


        public double dTimeInterval;

        public string strDisplayName = "";
        public string strDeviceName = "";
        public GA_AVER_VIDEO_FORMAT eOutputFormat = GA_AVER_VIDEO_FORMAT.FORMAT_UNKNOWN;
        public string strResolution = "";
        public string strFPS = "0";
        public string strWebUrl = "";
        public GA_TEXT_MODE eTextMode = GA_TEXT_MODE.NORMAL;
    }
}
