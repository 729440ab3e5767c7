/*
 * Wraps the LibStreamAuth library for each supported streaming platform. Each public method picks
 * a platform tag and client ID, calls the library, casts its numeric result to
 * GARVIDEX_LIB_STREAM_ERROR and logs it. Token refreshes go through RefreshToken and URL/key
 * lookups through GetStreamInfo, which gives a one-entry list on success and null otherwise. The
 * only instance state is the YouTube client ID, which InitYoutubeOauthData must set before
 * RefreshYoutubeToken is called. SetLibStreamAuthProxy passes the system proxy to the library.
 */
using System;
using System.Collections.Generic;
using System.Net;
using InfoTracker;

namespace Controllayer.StreamPlug
{
    /// <summary>
    /// These are the library's result codes after the cast: OK and SUCCESS are both 0,
    /// ACCESS_TOKEN_ERROR is 1, INVAILD is 2 and UNKNOWN is 3. A code with no member here still
    /// casts, and because it is not OK every method here treats it as failure.
    /// </summary>
    public enum GARVIDEX_LIB_STREAM_ERROR
    {
        GARVIDEX_LIB_STREAM_ERROR_OK = 0,
        GARVIDEX_LIB_STREAM_SUCCESS = GARVIDEX_LIB_STREAM_ERROR_OK,
        GARVIDEX_LIB_STREAM_ERROR_ACCESS_TOKEN_ERROR,
        GARVIDEX_LIB_STREAM_ERROR_INVAILD,
        GARVIDEX_LIB_STREAM_ERROR_UNKNOWN,
    }

    /// <summary>
    /// Holds one publishing target, a server URL and a stream key. Because this is a struct, an
    /// entry read from a List is a copy, so changes must be written back into the list.
    /// </summary>
    public struct STREAM_LIB_STREAM_INFO
    {
        public string strUrl;
        public string strStreamKey;
    }

    public class RECentralStreamManager
    {
        #region Platform
        /// <summary>
        /// These are the platform tags passed as the first argument of each LibStreamAuth call.
        /// </summary>
        private const string PLATFORM_TWITCH = "twitch";
        private const string PLATFORM_MIXER = "mixer";
        private const string PLATFORM_NICONICO = "niconico";
        private const string PLATFORM_KUAI_SHOU = "kuaishou";
        private const string PLATFORM_SOOP = "soop";
        private const string PLATFORM_YOUTUBE = "youtube";
        private const string PLATFORM_SMASHCAST = "smashcast";
        private const string PLATFORM_FACEBOOK = "facebook";
        #endregion

        /// <summary>
        /// Stays empty until InitYoutubeOauthData copies the YouTube client ID in.
        /// </summary>
        private string m_strYoutubeClientID = string.Empty;

