using System;
using System.Linq;
using System.Linq.Expressions;
using System.IO;
using System.Text;
using zlib;
using System.Collections.Generic;

/// <summary>
/// Packet read stream.
/// </summary>
public class PacketReadStream
{
    /// <summary>
    /// The packet bytes.
    /// </summary>
    private byte[] bytes;

    /// <summary>
    /// The size. 패킷의 총 크기
    /// </summary>
    private int size;

    /// <summary>
    /// The cursor. 복호화 커서
    /// </summary>
    private int cursor;

    /// <summary>
    /// The command of header
    /// </summary>
    private Header header;

    /// <summary>
    /// Initializes a new instance of the <see cref="PacketReadStream"/> class.
    /// </summary>
    /// <param name="buffer">Buffer.</param>
    /// <param name="transferred">Transferred. 상대방이 보낸 배열크기</param>
    public PacketReadStream(byte[] buffer, int transferred, int offset)
    {
        // The copy is sized to the whole source buffer, not to transferred, so bytes past
        // transferred stay zero.
        this.bytes = new byte[buffer.Length];
        Buffer.BlockCopy(buffer, offset, this.bytes, 0, transferred);

        // size is the count of bytes actually received; Length is what the header claims.
        this.size = transferred;
        this.cursor = 0;
    }

    // header Deserialize
    /// <summary>
    /// Gets the command.
    /// </summary>
    /// <value>The command.</value>
    public int Command { get { return this.header.command; } }

    /// <summary>
    /// Gets the length.
    /// </summary>
    /// <value>The length.</value>
    public int Length { get { return this.header.length; } }

    /// <summary>
    /// Gets the flag.
    /// </summary>
    /// <value>The flag.</value>
    public int Flag { get { return this.header.flag; } }

    /// <summary>
    /// Gets the seq.
    /// </summary>
    /// <value>The seq.</value>
    public uint Seq { get { return this.header.seq; } }

    /// <summary>
    /// Packets the open.
    /// </summary>
    public bool PacketOpen()
    {
        this.cursor = 0;

        int r = 0, length = 0;
        short command = 0;
        uint seq = 0;

        // The header is a 4-byte length, a 2-byte command and a 4-byte seq, so r is 10 when all
        // three reads succeed.
        r += this.Read(out length);
        r += this.Read(out command);
        r += this.Read(out seq);

        this.header.length = length;
        this.header.command = command;
        this.header.seq = seq;

        // A header cut short by the read is as incomplete as a body cut short.
        if (this.size < r || this.size < this.Length)
        {
            // Leaves the cursor at 0, as it was before the header was read.
            this.cursor -= r;
            return false;
        }

        // When set, the body from cursor up to Length goes through the zlib stream and the output
        // is written back over the body starting at cursor.
        if (this.header.IsCompress())
        {

            MemoryStream ms = new MemoryStream();
            ZOutputStream stream = new ZOutputStream(ms);

            stream.Write(this.bytes, this.cursor, (this.Length - this.cursor));
            stream.Flush();
            stream.finish();

            byte[] buffer = ms.ToArray();
            // The output must fit between cursor and the end of bytes, or Array.Copy throws.
            Array.Copy(buffer, 0, this.bytes, this.cursor, buffer.Length);
        }
        return true;
    }

    /// <summary>
    /// Gets the bytes.
    /// </summary>
    /// <returns>The bytes.</returns>
    public byte[] GetBytes()
    {
        // Returns a fresh copy of the received bytes, header included.
        byte[] byteRtn = new byte[size];
        System.Buffer.BlockCopy(this.bytes, 0, byteRtn, 0, size);

        return byteRtn;
    }

    /// <summary>
    /// Determines whether this instance is all read.
    /// </summary>
    /// <returns><c>true</c> if this instance is all read; otherwise, <c>false</c>.</returns>
    public bool IsAllRead()
    {
        // Length counts the header too, so this is true only when exactly the bytes the header
        // declares have been read.
        if (this.cursor == this.Length)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Reads the bytes.
    /// </summary>
    /// <returns>The bytes.</returns>
    public byte[] ReadBytes()
    {
        int rtn = 0;
        try
        {
            int length = 0;
            // The payload is a 4-byte big-endian count followed by that many raw bytes.
            rtn += this.Read(out length);

            int len = length;
            this.CheckCount(len, 1);
            rtn += len;

            byte[] bytes = new byte[len];
            System.Buffer.BlockCopy(this.bytes, cursor, bytes, 0, len);
            cursor += len;

            return bytes;
        }
        catch
        {
            // Any failure returns null; the count prefix stays consumed.
            rtn = 0;
        }

        return null;
    }

    /// <summary>
    /// Verifies that a count read from the packet fits in the remaining bytes.
    /// </summary>
    /// <param name="count">Element count.</param>
    /// <param name="elementSize">Minimum encoded size of one element.</param>
    private void CheckCount(int count, int elementSize)
    {
        // Widening to long keeps count times size from overflowing: 1,000,000,000 longs is
        // 8,000,000,000 bytes, past the int range. The bound is the array length, not size.
        if (count < 0 || (long)count * elementSize > (long)this.bytes.Length - this.cursor)
            throw new InvalidDataException("Packet element count exceeds remaining data.");
    }

    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out byte value)
    {
        int size = 1;
        // First throws when the cursor is past the end; the cursor moves only after a value is
        // read.
        value = this.bytes.Skip(cursor).Take(size).First();
        cursor += size;

        return size;
    }

