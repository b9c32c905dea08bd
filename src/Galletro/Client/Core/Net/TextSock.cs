/*
 * Each Connect runs one TCP text connection on a new background thread. A session counter guarded
 * by m_lock silences any thread left from an earlier connection once Disconnect or a later Connect
 * has bumped the counter. The thread connects, fires the connected or failed callback, then reads
 * UTF-8 chunks, assembles lines and hands each finished line to Dispatch. Send writes from the
 * caller's thread on the same TcpClient.
 */
using System;
using System.Net.Sockets;
using System.Text;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core.Net
{
    /// <summary>
    /// Text socket of the list server. Connect opens a TCP connection in the background and reports
    /// through the callbacks (on the socket's thread). Lines end with "\r\n" (a bare "\n" or NUL also
    /// ends one); each received line is split at spaces into a VarList, numeric words as int.
    /// </summary>
    public class TextSock
    {
        public delegate void OnConnected(TextSock sock);
        public delegate void OnConnectFailed(TextSock sock);
        public delegate void OnRecieveData(TextSock sock, ref VarList args);

        readonly OnConnected m_fnConnected;
        readonly OnConnectFailed m_fnConnectFailed;
        readonly OnRecieveData m_fnRecieveData;
        readonly object m_lock = new object();
        TcpClient m_client;
        /// <summary>
        /// Bumped by every Connect and Disconnect. A Run thread keeps the value it started with and
        /// stops calling back once the two differ.
        /// </summary>
        int m_nSession;
        string m_strAddr = string.Empty;
        int m_nPort;

        public TextSock(OnConnected connected, OnConnectFailed connectFailed, OnRecieveData recieveData)
        {
            m_fnConnected = connected;
            m_fnConnectFailed = connectFailed;
            m_fnRecieveData = recieveData;
        }

        public string GetDestAddr() { return m_strAddr; }
        public int GetDestPort() { return m_nPort; }

        /// <summary>
        /// Starts connecting; false only when the address is unusable. A connection still open is
        /// closed first.
        /// </summary>
        public bool Connect(string addr, int port)
        {
            if (string.IsNullOrEmpty(addr) || port <= 0 || port > 65535)
                return false;
            // Disconnect already bumps the session; the ++ below bumps it again, so the new
            // thread's number differs from every older thread's.
            Disconnect();
            TcpClient client = new TcpClient();
            int session;
            lock (m_lock)
            {
                m_strAddr = addr;
                m_nPort = port;
                m_client = client;
                session = ++m_nSession;
            }
            System.Threading.Thread thread = new System.Threading.Thread(() => Run(client, session, addr, port));
            thread.IsBackground = true;
            thread.Name = "TextSock";
            thread.Start();
            return true;
        }

        bool IsCurrent(int session)
        {
            lock (m_lock)
                return session == m_nSession;
        }

        void Run(TcpClient client, int session, string addr, int port)
        {
            try
            {
                client.Connect(addr, port);
            }
            catch (Exception)
            {
                if (IsCurrent(session) && m_fnConnectFailed != null)
                    m_fnConnectFailed(this);
                return;
            }
            if (!IsCurrent(session))
                return;
            if (m_fnConnected != null)
                m_fnConnected(this);

            StringBuilder line = new StringBuilder();
            byte[] buffer = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                int read;
                // IsCurrent is checked only between reads. A Read that is blocked ends when
                // Disconnect closes the client: it throws, and the loop ends in the catch.
                while (IsCurrent(session) && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    string text = Encoding.UTF8.GetString(buffer, 0, read);
                    foreach (char c in text)
                    {
                        if (c == '\n' || c == '\0')
                        {
                            // For example, "GO 12 x\r\n" dispatches "GO", 12, "x". Two terminators
                            // in a row, such as "a\n\0", dispatch an empty VarList for the second
                            // one. Text after the last terminator stays in line and is dropped
                            // when the loop ends.
                            Dispatch(line.ToString().TrimEnd('\r'), session);
                            line.Length = 0;
                        }
                        else
                        {
                            line.Append(c);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Closed by Disconnect or by the peer.
            }
        }

        void Dispatch(string line, int session)
        {
            // Checked again here because a line may be dispatched after another thread has already
            // started a new session.
            if (!IsCurrent(session) || m_fnRecieveData == null)
                return;
            VarList args = new VarList();
            foreach (string word in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int number;
                if (int.TryParse(word, out number))
                    args.AddInt(number);
                else
                    args.AddString(word);
            }
            m_fnRecieveData(this, ref args);
        }

        /// <summary>
        /// Sends one line (the terminator is added); false when not connected.
        /// </summary>
        public bool Send(string text)
        {
            // m_client is read under the lock, but the write happens outside it. A Close by
            // Disconnect racing this write throws, and Send returns false.
            TcpClient client;
            lock (m_lock)
                client = m_client;
            try
            {
                if (client == null || !client.Connected)
                    return false;
                byte[] bytes = Encoding.UTF8.GetBytes(text + "\r\n");
                client.GetStream().Write(bytes, 0, bytes.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Clearing m_client makes later Send calls return false. Closing outside the lock unblocks
        /// the reader thread. Calling this when never connected only bumps the session.
        /// </summary>
        public void Disconnect()
        {
            TcpClient client;
            lock (m_lock)
            {
                client = m_client;
                m_client = null;
                m_nSession++;
            }
            if (client != null)
                client.Close();
        }
    }
}
