// Stand-in for the Photon cloud's part of a Fusion Shared session: a session between the game's processes on this machine,
// over loopback. The process that creates a session listens on a free loopback port and writes that port under the room's
// name in the temporary folder's "fusion-sessions" folder, where a process that joins by the room code finds it. The
// creating process is the master client and relays: what a player sends goes to every other player. What a player sends in
// a tick goes as one line of JSON, so that the others take it whole (spawns, despawns, the [Networked] values and places that
// changed, RPCs; a player joining or leaving). When the creating process leaves, the session closes for all.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;

namespace Fusion
{
    internal class SessionMessage
    {
        public string Type;
        public int From;
        public int Tick;
        public int Player;
        public List<int> Players;
        public string Reason;
        public uint Id;
        public string Prefab;
        public string Scene;
        public int InputAuthority;
        public int StateAuthority;
        public string Place;
        public List<SessionValue> Values;
        public int Behaviour;
        public string Method;
        public List<string> Args;
        public int Target;
    }

    // One [Networked] value (Element -1) or element of a networked array, or an object's place (Property null).
    internal class SessionValue
    {
        public uint Id;
        public int Behaviour;
        public string Property;
        public int Element = -1;
        public string Value;
    }

    internal class Session
    {
        static string Folder => Path.Combine(Path.GetTempPath(), "fusion-sessions");

        class Peer
        {
            public int Player;
            public TcpClient Client;
            public StreamWriter Writer;
        }

        readonly List<Peer> _peers = new List<Peer>();
        readonly List<SessionMessage> _pending = new List<SessionMessage>();
        TcpListener _listener;
        string _file;
        int _nextPlayer = 1;
        volatile bool _closed;

        public readonly ConcurrentQueue<SessionMessage> Received = new ConcurrentQueue<SessionMessage>();
        public int LocalPlayer { get; private set; }
        public bool IsMaster => _listener != null;
        public List<int> Players { get; private set; } = new List<int>();
        public Func<bool> IsOpen = () => true;

        // The running session of that name, or null (reason: why none was joined).
        public static Session Join(string name, out ShutdownReason reason)
        {
            reason = ShutdownReason.GameNotFound;
            var file = Path.Combine(Folder, name);
            if (!File.Exists(file) || !int.TryParse(File.ReadAllText(file), out var port))
                return null;
            var client = new TcpClient();
            try { client.Connect(IPAddress.Loopback, port); }
            catch (SocketException) { client.Dispose(); return null; }
            var peer = new Peer { Client = client, Writer = new StreamWriter(client.GetStream()) { AutoFlush = true } };
            var reader = new StreamReader(client.GetStream());
            Write(peer, new SessionMessage { Type = "join" });
            var welcome = Read(reader);
            if (welcome == null || welcome.Type != "welcome")
            {
                reason = welcome?.Type == "refused" ? (ShutdownReason)Enum.Parse(typeof(ShutdownReason), welcome.Reason) : ShutdownReason.GameNotFound;
                client.Dispose();
                return null;
            }
            var session = new Session { LocalPlayer = welcome.Player, Players = welcome.Players };
            peer.Player = 0;
            session._peers.Add(peer);
            session.Listen(peer, reader);
            return session;
        }

        // A new session of that name, with this process as its master client.
        public static Session Create(string name)
        {
            var session = new Session { LocalPlayer = 0, Players = { 0 } };
            session._listener = new TcpListener(IPAddress.Loopback, 0);
            session._listener.Start();
            Directory.CreateDirectory(Folder);
            session._file = Path.Combine(Folder, name);
            File.WriteAllText(session._file, ((IPEndPoint)session._listener.LocalEndpoint).Port.ToString());
            new Thread(session.Accept) { IsBackground = true }.Start();
            return session;
        }

        void Accept()
        {
            while (!_closed)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                var peer = new Peer { Client = client, Writer = new StreamWriter(client.GetStream()) { AutoFlush = true } };
                var reader = new StreamReader(client.GetStream());
                if (Read(reader)?.Type != "join")
                {
                    client.Dispose();
                    continue;
                }
                if (!IsOpen())
                {
                    Write(peer, new SessionMessage { Type = "refused", Reason = ShutdownReason.GameClosed.ToString() });
                    client.Dispose();
                    continue;
                }
                lock (_peers)
                {
                    peer.Player = _nextPlayer++;
                    Players.Add(peer.Player);
                    Write(peer, new SessionMessage { Type = "welcome", Player = peer.Player, Players = Players.ToList() });
                    var joined = new SessionMessage { Type = "joined", Player = peer.Player };
                    foreach (var other in _peers)
                        Write(other, joined);
                    _peers.Add(peer);
                    Received.Enqueue(joined);
                }
                Listen(peer, reader);
            }
        }

        // Reads a peer's messages on a thread of their own; the master passes each on to the other players.
        void Listen(Peer peer, StreamReader reader)
        {
            new Thread(() =>
            {
                string line;
                while (!_closed && (line = ReadLine(reader)) != null)
                {
                    if (IsMaster)
                        lock (_peers)
                            foreach (var other in _peers.Where(p => p != peer))
                                WriteLine(other, line);
                    foreach (var message in JsonConvert.DeserializeObject<List<SessionMessage>>(line))
                    {
                        if (message.Type == "joined" || message.Type == "left")
                            lock (_peers)
                                if (message.Type == "joined") Players.Add(message.Player); else Players.Remove(message.Player);
                        Received.Enqueue(message);
                    }
                }
                if (_closed)
                    return;
                if (IsMaster)
                {
                    var left = new SessionMessage { Type = "left", Player = peer.Player };
                    lock (_peers)
                    {
                        _peers.Remove(peer);
                        Players.Remove(peer.Player);
                        foreach (var other in _peers)
                            Write(other, left);
                    }
                    Received.Enqueue(left);
                }
                else
                    Received.Enqueue(new SessionMessage { Type = "closed" });
            }) { IsBackground = true }.Start();
        }

        public void Send(SessionMessage message)
        {
            message.From = LocalPlayer;
            _pending.Add(message);
        }

        // What was sent since the last flush goes to the others as one line.
        public void Flush()
        {
            if (_pending.Count == 0)
                return;
            var line = JsonConvert.SerializeObject(_pending);
            _pending.Clear();
            lock (_peers)
                foreach (var peer in _peers)
                    WriteLine(peer, line);
        }

        public void Close()
        {
            Flush();
            _closed = true;
            if (_file != null && File.Exists(_file))
                File.Delete(_file);
            _listener?.Stop();
            lock (_peers)
            {
                foreach (var peer in _peers)
                    peer.Client.Dispose();
                _peers.Clear();
            }
        }

        static void Write(Peer peer, SessionMessage message) => WriteLine(peer, JsonConvert.SerializeObject(new[] { message }));

        static void WriteLine(Peer peer, string line)
        {
            try { peer.Writer.WriteLine(line); }
            catch (Exception) { }
        }

        static string ReadLine(StreamReader reader)
        {
            try { return reader.ReadLine(); }
            catch (Exception) { return null; }
        }

        static SessionMessage Read(StreamReader reader)
        {
            var line = ReadLine(reader);
            return line == null ? null : JsonConvert.DeserializeObject<List<SessionMessage>>(line)[0];
        }
    }
}
