/// <summary>
/// Types that write themselves to a packet stream, returning an int.
/// </summary>
public interface ISerializeInterface
{
	int Serialize(PacketWriteStream stream);
}
