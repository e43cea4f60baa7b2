// Stand-in for NGUI's UIWidget, UISprite, UISlicedSprite and UIFilledSprite (the UI kit is not available here).
using UnityEngine;

/// <summary>
/// A drawable element: keeps its colour and material; nothing is drawn. Its area is
/// relativeSize around its position, scaled by the transform.
/// </summary>
public class UIWidget : MonoBehaviour
{
	public Material material;

	[SerializeField] protected Color mColor = Color.white;
	protected Transform mTrans;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			mColor = c;
		}
	}

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	/// <summary>
	/// Size in units of the local scale.
	/// </summary>
	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	/// <summary>
	/// Snaps the position to whole pixels.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		cachedTransform.localPosition = pos;
	}
}

/// <summary>
/// A widget showing one sprite of an atlas by name.
/// </summary>
public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName = "";

	/// <summary>
	/// Scales the widget to the sprite's size in the atlas, when the atlas has it.
	/// </summary>
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sp != null && sp.outer.width > 0f && sp.outer.height > 0f)
		{
			Vector3 scale = cachedTransform.localScale;
			scale.x = Mathf.Round(sp.outer.width);
			scale.y = Mathf.Round(sp.outer.height);
			scale.z = 1f;
			cachedTransform.localScale = scale;
		}
		base.MakePixelPerfect();
	}
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
}
