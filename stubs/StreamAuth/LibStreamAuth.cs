// Stand-in for the streaming platforms' sign-in library (LibStreamAuth over the Twitch, YouTube, Facebook, KuaiShou,
// SOOP, Niconico, Mixer and Smashcast sign-in services, not reachable here). The accounts it knows are read from a
// settings file (CONTROLLAYER_STREAMAUTH_ACCOUNTS, else StreamAuthAccounts.txt next to the assembly), one line each:
// Platform | RefreshToken or UserName | Password (empty for a refresh token) | AccountName. A listed refresh token
// (or user/password) signs its account in and gets a new access token kept in memory; an empty or unknown token,
// user or password answers the access-token error. An account's stream key is made from the account, its ingest is
// on this machine. TwitchPing times a TCP connect to the ingest server.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace Controllayer.StreamPlug
{
    /// <summary>
    /// Every account lookup goes through a static token table guarded by one lock. RefreshToken or
    /// Login must be called first; GetUserName, GetStreamKeyUrl and CreateLive then find the
    /// account only by that exact token and the same platform string. A token from "twitch"
    /// therefore gives the access-token error when used for "youtube". Each sign-in adds a new
    /// random token, and nothing is ever removed. The stream key is a SHA-1 of the platform and the
    /// credentials, so it repeats for the same credentials while the tokens differ. CreateLive
    /// numbers lives with one counter for the whole process, so the first live on "twitch" gets the
    /// ID twitch-1.
    /// </summary>
    public class LibStreamAuth
    {
        public struct YoutubeCategoryInfo
        {
        }

        public struct YoutubeBroadcastInfo
        {
            public string strBroadcastID;
            public string strTitle;
            public string strDescription;

            public void InitYoutubeBroadcastInfo()
            {
                strBroadcastID = string.Empty;
                strTitle = string.Empty;
                strDescription = string.Empty;
            }
        }

        public struct YoutubeBroadcastVideoInfo
        {
            public void InitYoutubeBroadcastVideoInfo()
            {
            }
        }

        public struct YoutubeStreamInfo
        {
            public string strIngestionAddress;
            public string strStreamName;

            public void InitYoutubeStreamInfo()
            {
                strIngestionAddress = string.Empty;
                strStreamName = string.Empty;
            }
        }

        private class Account
        {
            public string strPlatform;
            public string strUserName;
            public string strStreamKey;
        }

        private const string ENV_ACCOUNT_FILE = "CONTROLLAYER_STREAMAUTH_ACCOUNTS";
        private const string DEFAULT_ACCOUNT_FILE = "StreamAuthAccounts.txt";

        private static readonly object m_objLock = new object();
        private static readonly Dictionary<string, Account> m_dicAccessToken = new Dictionary<string, Account>();
        private static int m_nLiveCount = 0;

        // nothing is fetched from the services, so no proxy is needed
        public static void SetProxy(string strProxy)
        {
        }

        public static int RefreshToken(string strPlatform, string strClientID, ref string strRefreshToken, ref string strAccessToken)
        {
            if (string.IsNullOrEmpty(strClientID))
            {
                return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_INVAILD;
            }
            string strUserName = FindListedAccount(strPlatform, strRefreshToken, string.Empty);
            if (strUserName == null)
            {
                return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_ACCESS_TOKEN_ERROR;
            }
            strAccessToken = SignIn(strPlatform, strRefreshToken, strUserName);
            return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK;
        }

        public static int Login(string strPlatform, string strUserName, string strPassword, ref string strAccessToken)
        {
            string strAccountName = string.IsNullOrEmpty(strPassword) ? null : FindListedAccount(strPlatform, strUserName, strPassword);
            if (strAccountName == null)
            {
                return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_ACCESS_TOKEN_ERROR;
            }
            strAccessToken = SignIn(strPlatform, strUserName + "\n" + strPassword, strAccountName);
            return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK;
        }

        public static int GetUserName(string strPlatform, string strAccessToken, ref string strUserName)
        {
            Account objAccount = FindAccount(strPlatform, strAccessToken);
            if (objAccount == null)
            {
                return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_ACCESS_TOKEN_ERROR;
            }
            strUserName = objAccount.strUserName;
            return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK;
        }

        public static int GetStreamKeyUrl(string strPlatform, string strAccessToken, ref string strUrl, ref string strStreamKey)
        {
            Account objAccount = FindAccount(strPlatform, strAccessToken);
            if (objAccount == null)
            {
                return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_ACCESS_TOKEN_ERROR;
            }
            strUrl = "rtmp://localhost/" + strPlatform;
            strStreamKey = objAccount.strStreamKey;
            return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK;
        }

        public static int CreateLive(string strPlatform, string strAccessToken, string strTitle, string strDescription, string strCoverFile, ref string strLiveID, ref string strUrl, ref string strStreamKey)
        {
            Account objAccount = FindAccount(strPlatform, strAccessToken);
            if (objAccount == null)
            {
                return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_ACCESS_TOKEN_ERROR;
            }
            lock (m_objLock)
            {
                m_nLiveCount++;
                strLiveID = string.Format("{0}-{1}", strPlatform, m_nLiveCount);
            }
            strUrl = "rtmp://localhost/" + strPlatform;
            strStreamKey = objAccount.strUserName + "-" + Hash(objAccount.strStreamKey, strLiveID).Substring(0, 16);
            return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK;
        }

        public static int CreateYoutubeBroadcast(string strAccessToken, ref YoutubeBroadcastInfo objBroadcastInfo, ref YoutubeStreamInfo objStreamInfo, ref YoutubeBroadcastVideoInfo objVideoInfo)
        {
            string strLiveID = string.Empty, strUrl = string.Empty, strStreamKey = string.Empty;
            int nResult = CreateLive("youtube", strAccessToken, objBroadcastInfo.strTitle, objBroadcastInfo.strDescription, string.Empty, ref strLiveID, ref strUrl, ref strStreamKey);
            if (nResult != (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK)
            {
                return nResult;
            }
            objBroadcastInfo.strBroadcastID = strLiveID;
            objStreamInfo.strIngestionAddress = strUrl;
            objStreamInfo.strStreamName = strStreamKey;
            return nResult;
        }

        public static int TwitchPing(string strIP, string strPort, ref uint nResponse)
        {
            int nPort;
            if (string.IsNullOrEmpty(strIP) || !int.TryParse(strPort, out nPort))
            {
                return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_INVAILD;
            }
            try
            {
                using (TcpClient objClient = new TcpClient())
                {
                    Stopwatch objWatch = Stopwatch.StartNew();
                    if (objClient.ConnectAsync(strIP, nPort).Wait(3000) && objClient.Connected)
                    {
                        nResponse = (uint)objWatch.ElapsedMilliseconds;
                        return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_SUCCESS;
                    }
                }
            }
            catch (Exception)
            {
            }
            return (int)GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_UNKNOWN;
        }

        // the account name of a line of the settings file, null when no line has the platform, token (or user) and password
        private static string FindListedAccount(string strPlatform, string strAccount, string strPassword)
        {
            string strPath = Environment.GetEnvironmentVariable(ENV_ACCOUNT_FILE);
            if (string.IsNullOrEmpty(strPath))
            {
                strPath = Path.Combine(Path.GetDirectoryName(typeof(LibStreamAuth).Assembly.Location), DEFAULT_ACCOUNT_FILE);
            }
            if (string.IsNullOrEmpty(strAccount) || !File.Exists(strPath))
            {
                return null;
            }
            foreach (string strLine in File.ReadAllLines(strPath))
            {
                string[] arrField = strLine.Split('|').Select(s => s.Trim()).ToArray();
                if (!strLine.TrimStart().StartsWith("#") && arrField.Length == 4
                    && arrField[0] == strPlatform && arrField[1] == strAccount && arrField[2] == strPassword)
                {
                    return arrField[3];
                }
            }
            return null;
        }

        private static string SignIn(string strPlatform, string strAccount, string strUserName)
        {
            Account objAccount = new Account();
            objAccount.strPlatform = strPlatform;
            objAccount.strUserName = strUserName;
            objAccount.strStreamKey = strUserName + "-" + Hash(strPlatform, strAccount).Substring(8, 16);
            string strAccessToken = strPlatform + "." + Guid.NewGuid().ToString("N");
            lock (m_objLock)
            {
                m_dicAccessToken[strAccessToken] = objAccount;
            }
            return strAccessToken;
        }

        private static Account FindAccount(string strPlatform, string strAccessToken)
        {
            Account objAccount = null;
            if (string.IsNullOrEmpty(strAccessToken))
            {
                return null;
            }
            lock (m_objLock)
            {
                if (!m_dicAccessToken.TryGetValue(strAccessToken, out objAccount) || objAccount.strPlatform != strPlatform)
                {
                    return null;
                }
            }
            return objAccount;
        }

        private static string Hash(string strPlatform, string strAccount)
        {
            using (SHA1 objSha = SHA1.Create())
            {
                byte[] arrayHash = objSha.ComputeHash(Encoding.UTF8.GetBytes(strPlatform + "|" + strAccount));
                return BitConverter.ToString(arrayHash).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
