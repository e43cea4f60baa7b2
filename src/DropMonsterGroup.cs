/// <summary>
/// A monster group a dungeon block may spawn, by the group's enum id, with its pick ratio. Binary
/// layout is an Int32 byte length, the UTF-8 id bytes when the length is positive, then the Int32
/// ratio, as DropItem.
/// </summary>
[System.Serializable]
public class DropMonsterGroup : IRenvanixSaveData
{
	public string id = string.Empty;
	public int ratio;

	public IRenvanixSaveData Load(System.IO.BinaryReader br)
	{
		int length = br.ReadInt32();
		if (length > 0)
		{
			byte[] bytes = br.ReadBytes(length);
			id = System.Text.Encoding.UTF8.GetString(bytes);
		}

		ratio = br.ReadInt32();

		return this;
	}

	public void Save(System.IO.BinaryWriter bw)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(id);
		int length = bytes.Length;
		bw.Write(length);
		if (length > 0)
			bw.Write(bytes);
		bw.Write(ratio);
	}
}
