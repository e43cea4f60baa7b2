using UnityEngine;

/// <summary>
/// Component holding only an inspector-set socket id; Start and Update are empty.
/// </summary>
public class ProjectileTargetSocket : MonoBehaviour
{
	// Inspector Settings.
	public ESocketId	id;
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
