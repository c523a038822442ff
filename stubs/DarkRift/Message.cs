// Replaces the DarkRift networking library: a tagged message and the framing that carries it over TCP.
//
// Framing, used by the client and the server stand-in alike. One TCP connection carries both send
// modes. Every value is big-endian, as in the payloads. Each frame is:
//   int32  N, the payload length in bytes (0 .. MaxPayloadLength)
//   byte   flags: 1 = ping, 2 = ping acknowledgement, 4 = client ID assignment, 8 = sent Reliable
//   ushort tag
//   ushort ping code, present only when flags has 1 or 2; an acknowledgement repeats its ping's code
//   N bytes of payload
// The server's first frame on a new connection gives the client its ID: flags 4, tag 0, and a
// 2-byte payload holding the ushort ID. Only after it does the client count as Connected.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Threading;

namespace DarkRift
{
    public sealed class Message : IDisposable
    {
        public const int MaxPayloadLength = 1 << 20;
        private const byte PingFlag = 1, AckFlag = 2, IdFlag = 4, ReliableFlag = 8;
        private static int lastPingCode;

        private readonly byte[] data;
        private byte flags;

        public ushort Tag { get; }
        /// <summary>Identifies a ping and its acknowledgement; set by MakePingMessage.</summary>
        public ushort PingCode { get; private set; }
        public int DataLength => data.Length;
        public bool IsPingMessage => (flags & PingFlag) != 0;
        public bool IsPingAcknowledgementMessage => (flags & AckFlag) != 0;

        private Message(ushort tag, byte[] data, byte flags, ushort pingCode)
        {
            Tag = tag; this.data = data; this.flags = flags; PingCode = pingCode;
        }

        /// <summary>A message carrying a copy of the bytes written so far.</summary>
        public static Message Create(ushort tag, DarkRiftWriter writer) => new Message(tag, writer.ToArray(), 0, 0);
        public static Message CreateEmpty(ushort tag) => new Message(tag, Array.Empty<byte>(), 0, 0);

        /// <summary>A fresh reader over the payload, starting at position 0.</summary>
        public DarkRiftReader GetReader() => new DarkRiftReader(data);

        /// <summary>An independent copy (the payload is never changed, so it is shared).</summary>
        public Message Clone() => new Message(Tag, data, flags, PingCode);

        /// <summary>Marks this message as a ping with a new ping code; the client times it until its acknowledgement.</summary>
        public void MakePingMessage()
        {
            flags = (byte)((flags | PingFlag) & ~AckFlag);
            PingCode = (ushort)Interlocked.Increment(ref lastPingCode);
        }

        /// <summary>Marks this message as the acknowledgement of the given ping.</summary>
        public void MakePingAcknowledgementMessage(Message ping)
        {
            if (!ping.IsPingMessage) throw new ArgumentException("The message is not a ping.", nameof(ping));
            flags = (byte)((flags | AckFlag) & ~PingFlag);
            PingCode = ping.PingCode;
        }

        public void Dispose() { }

        /// <summary>Writes one frame in a single Write call; callers sharing a stream must lock around it.</summary>
        public static void WriteFrame(Stream stream, Message message, SendMode sendMode) =>
            WriteFrame(stream, message, (byte)(message.flags | (sendMode == SendMode.Reliable ? ReliableFlag : 0)));

        private static void WriteFrame(Stream stream, Message message, byte flags)
        {
            bool ping = (flags & (PingFlag | AckFlag)) != 0;
            int header = 7 + (ping ? 2 : 0);
            byte[] frame = new byte[header + message.data.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, message.data.Length);
            frame[4] = flags;
            BinaryPrimitives.WriteUInt16BigEndian(frame.AsSpan(5), message.Tag);
            if (ping) BinaryPrimitives.WriteUInt16BigEndian(frame.AsSpan(7), message.PingCode);
            message.data.CopyTo(frame, header);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>Reads one frame; null when the stream ends cleanly between frames. A truncated
        /// frame throws EndOfStreamException, a bad length InvalidDataException.</summary>
        public static Message ReadFrame(Stream stream, out SendMode sendMode)
        {
            sendMode = SendMode.Unreliable;
            byte[] header = new byte[7];
            int got = stream.ReadAtLeast(header, header.Length, throwOnEndOfStream: false);
            if (got == 0) return null;
            if (got < header.Length) throw new EndOfStreamException("The stream ended inside a frame header.");
            int length = BinaryPrimitives.ReadInt32BigEndian(header);
            if (length < 0 || length > MaxPayloadLength) throw new InvalidDataException("Bad frame length " + length + ".");
            byte flags = header[4];
            ushort tag = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(5));
            ushort pingCode = 0;
            if ((flags & (PingFlag | AckFlag)) != 0)
            {
                stream.ReadExactly(header, 0, 2);
                pingCode = BinaryPrimitives.ReadUInt16BigEndian(header);
            }
            byte[] data = new byte[length];
            stream.ReadExactly(data, 0, length);
            if ((flags & ReliableFlag) != 0) sendMode = SendMode.Reliable;
            return new Message(tag, data, (byte)(flags & (PingFlag | AckFlag | IdFlag)), pingCode);
        }

        /// <summary>Writes the frame that gives a client its ID (the server's first frame).</summary>
        public static void WriteIdFrame(Stream stream, ushort id)
        {
            byte[] data = new byte[2];
            BinaryPrimitives.WriteUInt16BigEndian(data, id);
            WriteFrame(stream, new Message(0, data, IdFlag, 0), (byte)(IdFlag | ReliableFlag));
        }

        /// <summary>Reads the ID frame; throws InvalidDataException for any other frame, EndOfStreamException when none comes.</summary>
        public static ushort ReadIdFrame(Stream stream)
        {
            Message message = ReadFrame(stream, out _) ?? throw new EndOfStreamException("The server closed the connection before giving an ID.");
            if ((message.flags & IdFlag) == 0 || message.data.Length != 2) throw new InvalidDataException("The first frame did not give an ID.");
            return BinaryPrimitives.ReadUInt16BigEndian(message.data);
        }
    }
}
