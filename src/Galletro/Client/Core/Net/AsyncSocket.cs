/*
 * Wraps a .NET Socket in the Begin/End asynchronous pattern to implement IGameSocket. Connect
 * resolves the host, opens a socket and begins connecting. Recive and Send each start one
 * asynchronous operation, whose completion arrives in OnConnectResult, OnReciveResult or
 * OnSendResult. Each pending operation carries a pooled AsyncSocketData that records which socket
 * started it, so a completion that arrives after the socket was closed or replaced is recognized
 * and discarded. MySocket and m_state are shared between caller threads and completion threads and
 * guarded by lock(this). Errors and peer shutdown go through OnClose, which notifies Callee and
 * drops the socket reference.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Galletro.Client.Core.Net
{
	public class AsyncSocket : IGameSocket
	{
		/// <summary>
		/// The three delegates are built once in the constructor and reused for every Begin call
		/// instead of being allocated per operation.
		/// </summary>
		private AsyncCallback m_pcbConnect;
		private AsyncCallback m_pcbRecive;
		private AsyncCallback m_pcbSend;
		private SocketType m_sockType = SocketType.Stream;
		private ProtocolType m_sockProtType = ProtocolType.Tcp;
		/// <summary>
		/// Entries are taken with Create before each Begin call and handed back with Destory once
		/// the matching completion handler has finished with them.
		/// </summary>
		private TThreadPool<AsyncSocketData> m_pEvtDataPool = new TThreadPool<AsyncSocketData>(
			new TPool<AsyncSocketData>(new TPoolFactory<AsyncSocketData>(), 8, 4));

		/// <summary>
		/// State attached to one asynchronous call. ReqSocket is the socket that started it and is
		/// compared with MySocket on completion. Data and Offset let the handlers report the same
		/// buffer back, and Context is passed through untouched.
		/// </summary>
		private class AsyncSocketData  {
			public Socket ReqSocket = null;
			public object Context = null;
			public byte[] Data = null;
			public int Offset = 0;
		}
		
		/// <summary>
		/// The Optional and DefaultParameterValue attributes make both arguments optional, so a
		/// bare constructor call gives a TCP stream socket.
		/// </summary>
		public AsyncSocket([Optional, DefaultParameterValue(SocketType.Stream)]SocketType sckType, [Optional, DefaultParameterValue(ProtocolType.Tcp)]ProtocolType protType)
		{
            m_sockType = sckType;
            m_sockProtType = protType;
			m_pcbConnect = new AsyncCallback(OnConnectResult);
			m_pcbRecive = new AsyncCallback(OnReciveResult);
			m_pcbSend = new AsyncCallback(OnSendResult);
        }

        /// <summary>
        /// Returns false without doing anything if a socket already exists, so Close must run
        /// before reconnecting. Returns true once BeginConnect has been issued, and the outcome
        /// arrives later in OnConnectResult. Synchronous failures are reported through
        /// OnConnectFail and return false.
        /// </summary>
        public override bool Connect(string host, int nPort)
        {
            lock (this) {
				if (MySocket != null) {
					return false;
				}
				Host = host;
				Port = nPort;

				// Holds the raw host name until resolution succeeds, so the error messages below
				// still identify the target.
				string hostIp = Host;
                try {
                    IPAddress ipAddr = IPHelper.GetIpAddress(Host, Port);
					if (ipAddr == null) {
                        OnConnectFail(0, string.Format("parse ip or dns failed(host:{0} port:{1})", Host, Port));
						return false;
					}

                    hostIp = ipAddr.ToString();
                    IPEndPoint ep = new IPEndPoint(ipAddr, Port);
					// The address family is taken from the resolved endpoint, so both IPv4 and
					// IPv6 addresses get a matching socket.
					MySocket = new Socket(ep.AddressFamily, m_sockType, m_sockProtType);					
					
					// The state is set before BeginConnect so that OnConnectResult can tell
					// whether anything changed it while the connect was pending.
					m_state = SockState.SOCKET_CONNECTING;
					AsyncSocketData data = m_pEvtDataPool.Create();
					data.ReqSocket = MySocket;
					MySocket.BeginConnect(ep, m_pcbConnect, data);
                    return true;
                } catch (SocketException ex) {
                    OnConnectFail(ex.ErrorCode, string.Format("socket exception(host:{0} msg:{1})", hostIp, ex.ToString()));
				} catch (ArgumentNullException ex) {
                    OnConnectFail(0, ex.ToString());
                } catch (ArgumentOutOfRangeException ex) {
                    // ArgumentNullException and ArgumentOutOfRangeException derive from
                    // ArgumentException, so they must be caught before it or that handler would
                    // take them.
                    OnConnectFail(0, string.Format("host name lengh overflow(host:{0} msg:{1})", hostIp, ex.ToString()));
				} catch (ArgumentException ex) {
                    OnConnectFail(0, string.Format("host name or addr invalid(host:{0} msg:{1})", hostIp, ex.ToString()));
				} catch (Exception ex) {
                    OnConnectFail(0, string.Format("socket exception(host:{0} msg:{1})", hostIp, ex.ToString()));
				}
			}
			return false;

        }

        /// <summary>
        /// Always returns true. Closing an already closed socket does nothing, because OnClose
        /// skips a null MySocket.
        /// </summary>
        public override bool Close(EmSocketReason reason)
        {
			lock (this) {
				OnClose(reason, 0);
			}
            return true;
        }

		/// <summary>
		/// Starts one asynchronous receive into data from offset for size bytes and always returns
		/// 0; the byte count is delivered later through OnReceive. If the socket is not connected,
		/// it closes with an error reason instead.
		/// </summary>
		public override int Recive(byte[] data, int offset, int size, object context)
		{
			try {
				AsyncSocketData asyncData = m_pEvtDataPool.Create();
				asyncData.ReqSocket = MySocket;
				asyncData.Context = context;
				asyncData.Data = data;
				asyncData.Offset = offset;
				lock (this) {
					if (IsConnected()) { 
						MySocket.BeginReceive(data, offset, size, SocketFlags.None, m_pcbRecive, asyncData);
					} else {
						OnClose(EmSocketReason.EM_SOCKET_CLOSE_ERROR, 0);
					}
				}
			} catch (SocketException ex){
				lock (this) {
					OnClose(EmSocketReason.EM_SOCKET_CLOSE_ERROR, ex.ErrorCode);
				}
			}
			return 0;
		}

        /// <summary>
        /// Needs all three conditions, so a socket whose OS-level Connected flag is set but which
        /// is still SOCKET_CONNECTING counts as not connected. Recive and Send call this while
        /// already holding lock(this); Monitor locks are re-entrant, so that does not block.
        /// </summary>
        public override bool IsConnected()
        {
			lock (this)
			{	
				return MySocket != null && MySocket.Connected && m_state == SockState.SOCKET_CONNECTED;
			}
        }

        /// <summary>
        /// Returns true once BeginSend is issued, and the sent count arrives in OnSendResult. When
        /// the socket is not connected it just returns false without closing, unlike Recive.
        /// </summary>
        public override bool Send (byte[] data, int offset, int size, object context)
		{
			try {
				AsyncSocketData asyncData = m_pEvtDataPool.Create();
				asyncData.ReqSocket = MySocket;
				asyncData.Context = context;
				asyncData.Data = data;
				asyncData.Offset = offset;
				lock (this) {
					if (IsConnected()) { 
						MySocket.BeginSend(data, offset, size, SocketFlags.None, m_pcbSend, asyncData);
						return true;
					} 
				}
			} catch (SocketException ex) {
				lock (this) {
					OnClose(EmSocketReason.EM_SOCKET_CLOSE_ERROR, ex.ErrorCode);
				}
			}
			return false;
        }

        public override SockState State ()
        {
            return m_state;
        }


        #region private function helper
        /// <summary>
        /// Callers hold lock(this). It does nothing when MySocket is null, so repeated close
        /// requests notify Callee once per socket. The state is set to SOCKET_CLOSED before Callee
        /// runs, so the callback sees IsConnected() as false.
        /// </summary>
        private void OnClose(EmSocketReason reason, int nErrCode)
        {
            if (MySocket != null) {
				m_state = SockState.SOCKET_CLOSED;
				if (Callee != null) {
					Callee.OnSocketClose(this, reason, nErrCode);
				}
				if (MySocket.Connected) { 
					MySocket.Shutdown(SocketShutdown.Both);
					MySocket.Close();
				}
				// Clearing the reference is what makes later completions for this socket fail the
				// ReqSocket check and be discarded.
				MySocket = null;
			}
        }

		/// <summary>
		/// Runs on a completion thread. If the socket was closed or replaced meanwhile, the old
		/// socket is closed and the event is logged. Otherwise EndConnect rethrows any connect
		/// error, which the handlers below turn into SOCKET_FAILED plus OnConnectFail.
		/// </summary>
		private void OnConnectResult(IAsyncResult ar)
		{
			try {
				AsyncSocketData asyncData = (AsyncSocketData)ar.AsyncState;
				lock (this) {
					if (asyncData.ReqSocket != MySocket || MySocket == null) {
						// already close by error or socket is not the one we connect
						OnLog("socket invalid when connect completed");

						if (asyncData.ReqSocket != null) {
							asyncData.ReqSocket.Close();
						}
					} else {
						MySocket.EndConnect(ar);
						// If the state moved away from SOCKET_CONNECTING while the connect was
						// pending, the connection is torn down instead of being marked connected.
						if (m_state != SockState.SOCKET_CONNECTING) {
							// already close by error
							asyncData.ReqSocket.Close();
							OnLog("socket state error, not is connecting");
							OnClose(EmSocketReason.EM_SOCKET_CLOSE_ERROR, 0);
						} else {
							m_state = SockState.SOCKET_CONNECTED;
						}
					}
				}

				m_pEvtDataPool.Destory(asyncData);
				OnConnected();
			} catch (SocketException ex) {
                lock (this) {
					// The reference is dropped without going through OnClose, so
					// Callee.OnSocketClose is not raised for a failed connect; the failure is
					// reported only through OnConnectFail.
					m_state = SockState.SOCKET_FAILED;
					MySocket = null;
				}
				OnConnectFail(ex.ErrorCode, ex.ToString());
			} catch (Exception ex) {
                lock (this) {
					m_state = SockState.SOCKET_FAILED;
					MySocket = null;
				}
				OnConnectFail(0, ex.ToString());
			}
		}

		/// <summary>
		/// Sorts each completion into one of four outcomes. A stale socket is closed and ignored,
		/// and an exception closes with EM_SOCKET_CLOSE_ERROR. Zero bytes closes with
		/// EM_SOCKET_CLOSE_PEER. Otherwise OnReceive gets the original buffer, offset and count.
		/// </summary>
		private void OnReciveResult(IAsyncResult ar)
		{
			AsyncSocketData asyncData = (AsyncSocketData) ar.AsyncState;
			int nRecvSize = 0;
			bool bAbort = false;
			try {
				bool bClosed = false;
				lock (this) {
					if (asyncData.ReqSocket != MySocket || MySocket == null) {
						bClosed = true;
						if (asyncData.ReqSocket != null) {
							asyncData.ReqSocket.Close();
						}
					} else {
						// EndReceive runs under the lock so MySocket cannot be cleared between the
						// identity check and the call.
						nRecvSize = MySocket.EndReceive(ar);
					}
				}
				if (bClosed) {
					OnLog("socket invalid when receive data completed");
					bAbort = true;
				} 
			} catch (SocketException ex) {
                lock (this) {
					OnClose(EmSocketReason.EM_SOCKET_CLOSE_ERROR, ex.ErrorCode);
				}
				bAbort = true;
			} catch (Exception) {
                lock (this) {
					OnClose(EmSocketReason.EM_SOCKET_CLOSE_ERROR, 0);
				}
				bAbort = true;
			}
			if (!bAbort) {
				// A receive that completes with 0 bytes is the standard sign that the remote side
				// has shut down its sending half.
				if (nRecvSize <= 0) {
					lock (this) {
						OnClose(EmSocketReason.EM_SOCKET_CLOSE_PEER, 0);
					}
				} else {
					// Called outside the lock, so the handler can call Recive again to queue the
					// next read.
					OnReceive(asyncData.Data, asyncData.Offset, nRecvSize, asyncData.Context);
				}
			}
			
			m_pEvtDataPool.Destory(asyncData);
		}


		/// <summary>
		/// Handles stale sockets and exceptions the same way as OnReciveResult, but passes any byte
		/// count, including 0, to OnSend. A partial send is reported as the smaller count and is
		/// not retried here.
		/// </summary>
		private void OnSendResult(IAsyncResult ar)
		{
			AsyncSocketData asyncData = (AsyncSocketData) ar.AsyncState;
			int nSendSize = 0;
			bool bAbort = false;
			try {
				bool bClosed = false;
				lock (this)
				{
					if (asyncData.ReqSocket != MySocket || MySocket == null) {
						bClosed = true;
						if (asyncData.ReqSocket != null) {
							asyncData.ReqSocket.Close();
						}
					} else {
						nSendSize = MySocket.EndSend(ar);
					}
				}
				if (bClosed) {
					OnLog("socket invalid when send data completed");
					bAbort = true;
				}
			} catch (SocketException ex) {
                lock (this) {
					OnClose(EmSocketReason.EM_SOCKET_CLOSE_ERROR, ex.ErrorCode);
				}
				bAbort = true;
			} catch (Exception) {
                lock (this) {
					OnClose(EmSocketReason.EM_SOCKET_CLOSE_ERROR, 0);
				}
				bAbort = true;
			}
			if (!bAbort) {
				OnSend(asyncData.Data, asyncData.Offset, nSendSize, asyncData.Context);
			}
			
			// Returned to the pool only after OnSend has finished with the buffer fields it reads
			// from this object.
			m_pEvtDataPool.Destory(asyncData);
			
		}
		#endregion
	}
}