    public int Read(out bool value)
    {
        int size = 1;
        // A single byte needs no reordering; any nonzero byte reads as true.
        value = BitConverter.ToBoolean(this.bytes.Skip(cursor).Take(size).Reverse().ToArray(), 0);
        cursor += size;

        return size;
    }

    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out float value)
    {
        int size = 4;
        // Multi-byte values are big-endian on the wire and reversed for BitConverter on a
        // little-endian host; with fewer than 4 bytes left it throws before the cursor moves.
        value = BitConverter.ToSingle(this.bytes.Skip(cursor).Take(size).Reverse().ToArray(), 0);
        cursor += size;

        return size;
    }

    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out short value)
    {
        int size = 2;
        value = BitConverter.ToInt16(this.bytes.Skip(cursor).Take(size).Reverse().ToArray(), 0);
        cursor += size;

        return size;
    }

    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out int value)
    {
        int size = 4;
        value = BitConverter.ToInt32(this.bytes.Skip(cursor).Take(size).Reverse().ToArray(), 0);
        cursor += size;

        return size;
    }

    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out long value)
    {
        int size = 8;
        value = BitConverter.ToInt64(this.bytes.Skip(cursor).Take(size).Reverse().ToArray(), 0);
        cursor += size;

        return size;
    }

    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out ushort value)
    {
        int size = 2;
        value = BitConverter.ToUInt16(this.bytes.Skip(cursor).Take(size).Reverse().ToArray(), 0);
        cursor += size;

        return size;
    }

    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out uint value)
    {
        int size = 4;
        value = BitConverter.ToUInt32(this.bytes.Skip(cursor).Take(size).Reverse().ToArray(), 0);
        cursor += size;

        return size;
    }

    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out ulong value)
    {
        int size = 8;
        value = BitConverter.ToUInt64(this.bytes.Skip(cursor).Take(size).Reverse().ToArray(), 0);
        cursor += size;

        return size;
    }

    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read<T>(out T value) where T : IDeserializeInterface, new()
    {
        // The returned count is whatever Deserialize reports.
        value = new T();
        return value.Deserialize(this);
    }

    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out string value)
    {
        int rtn = 0;
        try
        {
            int length;
            // A string is a 4-byte UTF-8 byte count followed by the bytes; the count is bytes, not
            // characters.
            rtn += this.Read(out length);
            int size = length;
            this.CheckCount(size, 1);

            value = Encoding.UTF8.GetString(this.bytes.Skip(cursor).Take(size).ToArray());
            cursor += size;
        }
        catch
        {
            rtn = 0;
            // On failure the value is empty and 0 is returned, though a count prefix already read
            // stays consumed.
            value = string.Empty;
        }

        return rtn;
    }

    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out List<int> values)
    {
        int rtn = 0;

        int length;
        rtn += this.Read(out length);

        // Each element takes 4 bytes, so the count is checked against the remaining data before
        // anything is allocated.
        this.CheckCount(length, 4);
        values = new List<int>();
        for (int i = 0; i < length; i++)
        {
            int value;
            rtn += this.Read(out value);

            values.Add(value);
        }

        return rtn;
    }
    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out List<long> values)
    {
        int rtn = 0;

        int length;
        rtn += this.Read(out length);

        this.CheckCount(length, 8);
        values = new List<long>();
        for (int i = 0; i < length; i++)
        {
            long value;
            rtn += this.Read(out value);

            values.Add(value);
        }

        return rtn;
    }
    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out List<ushort> values)
    {
        int rtn = 0;

        int length;
        rtn += this.Read(out length);

        this.CheckCount(length, 2);
        values = new List<ushort>();
        for (int i = 0; i < length; i++)
        {
            ushort value;
            rtn += this.Read(out value);

            values.Add(value);
        }

        return rtn;
    }
    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out List<uint> values)
    {
        int rtn = 0;

        int length;
        rtn += this.Read(out length);

        this.CheckCount(length, 4);
        values = new List<uint>();
        for (int i = 0; i < length; i++)
        {
            uint value;
            rtn += this.Read(out value);

            values.Add(value);
        }

        return rtn;
    }
    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out List<ulong> values)
    {
        int rtn = 0;

        int length;
        rtn += this.Read(out length);

        this.CheckCount(length, 8);
        values = new List<ulong>();
        for (int i = 0; i < length; i++)
        {
            ulong value;
            rtn += this.Read(out value);

            values.Add(value);
        }

        return rtn;
    }
    public int Read<T>(out List<T> values) where T : IDeserializeInterface, new()
    {
        int rtn = 0;

        int length;
        rtn += this.Read(out length);

        // The element size is unknown here, so only 1 byte per element is required.
        this.CheckCount(length, 1);
        values = new List<T>();
        for (int i = 0; i < length; i++)
        {
            T value = new T();
            rtn += value.Deserialize(this);

            values.Add(value);
        }

        return rtn;
    }
    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out List<short> values, int maxlen)
    {
        int rtn = 0;

        values = new List<short>();
        // Fixed-size arrays carry no count; exactly maxlen elements are read, matching the
        // zero-padded writer.
        for (int i = 0; i < maxlen; i++)
        {
            short value;
            rtn = this.Read(out value);

            values.Add(value);
        }
        // The last element's size times maxlen is the total, since all elements share one size;
        // maxlen 0 returns 0.
        return rtn * maxlen;
    }

    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out List<int> values, int maxlen)
    {
        int rtn = 0;

        values = new List<int>();
        for (int i = 0; i < maxlen; i++)
        {
            int value;
            rtn = this.Read(out value);

            values.Add(value);
        }
        return rtn * maxlen;
    }
    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out List<long> values, int maxlen)
    {
        int rtn = 0;

        values = new List<long>();
        for (int i = 0; i < maxlen; i++)
        {
            long value;
            rtn = this.Read(out value);

            values.Add(value);
        }
        return rtn * maxlen;
    }
    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out List<ushort> values, int maxlen)
    {
        int rtn = 0;

        values = new List<ushort>();
        for (int i = 0; i < maxlen; i++)
        {
            ushort value;
            rtn = this.Read(out value);

            values.Add(value);
        }
        return rtn * maxlen;
    }
    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out List<uint> values, int maxlen)
    {
        int rtn = 0;

        values = new List<uint>();
        for (int i = 0; i < maxlen; i++)
        {
            uint value;
            rtn = this.Read(out value);

            values.Add(value);
        }
        return rtn * maxlen;
    }
    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out List<ulong> values, int maxlen)
    {
        int rtn = 0;

        values = new List<ulong>();
        for (int i = 0; i < maxlen; i++)
        {
            ulong value;
            rtn = this.Read(out value);

            values.Add(value);
        }
        return rtn * maxlen;
    }
    /// <summary>
    /// Read the specified value.
    /// </summary>
    /// <returns>The read.</returns>
    /// <param name="value">Value.</param>
    public int Read(out List<bool> values, int maxlen)
    {
        int rtn = 0;

        values = new List<bool>();
        for (int i = 0; i < maxlen; i++)
        {
            bool value;
            rtn = this.Read(out value);

            values.Add(value);
        }
        return rtn * maxlen;
    }
    public int Read<T>(out List<T> values, int maxlen) where T : IDeserializeInterface, new()
    {
        int rtn = 0;

        values = new List<T>();
        for (int i = 0; i < maxlen; i++)
        {
            T value;
            // Resolves to Read<T>(out T), so each element is built through Deserialize.
            rtn = this.Read(out value);

            values.Add(value);
        }
        // Assumes every element encodes to the same size as the last one.
        return rtn * maxlen;
    }

    /// <summary>
    /// Packet header.
    /// </summary>
    private struct Header
    {
        public int length;
        public int command;
        public int flag;
        public uint seq;

        /// <summary>
        /// Determines whether the payload is compressed.
        /// </summary>
        public bool IsCompress()
        {
            // Bit 0 of flag marks a compressed body.
            return (Flag.Compress & this.flag) == Flag.Compress;
        }

        /// <summary>
        /// Header flag bits.
        /// </summary>
        public struct Flag
        {
            public const int Compress = 1;
        }
    }
}
