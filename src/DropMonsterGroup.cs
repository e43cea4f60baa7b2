/// <summary>
/// A monster group a dungeon block may spawn, by the group's enum id, with its pick ratio; stored
/// in the same layout as DropItem.
/// </summary>
[System.Serializable]
public class DropMonsterGroup : DropItem
{
}
