/*
 * Carries one set of video and audio encoding settings, with the constructor filling defaults and
 * SetValue overwriting them from another instance. The defaults are 1920x1080 at 60 fps, high
 * profile at level 51, 8-bit depth, a hardware encoder type, 2 audio channels at 48000 with audio
 * bitrate 192, and codec and video bitrate at 0.
 */
using System.Collections.Generic; //List
using System.Windows.Controls;
using InfoTracker;
using Microsoft.Win32; //for Registry
using System.Windows; //MessageBoxButton
using System.Drawing; //for Onscreen
using System.Windows.Media;
using System;
using Controllayer.ComInterop; //for CSnapGraph

namespace Controllayer.VideoParam
{
	public class VideoParameter
	{
        public  int nCodec;
        public  int nVideoBitrate;
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_PROFILE eProfile;
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_LEVEL eLevel;
        public REGISTRY.CONSTANCES.GARVIDEX_ENCODE_BIT_DEPTH eBitdepth;
        public int nFps;
        public int nWidth;
        public int nHeight;
        public int nAudioChannel;
        public int nAudioSamplerate;
        public int nAudioBitrate;
        public REGISTRY.CONSTANCES.GARVIDEX_ENCODE_TYPE eEncoder;
        public string strFileName;
        public VideoParameter()
        {
            nCodec = 0;
            nVideoBitrate = 0;
            eProfile= REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_HIGH;
            eLevel = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_LEVEL.PROFILE_H264_VIDEO_LEVEL_51;
            eBitdepth = REGISTRY.CONSTANCES.GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_8_BIT;
            nFps = 60;
            nWidth = 1920;
            nHeight = 1080;
            nAudioChannel = 2;
            nAudioSamplerate = 48000;
            nAudioBitrate = 192;
            eEncoder = REGISTRY.CONSTANCES.GARVIDEX_ENCODE_TYPE.HW_ENCODE_NVIDIA;
            // The name is 16 digits: year, month, day, hour, minute, second and hundredths of a
            // second, so two instances made within the same hundredth get the same name.
            strFileName = string.Format("{0}", DateTime.Now.ToString("yyyyMMddHHmmssff"));
        }

        /// <summary>
        /// Copies all 13 fields from Param, including strFileName, so the target loses its own
        /// generated name; a null Param throws NullReferenceException.
        /// </summary>
        public void SetValue(VideoParameter Param)
        {
            nCodec = Param.nCodec;
            nVideoBitrate = Param.nVideoBitrate;
            eProfile = Param.eProfile;
            eLevel = Param.eLevel;
            eBitdepth = Param.eBitdepth;
            nFps = Param.nFps;
            nWidth = Param.nWidth;
            nHeight = Param.nHeight;
            nAudioChannel = Param.nAudioChannel;
            nAudioSamplerate = Param.nAudioSamplerate;
            nAudioBitrate = Param.nAudioBitrate;
            eEncoder = Param.eEncoder;
            strFileName = Param.strFileName;
        }
    }

}
