// Replaces the DarkRift networking library: writes a message payload, big-endian, one byte per ASCII character.
using System;
using System.Buffers.Binary;

namespace DarkRift
{
    public sealed class DarkRiftWriter : IDisposable
    {
        private byte[] buffer = new byte[32];

        /// <summary>Number of bytes written so far.</summary>
        public int Length { get; private set; }

        private DarkRiftWriter() { }

        public static DarkRiftWriter Create() => new DarkRiftWriter();

        private Span<byte> Grow(int count)
        {
            if (Length + count > buffer.Length) Array.Resize(ref buffer, Math.Max(buffer.Length * 2, Length + count));
            Span<byte> span = buffer.AsSpan(Length, count);
            Length += count;
            return span;
        }

        public void Write(byte value) => Grow(1)[0] = value;
        /// <summary>One byte: characters above 127 are written as '?'.</summary>
        public void Write(char value) => Grow(1)[0] = value < 128 ? (byte)value : (byte)'?';
        public void Write(ushort value) => BinaryPrimitives.WriteUInt16BigEndian(Grow(2), value);
        public void Write(int value) => BinaryPrimitives.WriteInt32BigEndian(Grow(4), value);
        public void Write(long value) => BinaryPrimitives.WriteInt64BigEndian(Grow(8), value);
        public void Write(float value) => BinaryPrimitives.WriteSingleBigEndian(Grow(4), value);

        /// <summary>A copy of the bytes written so far.</summary>
        public byte[] ToArray() => buffer.AsSpan(0, Length).ToArray();

        public void Dispose() { }
    }
}
