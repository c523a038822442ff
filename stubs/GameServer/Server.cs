// Plain stand-in for the game's server, not a game: players join, name themselves and move; typed lines reach every client.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DarkRift;
using Scripts.Networking;

namespace GameServer
{
    /// <summary>Listens on 127.0.0.1 and speaks the framing in DarkRift's Message.cs. Usable in-process:
    /// new Server(0, writer), Start(), read Port, Send(line), Stop().</summary>
    public sealed class Server : IDisposable
    {
        public const float Speed = 4.5f, SpawnX = 64f, SpawnZ = 64f, Radius = 0.5f;
        public const int MaxNameLength = 16; // SpawnPlayer holds at most 16 name bytes
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        // Payload layouts it can decode for printing: type letter, colon, field name; s = chars to the end.
        private static readonly Dictionary<Tag, string> Received = new Dictionary<Tag, string>
        {
            [Tag.SetPlayerName] = "i:index s:name",
            [Tag.UpdatePlayerName] = "i:index",
            [Tag.MovePlayer] = "l:input f:duration f:headingX f:headingZ",
            [Tag.UsePlayerAbility] = "u:action f:x f:z",
        };
        private static readonly Dictionary<Tag, string> Sent = new Dictionary<Tag, string>
        {
            [Tag.SpawnPlayer] = "u:id i:index f:x f:z f:radius s:name",
            [Tag.UpdatePlayerName] = "i:index s:name",
            [Tag.MovePlayer] = "i:index l:tick f:x f:z b:interpolate",
            [Tag.DespawnPlayer] = "i:index l:tick f:x f:z b:interpolate",
        };

        private sealed class Peer
        {
            public ushort Id;
            public int Index;
            public TcpClient Tcp;
            public NetworkStream Stream;
            public readonly object WriteLock = new object();
            public float X = SpawnX, Z = SpawnZ;
            public string Name = "";
        }

        private readonly object sync = new object(); // guards the peers and orders what is sent
        private readonly List<Peer> peers = new List<Peer>();
        private readonly TextWriter log;
        private readonly int requestedPort;
        private TcpListener listener;
        private bool stopping;
        private ushort lastId;
        private int lastIndex;

        /// <param name="port">0 picks a free port, read from Port after Start.</param>
        /// <param name="log">Gets one line per message received and sent; null prints nothing.</param>
        public Server(int port = 4296, TextWriter log = null)
        {
            if (port < 0 || port > 65535) throw new ArgumentOutOfRangeException(nameof(port));
            requestedPort = port;
            this.log = TextWriter.Synchronized(log ?? TextWriter.Null);
        }

        public int Port { get; private set; }

        public void Start()
        {
            lock (sync)
            {
                if (listener != null) throw new InvalidOperationException("Already started.");
                listener = new TcpListener(IPAddress.Loopback, requestedPort);
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            }
            Print("listening on 127.0.0.1:" + Port);
            new Thread(Accept) { IsBackground = true, Name = "GameServer accept" }.Start();
        }

        /// <summary>Closes the listener and every connection, without despawn messages.</summary>
        public void Stop()
        {
            List<Peer> closing;
            lock (sync)
            {
                if (listener == null || stopping) return;
                stopping = true;
                listener.Stop();
                closing = new List<Peer>(peers);
                peers.Clear();
            }
            foreach (Peer peer in closing) peer.Tcp.Dispose();
            Print("stopped");
        }

        public void Dispose() => Stop();

