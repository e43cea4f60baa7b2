/// <summary>
/// Whether a skill effect applies to its sender or its receiver.
/// </summary>
public enum ESkillApplySubject
{
	SAS_None = 0,
	SAS_Sender,
	SAS_Receiver,
}
