/*
 * Event argument classes that pass a single code, or a set of source properties, to event
 * handlers.
 */
namespace Controllayer
{
    public class SampleArgs : System.EventArgs
    {
        ushort usSampleCode;
        public SampleArgs(ushort Key)
        { usSampleCode = Key; }

        public ushort SampleCode { get { return this.usSampleCode; } }
    }

    public class CtrlArgs : System.EventArgs
    {
        /// <summary>
        /// Held as object, so handlers must cast it back to whatever type the sender used.
        /// </summary>
        private object objCtrlCode;
        public CtrlArgs(object Key)
        { objCtrlCode = Key; }

        public object CtrlCode { get { return this.objCtrlCode; } }
    }

    public class SourceInfoArgs : System.EventArgs
    {
        /// <summary>
        /// Except strOrginalSource, which only the constructor sets, the fields start at defaults:
        /// 8-bit color depth, 2 audio channels and all flags false.
        /// </summary>
        public bool bIsSourceHdr = false;
        public bool bIsSourceVrr = false;
        public string strOrginalSource { get; private set; }
        public bool bIsForceUpdate = false;
        public uint nColorDepthBit = 8;
        public int nSourceAudioChannel = 2;
        public bool bIsCurProfileSupportHdrRecord = false;
        public bool bIsAutoRecordHdrButtonOn = false;
        public bool bIsCurVrrProfile = false;
        public SourceInfoArgs(string _strOrginalString)
        {
            strOrginalSource = _strOrginalString;
        }
    }
}
