/*
 * Scales a background and its surrounding transforms together. Initialize records the background's
 * starting scale as a minimum and each surrounding piece's offset from it; Variable clamps a
 * requested size to that minimum and applies it, plus each offset.
 */
using UnityEngine;

public class VariableBackground : MonoBehaviour {

	public	Transform	background;
	public	Transform[]	around;

	public	bool		isChangedBackground
	{
		get { return !isInitialized; }
		// Setting true captures the current scales again as the new base.
		set { if (value) Initialize(); }
	}

	private	Vector3		minimum = Vector3.zero;
	private	Vector3		maximum;
	private Vector3[]	interval;
	private	Vector3		size;
	private	bool		isInitialized = false;

	public	Vector3		variable
	{ 
		get { return size; }
		set
		{
			// Changes shorter than 0.01 are ignored.
			if ((size - value).magnitude > 0.01f)
				Variable(value);
		}
	}

	void Awake ()
	{
		Initialize();
	}

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void Initialize ()
	{
		if (background != null)
		{
			minimum = background.localScale;
			maximum = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			interval = new Vector3[around.Length];
			
			for (int i = 0, size = around.Length; i < size; ++i)
			{
				Vector3	scale = around[i].localScale;
				// For example, base (1,1,1) and piece (1.2,1.2,1) give offset (0.2,0.2,0).
				interval[i] = scale - minimum;
			}

			size = minimum;
			isInitialized = true;
		}
	}

	public	void	Variable (Vector3 size, float space = 0f, bool ignoreX = false, bool ignoreY = false)
	{
		if (!isInitialized)
			Initialize();

		// With minimum.x 1, size.x 0.5 and space 0.2, the sum 0.7 clamps to 1.
		size.x = (!ignoreX) ? Mathf.Clamp(size.x + space, minimum.x, maximum.x) : minimum.x;
		size.y = (!ignoreY) ? Mathf.Clamp(size.y + space, minimum.y, maximum.y) : minimum.y;
		size.z = minimum.z;

		background.localScale = size;

		for (int i = 0, j = around.Length; i < j; ++i)
			around[i].localScale = size + interval[i];

		this.size = size;
	}
}
