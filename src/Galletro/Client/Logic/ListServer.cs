/*
 * Asks a list server which member server to use and reports the answer through callbacks.
 * ListServerSocket wraps one text connection: once connected it sends the request string, handles
 * a single "svrlist" or "version_error" reply, then disconnects. Results are pushed through
 * EventAsyncHelper so the completion delegate runs there rather than inside the socket callbacks.
 * ListServer keeps one live socket per request id, retries failed connects up to a per-request
 * limit, and drops replies from sockets that were replaced or cancelled. Complected must be set
 * before Request, which refuses to start without a listener.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;
using Galletro.Client.Core;
using Galletro.Client.Core.Net;
using Galletro.Client.Core.Procedure;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Logic
{
    /**
	 * 列表服务器网络类
	 */
    public class ListServerSocket : TextSock
    {
        public int MaxRetries;//最大重试次数
        public int Retries;//当前已重试次数
        /// <summary>
        /// Set by ListServer.Request; OnListCompleted reads it to find the dictionary entry this
        /// socket belongs to.
        /// </summary>
        public int ReqId; // 当前正在处理的请求Id, 主要用于标记同一类服务器同一时间只处理一个请求

        /// <summary>
        /// The base class receives static handlers; each recovers the instance by casting the
        /// TextSock it gets, so a socket that is not a ListServerSocket produces no callback.
        /// </summary>
        public ListServerSocket(string strRequest, FnCompleted callback) :
            base(new TextSock.OnConnected(OnTextSockConnected), new TextSock.OnConnectFailed(OnTextSockConnectFailed), new TextSock.OnRecieveData(OnTextSockRecieveData))
        {
            m_strRequest = strRequest;
            m_callbackCompleted = callback;
        }

        static void OnTextSockRecieveData(TextSock textSock, ref VarList args)
        {
            int nCount = args.GetCount();
            // An empty reply is treated as a data error and the connection is dropped before
            // anything is parsed.
            if (nCount <= 0)
            {
                OnSocketFailed(textSock as ListServerSocket, EmListServerResult.EM_RESULT_DATA_ERROR);
                if (textSock != null) textSock.Disconnect(); // 断一次线
                return;
            }
            string strCmd = args.GetString(0, string.Empty);

            // A svrlist reply carries name, address, port and load at indexes 1 to 4; missing
            // fields fall back to an empty string or 0, and an empty server name turns the reply
            // into a data error while still passing the other fields on.
            if (strCmd.Equals("svrlist"))
            {
                string strServerName = args.GetString(1, string.Empty);
                string strMemberAddr = args.GetString(2, string.Empty);
                int nMemberPort = args.GetInt32(3, 0);
                int iLoad = args.GetInt32(4, 0);

                ListServerSocket sock = textSock as ListServerSocket;
                if (sock != null)
                {
                    if (string.IsNullOrEmpty(strServerName))
                    {
                        EventAsyncHelper.Push(() =>
                        {
                            if (sock.m_callbackCompleted != null) sock.m_callbackCompleted(EmListServerResult.EM_RESULT_DATA_ERROR,
                                sock, strServerName, strMemberAddr, nMemberPort, iLoad);
                        });
                    }
                    else
                    {
                        EventAsyncHelper.Push(() =>
                        {
                            if (sock.m_callbackCompleted != null) sock.m_callbackCompleted(EmListServerResult.EM_RESULT_SUCCESS,
                                sock, strServerName, strMemberAddr, nMemberPort, iLoad);
                        });
                    }
                }
            }
            else if(strCmd.Equals("version_error"))
            {
                // Any other command gets no callback and only falls through to the disconnect
                // below.
                OnSocketFailed(textSock as ListServerSocket, EmListServerResult.EM_RESULT_VERSION_ERROR);
            }

            // One request, one reply: the socket is closed after every received message, whatever
            // its command.
            if (textSock != null) textSock.Disconnect(); // 断一次线
        }

        static void OnTextSockConnected(TextSock textSock)
        {
            ListServerSocket sock = textSock as ListServerSocket;
            if (sock != null)
            {
                // 切换线程
                EventAsyncHelper.Push(() =>
                {
                    // Sending runs inside the pushed event rather than in the connect callback
                    // itself; a failed send reports EM_RESULT_SEND_ERROR and closes the socket.
                    if (!sock.Send(sock.m_strRequest))
                    {
                        if (sock.m_callbackCompleted != null) OnSocketFailed(sock, EmListServerResult.EM_RESULT_SEND_ERROR);
                        sock.Disconnect();
                    }
                });
            }
            else
            {
                textSock.Disconnect();
            }
        }

        static void OnTextSockConnectFailed(TextSock textSock)
        {
            ListServerSocket sock = textSock as ListServerSocket;
            if (sock != null)
            {
                // The failure reaches ListServer.OnListCompleted, which may reconnect this same
                // socket instead of reporting it.
                OnSocketFailed(sock, EmListServerResult.EM_RESULT_CONNECT_FAILED);
            }
            textSock.Disconnect();
        }

        static void OnSocketFailed(ListServerSocket sock, EmListServerResult result)
        {
            if (sock != null)
            {
                // Failures carry empty name and address and zero port and load, so callers must
                // check the result before using them.
                EventAsyncHelper.Push(() =>
                {
                    if (sock.m_callbackCompleted != null) sock.m_callbackCompleted(result, sock, string.Empty, string.Empty, 0, 0);
                });
            }
        }



        private string m_strRequest = string.Empty;
        private FnCompleted m_callbackCompleted;


        // 回调
        public delegate void FnCompleted(EmListServerResult eResult, ListServerSocket socket, string strMemberName, string strMemberAddr, int nMemberPort, int nLoad);
    } // end class ListServerSocket {}

    /**
	 * 列表服务器类
	 */
    public class ListServer
    {
        // 获取列表服务器信息响应
        public delegate void FnListServerCompleted(int nReqId, EmListServerResult eResult, string strListIP, int nListPort, string strMemberName, string strMemberAddr, int nMemberPort, int nLoad);

        /// <summary>
        /// Assigning null also forgets all outstanding requests, so later replies from their
        /// sockets find no entry and are dropped.
        /// </summary>
        public FnListServerCompleted Complected
        {
            set
            {
                m_fnCompleted = value;
                if (m_fnCompleted == null) m_requestQueue.Clear();
            }
        }

        /****************************************************************/
        // 发送请求
        /****************************************************************/
        public bool Request(int nReqId, string strListIP, int nPort, string strRequest, int nRetry = 3)
        {
            if (m_fnCompleted == null) return false;
            // The socket is stored only if Connect starts; a request id already present is
            // overwritten, so a reply from the older socket no longer matches and is ignored.
            ListServerSocket pSocket = new ListServerSocket(strRequest, OnListCompleted);
            if (pSocket != null && pSocket.Connect(strListIP, nPort))
            {
                pSocket.MaxRetries = nRetry;
                pSocket.ReqId = nReqId;
                if (m_requestQueue.ContainsKey(nReqId))
                {
                    m_requestQueue[nReqId] = pSocket;
                }
                else
                {
                    m_requestQueue.Add(nReqId, pSocket);
                }

                return true;
            }
            return false;
        }

        /****************************************************************/
        // 移除指定请求
        /****************************************************************/
        public void Cancel(int nReqId)
        {
            // Removing the entry does not close the socket; its later reply is dropped in
            // OnListCompleted because the id lookup fails.
            m_requestQueue.Remove(nReqId);
        }

        /****************************************************************/
        // 列表服务器查询完成回调
        /****************************************************************/
        void OnListCompleted(EmListServerResult eResult, ListServerSocket sock, string strMemberName, string strMemberAddr, int nMemberPort, int nLoad)
        {
            if (sock == null) return;
            if (m_fnCompleted == null) return;

            ListServerSocket pSocket = null;
            if (m_requestQueue.TryGetValue(sock.ReqId, out pSocket))
            {
                // Reference equality ensures only the socket currently registered for this id can
                // complete it.
                if (pSocket != null && pSocket == sock)
                {
                    if (eResult == EmListServerResult.EM_RESULT_CONNECT_FAILED) // 连接失败时, 累计指定次数超时才算连接失败
                    {
                        // With the default nRetry of 3, Retries goes from 0 to 1, 2, 3 on
                        // successive failures, giving four attempts; the fourth failure finds
                        // Retries equal to MaxRetries and is reported. A reconnect that cannot
                        // even start is reported at once.
                        if (sock.Retries < sock.MaxRetries)
                        {
                            sock.Retries++;
                            if (sock.Connect(sock.GetDestAddr(), sock.GetDestPort()))
                                return;
                        }
                    }

                    // Removing the entry before the callback means each request completes at most
                    // once.
                    m_requestQueue.Remove(sock.ReqId);
                    m_fnCompleted(sock.ReqId, eResult, sock.GetDestAddr(), sock.GetDestPort(), strMemberName, strMemberAddr, nMemberPort, nLoad);
                }
            }
        }
        private Dictionary<int, ListServerSocket> m_requestQueue = new Dictionary<int, ListServerSocket>();
        private FnListServerCompleted m_fnCompleted;
    } // end class ListServer
} // end namespace Galletro.Client.Logic
