using System.IO;
using ICSharpCode.SharpZipLib.GZip;

/// <summary>
/// Unpacks the gzip bodies of server replies ("{gz=...}").
/// </summary>
public class ZipLib
{
	public static byte[] UnZip(byte[] data)
	{
		using (MemoryStream input = new MemoryStream(data))
		using (GZipInputStream gzip = new GZipInputStream(input))
		using (MemoryStream output = new MemoryStream())
		{
			gzip.CopyTo(output);
			return output.ToArray();
		}
	}
}
