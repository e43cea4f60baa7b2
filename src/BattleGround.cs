/*
 * Lays out extra copies of the back, front and ground prefabs in a row along x under tileRoot.
 * Each layer's width is its box collider's local x scale times its parent's, and copies are placed
 * at whole multiples of that width so they line up end to end. GroundScale reports the ground
 * width in the same way.
 */
using System;
using UnityEngine;

public class BattleGround : MonoBehaviour
{
	public GameObject goBack;

	public GameObject goFront;

	public GameObject goGround;

	public BoxCollider boundBack;

	public BoxCollider boundFront;

	public BoxCollider boundGround;

	public GameObject tileRoot;

	public int tileCount;

	public BattleGround()
	{
	}

	public float GroundScale
	{
		get
		{
			return this.boundGround.gameObject.transform.localScale.x * this.boundGround.gameObject.transform.parent.localScale.x;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnEnable()
	{
	}

	/// <summary>
	/// Rebuilds the tiles from scratch, so repeated calls don't stack copies, and a tileCount of 0
	/// just clears them. For example, a ground collider scaled 2 under a parent scaled 10 gives
	/// width 20, so with tileCount 3 the ground tiles sit at x 20, 40 and 60.
	/// </summary>
	public void SetGroundTiling(int tileCount)
	{
		GameObjectHelper.DestroyAllChild(this.tileRoot);
		float backWidth = this.boundBack.gameObject.transform.localScale.x * this.boundBack.gameObject.transform.parent.localScale.x;
		float frontWidth = this.boundFront.gameObject.transform.localScale.x * this.boundFront.gameObject.transform.parent.localScale.x;
		float groundWidth = this.boundGround.gameObject.transform.localScale.x * this.boundGround.gameObject.transform.parent.localScale.x;
		for (int i = 0; i < tileCount; i++)
		{
			GameObject backTile = UnityEngine.Object.Instantiate(this.goBack, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
			GameObject frontTile = UnityEngine.Object.Instantiate(this.goFront, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
			GameObject groundTile = UnityEngine.Object.Instantiate(this.goGround, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
			backTile.transform.parent = this.tileRoot.transform;
			frontTile.transform.parent = this.tileRoot.transform;
			groundTile.transform.parent = this.tileRoot.transform;
			// "(Clone)" in each name is replaced by "_Tile" plus a 1-based index.
			backTile.name = backTile.name.Replace("(Clone)", "_Tile" + (i + 1));
			frontTile.name = frontTile.name.Replace("(Clone)", "_Tile" + (i + 1));
			groundTile.name = groundTile.name.Replace("(Clone)", "_Tile" + (i + 1));
			// Tile i is placed at width × (i + 1), which leaves position 0 free, and its scale is
			// reset to one after parenting.
			backTile.transform.localPosition = new Vector3(backWidth * (float)(i + 1), 0f, 0f);
			backTile.transform.localScale = Vector3.one;
			frontTile.transform.localPosition = new Vector3(frontWidth * (float)(i + 1), 0f, 0f);
			frontTile.transform.localScale = Vector3.one;
			groundTile.transform.localPosition = new Vector3(groundWidth * (float)(i + 1), 0f, 0f);
			groundTile.transform.localScale = Vector3.one;
		}
	}
}
