/// <summary>
/// Types that read themselves from a packet stream, returning an int.
/// </summary>
public interface IDeserializeInterface
{
	int Deserialize(PacketReadStream stream);
}
