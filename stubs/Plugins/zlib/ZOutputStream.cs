// Stand-in for zlib.net's ZOutputStream (not available here).
using System.IO;
using System.IO.Compression;

namespace zlib
{
	/// <summary>
	/// Inflating output: zlib data written in comes out inflated into the given stream once finish is
	/// called.
	/// </summary>
	public class ZOutputStream
	{
		private Stream output;
		private MemoryStream compressed = new MemoryStream();
		private bool finished;

		public ZOutputStream(Stream output)
		{
			this.output = output;
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			compressed.Write(buffer, offset, count);
		}

		public void Flush()
		{
			output.Flush();
		}

		public void finish()
		{
			if (finished)
			{
				return;
			}
			finished = true;
			compressed.Position = 0;
			using (ZLibStream inflater = new ZLibStream(compressed, CompressionMode.Decompress))
			{
				inflater.CopyTo(output);
			}
			output.Flush();
		}
	}
}
