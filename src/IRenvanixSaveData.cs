/*
 * Contract for types that read and write themselves as binary.
 */
using System.IO;

public interface IRenvanixSaveData
{
	IRenvanixSaveData Load(BinaryReader br);
	void Save(BinaryWriter bw);
}
