// Stand-in for the chat and battle servers' packet layer (the real servers are not available here): packets as the client's PacketWriteStream writes them and its receivers read them, on 127.0.0.1 listeners.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace GameServerStandIn
{
	/// <summary>
	/// A packet is a header of length (int, the whole packet), command (short) and sequence
	/// (uint), then the fields: every number big-endian, a string as an int byte count and the
	/// UTF-8 bytes, a list of uint as a count and the items.
	/// </summary>
	internal static class Wire
	{
		public const int HeaderLength = 10;

		/// <summary>A packet: length, command and sequence, then the body.</summary>
		public static byte[] Frame(short command, byte[] body, uint sequence)
		{
			Writer w = new Writer();
			w.Int(HeaderLength + body.Length);
			w.Short(command);
			w.UInt(sequence);
			w.Bytes(body);
			return w.ToArray();
		}

		/// <summary>A listener on 127.0.0.1 and a free port.</summary>
		public static TcpListener Listen()
		{
			Random random = new Random();
			for (int attempt = 0; ; ++attempt)
			{
				TcpListener listener = new TcpListener(IPAddress.Loopback, random.Next(20000, 32768));
				try
				{
					listener.Start();
					return listener;
				}
				catch (SocketException)
				{
					if (attempt >= 50)
						throw;
				}
			}
		}

		public static bool ReadFully(Stream stream, byte[] buffer, int count)
		{
			int offset = 0;
			while (count > 0)
			{
				int read = stream.Read(buffer, offset, count);
				if (read <= 0)
					return false;
				offset += read;
				count -= read;
			}
			return true;
		}

		public static byte[] BigEndian(byte[] bytes)
		{
			if (BitConverter.IsLittleEndian)
				Array.Reverse(bytes);
			return bytes;
		}
	}

	internal class Writer
	{
		private readonly MemoryStream stream = new MemoryStream();

		public void Byte(byte value) { stream.WriteByte(value); }
		public void Short(short value) { Put(BitConverter.GetBytes(value)); }
		public void Int(int value) { Put(BitConverter.GetBytes(value)); }
		public void UInt(uint value) { Put(BitConverter.GetBytes(value)); }
		public void Bytes(byte[] bytes) { stream.Write(bytes, 0, bytes.Length); }

		public void String(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
			Int(bytes.Length);
			Bytes(bytes);
		}

		public void UIntList(List<uint> values)
		{
			UInt((uint)values.Count);
			foreach (uint v in values)
				UInt(v);
		}

		public byte[] ToArray() { return stream.ToArray(); }

		private void Put(byte[] bytes)
		{
			Bytes(Wire.BigEndian(bytes));
		}
	}

	internal class Reader
	{
		private readonly byte[] bytes;
		private int cursor;

		public Reader(byte[] bytes) { this.bytes = bytes; }

		public int Left { get { return bytes.Length - cursor; } }

		private byte[] Take(int count)
		{
			if (count < 0 || cursor + count > bytes.Length)
				throw new InvalidDataException("packet shorter than its fields");
			byte[] part = new byte[count];
			Buffer.BlockCopy(bytes, cursor, part, 0, count);
			cursor += count;
			return part;
		}

		public byte Byte() { return Take(1)[0]; }
		public short Short() { return BitConverter.ToInt16(Wire.BigEndian(Take(2)), 0); }
		public int Int() { return BitConverter.ToInt32(Wire.BigEndian(Take(4)), 0); }
		public uint UInt() { return BitConverter.ToUInt32(Wire.BigEndian(Take(4)), 0); }

		public string String()
		{
			return Encoding.UTF8.GetString(Take(Int()));
		}

		public List<uint> UIntList()
		{
			int count = Int();
			List<uint> list = new List<uint>();
			for (int i = 0; i < count; i++)
				list.Add(UInt());
			return list;
		}
	}
}
