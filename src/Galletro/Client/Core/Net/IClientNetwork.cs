/*
 * Declares a client connection: connect with an optional timeout, close with a reason, send raw
 * bytes or an IMessage, and a Process call to drive it. Received bytes go to an INetDataProcesser
 * and state changes go to an IClientNetCallee, both set from outside. Heartbeat interval,
 * heartbeat type and check interval are configurable, and the last send and receive times can be
 * read.
 */
using System;
using Galletro.Client.Core.Protocol;



namespace Galletro.Client.Core.Net
{
    public interface IClientNetwork
    {
        bool IsNetworkAvailable();

        bool Connect(string host, int port, int nTimeout = 0);
        /// <summary>
        /// Close defaults to EM_SOCKET_CLOSE_SELF with no forced clear.
        /// </summary>
        void Close(EmSocketReason reason = EmSocketReason.EM_SOCKET_CLOSE_SELF, bool bForceClear = false);

        bool IsConnected();
        bool Send(byte[] data, int offset, int size);
        bool Send(IMessage msg);

        void SetProcesser(INetDataProcesser processer);
        INetDataProcesser GetProcesser();

        void SetCallee(IClientNetCallee callee);
        IClientNetCallee GetCallee();

        string GetHost();
        int GetPort();

        int GetMaxRecvMsgSize();
        int GetMaxSendMsgSize();

        void Process();

        void SetBeatIntval(UInt32 nIntval);
        void SetBeatType(UInt32 nType);


        UInt32 GetBeatIntval();

        UInt32 GetBeatType();
        void SetCheckIntval(UInt32 nCheckVal);
        UInt32 GetCheckVal();

        long GetLastSendTime();
        long GetLastRecvTime();
    }
}
