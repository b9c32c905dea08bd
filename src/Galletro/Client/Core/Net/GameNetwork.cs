/*
 * Wraps one TCP AsyncSocket for a game client and moves its events between the socket's callback
 * thread and the thread that calls Process. Send escapes and terminates each frame, and PostSend
 * keeps at most one socket send in flight, queuing later frames in m_sendDataList until
 * OnSocketSend reports completion. The OnSocket* callbacks turn connect, receive, send-done, close
 * and log events into pooled objects in m_sockDataList. Process drains these objects, calls
 * m_callee and m_processer, and returns buffers and event objects to their pools. Every event
 * carries its socket as Owner, and events from a socket other than m_clsSocket are ignored, so
 * Reset (which nulls m_clsSocket) cuts off late events from an old connection.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Galletro.Client.Core.Protocol;
using Galletro.Client.Core.Thread;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core.Net
{
    /// <summary>
    /// 游戏网络对象
    /// </summary>
    public class GameNetwork : IScocketCallee, IClientNetwork
    {
        /// <summary>
        /// Receives connect, close and log notifications from Process; when it is null those events
        /// are still consumed and their objects returned to the pool.
        /// </summary>
        private IClientNetCallee m_callee;
        /// <summary>
        /// Gets every received chunk in Process and is cleared with CleanUp on each successful
        /// connect and on Reset; both paths call it unguarded, so it must be set before a
        /// connection is opened.
        /// </summary>
        private INetDataProcesser m_processer;
        /// <summary>
        /// These three values are only stored and returned by this class; nothing here reads them
        /// to send or check heartbeats.
        /// </summary>
        private uint m_nBeatType;           // 心跳类型
        private uint m_nBeatInterval;       // 心跳间隔时间
        private uint m_nCheckInterval;      // 检查心跳间隔时间
        /// <summary>
        /// The live socket, or null when none exists; Connect only creates one while this is null,
        /// and its identity is compared with each event's Owner to drop events from a replaced or
        /// reset socket.
        /// </summary>
        private AsyncSocket m_clsSocket;

        /// <summary>
        /// Both timestamps are whole seconds (DateTime.Now.Ticks / TimeSpan.TicksPerSecond, with
        /// 10,000,000 ticks per second), written from either thread with Interlocked.Exchange and
        /// read with Interlocked.Read.
        /// </summary>
        private long m_lastSendTime;        // 最后发包时间
        private long m_lastRecvTime;        // 最后收包时间

        /// <summary>
        /// True while a socket send is outstanding; PostSend sets it before calling the socket,
        /// OnSocketSend clears it on completion, and while it is true new frames go to
        /// m_sendDataList instead of the socket.
        /// </summary>
        private bool m_bSending;            // 是否正在发送
        
        /// <summary>
        /// 使用 ‘TEventPool’非线程安全可能会导致客户端内部死锁，因为接收线程会执行DisposeEvent。
        /// 客户端回有多种线程，所以不能在接收线程直接调用客户端DisposeEvent接口。
        /// 故在Process执行起内部处理分发。
        /// </summary>
        private TThreadPool<SocketEventData> m_pEvtDataPool;
        /// <summary>
        /// Holds connect, disconnect and log events, which are created on the socket thread and
        /// given back in Process.
        /// </summary>
        private TThreadPool<SocketEventNotify> m_pNotiDataPool;

        /// <summary>
        /// Frames waiting for the in-flight send to finish; PostSend(null) from OnSocketSend sends
        /// them in queue order, and Reset discards them.
        /// </summary>
        private TLockQueue<BufferData> m_sendDataList = new TLockQueue<BufferData>();
        /// <summary>
        /// Hand-off from the socket callback thread to Process; every entry is a pooled
        /// SocketEventData or SocketEventNotify.
        /// </summary>
        private TLockQueue<SocketBaseData> m_sockDataList = new TLockQueue<SocketBaseData>();

        private BuffPool m_pRcvbufPool;
        private BuffPool m_pSndbufPool;
        /// <summary>
        /// m_pSndLock serializes starting a send between Send on the caller's thread and
        /// OnSocketSend on the socket thread, while m_pSockLock guards m_clsSocket and m_bSending;
        /// both paths take m_pSndLock before m_pSockLock, and callbacks release m_pSockLock before
        /// taking m_pSndLock, so the lock order stays consistent.
        /// </summary>
        private object m_pSndLock = new object();
        private object m_pSockLock = new object();

        // 构造功能
        public GameNetwork(int nSendBlockSize = 128, int nRecvBlockSize = 1024)
        {
            // Event objects come from TThreadPool wrappers because they are created on the socket
            // thread and given back in Process.
            m_pEvtDataPool = new TThreadPool<SocketEventData>(new TPool<SocketEventData>(new TPoolFactory<SocketEventData>(), 128, 0));
            m_pNotiDataPool = new TThreadPool<SocketEventNotify>(new TPool<SocketEventNotify>(new TPoolFactory<SocketEventNotify>(), 16, 0));
            
            // 收发包缓存
            BuffPool.BufferCreator bufcr1 = new BuffPool.BufferCreator();
            // Receive blocks are nRecvBlockSize bytes (default 1024) and send blocks
            // nSendBlockSize (default 128); the send size also decides which frames can use a
            // pooled block, see Send.
            bufcr1.BuffSize = nRecvBlockSize;
            BuffPool.BufferCreator bufcr2 = new BuffPool.BufferCreator();
            bufcr2.BuffSize = nSendBlockSize;
            m_pRcvbufPool = new BuffPool(bufcr1, 1024, 8);
            m_pSndbufPool = new BuffPool(bufcr2, 32, 8);
        }
        
        /// <summary>
        /// Without bForceClear the socket stays current, so a close it reports through
        /// OnSocketClose reaches Process, which resets and calls OnNetClosed. With bForceClear,
        /// Reset runs at once, so later events from the closed socket are dropped and no
        /// OnNetClosed arrives for it.
        /// </summary>
        public void Close(EmSocketReason reason = EmSocketReason.EM_SOCKET_CLOSE_SELF, bool bForceClear = false)
        {
            if (m_clsSocket == null)
            {
                return;
            }

            m_clsSocket.Close(reason);

            if (bForceClear)
            {
                Reset();
            }
        }

        public bool Connect(string host, int port, int nTimeout = 0)
        {
            // Returns false while any socket object still exists, including one that is closed but
            // not yet cleared, so a reconnect needs Process to have handled the disconnect or
            // failure, or a Close with bForceClear.
            if (m_clsSocket == null)
            {
                m_clsSocket = new AsyncSocket(SocketType.Stream, ProtocolType.Tcp);
                // Registers this object for the socket's callbacks, which are queued for Process
                // rather than handled on the socket thread.
                m_clsSocket.Callee = this;
            }
            else
            {
                return false;
            }

            return m_clsSocket.Connect(host, port);
        }

        public bool IsConnected()
        {
            if (m_clsSocket == null)
            {
                return false;
            }

            return m_clsSocket.IsConnected();
        }

        public bool IsNetworkAvailable()
        {
            return true;
        }

        /// <summary>
        /// 发包：无半包
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool Send(IMessage msg)
        {
            if (m_clsSocket == null || !m_clsSocket.IsConnected())
            {
                return false;
            }

            // The message is first serialized into a pooled send buffer as one int8 message id
            // followed by msg.Store's output. Send(byte[],...) then copies and escapes it into a
            // separate buffer, which is why this one can go back to the pool straight after.
            BufferData packetWrapper = m_pSndbufPool.Create();
            StoreArchive ar = StoreArchive.Load(packetWrapper.Data, packetWrapper.Offset, packetWrapper.Capacity);
            ar.WriteInt8(msg.MsgId());
            if (!msg.Store(ar))
            {
                return false;
            }

            int nStart = packetWrapper.Offset;
            // The archive offset is a position in the whole buffer, so the payload size is
            // measured from the starting Offset.
            int nSize = ar.GetOffset() - nStart;
            
            bool bRet = Send(ar.GetData(), nStart, nSize);

            m_pSndbufPool.Destory(packetWrapper);
            return bRet;
        }

        /// <summary>
        /// 发包：保障半包、分包
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public bool Send(byte[] data, int offset, int size)
        {
            if (m_clsSocket == null || !m_clsSocket.IsConnected())
            {
                return false;
            }

            BufferData datawrapper = null;
            // In the worst case every byte is 0xEE and doubles, plus the two-byte 0xEE 0xEE
            // terminator; for size 3 that is 3*2+2 = 8 bytes.
            int realNeedBuffSize = (size << 1) + 2;     // 粘包且最大扩展(size * 2 + 2)
            // With the default 128-byte block, payloads up to 63 bytes (63*2+2 = 128) use a pooled
            // buffer; 64 bytes needs 130 and gets a one-off BufferData, which Process later does
            // not return to the pool.
            if (realNeedBuffSize <= m_pSndbufPool.GetBufferSize())
            {
                datawrapper = m_pSndbufPool.Create();
            }
            else
            {
                datawrapper = new BufferData(realNeedBuffSize);
            }

            if (datawrapper == null || datawrapper.Data == null)
            {
                return false;
            }

            // Rejects a buffer whose space after Offset cannot hold the worst case, so the escape
            // loop never writes past its end.
            if (datawrapper.Capacity - datawrapper.Offset < realNeedBuffSize)
            {
                return false;
            }

            // 封包协议 + 半包
            byte[] buffdata = datawrapper.Data;
            int nBegin = datawrapper.Offset;
            // Each 0xEE byte is followed by a 0 byte, so 0xEE 0xEE can only appear as the
            // terminator; for example 01 EE 02 becomes 01 EE 00 02, then EE EE is appended, giving
            // 6 bytes.
            for (int i = 0; i < size;)
            {
                if (data[offset + i] == 0xEE)
                {
                    buffdata[nBegin++] = data[offset + i++];
                    buffdata[nBegin++] = 0;
                    continue;
                }

                buffdata[nBegin++] = data[offset + i++];
            }

            buffdata[nBegin++] = 0xEE;
            buffdata[nBegin++] = 0xEE;

            // nBegin started at Offset, so Length becomes the end index of the written bytes
            // within Data.
            datawrapper.Length = nBegin;              // 计算包长后写入

            // Shares m_pSndLock with OnSocketSend, so starting a send here and starting the next
            // queued send there cannot interleave.
            lock (m_pSndLock)
            {
                return PostSend(datawrapper);
            }
        }
        
        public void SetProcesser(INetDataProcesser processer)
        {
            m_processer = processer;
        }

        public INetDataProcesser GetProcesser()
        {
            return m_processer;
        }

        public void SetCallee(IClientNetCallee callee)
        {
            m_callee = callee;
        }

        public IClientNetCallee GetCallee()
        {
            return m_callee;
        }

        public string GetHost()
        {
            return m_clsSocket.Host;
        }

        public int GetPort()
        {
            return m_clsSocket.Port;
        }

        public int GetMaxRecvMsgSize()
        {
            return 0;
        }

        public int GetMaxSendMsgSize()
        {
            return 0;
        }

        /// <summary>
        /// 处理网络事件
        /// </summary>
        public void Process()
        {
            // Must be called regularly from the client's own thread; callbacks to m_callee and
            // data delivery to m_processer happen here, not on the socket thread.
            SocketBaseData socketBaseData = null;
            // Drains the queue until Dequeue reports it empty; a null entry also ends the loop.
            while (m_sockDataList.Dequeue(ref socketBaseData))
            {
                if (socketBaseData == null)
                {
                    // empty queue
                    break;
                }

                // After Reset, m_clsSocket is null or a newer socket, so events still queued from
                // the old one are skipped here.
                if (socketBaseData.Owner != m_clsSocket)
                {
                    // 老环境数据过滤
                    continue;
                }

                switch (socketBaseData.ScokEventType)
                {
                    case SocketEvent.EM_SOCKET_EVENT_CONNECT:
                        SocketEventNotify notify = socketBaseData as SocketEventNotify;
                        if (notify != null)
                        {
                            if (m_callee != null)
                            {
                                // On success the processer is cleared so bytes from an earlier
                                // connection don't mix into the new stream; on failure Reset runs
                                // before the callback, so OnNetConnectFailed may call Connect
                                // again.
                                if (notify.Result)
                                {
                                    m_processer.CleanUp();
                                    m_callee.OnNetConnected(this);
                                }
                                else
                                {
                                    Reset();
                                    m_callee.OnNetConnectFailed(this, notify.Code, notify.ErrMsg);
                                }
                            }

                            m_pNotiDataPool.Destory(notify);
                        }
                        break;
                    case SocketEvent.EM_SOCKET_EVENT_DISCONNECT:
                        // Reset runs before OnNetClosed so the callee can reconnect from inside
                        // the callback, since Connect needs m_clsSocket to be null.
                        Reset();
                        notify = socketBaseData as SocketEventNotify;
                        if (notify != null)
                        {
                            if (m_callee != null)
                            {
                                m_callee.OnNetClosed(this, (EmSocketReason)notify.Reason, notify.Code);
                            }

                            m_pNotiDataPool.Destory(notify);
                        }
                        break;
                    case SocketEvent.EM_SOCKET_EVENT_RECIVE:
                        SocketEventData dataEvent = socketBaseData as SocketEventData;
                        if (dataEvent != null)
                        {
                            if (m_processer != null && dataEvent.data != null)
                            {
                                m_processer.OnReciveData(dataEvent.data.Data, dataEvent.data.Offset, dataEvent.data.Size);
                                // The buffer is rewound and pooled only after OnReciveData
                                // returns, so the processer must copy any bytes it wants to keep.
                                dataEvent.data.Rewind();
                                m_pRcvbufPool.Destory(dataEvent.data);
                            }

                            // Clearing the buffer reference before pooling the event keeps a
                            // reused event from pointing at a recycled buffer.
                            dataEvent.data = null;
                            m_pEvtDataPool.Destory(dataEvent);
                        }
                        break;
                    case SocketEvent.EM_SOCKET_EVENT_SEND:
                        SocketEventData sendEvent = socketBaseData as SocketEventData;
                        if (sendEvent != null)
                        {
                            if (sendEvent.data != null)
                            {
                                // pbuf-clear, may be resized
                                if (sendEvent.data.Capacity == m_pSndbufPool.GetBufferSize())
                                {
                                    sendEvent.data.Rewind();
                                    m_pSndbufPool.Destory(sendEvent.data);
                                }
                            }

                            sendEvent.data = null;
                            m_pEvtDataPool.Destory(sendEvent);
                        }
                        break;
                    case SocketEvent.EM_SOCKET_EVENT_LOG:
                        notify = socketBaseData as SocketEventNotify;
                        if (notify != null)
                        {
                            if (m_callee != null)
                            {
                                m_callee.OnNetLog(this, notify.ErrMsg);
                            }

                            m_pNotiDataPool.Destory(notify);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        
        /// <summary>
        /// 重置参数
        /// </summary>
        private void Reset()
        {
            // Clears the processer, the waiting frames and the sending flag, then nulls
            // m_clsSocket under m_pSockLock so socket-thread callbacks that compare against it
            // stop matching.
            m_processer.CleanUp();
            m_sendDataList.Clear();
            m_bSending = false;

            lock (m_pSockLock)
            {
                m_clsSocket = null;
            }
        }

        public void SetBeatIntval(uint nIntval)
        {
            m_nBeatInterval = nIntval;
        }

        public void SetBeatType(uint nType)
        {
            m_nBeatType = nType;
        }

        public uint GetBeatIntval()
        {
            return m_nBeatInterval;
        }

        public uint GetBeatType()
        {
            return m_nBeatType;
        }

        public void SetCheckIntval(uint nCheckVal)
        {
            m_nCheckInterval = nCheckVal;
        }

        public uint GetCheckVal()
        {
            return m_nCheckInterval;
        }

        public long GetLastSendTime()
        {
            // Interlocked.Read keeps the 64-bit read whole even on 32-bit runtimes, since the
            // value is written from another thread.
            return Interlocked.Read(ref m_lastSendTime);
        }

        public long GetLastRecvTime()
        {
            return Interlocked.Read(ref m_lastRecvTime);
        }

        /// <summary>
        /// 投递接收数据请求 - 仅在Socket线程调用
        /// </summary>
        /// <param name="socket"></param>
        /// <returns></returns>
        private bool PostRecive(IGameSocket socket)
        {
            // Posts one receive into a fresh pooled block, covering Offset to Capacity, and passes
            // the block as context so OnSocketReceive can recover it. Each completed receive posts
            // the next, so one receive is outstanding at a time. Checking under m_pSockLock keeps
            // Reset from swapping the socket between the check and the call.
            lock (m_pSockLock)
            {
                if (socket != null && socket == m_clsSocket && socket.IsConnected())
                {
                    // 循环buffer
                    BufferData databuf = m_pRcvbufPool.Create();
                    socket.Recive(databuf.Data, databuf.Offset, databuf.Capacity - databuf.Offset, databuf);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 投递发送数据 - 主线程调用
        /// </summary>
        /// <param name="data"></param>
        private bool PostSend(BufferData data)
        {
            lock (m_pSockLock)
            {
                if (m_clsSocket == null || !m_clsSocket.IsConnected())
                {
                    return false;
                }

                // While a send is in flight, a new frame is queued and true is returned; a null
                // call here does nothing and also returns true.
                if (m_bSending)
                {
                    if (data != null)
                    {
                        m_sendDataList.Enqueue(data);
                    }

                    return true;
                }

                // A null argument means "send the next queued frame"; with nothing queued it
                // returns false and m_bSending stays false.
                if (data == null)
                {
                    if (!m_sendDataList.Dequeue(ref data))
                    {
                        return false;
                    }
                }

                // Set before Send: the send-complete callback may run before Send returns.
                m_bSending = true;
                if (m_clsSocket.Send(data.Data, data.Offset, data.Size, data))
                {
                    // On success the send time is stamped in whole seconds; on failure the flag is
                    // cleared and the socket closed with an error reason, and m_clsSocket stays
                    // set until that close is processed.
                    long nCurrentTime = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
                    Interlocked.Exchange(ref m_lastSendTime, nCurrentTime);
                }
                else
                {
                    m_bSending = false;
                    Close(EmSocketReason.EM_SOCKET_CLOSE_ERROR);
                    return false;
                }

            }

            return true;
        }

        #region ISocketCallee

        /// <summary>
        /// 连接成功事件
        /// </summary>
        /// <param name="sock"></param>
        public void OnSocketConnected(IGameSocket sock)
        {
            // Ignores callbacks from any socket other than the current one; only this check runs
            // under m_pSockLock.
            lock (m_pSockLock)
            {
                if (m_clsSocket != sock)
                {
                    return;
                }
            }

            SocketEventNotify evt = m_pNotiDataPool.Create();
            evt.ScokEventType = SocketEvent.EM_SOCKET_EVENT_CONNECT;
            evt.Result = true;
            evt.Owner = sock;
            m_sockDataList.Enqueue(evt);

            // The receive time is stamped at connect so GetLastRecvTime starts from this
            // connection, then the first receive is posted; if posting fails the socket is closed
            // with an error.
            long nCurrentTime = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
            Interlocked.Exchange(ref m_lastRecvTime, nCurrentTime);
            if (!PostRecive(sock))
            {
                sock.Close(EmSocketReason.EM_SOCKET_CLOSE_ERROR);
            }
        }

        /// <summary>
        /// 连接失败
        /// </summary>
        /// <param name="sock"></param>
        public void OnSocketConnectFail(IGameSocket sock, int nErrCode, string strError)
        {
            lock (m_pSockLock)
            {
                if (m_clsSocket != sock)
                {
                    return;
                }
            }

            SocketEventNotify evt = m_pNotiDataPool.Create();
            evt.ScokEventType = SocketEvent.EM_SOCKET_EVENT_CONNECT;
            evt.Result = false;
            evt.Owner = sock;
            // Code and ErrMsg are carried to Process for OnNetConnectFailed.
            evt.Code = nErrCode;
            evt.ErrMsg = strError;
            m_sockDataList.Enqueue(evt);
        }

        /// <summary>
        /// 接收数据完成
        /// </summary>
        /// <param name="sock"></param>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="size"></param>
        /// <param name="context"></param>
        public void OnSocketReceive(IGameSocket sock, byte[] data, int offset, int size, object context)
        {
            lock (m_pSockLock)
            {
                if (m_clsSocket != sock)
                {
                    return;
                }
            }

            long nCurrentTime = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
            Interlocked.Exchange(ref m_lastRecvTime, nCurrentTime);

            BufferData databuf = (BufferData)context;
            // Length grows by the bytes just received; the filled buffer goes to Process and
            // PostRecive supplies a new block for the next read.
            databuf.Length += size;

            SocketEventData evt = m_pEvtDataPool.Create();
            evt.ScokEventType = SocketEvent.EM_SOCKET_EVENT_RECIVE;
            evt.data = databuf;
            evt.Owner = sock;
            m_sockDataList.Enqueue(evt);

            if (!PostRecive(sock))
            {
                sock.Close(EmSocketReason.EM_SOCKET_CLOSE_ERROR);
            }
        }

        /// <summary>
        /// 成功发送数据
        /// </summary>
        /// <param name="sock"></param>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="nSendSize"></param>
        /// <param name="context"></param>
        public void OnSocketSend(IGameSocket sock, byte[] data, int offset, int nSendSize, object context)
        {
            lock (m_pSockLock)
            {
                if (m_clsSocket != sock)
                {
                    return;
                }
            }

            BufferData databuf = (BufferData)context;
            // On a partial send, Offset moves past the bytes already sent and the remainder goes
            // out again with the same buffer as context; for example, after 200 bytes of a
            // 300-byte frame it continues 200 bytes further on. m_bSending stays true throughout.
            if (nSendSize < databuf.Size)
            {
                // 数据未完全发送 - 继续发送
                databuf.Offset += nSendSize;
                sock.Send(databuf.Data, databuf.Offset, databuf.Size, databuf);
            }
            else
            {
                // A fully sent buffer goes to Process to be pooled there; then, under m_pSndLock,
                // the flag is cleared and the next queued frame, if any, is started.
                SocketEventData evt = m_pEvtDataPool.Create();
                evt.ScokEventType = SocketEvent.EM_SOCKET_EVENT_SEND;
                evt.data = databuf;
                evt.Owner = sock;
                m_sockDataList.Enqueue(evt);

                lock (m_pSndLock)
                {
                    m_bSending = false;
                    PostSend(null);
                }
            }
        }

        /// <summary>
        /// 已关闭
        /// </summary>
        /// <param name="sock"></param>
        /// <param name="reason"></param>
        /// <param name="nErrCode"></param>
        public void OnSocketClose(IGameSocket sock, EmSocketReason reason, int nErrCode)
        {
            lock (m_pSockLock)
            {
                if (m_clsSocket != sock)
                {
                    return;
                }
            }

            SocketEventNotify evt = m_pNotiDataPool.Create();
            evt.ScokEventType = SocketEvent.EM_SOCKET_EVENT_DISCONNECT;
            // Reason is stored as an int and cast back to EmSocketReason in Process.
            evt.Reason = (int)reason;
            evt.Code = nErrCode;
            evt.Owner = sock;
            m_sockDataList.Enqueue(evt);
        }


        /// <summary>
        /// unity 无法使用回调委托，与Native交互的代码无法使用回调委托，因为委托参数无法序列化
        /// </summary>
        /// <param name="sock"></param>
        /// <param name="msg"></param>
        public void OnSocketLog(IGameSocket sock, string msg)
        {
            lock (m_pSockLock)
            {
                if (m_clsSocket != sock)
                {
                    return;
                }
            }

            // Log text goes through the queue like other events, so OnNetLog runs on the Process
            // thread.
            SocketEventNotify evt = m_pNotiDataPool.Create();
            evt.ScokEventType = SocketEvent.EM_SOCKET_EVENT_LOG;
            evt.Owner = sock;
            evt.ErrMsg = msg;
            m_sockDataList.Enqueue(evt);
        }

        #endregion

        /// <summary>
        /// Pool of BufferData blocks of one fixed size; GetBufferSize exposes that size so Send can
        /// tell whether a frame fits a pooled block and Process whether a sent buffer belongs back
        /// in the pool.
        /// </summary>
        private class BuffPool : TThreadPool<BufferData>
        {
            private BuffPool.BufferCreator m_pCreator;
            public BuffPool(BufferCreator pCreator, int nMaxSize, int nInitSize) :base(new TPool<BufferData>(pCreator, nMaxSize, nInitSize))
            {
                m_pCreator = pCreator;
            }

            public int GetBufferSize()
            {
                return m_pCreator.BuffSize;
            }

            public class BufferCreator : ITPoolFactory<BufferData>
            {
                /// <summary>
                /// GameNetwork overwrites this default with its constructor sizes before building
                /// the pools.
                /// </summary>
                public int BuffSize = 128;

                public BufferCreator()
                {
                }

                public BufferData Create()
                {
                    return new BufferData(BuffSize);
                }
            }
        }
    }

    #region
    /// <summary>
    /// ScokEventType picks the branch in Process, and Owner is compared with m_clsSocket to drop
    /// stale events.
    /// </summary>
    public class SocketBaseData
    {
        public SocketEvent ScokEventType;
        public IGameSocket Owner;
    }

    public class SocketEventData : SocketBaseData
    {
        /// <summary>
        /// The receive or send buffer; set to null before the event is pooled again.
        /// </summary>
        public BufferData data;
    }

    public class SocketEventNotify : SocketBaseData
    {
        /// <summary>
        /// Result is used only for connect events and Reason only for disconnect (an EmSocketReason
        /// as int); Code serves both, and ErrMsg holds either the connect error or a log line.
        /// </summary>
        public bool Result;
        public int Reason;
        public int Code;
        public string ErrMsg;
    }

    #endregion
}
