/*
 * Base class for socket implementations: subclasses do Connect, Close, Send and Recive and report
 * completions through the protected On* helpers, which forward to Callee with this socket as the
 * first argument and do nothing when Callee is null. GameNetwork passes a BufferData as context to
 * Send and Recive and casts the callback's context back to it, so implementations must hand that
 * same object to OnSend and OnReceive.
 */
using System.Net.Sockets;

namespace Galletro.Client.Core.Net
{
    public abstract class IGameSocket
    {
        /// <summary>
        /// GameNetwork sets this to itself; while it is null, completions are silently dropped.
        /// </summary>
        public IScocketCallee Callee { get; set; }

        public string Host { get; protected set; }
        public int Port { get; protected set; }

        protected SockState m_state;

        public virtual SockState State()
        {
            return m_state;
        }

        public Socket MySocket { get; protected set; }

        protected IGameSocket()
        {
        }

        public abstract bool Connect(string host, int nPort);

        public abstract bool Close(EmSocketReason reason);

        public abstract bool IsConnected();

        public abstract bool Send(byte[] data, int offset, int size, object context);

        public abstract int Recive(byte[] data, int offset, int size, object context);
        

        protected void OnConnected()
        {
            if (Callee != null)
            {
                Callee.OnSocketConnected(this);
            }
        }

        protected void OnConnectFail(int nErrCode, string strError)
        {
            if (Callee != null)
            {
                Callee.OnSocketConnectFail(this, nErrCode, strError);
            }
        }

        protected void OnReceive(byte[] data, int offset, int size, object context)
        {
            if (Callee != null)
            {
                Callee.OnSocketReceive(this, data, offset, size, context);
            }
        }

        protected void OnSend(byte[] data, int offset, int size, object context)
        {
            if (Callee != null)
            {
                Callee.OnSocketSend(this, data, offset, size, context);
            }
        }

        protected void OnLog(string msg)
        {
            if (Callee != null)
            {
                Callee.OnSocketLog(this, msg);
            }
        }
    }
}
