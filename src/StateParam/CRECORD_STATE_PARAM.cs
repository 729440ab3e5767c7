using System.Collections.Generic; //List
using System.IO; // for Path, DirectoryInfo and FileInfo
using GraphManagerLib; // for interop

using InfoTracker; //CAVerDebug
using System.Windows;
using System.Windows.Media; // for color
using Controllayer.GraphManagerParam; // for AVGraphParam
namespace Controllayer.StateParam
{
    // Save the record state when os is suspended,OR user wants to return record state while hot plugging device
    
    public class CRECORD_STATE_PARAM 
    {
        public REC_PARAM objRecParam;
        public SOURCE_PARAM objSourceParam;
        public DESKTOP_CAP_PARAM objScreenCaptureParam;

        #region MP3 PARAM
        /// <summary>
        /// MP3 recording is off by default. Its parameter object is still allocated, so it can be
        /// read without a null check.
        /// </summary>
        public bool bIsRecordMP3 = false;
        public REC_MP3_PARAM objRecordMP3Param = new REC_MP3_PARAM();
        #endregion

    }

}
