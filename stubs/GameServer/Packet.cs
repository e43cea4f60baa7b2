// Stand-in for the game server's packet codec: the form post and reply framing NetworkManager.cs uses.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace GameServerStandIn
{
	/// <summary>
	/// One API call as the client's EncodePacket writes it: "api=NAME&amp;param1=..&amp;paramN=..",
	/// payload entries "xs_payloadK=NAME&amp;xs_payloadK_paramJ=..", then "random=..". Plain posts
	/// start with "encrypt=0&amp;"; encrypted ones are "encode=" and the URL-escaped base64 of the
	/// packet XORed with the packet key.
	/// </summary>
	public class Packet
	{
		public string Api;
		public List<string> Params = new List<string>();
		public Dictionary<string, string> Fields = new Dictionary<string, string>();
		public bool Encrypted;

		public string Param(int index)
		{
			return index < Params.Count ? Params[index] : string.Empty;
		}

		public static byte[] Xor(byte[] data, string keyString)
		{
			byte[] key = Encoding.UTF8.GetBytes(keyString);
			byte[] result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
				result[i] = (byte)(data[i] ^ key[i % key.Length]);
			return result;
		}

		public static Packet Decode(byte[] body, string keyString)
		{
			Packet packet = new Packet();
			Dictionary<string, string> outer = ParseForm(Encoding.UTF8.GetString(body));
			string text;
			if (outer.ContainsKey("encode"))
			{
				packet.Encrypted = true;
				text = Encoding.UTF8.GetString(Xor(Convert.FromBase64String(outer["encode"]), keyString));
				packet.Fields = ParseForm(text);
			}
			else
			{
				packet.Fields = outer;
			}

			packet.Fields.TryGetValue("api", out packet.Api);
			for (int i = 1; packet.Fields.ContainsKey("param" + i); i++)
				packet.Params.Add(packet.Fields["param" + i]);
			return packet;
		}

		private static Dictionary<string, string> ParseForm(string form)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in form.Split('&'))
			{
				if (pair.Length == 0)
					continue;
				int eq = pair.IndexOf('=');
				string name = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				fields[Unescape(name)] = Unescape(value);
			}
			return fields;
		}

		private static string Unescape(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		/// <summary>
		/// The reply as DecodePacket reads it: the JSON object, or "{encode=" + the XORed JSON + "}"
		/// when the request came encrypted.
		/// </summary>
		public static byte[] EncodeReply(Dictionary<string, object> reply, bool encrypt, string keyString)
		{
			byte[] json = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
			if (!encrypt)
				return json;

			byte[] head = Encoding.ASCII.GetBytes("{encode=");
			byte[] xored = Xor(json, keyString);
			byte[] framed = new byte[head.Length + xored.Length + 1];
			Buffer.BlockCopy(head, 0, framed, 0, head.Length);
			Buffer.BlockCopy(xored, 0, framed, head.Length, xored.Length);
			framed[framed.Length - 1] = (byte)'}';
			return framed;
		}
	}
}
