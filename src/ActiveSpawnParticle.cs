using UnityEngine;

/// <summary>
/// Spawns a copy of prefab each time this object is enabled, at followTarget when set, then turns
/// itself off so the next enable spawns again. The copy is made on the first Update after delay,
/// so text set right after enabling still reaches it.
/// </summary>
public class ActiveSpawnParticle : MonoBehaviour
{
	public delegate void OnGenerated(GameObject go);

	public GameObject prefab;
	public float delay = 0f;
	public GameObject followTarget;
	public OnGenerated onCallGenerated;

	private string text1 = null;
	private string text2 = null;
	private float elapsedTime = 0f;

	/// <summary>
	/// Text for the spawned copy's PrintNumber: text1 goes to its second label and text2 to its
	/// first, as PrintNumber.Setup takes them.
	/// </summary>
	public void SetText(string text1, string text2)
	{
		this.text1 = text1;
		this.text2 = text2;
	}

	void OnEnable()
	{
		elapsedTime = 0f;
	}

	void Update()
	{
		elapsedTime += Time.deltaTime;
		if (elapsedTime < delay)
			return;

		Spawn();
		gameObject.SetActive(false);
	}

	GameObject Spawn()
	{
		if (prefab == null)
			return null;

		Vector3 position = followTarget != null ? followTarget.transform.position : transform.position;
		GameObject go = Instantiate(prefab, position, Quaternion.identity) as GameObject;
		go.transform.parent = transform.parent;
		go.transform.position = position;
		go.transform.localScale = prefab.transform.localScale;
		go.SetActive(true);

		if (text1 != null || text2 != null)
		{
			PrintNumber printNumber = go.GetComponentInChildren<PrintNumber>();
			if (printNumber != null)
				printNumber.Setup(text1, text2);
		}

		if (onCallGenerated != null)
			onCallGenerated(go);
		return go;
	}
}
