/*
 * Groups a time-shift session's state: time-shift, file-info and MP4 parameter sets, source and
 * capture parameters, file name and path, an MP4 flag, and MP3 settings. pMainWnd starts as
 * IntPtr.Zero until assigned.
 */
using System;
using System.Collections.Generic; //List
using GraphManagerLib; // for interop
namespace Controllayer.StateParam
{
    public class CTIMESHIFT_STATE_PARAM
    {
        public TIMESHIFT_PARAM objTimeShiftParam;
        public AVMSBE_TSFILE_INFO objTSTimeShiftParam;
        public SBE_MP4REC_PARAM objMP4TimeShiftParam;
        public SOURCE_PARAM objSourceParam;
        public DESKTOP_CAP_PARAM objScreenCaptureParam;

        #region TS PARAM
        public String strFileName;
        public String strFilePath;
        public Boolean bIsMP4;

        #endregion

        #region MP3 PARAM
        public bool bIsRecordMP3 = false;
        public REC_MP3_PARAM objRecordMP3Param = new REC_MP3_PARAM();
        #endregion

        public IntPtr pMainWnd = IntPtr.Zero;

    }

}
