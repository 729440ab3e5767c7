// Stand-in for the maker's RECentral service login (the AVerLogin coclass, not available here): the service
// listens on this machine (127.0.0.1, a port the OS picks, from the first Login on); Login answers that port with
// the session's UnID, and the callback library (stubs/native/IAverCallback.c) connecting there is taken by the
// session that logged in last. SendPlug and SendClick write one tab-separated line per message to every connected
// session that has finished creating its communication.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace GraphServer
{
    public class AVerLogin : RECentralServiceLib.AVerLogin
    {
        private static readonly object m_objLock = new object();
        private static readonly List<AVerLogin> m_listLogin = new List<AVerLogin>();
        private static bool m_bIsUvcPooling = true;
        private static TcpListener m_objListener = null;
        private static int m_nPort = 0;

        private TcpClient m_objClient = null;
        private string m_strUnID = string.Empty;
        private bool m_bIsCommunicationCreated = false;

        #region IAVerLogin

        public void Login(ref string strID, ref string strKey, out string strUnID, out int nPort)
        {
            lock (m_objLock)
            {
                if (m_objListener == null)
                {
                    m_objListener = new TcpListener(IPAddress.Loopback, 0);
                    m_objListener.Start();
                    m_nPort = ((IPEndPoint)m_objListener.LocalEndpoint).Port;
                    m_objListener.BeginAcceptTcpClient(OnAccept, null);
                }
                if (!m_listLogin.Contains(this))
                {
                    m_strUnID = Guid.NewGuid().ToString("B").ToUpper();
                    m_listLogin.Add(this);
                }

                strUnID = m_strUnID;
                nPort = m_nPort;
            }
        }

        public void FinishCreatingCommunication(ref string strUnID, ref int nPort)
        {
            lock (m_objLock)
            {
                m_bIsCommunicationCreated = m_listLogin.Contains(this);
                strUnID = m_strUnID;
                nPort = m_nPort;
            }
        }

        public void EnableUvcPooling(int bEnable)
        {
            lock (m_objLock)
            {
                m_bIsUvcPooling = bEnable != 0;
            }
        }

        #endregion

        #region Service side

        public static int ConnectionCount
        {
            get
            {
                lock (m_objLock)
                {
                    int nCount = 0;
                    foreach (AVerLogin objLogin in m_listLogin)
                    {
                        if (objLogin.m_bIsCommunicationCreated && objLogin.m_objClient != null)
                        {
                            nCount++;
                        }
                    }
                    return nCount;
                }
            }
        }

        public static int SendPlug(string strPnpID, bool bIsPlug, string strReserved = "")
        {
            return Send("PLUG", strPnpID, bIsPlug ? "1" : "0", strReserved);
        }

        public static int SendClick(string strPnpID, string strReserved = "")
        {
            return Send("CLICK", strPnpID, strReserved);
        }

        private static int Send(string strType, params string[] arrField)
        {
            int nSent = 0;
            lock (m_objLock)
            {
                foreach (AVerLogin objLogin in m_listLogin)
                {
                    if (!objLogin.m_bIsCommunicationCreated || objLogin.m_objClient == null)
                    {
                        continue;
                    }

                    try
                    {
                        string strLine = strType + "\t" + objLogin.m_strUnID + "\t" + string.Join("\t", arrField) + "\n";
                        byte[] arrLine = Encoding.UTF8.GetBytes(strLine);
                        objLogin.m_objClient.GetStream().Write(arrLine, 0, arrLine.Length);
                        nSent++;
                    }
                    catch (Exception)
                    {
                        objLogin.m_objClient.Close();
                        objLogin.m_objClient = null;
                    }
                }
            }
            return nSent;
        }

        private static void OnAccept(IAsyncResult objResult)
        {
            lock (m_objLock)
            {
                try
                {
                    TcpClient objClient = m_objListener.EndAcceptTcpClient(objResult);
                    AVerLogin objLogin = m_listLogin[m_listLogin.Count - 1];
                    if (objLogin.m_objClient != null)
                    {
                        objLogin.m_objClient.Close();
                    }
                    objLogin.m_objClient = objClient;
                    m_objListener.BeginAcceptTcpClient(OnAccept, null);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion
    }
}
