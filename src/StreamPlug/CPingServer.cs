/*
 * Measures round-trip times to a list of stream servers in parallel and tracks which one answered
 * fastest. Initialize copies the server list and gives each server a result slot set to
 * uint.MaxValue, meaning no reply yet. StartPingServer then starts one looping task per server;
 * each task calls PingServerHandler until StopPingServer cancels the shared token. Every
 * successful ping goes through SetPingResult, which stores the time and lowers the running
 * minimum. Uninitialize stops the tasks and drops all three lists, so Initialize must run again
 * before the next start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Controllayer.StreamPlug
{
    public class CPingServer
    {
        private List<STREAM_LIB_STREAM_INFO> m_listServerInfos;
        /// <summary>
        /// Selects the ping method in PingServerHandler; any service without a case in its switch
        /// never records a result.
        /// </summary>
        public STREAM_SERVICE eService;

        private CancellationTokenSource tokenCancel;
        private List<Task> m_listPingTasks;
        /// <summary>
        /// Latest round-trip time per server, in the same order as m_listServerInfos; uint.MaxValue
        /// marks a server that has not answered yet.
        /// </summary>
        private List<uint> m_listPingResults;

        /// <summary>
        /// Index and time of the lowest reply seen so far. Neither Initialize nor Uninitialize
        /// resets them, so the minimum carries over to later runs.
        /// </summary>
        private int m_nFastestIndex = -1;
        private uint unFastResponse = uint.MaxValue;

        public int ServerCount
        {
            get
            {
                if (m_listServerInfos == null)
                {
                    return 0;
                }
                return m_listServerInfos.Count;
            }
        }

        public bool IsAllTaskSuccess
        {
            get
            {
                if (m_listPingResults == null || m_listPingResults.Count == 0)
                {
                    return false;
                }

                List<uint> listTemp = new List<uint>(m_listPingResults);
                // True only when every server has answered at least once. For example, results
                // {40, MaxValue} give false.
                return !listTemp.Any(result => result == uint.MaxValue);
            }
        }

        public int FastestIndex
        {
            get { return m_nFastestIndex; }
        }

        ~CPingServer()
        {
            Uninitialize();
        }

        /// <summary>
        /// A null list returns early and leaves any earlier state in place.
        /// </summary>
        public void Initialize(List<STREAM_LIB_STREAM_INFO> listInfos)
        {
            if (listInfos == null)
            {
                return;
            }
            m_listServerInfos = new List<STREAM_LIB_STREAM_INFO>(listInfos);
            m_listPingTasks = new List<Task>(listInfos.Count);
            m_listPingResults = new List<uint>(listInfos.Count);
            m_listPingResults.AddRange(Enumerable.Repeat(uint.MaxValue, listInfos.Count).ToList());
        }

        public void Uninitialize()
        {
            StopPingServer();
            if (m_listServerInfos != null)
            {
                m_listServerInfos.Clear();
                m_listServerInfos = null;
            }

            if (m_listPingTasks != null)
            {
                m_listPingTasks.Clear();
                m_listPingTasks = null;
            }

            if (m_listPingResults != null)
            {
                m_listPingResults.Clear();
                m_listPingResults = null;
            }
        }

        public void StartPingServer()
        {
            if (m_listServerInfos == null)
            {
                return;
            }

            try
            {
                InfoTracker.CAVerDebug.Log("[StartPing]+");
                // A live, uncancelled source means pinging is already running, so a second start
                // does nothing. A source that was cancelled is replaced, which leaves the old
                // tasks stopped.
                if (tokenCancel != null)
                {
                    if (!tokenCancel.IsCancellationRequested)
                    {
                        return;
                    }
                    else
                    {
                        tokenCancel = null;
                    }
                }
                if (tokenCancel == null)
                {
                    tokenCancel = new CancellationTokenSource();
                }

                for (int i = 0; i < m_listServerInfos.Count; i++)
                {
                    int nTaskIdx = i;
                    CancellationToken token = tokenCancel.Token;
                    Task<bool> taskCheck = Task<bool>.Factory.StartNew(() =>
                    {
                        // Loops until cancelled. A failed ping waits 200 ms on the token's wait
                        // handle, which returns early on cancel. A successful ping repeats at
                        // once. ThrowIfCancellationRequested ends the task as canceled.
                        while (true)
                        {
                            bool bResult = PingServerHandler(nTaskIdx);
                            token.ThrowIfCancellationRequested();
                            if (!bResult)
                            {
                                token.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(200));
                            }
                        }
                    }, tokenCancel.Token);

                    // Reuses task slots filled by an earlier start and appends new ones only past
                    // the current count.
                    if (i < m_listPingTasks.Count)
                    {
                        m_listPingTasks[i] = taskCheck;
                    }
                    else
                    {
                        m_listPingTasks.Add(taskCheck);
                    }
                }

                InfoTracker.CAVerDebug.Log("[StartPing]-");
            }
            catch(Exception ex)
            {
                InfoTracker.CAVerDebug.Log("[StartPing] Exception: {0}", ex);
            }
        }

        public bool PingServerHandler(int nTaskIdx)
        {
            if (m_listServerInfos == null || nTaskIdx >= m_listServerInfos.Count)
            {
                return false;
            }

            STREAM_LIB_STREAM_INFO stStreamInfo = m_listServerInfos[nTaskIdx];
            if (string.IsNullOrEmpty(stStreamInfo.strUrl))
            {
                return false;
            }

            // Stays 0 unless a service branch sets it. Only a branch that reports success leads to
            // a stored result.
            uint nResponse = 0;
            GARVIDEX_LIB_STREAM_ERROR eStreamError = GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_INVAILD;
            switch (eService)
            {
                case STREAM_SERVICE.SERVICE_TWITCH:
                    {
                        string[] arrayUrl = stStreamInfo.strUrl.Substring(7).Split('/');
                        eStreamError = (GARVIDEX_LIB_STREAM_ERROR)LibStreamAuth.TwitchPing(GetHostbyName(arrayUrl[0]), "1935", ref nResponse);
                    }
                    break;
                case STREAM_SERVICE.SERVICE_MIXER:
                    // Pings the URL string unchanged. A round trip of 0 ms counts as failure
                    // because success requires a value above zero.
                    nResponse = PingServer(stStreamInfo.strUrl);
                    if (nResponse > 0)
                    {
                        eStreamError = GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_SUCCESS;
                    }
                    break;
                case STREAM_SERVICE.SERVICE_SMASHCAST:
                    string strDomain = stStreamInfo.strUrl.Replace("rtmp://", "");
                    strDomain = strDomain.Replace("/push", "");
                    string strIP = GetHostbyName(strDomain);
                    nResponse = PingServer(strIP);
                    if (nResponse > 0)
                    {
                        eStreamError = GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_SUCCESS;
                    }
                    break;
            }

            if (eStreamError == GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_SUCCESS)
            {
                SetPingResult(nTaskIdx, nResponse);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first IPv4 address the DNS lookup gives. If there is none, or the lookup
        /// throws, it returns an empty string.
        /// </summary>
        public string GetHostbyName(string strHostName)
        {
            System.Net.IPHostEntry addr;
            string strIP;
            try
            {
                addr = System.Net.Dns.GetHostEntry(strHostName);
                foreach (System.Net.IPAddress ip in addr.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        strIP = ip.ToString();
                        return strIP;
                    }
                }
            }
            catch (Exception)
            {

            }
            return string.Empty;
        }

        /// <summary>
        /// Sends one ICMP echo with a 3000 ms timeout. It returns the round trip in milliseconds,
        /// or 0 when the reply is not Success or an exception is thrown.
        /// </summary>
        public uint PingServer(string strUrlHost)
        {
            uint nResponse = 0;
            try
            {
                string strHost;
                strHost = string.Format("{0}", strUrlHost);
                string data = strHost;
                using (System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping())
                {
                    var reply = p.Send(data, 3000);
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        return (uint)reply.RoundtripTime;
                    }
                }
            }
            catch
            {

            }
            return nResponse;
        }

        /// <summary>
        /// Stores the time and updates the minimum only when strictly lower. Example: the minimum
        /// is 80 at index 0 and index 2 reports 45, so the fastest becomes 2. A later equal 45
        /// keeps index 2. Any exception, such as a missing list after Uninitialize, is swallowed.
        /// </summary>
        private void SetPingResult(int nIdx, uint nResult)
        {
            try
            {
                m_listPingResults[nIdx] = nResult;
                if (unFastResponse > nResult)
                {
                    unFastResponse = nResult;
                    m_nFastestIndex = nIdx;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Cancels only once and keeps the source, so StartPingServer sees it as cancelled and
        /// creates a new one.
        /// </summary>
        public void StopPingServer()
        {
            if (tokenCancel != null && !tokenCancel.IsCancellationRequested)
            {
                tokenCancel.Cancel();
            }
        }

        /// <summary>
        /// Returns a default-constructed struct when there is no list or the index is past the end.
        /// </summary>
        public STREAM_LIB_STREAM_INFO GetStreamInfo(int nIdx)
        {
            if (m_listServerInfos == null || nIdx >= m_listServerInfos.Count)
            {
                return new STREAM_LIB_STREAM_INFO();
            }
            return m_listServerInfos[nIdx];
        }

        /// <summary>
        /// Returns uint.MaxValue, the same no-reply marker the slots start with, when there is no
        /// list or the index is past the end.
        /// </summary>
        public uint GetPingResult(int nIdx)
        {
            if (m_listPingResults == null || nIdx >= m_listPingResults.Count)
            {
                return uint.MaxValue;
            }
            return m_listPingResults[nIdx];
        }
    }
}
