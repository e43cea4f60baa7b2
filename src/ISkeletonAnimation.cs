/// <summary>
/// Skeleton animator exposing three bone-update events and a LateUpdate call.
/// </summary>
public interface ISkeletonAnimation {
	event UpdateBonesDelegate UpdateLocal;
	event UpdateBonesDelegate UpdateWorld;
	event UpdateBonesDelegate UpdateComplete;

	void LateUpdate();
}
