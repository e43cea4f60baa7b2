using System;
using System.Linq;
using System.Linq.Expressions;
using System.IO;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Packet write stream.
/// </summary>
public class PacketWriteStream
{
    /// <summary>
    /// The stream.
    /// </summary>
    private MemoryStream stream;

    /// <summary>
    /// Initializes a new instance of the <see cref="PacketWriteStream"/> class.
    /// </summary>
    public PacketWriteStream()
    {
        this.stream = new MemoryStream();
    }

    /// <summary>
    /// 패킷 열기에서 길이값 정하기 쓰기 위해 길이와 시퀀스 표시만 ATK PACK에서 분리시킴
    /// </summary>
    /// <param name="command">Command.</param>
    /// <param name="seq">Seq.</param>
    public void PacketOpen(short command, uint seq)
    {
        // Skips 4 bytes for the length that PacketClose writes; MemoryStream zero-fills the gap,
        // so command lands at bytes 4-5 and seq at 6-9.
        this.stream.Seek(4, SeekOrigin.Begin);

        this.Write(command);
        this.Write(seq);
    }

    /// <summary>
    /// 길이값 반환
    /// </summary>
    /// <returns>The close.</returns>
        public byte[] PacketClose()
    {
        this.stream.Seek(0, SeekOrigin.Begin);
        // The total includes the header: command, seq and a 6-byte body give 4 + 2 + 4 + 6 = 16.
        this.Write(Convert.ToInt32(this.stream.Length));

        // The position is left at 4, so anything written after closing overwrites the command.
        return this.stream.ToArray();
    }

    /// <summary>
    /// 데이터 내용 반환
    /// </summary>
    /// <returns>The bytes.</returns>
    public byte[] GetBytes()
    {
        // Returns the whole buffer whatever the position; between PacketOpen and PacketClose the
        // first 4 bytes are still zero.
        return this.stream.ToArray();
    }

    /// <summary>
    /// 부호화된 바이트 값을 
    /// 현재 스트림에 데이터를 쓰고, 스트림 내에서 위치를 지금 쓰여지고 있는 바이트 수로 진행합니다.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="value">부호화된 바이트.</param>
    public int Write(byte value)
    {
        int size = 1;
        this.stream.WriteByte(value);
        return size;
    }
    /// <summary>
    /// Write the specified value.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="value">Value.</param>
    public int Write(bool value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        // A bool is one byte, so the reversal changes nothing.
        this.stream.Write(bytes.Reverse().ToArray(), 0, bytes.Length);

        return bytes.Length;
    }

    /// <summary>
    /// Write the specified value.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="value">Value.</param>
    public int Write(float value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        this.stream.Write(bytes.Reverse().ToArray(), 0, bytes.Length);

        return bytes.Length;
    }

    /// <summary>
    /// Write the specified value.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="value">Value.</param>
    public int Write(short value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        // Bytes are reversed to big-endian order on a little-endian host, matching the reversal in
        // PacketReadStream.
        this.stream.Write(bytes.Reverse().ToArray(), 0, bytes.Length);

        return bytes.Length;
    }

    /// <summary>
    /// Write the specified value.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="value">Value.</param>
    public int Write(int value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        this.stream.Write(bytes.Reverse().ToArray(), 0, bytes.Length);

        return bytes.Length;
    }

    /// <summary>
    /// Write the specified value.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="value">Value.</param>
    public int Write(long value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        this.stream.Write(bytes.Reverse().ToArray(), 0, bytes.Length);

        return bytes.Length;
    }

    /// <summary>
    /// Write the specified value.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="value">Value.</param>
    public int Write(ushort value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        this.stream.Write(bytes.Reverse().ToArray(), 0, bytes.Length);

        return bytes.Length;
    }

    /// <summary>
    /// Write the specified value.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="value">Value.</param>
    public int Write(uint value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        this.stream.Write(bytes.Reverse().ToArray(), 0, bytes.Length);

        return bytes.Length;
    }

    /// <summary>
    /// Write the specified value.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="value">Value.</param>
    public int Write(ulong value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        this.stream.Write(bytes.Reverse().ToArray(), 0, bytes.Length);

        return bytes.Length;
    }

