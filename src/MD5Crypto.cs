using System.IO;
using System.Security.Cryptography;
using System.Text;

public class MD5Crypto
{
	/// <summary>
	/// The MD5 digest of a file's bytes.
	/// </summary>
	public static byte[] MakeMD5(string path)
	{
		using (FileStream stream = File.OpenRead(path))
		using (MD5 md5 = MD5.Create())
		{
			return md5.ComputeHash(stream);
		}
	}

	/// <summary>
	/// Lower-case hex, two digits a byte.
	/// </summary>
	public static string BytesToHex(byte[] bytes)
	{
		StringBuilder sb = new StringBuilder(bytes.Length * 2);
		foreach (byte b in bytes)
		{
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}
}
