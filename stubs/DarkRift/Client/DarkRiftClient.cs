// Replaces the DarkRift networking library: the client end of one TCP connection (framing in Message.cs).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DarkRift.Client
{
    public sealed class DarkRiftClient : IDisposable
    {
        private readonly object sendLock = new object();
        private TcpClient tcp;
        private NetworkStream stream;
        private volatile ConnectionState state;
        private int connection; // counts connection attempts, so a stale attempt or receive thread cannot touch a newer one

        /// <summary>Given by the server's first frame; 0 before.</summary>
        public ushort ID { get; private set; }
        /// <summary>Connecting while connecting, Connected only once the ID has arrived.</summary>
        public ConnectionState ConnectionState => state;
        public RoundTripTimeHelper RoundTripTime { get; } = new RoundTripTimeHelper();
        /// <summary>Raised on the receive thread, once per message, in arrival order.</summary>
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;
        /// <summary>Raised once when a connection ends, by either side.</summary>
        public event EventHandler Disconnected;

        /// <summary>Connects and waits for the ID; throws (and reads Disconnected) on failure.</summary>
        public void Connect(IPAddress ip, int port) => Connect(ip, port, BeginConnecting());

        /// <summary>Reads Connecting at once and connects on a pool thread; the callback (on that
        /// thread) gets null on success, else the exception.</summary>
        public void ConnectInBackground(IPAddress ip, int port, Action<Exception> callback = null)
        {
            int attempt = BeginConnecting();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Exception error = null;
                try { Connect(ip, port, attempt); } catch (Exception e) { error = e; }
                callback?.Invoke(error);
            });
        }

        private int BeginConnecting()
        {
            lock (sendLock)
            {
                if (state != ConnectionState.Disconnected) throw new InvalidOperationException("The client is already " + state + ".");
                state = ConnectionState.Connecting;
                return ++connection;
            }
        }

        private void Connect(IPAddress ip, int port, int attempt)
        {
            TcpClient client = new TcpClient(ip.AddressFamily) { NoDelay = true };
            try
            {
                client.Connect(ip, port);
                NetworkStream s = client.GetStream();
                s.ReadTimeout = 10000;
                ushort id = Message.ReadIdFrame(s);
                s.ReadTimeout = Timeout.Infinite;
                lock (sendLock)
                {
                    if (attempt != connection) throw new IOException("Disconnected while connecting.");
                    tcp = client; stream = s; ID = id;
                    state = ConnectionState.Connected;
                }
                new Thread(() => Receive(s, attempt)) { IsBackground = true, Name = "DarkRift receive" }.Start();
            }
            catch
            {
                client.Dispose();
                lock (sendLock) if (attempt == connection) state = ConnectionState.Disconnected;
                throw;
            }
        }

        /// <summary>False when not connected or the connection failed while writing.</summary>
        public bool SendMessage(Message message, SendMode sendMode)
        {
            int current;
            lock (sendLock)
            {
                if (state != ConnectionState.Connected) return false;
                current = connection;
                if (message.IsPingMessage) RoundTripTime.RecordOutboundPing(message.PingCode);
                try { Message.WriteFrame(stream, message, sendMode); return true; }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }
            }
            Close(current);
            return false;
        }

        /// <summary>Closes the connection; false if there was none.</summary>
        public bool Disconnect()
        {
            int current;
            lock (sendLock)
            {
                if (state == ConnectionState.Connecting) { connection++; state = ConnectionState.Disconnected; return true; }
                if (state != ConnectionState.Connected) return false;
                state = ConnectionState.Disconnecting;
                current = connection;
            }
            return Close(current);
        }

        public void Dispose() => Disconnect();

        private void Receive(NetworkStream s, int current)
        {
            try
            {
                while (true)
                {
                    Message message = Message.ReadFrame(s, out SendMode mode);
                    if (message == null) break;
                    if (message.IsPingAcknowledgementMessage) RoundTripTime.RecordInboundPing(message.PingCode);
                    try { MessageReceived?.Invoke(this, new MessageReceivedEventArgs(message, mode)); }
                    catch (Exception e) { Console.Error.WriteLine("A MessageReceived handler threw: " + e); }
                }
            }
            catch (Exception) { } // the connection failed or was closed here
            Close(current);
        }

        private bool Close(int current)
        {
            TcpClient closing;
            lock (sendLock)
            {
                if (current != connection || tcp == null) return false;
                closing = tcp; tcp = null; stream = null;
                state = ConnectionState.Disconnected;
            }
            closing.Dispose();
            Disconnected?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }

    /// <summary>Round trip of pings, in seconds: from sending a message marked as a ping to receiving its acknowledgement.</summary>
    public sealed class RoundTripTimeHelper
    {
        private readonly ConcurrentDictionary<ushort, long> sent = new ConcurrentDictionary<ushort, long>();
        private float latest, smoothed;

        /// <summary>Weight of a new sample in SmothedRtt.</summary>
        public const float SmoothingFactor = 0.2f;
        public float LatestRtt => Volatile.Read(ref latest);
        /// <summary>Exponential average of the samples; the first sample is taken as is.</summary>
        public float SmothedRtt => Volatile.Read(ref smoothed);
        public int SampleCount { get; private set; }

        internal void RecordOutboundPing(ushort code) => sent[code] = Stopwatch.GetTimestamp();

        internal void RecordInboundPing(ushort code)
        {
            if (!sent.TryRemove(code, out long start)) return;
            float rtt = (float)Stopwatch.GetElapsedTime(start).TotalSeconds;
            lock (sent)
            {
                Volatile.Write(ref latest, rtt);
                Volatile.Write(ref smoothed, SampleCount == 0 ? rtt : smoothed + SmoothingFactor * (rtt - smoothed));
                SampleCount++;
            }
        }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        private readonly Message message;

        public MessageReceivedEventArgs(Message message, SendMode sendMode)
        {
            this.message = message.Clone();
        }

        /// <summary>Every call returns its own copy, so each reader may dispose it.</summary>
        public Message GetMessage() => message.Clone();
    }
}