        #region Proxy
        public void SetLibStreamAuthProxy()
        {
            string strProxy = string.Empty;
            try
            {
                Uri uriTarget = new Uri("https://www.youtube.com");
                IWebProxy objProxy = WebRequest.GetSystemWebProxy();
                if (objProxy != null && !objProxy.IsBypassed(uriTarget))
                {
                    Uri uriProxy = objProxy.GetProxy(uriTarget);
                    if (uriProxy != null && uriProxy != uriTarget)
                    {
                        strProxy = string.Format("{0}:{1}", uriProxy.Host, uriProxy.Port);
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[StreamManager] SetLibStreamAuthProxy Exception: {0}", ex.Message);
            }
            CAVerDebug.Log("[StreamManager] Proxy = {0}", strProxy);
            LibStreamAuth.SetProxy(strProxy);
        }
        #endregion

        #region Twitch
        /// <summary>
        /// Both tokens go to the library by reference, so the caller's variables hold whatever it
        /// writes back.
        /// </summary>
        public GARVIDEX_LIB_STREAM_ERROR RefreshTwitchToken(ref string strRefreshToken, ref string strAccessToken)
        {
            return RefreshToken(PLATFORM_TWITCH, ControllayerConstance.TWITCH_CLIENT_ID, ref strRefreshToken, ref strAccessToken);
        }

        /// <summary>
        /// Fetches the single URL/key entry for Twitch. When bGetStreamURL is false, the URL of
        /// every entry is blanked so that only the key is returned.
        /// </summary>
        public GARVIDEX_LIB_STREAM_ERROR GetTwitchStreamInfo(string strAccessToken, string strUserName, out List<STREAM_LIB_STREAM_INFO> listStreamInfo, bool bGetStreamURL)
        {
            GARVIDEX_LIB_STREAM_ERROR eResult = GetStreamInfo(PLATFORM_TWITCH, strAccessToken, out listStreamInfo);
            if (eResult == GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK && !bGetStreamURL)
            {
                for (int nIndex = 0; nIndex < listStreamInfo.Count; nIndex++)
                {
                    // Copies the entry, changes it and stores it back, because the List indexer
                    // returns a copy of the struct.
                    STREAM_LIB_STREAM_INFO stInfo = listStreamInfo[nIndex];
                    stInfo.strUrl = string.Empty;
                    listStreamInfo[nIndex] = stInfo;
                }
            }
            return eResult;
        }
        #endregion

        #region Mixer
        public GARVIDEX_LIB_STREAM_ERROR GetMixerStreamInfo(string strAccessToken, string strUserName, out List<STREAM_LIB_STREAM_INFO> listStreamInfo)
        {
            return GetStreamInfo(PLATFORM_MIXER, strAccessToken, out listStreamInfo);
        }
        #endregion

        #region Niconico
        /// <summary>
        /// Niconico needs a login first: the user name and password give the access token used for
        /// the stream lookup. If the login fails, the list stays null and bIsNewVersion stays
        /// false.
        /// </summary>
        public GARVIDEX_LIB_STREAM_ERROR GetNiconicoStreamInfo(string strUserName, string strPassword, out List<STREAM_LIB_STREAM_INFO> listStreamInfo, out bool bIsNewVersion)
        {
            listStreamInfo = null;
            bIsNewVersion = false;

            string strAccessToken = string.Empty;
            GARVIDEX_LIB_STREAM_ERROR eResult = (GARVIDEX_LIB_STREAM_ERROR)LibStreamAuth.Login(PLATFORM_NICONICO, strUserName, strPassword, ref strAccessToken);
            if (eResult != GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK)
            {
                CAVerDebug.Log("[StreamManager] Niconico login fail: {0}", eResult);
                return eResult;
            }

            eResult = GetStreamInfo(PLATFORM_NICONICO, strAccessToken, out listStreamInfo);
            // Index 0 is always present here, because GetStreamInfo adds exactly one entry
            // whenever it returns OK.
            if (eResult == GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK)
            {
                // the new version of niconico live publishes with a stream key, the old one with the URL only
                bIsNewVersion = !string.IsNullOrEmpty(listStreamInfo[0].strStreamKey);
            }
            return eResult;
        }
        #endregion

        #region KuaiShou
        /// <summary>
        /// Writes the KuaiShou account name into strUserName by reference.
        /// </summary>
        public GARVIDEX_LIB_STREAM_ERROR GetKuaiShouUserName(string strAccessToken, ref string strUserName)
        {
            return (GARVIDEX_LIB_STREAM_ERROR)LibStreamAuth.GetUserName(PLATFORM_KUAI_SHOU, strAccessToken, ref strUserName);
        }

        public GARVIDEX_LIB_STREAM_ERROR RefreshKuaiShouToken(ref string strRefreshToken, ref string strAccessToken)
        {
            return RefreshToken(PLATFORM_KUAI_SHOU, ControllayerConstance.KUAI_SHOU_CLIENT_ID, ref strRefreshToken, ref strAccessToken);
        }

        /// <summary>
        /// Creates a KuaiShou live with the title, an empty description and the file at
        /// strFilePath, then returns the URL and key through the ref arguments. The live ID is only
        /// logged, not returned.
        /// </summary>
        public GARVIDEX_LIB_STREAM_ERROR GetKuaiShouStreamKeyUrl(string strAccessToken, string strFilePath, string strTitle, ref string strUrl, ref string strKey)
        {
            string strLiveID = string.Empty;
            GARVIDEX_LIB_STREAM_ERROR eResult = (GARVIDEX_LIB_STREAM_ERROR)LibStreamAuth.CreateLive(PLATFORM_KUAI_SHOU, strAccessToken, strTitle, string.Empty, strFilePath, ref strLiveID, ref strUrl, ref strKey);
            CAVerDebug.Log("[StreamManager] KuaiShou CreateLive: {0}, LiveID = {1}", eResult, strLiveID);
            return eResult;
        }
        #endregion

        #region Soop
        public GARVIDEX_LIB_STREAM_ERROR RefreshSoopToken(ref string strRefreshToken, ref string strAccessToken)
        {
            return RefreshToken(PLATFORM_SOOP, ControllayerConstance.SOOP_CLIENT_ID, ref strRefreshToken, ref strAccessToken);
        }

        public GARVIDEX_LIB_STREAM_ERROR GetSoopStreamKeyUrl(string strAccessToken, ref string strUrl, ref string strKey)
        {
            return (GARVIDEX_LIB_STREAM_ERROR)LibStreamAuth.GetStreamKeyUrl(PLATFORM_SOOP, strAccessToken, ref strUrl, ref strKey);
        }
        #endregion

        #region Youtube
        /// <summary>
        /// Must run before RefreshYoutubeToken, which reads the client ID from the field this sets.
        /// </summary>
        public void InitYoutubeOauthData()
        {
            m_strYoutubeClientID = ControllayerConstance.YOUTUBE_CLIENT_ID;
        }

        /// <summary>
        /// strRefreshToken is taken by value, so a refresh token the library writes back reaches
        /// only the local copy. The new access token does reach the caller.
        /// </summary>
        public GARVIDEX_LIB_STREAM_ERROR RefreshYoutubeToken(string strRefreshToken, ref string strAccessToken)
        {
            return RefreshToken(PLATFORM_YOUTUBE, m_strYoutubeClientID, ref strRefreshToken, ref strAccessToken);
        }

        /// <summary>
        /// The three info objects go by reference, so the library fills them in place; the log line
        /// reads the broadcast ID from objBroadcastInfo afterwards.
        /// </summary>
        public GARVIDEX_LIB_STREAM_ERROR CreateYoutubeBroadcast(string strAccessToken, ref LibStreamAuth.YoutubeBroadcastInfo objBroadcastInfo, ref LibStreamAuth.YoutubeStreamInfo objStreamInfo, ref LibStreamAuth.YoutubeBroadcastVideoInfo objVideoInfo)
        {
            GARVIDEX_LIB_STREAM_ERROR eResult = (GARVIDEX_LIB_STREAM_ERROR)LibStreamAuth.CreateYoutubeBroadcast(strAccessToken, ref objBroadcastInfo, ref objStreamInfo, ref objVideoInfo);
            CAVerDebug.Log("[StreamManager] CreateYoutubeBroadcast: {0}, BroadcastID = {1}", eResult, objBroadcastInfo.strBroadcastID);
            return eResult;
        }
        #endregion

        #region Smashcast
        public GARVIDEX_LIB_STREAM_ERROR GetSmashcastStreamInfo(string strAccessToken, string strUserName, out List<STREAM_LIB_STREAM_INFO> listStreamInfo)
        {
            return GetStreamInfo(PLATFORM_SMASHCAST, strAccessToken, out listStreamInfo);
        }
        #endregion

        #region Facebook
        /// <summary>
        /// Refreshes using copies of both tokens, so the caller's values change only when the
        /// refresh returns OK. In that case it returns true; otherwise it returns false and leaves
        /// the old tokens as they were.
        /// </summary>
        public bool GetFacebookRefreshToken_Nexus(ref string strAccessToken, ref string strRefreshToken)
        {
            string strNewAccessToken = strAccessToken;
            string strNewRefreshToken = strRefreshToken;
            if (RefreshToken(PLATFORM_FACEBOOK, ControllayerConstance.FACEBOOK_CLIENT_ID, ref strNewRefreshToken, ref strNewAccessToken) != GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK)
            {
                return false;
            }
            strAccessToken = strNewAccessToken;
            strRefreshToken = strNewRefreshToken;
            return true;
        }

        /// <summary>
        /// Creates a Facebook live from the title and description in objFacebookParam, stores the
        /// new live ID in its strStreamId and returns the URL/key as a one-entry list. A null
        /// objFacebookParam is replaced by a new one, which the caller receives through ref. On
        /// failure the list stays null and strStreamId is not set.
        /// </summary>
        public GARVIDEX_LIB_STREAM_ERROR GetFacebookStreamInfo(string strAccessToken, string strUserName, ref FACEBOOK_PARAM objFacebookParam, out List<STREAM_LIB_STREAM_INFO> listStreamInfo)
        {
            listStreamInfo = null;
            if (objFacebookParam == null)
            {
                objFacebookParam = new FACEBOOK_PARAM();
            }

            string strLiveID = string.Empty;
            STREAM_LIB_STREAM_INFO stInfo = new STREAM_LIB_STREAM_INFO();
            stInfo.strUrl = string.Empty;
            stInfo.strStreamKey = string.Empty;
            // The struct's fields are passed by ref directly, so the library writes into stInfo
            // itself with no copy.
            GARVIDEX_LIB_STREAM_ERROR eResult = (GARVIDEX_LIB_STREAM_ERROR)LibStreamAuth.CreateLive(PLATFORM_FACEBOOK, strAccessToken, objFacebookParam.strTitle, objFacebookParam.strDescription, string.Empty, ref strLiveID, ref stInfo.strUrl, ref stInfo.strStreamKey);
            if (eResult != GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK)
            {
                CAVerDebug.Log("[StreamManager] Facebook CreateLive fail: {0}", eResult);
                return eResult;
            }

            objFacebookParam.strStreamId = strLiveID;
            listStreamInfo = new List<STREAM_LIB_STREAM_INFO>();
            listStreamInfo.Add(stInfo);
            return eResult;
        }
        #endregion

        #region Function
        /// <summary>
        /// Shared by every token refresh: it makes one library call and writes a log line naming
        /// the platform tag.
        /// </summary>
        private GARVIDEX_LIB_STREAM_ERROR RefreshToken(string strPlatform, string strClientID, ref string strRefreshToken, ref string strAccessToken)
        {
            GARVIDEX_LIB_STREAM_ERROR eResult = (GARVIDEX_LIB_STREAM_ERROR)LibStreamAuth.RefreshToken(strPlatform, strClientID, ref strRefreshToken, ref strAccessToken);
            CAVerDebug.Log("[StreamManager] RefreshToken {0}: {1}", strPlatform, eResult);
            return eResult;
        }

        /// <summary>
        /// Returns null on failure and a list with exactly one entry on success. Both fields start
        /// as empty strings so the library receives non-null ref arguments.
        /// </summary>
        private GARVIDEX_LIB_STREAM_ERROR GetStreamInfo(string strPlatform, string strAccessToken, out List<STREAM_LIB_STREAM_INFO> listStreamInfo)
        {
            listStreamInfo = null;

            STREAM_LIB_STREAM_INFO stInfo = new STREAM_LIB_STREAM_INFO();
            stInfo.strUrl = string.Empty;
            stInfo.strStreamKey = string.Empty;
            GARVIDEX_LIB_STREAM_ERROR eResult = (GARVIDEX_LIB_STREAM_ERROR)LibStreamAuth.GetStreamKeyUrl(strPlatform, strAccessToken, ref stInfo.strUrl, ref stInfo.strStreamKey);
            CAVerDebug.Log("[StreamManager] GetStreamKeyUrl {0}: {1}", strPlatform, eResult);
            if (eResult != GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK)
            {
                return eResult;
            }

            listStreamInfo = new List<STREAM_LIB_STREAM_INFO>();
            listStreamInfo.Add(stInfo);
            return eResult;
        }
        #endregion
    }
}
