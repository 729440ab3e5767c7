/*
 * Groups the user, application and machine properties with a dictionary of custom event dimensions
 * in one struct. Copies of the struct share the same dictionary.
 */
using System.Collections.Generic;

namespace Controllayer.USER_COLLECT_API
{
    public struct UserPropertyFormat
    {
        public string strClientId;
        public string strUserId;
        public string strApplicationName;
        public string strApplicationVersion;
        public string strApplicationWindowSize;
        public string strCpuVender;
        public string strMainDisplayCardVender;
        public string strMotherBoardVendor;
        public string strOsSystemInfo;
        public string strScreenResolution;
        public string strCurrentLanguage;
        public string strCurrentCountry;
        public double dMemoryCapacity;
        public Dictionary<string, object> dictionaryCustomEventDimensions;
    }
}