    /// <summary>
    /// Write the specified value.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="value">Value.</param>
    public int Write<T>(T value) where T : ISerializeInterface
    {
        // A null value writes nothing and returns 0.
        if (value == null)
            return 0;

        return value.Serialize(this);
    }

    /// <summary>
    /// Write the specified value.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="value">Value.</param>
    public int Write(string value)
    {
        // null은 빈 Byte Array
        if (value == null)
            value = string.Empty;

        // The prefix is the UTF-8 byte count, not the character count: "é" is one character but 2
        // bytes. The returned count leaves out the 4-byte prefix.
        byte[] bytes = Encoding.UTF8.GetBytes(value);
        this.Write(bytes.Length);
        stream.Write(bytes, 0, bytes.Length);

        return bytes.Length;
    }

    /// <summary>
    /// Write the specified bytes.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="bytes">Bytes.</param>
    public int Write(byte[] bytes)
    {
        int size = 0;

        // Only the 4-byte prefix is counted in the result; the payload is written but not added. A
        // null array throws.
        size += this.Write(bytes.Length);
        stream.Write(bytes, 0, bytes.Length);

        return size;
    }

    /// <summary>
    /// Write the specified values.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    public int Write(List<short> values)
    {
        int rtn = 0;

        // The count goes out as a 4-byte unsigned value and the reader takes it back as int, which
        // holds any List count.
        var len = (uint)values.Count;
        rtn += Write((uint)len);
        for (int i = 0; i < len; i++)
        {
            rtn += Write(values[i]);
        }

        return rtn;
    }
    /// <summary>
    /// Write the specified values.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    public int Write(List<int> values)
    {
        int rtn = 0;

        var len = (uint)values.Count;
        rtn += Write((uint)len);
        for (int i = 0; i < len; i++)
        {
            rtn += Write(values[i]);
        }

        return rtn;
    }
    /// <summary>
    /// Write the specified values.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    public int Write(List<long> values)
    {
        int rtn = 0;

        var len = (uint)values.Count;
        rtn += Write((uint)len);
        for (int i = 0; i < len; i++)
        {
            rtn += Write(values[i]);
        }

        return rtn;
    }
    /// <summary>
    /// Write the specified values.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    public int Write(List<ushort> values)
    {
        int rtn = 0;

        var len = (uint)values.Count;
        rtn += Write((uint)len);
        for (int i = 0; i < len; i++)
        {
            rtn += Write(values[i]);
        }

        return rtn;
    }
    /// <summary>
    /// Write the specified values.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    public int Write(List<uint> values)
    {
        int rtn = 0;

        var len = (uint)values.Count;
        rtn += Write((uint)len);
        for (int i = 0; i < len; i++)
        {
            rtn += Write(values[i]);
        }

        return rtn;
    }
    /// <summary>
    /// Write the specified values.
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    public int Write(List<ulong> values)
    {
        int rtn = 0;

        var len = (uint)values.Count;
        rtn += Write((uint)len);
        for (int i = 0; i < len; i++)
        {
            rtn += Write(values[i]);
        }

        return rtn;
    }
    public int Write<T>(List<T> values) where T : ISerializeInterface
    {
        int rtn = 0;

        var len = (uint)values.Count;
        rtn += Write((uint)len);
        for (int i = 0; i < len; i++)
        {
            rtn += Write(values[i]);
        }

        return rtn;
    }

    /// <summary>
    /// 리스트형 읽기 쓰기 함수 추가시킴
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    /// <param name="maxlen">Maxlen.</param>
    public int Write(List<short> values, int maxlen)
    {
        var len = (uint)values.Count;
        // Values past maxlen are dropped; the field is always maxlen elements wide.
        if (maxlen < values.Count) len = (uint)maxlen;

        var rtn = sizeof(short);

        for (int i = 0; i < len; i++)
        {
            rtn = Write(values[i]);
        }

        // Zero padding fills the unused slots: maxlen 5 with 3 ints writes 12 value bytes and 8
        // pad bytes, returning 20.
        var pad = new byte[(maxlen - len) * rtn];
        this.stream.Write(pad, 0, pad.Length);
        return maxlen * rtn;
    }