        /// <summary>Does what a typed console line does: a Tag name, then values u: ushort, i: int, l: long,
        /// f: float (invariant), b: byte, s: characters (the rest of the token), e.g.
        /// "SpawnEnemy i:1 f:66 f:64 f:0.5"; sent to every client. A bad line prints an error, sends nothing
        /// and returns false.</summary>
        public bool Send(string line)
        {
            string[] tokens = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 0) return false;
            if (!char.IsLetter(tokens[0][0]) || !Enum.TryParse(tokens[0], true, out Tag tag) || !Enum.IsDefined(tag))
            {
                Print("error: unknown tag \"" + tokens[0] + "\"; nothing sent");
                return false;
            }
            using (DarkRiftWriter writer = DarkRiftWriter.Create())
            {
                for (int i = 1; i < tokens.Length; i++)
                {
                    string token = tokens[i], value = token.Length >= 2 && token[1] == ':' ? token.Substring(2) : null;
                    bool ok = value != null;
                    if (ok)
                        switch (token[0])
                        {
                            case 'u': ok = ushort.TryParse(value, NumberStyles.Integer, Invariant, out ushort u); if (ok) writer.Write(u); break;
                            case 'i': ok = int.TryParse(value, NumberStyles.Integer, Invariant, out int n); if (ok) writer.Write(n); break;
                            case 'l': ok = long.TryParse(value, NumberStyles.Integer, Invariant, out long l); if (ok) writer.Write(l); break;
                            case 'f': ok = float.TryParse(value, NumberStyles.Float, Invariant, out float f); if (ok) writer.Write(f); break;
                            case 'b': ok = byte.TryParse(value, NumberStyles.Integer, Invariant, out byte b); if (ok) writer.Write(b); break;
                            case 's': ok = value.All(c => c < 128); if (ok) foreach (char c in value) writer.Write(c); break;
                            default: ok = false; break;
                        }
                    if (!ok)
                    {
                        Print("error: bad value \"" + token + "\" (use u: i: l: f: b: s:); nothing sent");
                        return false;
                    }
                }
                using (Message message = Message.Create((ushort)tag, writer))
                    lock (sync) SendTo(peers, message, string.Join(" ", tokens, 1, tokens.Length - 1));
            }
            return true;
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); }
                catch (Exception) { return; } // stopped
                Peer peer;
                lock (sync)
                {
                    if (stopping) { tcp.Dispose(); return; }
                    tcp.NoDelay = true;
                    peer = new Peer { Id = ++lastId, Index = ++lastIndex, Tcp = tcp, Stream = tcp.GetStream() };
                    peer.Stream.WriteTimeout = 5000; // a client that stops reading is dropped, not waited for
                    Print("client " + peer.Id + " connected from " + tcp.Client.RemoteEndPoint + ", player index " + peer.Index);
                    try { lock (peer.WriteLock) Message.WriteIdFrame(peer.Stream, peer.Id); }
                    catch (Exception e) { Print("client " + peer.Id + " lost: " + e.Message); tcp.Dispose(); continue; }
                    peers.Add(peer);
                    SendTo(peers, SpawnMessage(peer));
                    foreach (Peer other in peers.Where(p => p != peer).ToList()) SendTo(new[] { peer }, SpawnMessage(other));
                }
                new Thread(() => Receive(peer)) { IsBackground = true, Name = "GameServer client " + peer.Id }.Start();
            }
        }

        private void Receive(Peer peer)
        {
            try
            {
                Message message;
                while ((message = Message.ReadFrame(peer.Stream, out _)) != null)
                    lock (sync) Handle(peer, message);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidDataException) { }
            catch (Exception e) { Print("error handling client " + peer.Id + ": " + e); }
            lock (sync)
            {
                peer.Tcp.Dispose();
                if (!peers.Remove(peer)) return; // stopped
                Print("client " + peer.Id + " disconnected");
                SendTo(peers, Build(Tag.DespawnPlayer, w => { w.Write(peer.Index); w.Write(0L); w.Write(peer.X); w.Write(peer.Z); w.Write((byte)0); }));
            }
        }

        private void Handle(Peer from, Message message)
        {
            Tag tag = (Tag)message.Tag;
            string tagName = TagName(tag);
            if (message.IsPingMessage)
            {
                Print("received " + tagName + " ping from client " + from.Id);
                using (Message ack = Message.CreateEmpty(message.Tag))
                {
                    ack.MakePingAcknowledgementMessage(message);
                    SendTo(new[] { from }, ack, "ping acknowledgement");
                }
                return;
            }
            Received.TryGetValue(tag, out string layout);
            string values = Decode(message, layout);
            Print("received " + tagName + " from client " + from.Id + ": " + (values ?? message.DataLength + " bytes" + (layout == null ? "" : ", malformed, ignored")));
            if (values == null) return;

            using (DarkRiftReader reader = message.GetReader())
                switch (tag)
                {
                    case Tag.SetPlayerName:
                        reader.ReadInt32(); // the index the client gives; the name goes to the sender's own player
                        from.Name = ReadName(reader);
                        SendTo(peers.Where(p => p != from), NameMessage(from));
                        break;
                    case Tag.UpdatePlayerName:
                        int index = reader.ReadInt32();
                        Peer named = peers.Find(p => p.Index == index);
                        if (named == null) Print("no player has index " + index + "; no answer");
                        else SendTo(new[] { from }, NameMessage(named));
                        break;
                    case Tag.MovePlayer:
                        long input = reader.ReadInt64();
                        float duration = reader.ReadSingle(), headingX = reader.ReadSingle(), headingZ = reader.ReadSingle();
                        from.X += headingX * Speed * duration;
                        from.Z += headingZ * Speed * duration;
                        SendTo(peers, Build(Tag.MovePlayer, w => { w.Write(from.Index); w.Write(input); w.Write(from.X); w.Write(from.Z); w.Write((byte)1); }));
                        break;
                }
        }

        private static Message SpawnMessage(Peer p) => Build(Tag.SpawnPlayer, w =>
        {
            w.Write(p.Id); w.Write(p.Index); w.Write(p.X); w.Write(p.Z); w.Write(Radius);
            foreach (char c in p.Name) w.Write(c);
        });

        private static Message NameMessage(Peer p) => Build(Tag.UpdatePlayerName, w =>
        {
            w.Write(p.Index);
            foreach (char c in p.Name) w.Write(c);
        });

        private static Message Build(Tag tag, Action<DarkRiftWriter> write)
        {
            using (DarkRiftWriter writer = DarkRiftWriter.Create())
            {
                write(writer);
                return Message.Create((ushort)tag, writer);
            }
        }

        private static string ReadName(DarkRiftReader reader)
        {
            char[] name = new char[Math.Min(reader.Length - reader.Position, MaxNameLength)];
            for (int i = 0; i < name.Length; i++) name[i] = reader.ReadChar();
            return new string(name);
        }

        /// <summary>Writes to each peer under its own lock and prints one line; a peer whose write fails is closed
        /// (its receive thread then despawns it). Called under sync.</summary>
        private void SendTo(IEnumerable<Peer> to, Message message, string values = null)
        {
            List<Peer> list = to.ToList();
            Tag tag = (Tag)message.Tag;
            string layout = null;
            if (values == null && Sent.TryGetValue(tag, out layout)) values = Decode(message, layout);
            Print("sent " + TagName(tag)
                + (list.Count == 0 ? " to no client" : (list.Count == 1 ? " to client " : " to clients ") + string.Join(", ", list.Select(p => p.Id)))
                + ": " + (values ?? message.DataLength + " bytes"));
            foreach (Peer peer in list)
            {
                try { lock (peer.WriteLock) Message.WriteFrame(peer.Stream, message, SendMode.Reliable); }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
                {
                    Print("client " + peer.Id + " lost: " + e.Message);
                    peer.Tcp.Dispose();
                }
            }
        }

        /// <summary>"name=value ..." when the payload fits the layout exactly, else null.</summary>
        private static string Decode(Message message, string layout)
        {
            if (layout == null) return null;
            List<string> parts = new List<string>();
            using (DarkRiftReader r = message.GetReader())
            {
                try
                {
                    foreach (string field in layout.Split(' '))
                    {
                        string name = field.Substring(2);
                        switch (field[0])
                        {
                            case 'u': parts.Add(name + "=" + r.ReadUInt16()); break;
                            case 'i': parts.Add(name + "=" + r.ReadInt32()); break;
                            case 'l': parts.Add(name + "=" + r.ReadInt64()); break;
                            case 'f': parts.Add(name + "=" + r.ReadSingle().ToString(Invariant)); break;
                            case 'b': parts.Add(name + "=" + r.ReadByte()); break;
                            case 's':
                                string s = "";
                                while (r.Position < r.Length) s += r.ReadChar();
                                parts.Add(name + "=\"" + s + "\"");
                                break;
                        }
                    }
                }
                catch (EndOfStreamException) { return null; }
                return r.Position == r.Length ? string.Join(" ", parts) : null;
            }
        }

        private static string TagName(Tag tag) => Enum.IsDefined(tag) ? tag.ToString() : "tag " + (ushort)tag;

        private void Print(string line) => log.WriteLine(line);
    }
}
