/*
 * Tests the OAUTH_STREAM_KEY command against an account file written for each test instance. The
 * constructor writes the file to the temp folder and points CONTROLLAYER_STREAMAUTH_ACCOUNTS at
 * it; Dispose restores the earlier value and deletes the file. Each test goes through
 * GetStreamKey, which passes the parameter to GetCommand as a by-ref object and casts the answer
 * back. The tests cover token refresh, refusal of unlisted or missing credentials, and each
 * service's handling of user names, passwords and YouTube broadcasts.
 */
using System;
using System.IO;
using Controllayer.StreamPlug;
using Xunit;

namespace Controllayer.Tests
{
    // The accounts the stand-in sign-in library knows come from the file CONTROLLAYER_STREAMAUTH_ACCOUNTS names.
    [Collection("Controllayer")]
    public class StreamKeyTests : IDisposable
    {
        private const string ENV_ACCOUNT_FILE = "CONTROLLAYER_STREAMAUTH_ACCOUNTS";
        private readonly ControllayerFixture m_objFixture;
        /// <summary>
        /// A GUID in the name keeps each instance's file separate.
        /// </summary>
        private readonly string m_strAccountFile = Path.Combine(Path.GetTempPath(), "streamauth-" + Guid.NewGuid().ToString("N") + ".txt");
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the value from before
        /// the constructor overwrites the variable.
        /// </summary>
        private readonly string m_strPreviousAccountFile = Environment.GetEnvironmentVariable(ENV_ACCOUNT_FILE);

        public StreamKeyTests(ControllayerFixture objFixture)
        {
            m_objFixture = objFixture;
            // After the header, each line gives the platform, refresh token or user name, password
            // and account name; the tokens r3 and r9 are not listed.
            File.WriteAllLines(m_strAccountFile, new[]
            {
                "# Platform | RefreshToken or UserName | Password | AccountName",
                "twitch | r1 | | bob",
                "twitch | r2 | | bob",
                "soop | r4 | | alice",
                "youtube | y1 | | carol",
                "niconico | dave@localhost | secret | dave",
            });
            Environment.SetEnvironmentVariable(ENV_ACCOUNT_FILE, m_strAccountFile);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(ENV_ACCOUNT_FILE, m_strPreviousAccountFile);
            File.Delete(m_strAccountFile);
        }

        private bool GetStreamKey(STREAM_OAUTH_PARAM objParam, out STREAM_OAUTH_PARAM objResult)
        {
            object objOAuth = objParam;
            bool bResult = m_objFixture.Ctrl.GetCommand(CTRL_CMD.OAUTH_STREAM_KEY, ref objOAuth);
            // as leaves objResult null if the command put something other than a
            // STREAM_OAUTH_PARAM into the object.
            objResult = objOAuth as STREAM_OAUTH_PARAM;
            return bResult;
        }

        [Fact]
        public void TwitchSignInRefreshesTheTokenAndHandsOnTheStreamKeyOfTheNewToken()
        {
            STREAM_OAUTH_PARAM objResult;
            // r1 is listed, so the refresh succeeds and hands back a new access token while
            // keeping the given refresh token and user name.
            Assert.True(GetStreamKey(new STREAM_OAUTH_PARAM { eServiceName = STREAM_SERVICE.SERVICE_TWITCH, strRefreshToken = "r1", strUserName = "bob" }, out objResult));

            Assert.Equal(GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_OK, objResult.eReturnValue);
            Assert.Equal(STREAM_SERVICE.SERVICE_TWITCH, objResult.eServiceName);
            Assert.Equal("r1", objResult.strRefreshToken);
            Assert.Equal("bob", objResult.strUserName);
            Assert.False(string.IsNullOrEmpty(objResult.strAccessToken));

            // the key handed on is the one of the refreshed access token that is handed back
            string strUrl = string.Empty, strKey = string.Empty;
            // LibStreamAuth is asked directly with the returned access token; 0 is the success
            // answer the test expects, and the one URL and key handed back by the command must
            // match it.
            Assert.Equal(0, LibStreamAuth.GetStreamKeyUrl("twitch", objResult.strAccessToken, ref strUrl, ref strKey));
            Assert.Single(objResult.listUstreamInfo);
            Assert.Equal(strUrl, objResult.listUstreamInfo[0].strUrl);
            Assert.Equal(strKey, objResult.listUstreamInfo[0].strStreamKey);
        }

        [Fact]
        public void TwitchWithoutStreamUrlKeepsOnlyTheKey()
        {
            STREAM_OAUTH_PARAM objResult;
            // With bGetStreamURL false the stream key is still fetched, but the URL stays empty.
            Assert.True(GetStreamKey(new STREAM_OAUTH_PARAM { eServiceName = STREAM_SERVICE.SERVICE_TWITCH, strRefreshToken = "r2", strUserName = "bob", bGetStreamURL = false }, out objResult));

            Assert.Equal(string.Empty, objResult.listUstreamInfo[0].strUrl);
            Assert.False(string.IsNullOrEmpty(objResult.listUstreamInfo[0].strStreamKey));
        }

