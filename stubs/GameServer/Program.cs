// Stand-in for the game's servers (list server, game server, head-picture service and billing's pay check) on 127.0.0.1: a plain stand-in, not a game server.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Settings from server.json beside the program (or --config PATH), each overridable on the
    /// command line: --listPort N --gamePort N --headPort N --serverName NAME --world PATH.
    /// </summary>
    public class Settings
    {
        public int ListPort = 7100;
        public int GamePort = 7101;
        public int HeadPort = 7102;
        public string ServerName = "Local";
        public string WorldFile = "world.json";

        public static Settings Load(string[] args)
        {
            Settings settings = new Settings();
            string config = Path.Combine(AppContext.BaseDirectory, "server.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
                if (args[i] == "--config") config = args[i + 1];
            string dir = Path.GetDirectoryName(Path.GetFullPath(config));
            if (File.Exists(config))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(config)))
                {
                    JsonElement root = doc.RootElement, value;
                    if (root.TryGetProperty("listPort", out value)) settings.ListPort = value.GetInt32();
                    if (root.TryGetProperty("gamePort", out value)) settings.GamePort = value.GetInt32();
                    if (root.TryGetProperty("headPort", out value)) settings.HeadPort = value.GetInt32();
                    if (root.TryGetProperty("serverName", out value)) settings.ServerName = value.GetString();
                    if (root.TryGetProperty("world", out value)) settings.WorldFile = value.GetString();
                }
            }
            settings.WorldFile = Path.Combine(dir, settings.WorldFile);
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--listPort": settings.ListPort = int.Parse(args[i + 1]); break;
                    case "--gamePort": settings.GamePort = int.Parse(args[i + 1]); break;
                    case "--headPort": settings.HeadPort = int.Parse(args[i + 1]); break;
                    case "--serverName": settings.ServerName = args[i + 1]; break;
                    case "--world": settings.WorldFile = Path.GetFullPath(args[i + 1]); break;
                }
            }
            // The list reply is split at spaces, so the name is one word.
            settings.ServerName = settings.ServerName.Replace(' ', '_');
            return settings;
        }
    }

    public class Server
    {
        public readonly Settings Settings;
        public readonly World World;
        public readonly RoleStore Roles = new RoleStore();
        public readonly HeadPictures HeadPictures = new HeadPictures();
        TcpListener m_list;
        TcpListener m_game;
        int m_nSession;

        public Server(Settings settings)
        {
            Settings = settings;
            World = World.Load(settings.WorldFile);
        }

        public static void Log(string line)
        {
            lock (typeof(Server))
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
        }

        /// <summary>
        /// Opens the ports (0 picks a free one; the ports taken are written back to Settings) and
        /// serves them on background threads.
        /// </summary>
        public void Start()
        {
            m_list = new TcpListener(IPAddress.Loopback, Settings.ListPort);
            m_game = new TcpListener(IPAddress.Loopback, Settings.GamePort);
            m_list.Start();
            m_game.Start();
            Settings.ListPort = ((IPEndPoint)m_list.LocalEndpoint).Port;
            Settings.GamePort = ((IPEndPoint)m_game.LocalEndpoint).Port;
            Settings.HeadPort = HeadPictures.Start(Settings.HeadPort);
            Spawn(() => Accept(m_list, ServeList));
            Spawn(() => Accept(m_game, client => new GameSession(this, client, Interlocked.Increment(ref m_nSession)).Run()));
            Log(string.Format("list server 127.0.0.1:{0}, game server 127.0.0.1:{1}, head pictures 127.0.0.1:{2}, world {3}",
                Settings.ListPort, Settings.GamePort, Settings.HeadPort, Settings.WorldFile));
        }

        public void Stop()
        {
            m_list.Stop();
            m_game.Stop();
            HeadPictures.Stop();
        }

        static void Spawn(ThreadStart start)
        {
            Thread thread = new Thread(start);
            thread.IsBackground = true;
            thread.Start();
        }

        static void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    Spawn(() =>
                    {
                        try { serve(client); }
                        catch (Exception e) { Log("connection error: " + e.Message); }
                        finally { client.Close(); }
                    });
                }
            }
            catch (SocketException)
            {
                // Stopped.
            }
        }

        /// <summary>
        /// Text protocol of the list server: each line is a request; "svrlist ..." is answered with
        /// "svrlist NAME ADDR PORT LOAD". The client hangs up after one reply.
        /// </summary>
        void ServeList(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            StringBuilder line = new StringBuilder();
            byte[] buffer = new byte[1024];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                foreach (char c in Encoding.UTF8.GetString(buffer, 0, read))
                {
                    if (c != '\n' && c != '\0')
                    {
                        line.Append(c);
                        continue;
                    }
                    string request = line.ToString().TrimEnd('\r');
                    line.Length = 0;
                    Log("[list] <- " + request);
                    if (!request.StartsWith("svrlist"))
                        continue;
                    string reply = string.Format("svrlist {0} 127.0.0.1 {1} 0", Settings.ServerName, Settings.GamePort);
                    byte[] bytes = Encoding.UTF8.GetBytes(reply + "\r\n");
                    stream.Write(bytes, 0, bytes.Length);
                    Log("[list] -> " + reply);
                }
            }
        }

        public static void Main(string[] args)
        {
            Server server = new Server(Settings.Load(args));
            server.Start();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
