/*
 * Groups a streaming session's state: stream, source and screen capture parameters, an MP3 flag
 * with settings, and backup recording parameters. bIsRecordMP3 starts false, and objRecordMP3Param
 * starts as a new instance, so it is non-null unless reassigned.
 */
using System;
using System.Collections.Generic; //List
using GraphManagerLib; // for interop
using Controllayer.GraphManagerParam; // for AVGraphParam
namespace Controllayer.StateParam
{
    public class CSTREAM_STATE_PARAM
    {
        public GraphManagerLib.STREAM_PARAM objStreamParam;
        public SOURCE_PARAM objSourceParam;
        public DESKTOP_CAP_PARAM objScreenCaptureParam;

        #region MP3 PARAM
        public bool bIsRecordMP3 = false;
        public REC_MP3_PARAM objRecordMP3Param = new REC_MP3_PARAM();
        #endregion

        #region backup stream
        public REC_PARAM objRecParam;   // backup info
        public Boolean bIsBackupProfileSameWithStreamProfile = false;
        public bool bIsFtlStreamMode = false;
        #endregion

    }

}
