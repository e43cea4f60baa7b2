using System.IO;

/// <summary>
/// Binary save files. The bytes a save writes are XORed with the key, each byte with the key
/// character at its position in the file (byte 10 of a 3-character key uses key[1]); loading
/// undoes it the same way.
/// </summary>
public class DataStorage
{
	/// <summary>
	/// Null when there is no file; a file that does not read back throws.
	/// </summary>
	public static T LoadBinData<T>(string path, string key) where T : IRenvanixSaveData, new()
	{
		if (!File.Exists(path))
		{
			return default(T);
		}

		byte[] bytes = File.ReadAllBytes(path);
		Crypt(bytes, key);

		using (MemoryStream stream = new MemoryStream(bytes))
		using (BinaryReader reader = new BinaryReader(stream))
		{
			return (T)new T().Load(reader);
		}
	}

	public static void SaveBinData<T>(string path, T data, string key) where T : IRenvanixSaveData
	{
		byte[] bytes;
		using (MemoryStream stream = new MemoryStream())
		{
			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				data.Save(writer);
			}
			bytes = stream.ToArray();
		}

		Crypt(bytes, key);
		File.WriteAllBytes(path, bytes);
	}

	private static void Crypt(byte[] bytes, string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return;
		}

		for (int i = 0; i < bytes.Length; ++i)
		{
			bytes[i] = (byte)(bytes[i] ^ key[i % key.Length]);
		}
	}
}
