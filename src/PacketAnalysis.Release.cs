using System;
using System.Linq;

/// <summary>
/// 패킷 헤더 추출하는 부분 정리함
/// </summary>
public class PacketAnalysis
{
    /// <summary>
    /// Gets the header.
    /// </summary>
    /// <param name="buffer">Buffer.</param>
    /// <param name="length">Length.</param>
    /// <param name="command">Command.</param>
    /// <param name="flag">Flag.</param>
    /// <param name="seq">Seq.</param>
    public static void GetHeader(byte[] buffer, out int length, out int command, out int flag, out uint seq)
    {
        // 길이는 2바이트형
        // 커맨드는 2바이트형
        // SEQ는 4바이트형

        int lengthByte = 2; // 길이
        int seqByte = 4; // Seq
        int commandByte = 2; //Commnad

        // Bytes are reversed so big-endian wire values read correctly on a little-endian host;
        // length is bytes 0-1, command bytes 2-3.
        length = BitConverter.ToInt16(buffer.Skip(0).Take(lengthByte).Reverse().ToArray(), 0);
        command = BitConverter.ToInt16(buffer.Skip(lengthByte).Take(commandByte).Reverse().ToArray(), 0);
        // seqByte doubles as the offset, since 4 equals lengthByte plus commandByte.
        seq = BitConverter.ToUInt32(buffer.Skip(seqByte).Take(seqByte).Reverse().ToArray(), 0);
        // This header has no flag field.
        flag = 0;
    }
}
