/*
 * Keeps attached meshes following a skinned biped each frame and cycles the biped's animations on
 * mouse clicks. Start caches the clip names; Update copies each link mesh's pose from the bone
 * named "Bone_" plus the mesh's own name, copies weapon meshes from the weaponLink entry at the
 * same running index, and moves the hair to "Bone_Head" by position only.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestAvatar : MonoBehaviour {

	public GameObject biped;
	public GameObject hair;
	
	public GameObject[] bones;
	public GameObject[] weaponLink;
	public GameObject[] linkMeshs;
	public GameObject[] weaponMeshs;
	
	protected int animIndex;
	protected int animCount;
	
	private List<string> animationNames = new List<string>();
	
	void Start () {
		animCount = biped.animation.GetClipCount();
		foreach (AnimationState state in biped.animation) {
			animationNames.Add(state.name);
		}
	}
	
	/// <summary>
	/// Linear scan by exact, case-sensitive name; a null result makes each caller in Update skip
	/// that object for the frame.
	/// </summary>
	protected GameObject FindBone(string name)
	{
		foreach (var bone in bones)
		{
			if (bone.name.Equals(name))
				return bone;
		}
		return null;
	}
	
	// Update is called once per frame
	void Update () {
		foreach (var link in linkMeshs)
		{
			if (link == null)
				continue;
			string boneName = "Bone_" + link.name;
			GameObject bone = FindBone(boneName);
			if (bone == null)
				continue;
			link.transform.rotation = bone.transform.rotation;
			link.transform.position = bone.transform.position;
		}
		
		int i = 0;
		foreach (var mesh in weaponMeshs)
		{
			if (mesh == null)
				continue;
			mesh.transform.rotation = weaponLink[i].transform.rotation;
			mesh.transform.position = weaponLink[i].transform.position;
			i++;
		}
		
		if (hair != null)
		{
			GameObject bone = FindBone("Bone_Head");
			if (bone != null)
				hair.transform.position = bone.transform.position;
		}
	}
	
	public void OnMouseDown()
	{
		// Wraps back to the first clip after the last, e.g. with 4 clips index 3 becomes 0 on the
		// next click.
		animIndex++;
		if (animIndex >= animCount)
			animIndex = 0;
		
		biped.animation.Play(animationNames[animIndex]);
	}
}
