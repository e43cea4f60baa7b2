/// <summary>
/// A dungeon block's node in the dungeon system's path search: the block, whether the search has
/// reached it and the node it was reached from.
/// </summary>
public class PathNode
{
	public DungeonBlock block;
	public PathNode parent;
	public bool isVisited;
}
