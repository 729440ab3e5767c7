using System.Collections.Generic; //List
using System.IO; // for Path, DirectoryInfo and FileInfo
using GraphManagerLib; // for interop
using System.Windows;
using System.Windows.Media; // for color
using Controllayer.GraphManagerParam; // for AVGraphParam
namespace Controllayer.StateParam
{
    public class CPREVIEW_STATE_PARAM
    {
        public PREV_PARAM objPrevParam;
        public SOURCE_PARAM objSourceParam;
        public DESKTOP_CAP_PARAM objScreenCaptureParam;
        /// <summary>
        /// One encoder by default. objEvrParam is allocated so a new instance never holds null
        /// there.
        /// </summary>
        public int nMultiStreamEncoderCount = 1;
        public EVR_PARAM objEvrParam = new EVR_PARAM();

    }

}
