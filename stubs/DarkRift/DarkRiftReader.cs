// Replaces the DarkRift networking library: reads a message payload, big-endian, one byte per ASCII character.
using System;
using System.Buffers.Binary;
using System.IO;

namespace DarkRift
{
    public sealed class DarkRiftReader : IDisposable
    {
        private readonly byte[] data;

        internal DarkRiftReader(byte[] data) { this.data = data; }

        /// <summary>Length of the payload in bytes.</summary>
        public int Length => data.Length;
        /// <summary>Bytes read so far.</summary>
        public int Position { get; private set; }

        private ReadOnlySpan<byte> Take(int count)
        {
            if (Position + count > data.Length)
                throw new EndOfStreamException($"Cannot read {count} byte(s) at position {Position} of a {data.Length}-byte message.");
            ReadOnlySpan<byte> span = data.AsSpan(Position, count);
            Position += count;
            return span;
        }

        public byte ReadByte() => Take(1)[0];
        public char ReadChar() => (char)Take(1)[0];
        public ushort ReadUInt16() => BinaryPrimitives.ReadUInt16BigEndian(Take(2));
        public int ReadInt32() => BinaryPrimitives.ReadInt32BigEndian(Take(4));
        public long ReadInt64() => BinaryPrimitives.ReadInt64BigEndian(Take(8));
        public float ReadSingle() => BinaryPrimitives.ReadSingleBigEndian(Take(4));

        public void Dispose() { }
    }
}