        [Fact]
        public void UnknownAccessTokenAnswersTheAccessTokenError()
        {
            STREAM_OAUTH_PARAM objResult;
            // Only an access token is given, for a service that has no line in the file; the call
            // fails, the token comes back as it was and no stream list is made.
            Assert.False(GetStreamKey(new STREAM_OAUTH_PARAM { eServiceName = STREAM_SERVICE.SERVICE_MIXER, strAccessToken = "unknown" }, out objResult));

            Assert.Equal(GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_ACCESS_TOKEN_ERROR, objResult.eReturnValue);
            Assert.Equal("unknown", objResult.strAccessToken);
            Assert.Null(objResult.listUstreamInfo);
        }

        [Fact]
        public void NoAccessTokenAndNoUserNameIsRefusedUntouched()
        {
            // A refresh token with no access token and no user name.
            STREAM_OAUTH_PARAM objParam = new STREAM_OAUTH_PARAM { eServiceName = STREAM_SERVICE.SERVICE_TWITCH, strRefreshToken = "r3" };
            STREAM_OAUTH_PARAM objResult;
            Assert.False(GetStreamKey(objParam, out objResult));

            // The command hands back the very object passed in, with its access token still empty.
            Assert.Same(objParam, objResult);
            Assert.Equal(string.Empty, objResult.strAccessToken);
        }

        [Fact]
        public void SoopUserNameIsTakenFromTheStreamKey()
        {
            STREAM_OAUTH_PARAM objResult;
            // The user name given here is replaced by the stream key up to its last '-', which for
            // r4 is the account name listed in the file.
            Assert.True(GetStreamKey(new STREAM_OAUTH_PARAM { eServiceName = STREAM_SERVICE.SERVICE_SOOP, strRefreshToken = "r4", strUserName = "bob" }, out objResult));

            string strKey = objResult.listUstreamInfo[0].strStreamKey;
            Assert.Equal(strKey.Substring(0, strKey.LastIndexOf('-')), objResult.strUserName);
            Assert.Equal("alice", objResult.strUserName);
        }

        [Fact]
        public void UnlistedRefreshTokenAnswersTheAccessTokenError()
        {
            STREAM_OAUTH_PARAM objResult;
            // r9 has no line in the file, so no access token is set.
            Assert.False(GetStreamKey(new STREAM_OAUTH_PARAM { eServiceName = STREAM_SERVICE.SERVICE_TWITCH, strRefreshToken = "r9", strUserName = "bob" }, out objResult));

            Assert.Equal(GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_ACCESS_TOKEN_ERROR, objResult.eReturnValue);
            Assert.Equal(string.Empty, objResult.strAccessToken);
        }

        [Fact]
        public void NiconicoSignsInOnlyWithTheListedPassword()
        {
            STREAM_OAUTH_PARAM objResult;
            // For this service the user name and password are checked against the file, and the
            // stream key starts with the listed account name and '-'; the wrong password below is
            // refused.
            Assert.True(GetStreamKey(new STREAM_OAUTH_PARAM { eServiceName = STREAM_SERVICE.SERVICE_NICONICO, strUserName = "dave@localhost", strUserPassword = "secret" }, out objResult));
            Assert.StartsWith("dave-", objResult.listUstreamInfo[0].strStreamKey);

            Assert.False(GetStreamKey(new STREAM_OAUTH_PARAM { eServiceName = STREAM_SERVICE.SERVICE_NICONICO, strUserName = "dave@localhost", strUserPassword = "wrong" }, out objResult));
            Assert.Equal(GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_ACCESS_TOKEN_ERROR, objResult.eReturnValue);
        }

        [Fact]
        public void YoutubeSignsInWithTheGivenTokenAndCreatesTheBroadcast()
        {
            STREAM_OAUTH_PARAM objResult;
            YOUTUBE_PARAM objYoutube = new YOUTUBE_PARAM();
            // The token y1 goes in as strAccessToken; the command fills the YOUTUBE_PARAM passed
            // in, moving y1 to strRefreshToken and adding a new access token, a broadcast ID and a
            // stream name.
            Assert.True(GetStreamKey(new STREAM_OAUTH_PARAM { eServiceName = STREAM_SERVICE.SERVICE_YOUTUBE, strAccessToken = "y1", objYoutubeParam = objYoutube }, out objResult));

            Assert.Same(objYoutube, objResult.objYoutubeParam);
            Assert.Equal("y1", objYoutube.strRefreshToken);
            Assert.False(string.IsNullOrEmpty(objYoutube.strAccessToken));
            Assert.False(string.IsNullOrEmpty(objYoutube.objBroadcastInfo.strBroadcastID));
            Assert.False(string.IsNullOrEmpty(objYoutube.objStreamInfo.strStreamName));
        }
    }
}
