/*
 * Holds the settings of one slave source: its placement, transparency, mix and visibility flags,
 * the source kind, and per-kind data for text, web and DTV sources. It also holds mirror, key and
 * face-beauty smoothing and whitening levels. Clone gives callers an independent copy of the value
 * fields.
 */
using InfoTracker;
using System;

namespace Controllayer
{
    public class PIP_SLAVE_INFO : ICloneable
    {
        public string strDisplayName;
        public UInt32 unStreamID;
        public bool bEnableMix;
        public RECT rcRect;
        public UInt32 unTransparency;
        public bool bIsImage;
        public bool bIsTextMarquee;
        public bool bIsWebPage;
        public bool bIsDtv;
        public bool bIsSourceHidden;
        public PIP_TEXTMARQUEE_INFO stTextMarqueeInfo;
        public PIP_WEB_INFO webInfo;
        public PIP_VIDEO_MIRROR_STATUS stVideoMirrorStatus;
        public PIP_VIDEO_MIRROR_STATUS stImmediateVideoMirrorStatus;
        public PIP_KEY_INFO keyInfo;

        public bool bEnableFaceBeauty;
        public UInt32 unSmoothLevel;
        public UInt32 unWhitenLevel;

        public PIP_DTV_INFO stDtvInfo;
        public bool bIsSourceAudioHidden = false;

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the string and any reference-type members are
        /// shared between the original and the clone.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