    /// <summary>
    /// 리스트형 읽기 쓰기 함수 추가시킴
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    /// <param name="maxlen">Maxlen.</param>
    public int Write(List<int> values, int maxlen)
    {
        var len = (uint)values.Count;
        if (maxlen < values.Count) len = (uint)maxlen;

        var rtn = sizeof(int);

        for (int i = 0; i < len; i++)
        {
            rtn = Write(values[i]);
        }

        var pad = new byte[(maxlen - len) * rtn];
        this.stream.Write(pad, 0, pad.Length);
        return maxlen * rtn;
    }

    /// <summary>
    /// 리스트형 읽기 쓰기 함수 추가시킴
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    /// <param name="maxlen">Maxlen.</param>
    public int Write(List<long> values, int maxlen)
    {
        var len = (uint)values.Count;
        if (maxlen < values.Count) len = (uint)maxlen;

        var rtn = sizeof(long);

        for (int i = 0; i < len; i++)
        {
            rtn = Write(values[i]);
        }

        var pad = new byte[(maxlen - len) * rtn];
        this.stream.Write(pad, 0, pad.Length);
        return maxlen * rtn;
    }

    /// <summary>
    /// 리스트형 읽기 쓰기 함수 추가시킴
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    /// <param name="maxlen">Maxlen.</param>
    public int Write(List<ushort> values, int maxlen)
    {
        var len = (uint)values.Count;
        if (maxlen < values.Count) len = (uint)maxlen;

        var rtn = sizeof(ushort);

        for (int i = 0; i < len; i++)
        {
            rtn = Write(values[i]);
        }

        var pad = new byte[(maxlen - len) * rtn];
        this.stream.Write(pad, 0, pad.Length);
        return maxlen * rtn;
    }

    /// <summary>
    /// 리스트형 읽기 쓰기 함수 추가시킴
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    /// <param name="maxlen">Maxlen.</param>
    public int Write(List<uint> values, int maxlen)
    {
        var len = (uint)values.Count;
        if (maxlen < values.Count) len = (uint)maxlen;

        var rtn = sizeof(uint);

        for (int i = 0; i < len; i++)
        {
            rtn = Write(values[i]);
        }

        var pad = new byte[(maxlen - len) * rtn];
        this.stream.Write(pad, 0, pad.Length);
        return maxlen * rtn;
    }

    /// <summary>
    /// 리스트형 읽기 쓰기 함수 추가시킴
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    /// <param name="maxlen">Maxlen.</param>
    public int Write(List<ulong> values, int maxlen)
    {
        var len = (uint)values.Count;
        if (maxlen < values.Count) len = (uint)maxlen;

        var rtn = sizeof(ulong);

        for (int i = 0; i < len; i++)
        {
            rtn = Write(values[i]);
        }

        var pad = new byte[(maxlen - len) * rtn];
        this.stream.Write(pad, 0, pad.Length);
        return maxlen * rtn;
    }

    /// <summary>
    /// 리스트형 읽기 쓰기 함수 추가시킴
    /// </summary>
    /// <returns>The write.</returns>
    /// <param name="values">Values.</param>
    /// <param name="maxlen">Maxlen.</param>
    public int Write(List<bool> values, int maxlen)
    {
        var len = (uint)values.Count;
        if (maxlen < values.Count) len = (uint)maxlen;

        // A bool is one byte, so each slot is one byte.
        var rtn = sizeof(bool);

        for (int i = 0; i < len; i++)
        {
            rtn = Write(values[i]);
        }

        var pad = new byte[(maxlen - len) * rtn];
        this.stream.Write(pad, 0, pad.Length);
        return maxlen * rtn;
    }

    public int Write<T>(List<T> values, int maxlen) where T : ISerializeInterface
    {
        var len = (uint)values.Count;
        if (maxlen < values.Count) len = (uint)maxlen;

        // The element size comes only from the last element written, so an empty list writes no
        // padding and returns 0, and padding assumes all elements share that size.
        var rtn = 0;
        for (int i = 0; i < len; i++)
        {
            rtn = Write(values[i]);
        }

        var pad = new byte[(maxlen - len) * rtn];
        this.stream.Write(pad, 0, pad.Length);
        return maxlen * rtn;
    }
}
