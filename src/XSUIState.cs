using UnityEngine;

/// <summary>
/// Shows one of its direct children at a time: each child is a state, named after it, and
/// SetActive turns that child on and every other child off.
/// </summary>
public class XSUIState : MonoBehaviour
{
	/// <summary>
	/// Child names shared by many state objects.
	/// </summary>
	public enum eLayout
	{
		Normal,
		Selected,
		Active,
		Deactive,
	}

	/// <summary>
	/// When set, this child is shown each time the state object is enabled.
	/// </summary>
	public GameObject enableActive;

	/// <summary>
	/// The child this component switched on last; null before the first switch.
	/// </summary>
	private GameObject current;

	void OnEnable()
	{
		if (enableActive != null)
		{
			SetActive(enableActive.name);
		}
	}

	/// <summary>
	/// Turns on the child named name and turns off the others. Returns the child shown, or null
	/// when no child has that name, in which case every child is off (SetActive("") hides all).
	/// A child that is already on stays on and is not restarted.
	/// </summary>
	public GameObject SetActive(string name)
	{
		GameObject shown = null;
		Transform trans = transform;
		for (int i = 0; i < trans.childCount; i++)
		{
			GameObject child = trans.GetChild(i).gameObject;
			if (shown == null && child.name == name)
			{
				shown = child;
			}
			else
			{
				child.SetActive(false);
			}
		}

		// Turned on after the others are off, so its OnEnable sees the final layout.
		if (shown != null)
		{
			shown.SetActive(true);
		}
		current = shown;
		return shown;
	}

	/// <summary>
	/// The first child that is on, or null when every child is off.
	/// </summary>
	public GameObject GetActive()
	{
		Transform trans = transform;
		for (int i = 0; i < trans.childCount; i++)
		{
			GameObject child = trans.GetChild(i).gameObject;
			if (child.activeSelf)
			{
				return child;
			}
		}
		return null;
	}

	/// <summary>
	/// The child this component switched on last, even if it was turned off from outside since;
	/// falls back to GetActive when SetActive was never called.
	/// </summary>
	public GameObject GetActiveSelf()
	{
		if (current != null)
		{
			return current;
		}
		return GetActive();
	}

	/// <summary>
	/// Turns every child off, so the next SetActive shows its state from the start.
	/// </summary>
	public void Reset()
	{
		Transform trans = transform;
		for (int i = 0; i < trans.childCount; i++)
		{
			trans.GetChild(i).gameObject.SetActive(false);
		}
		current = null;
	}
}
