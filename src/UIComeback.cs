/*
 * Fills a row of reward slots from attendance row 1610001 each time the object is enabled, and may
 * open a follow-up window when it is disabled. OnEnable rebuilds the shared list from the row's
 * nonzero reward types. It then walks the children of the "list" object: slots with a matching
 * entry are shown and refreshed with the user's return count, and extra slots are hidden. The
 * selection effect moves onto the slot whose one-based position equals that count. Awake must run
 * first so eff_selection is found.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIComeback : UIManager
{
	#region // member methods (unity)

	#region // member variables

	private GameObject eff_selection;

	/// <summary>
	/// Reused across enables and cleared before each refill, so entries from an earlier showing
	/// never linger.
	/// </summary>
	private List<UIAttendanceItem.AttendanceItemInfo> list;

	#endregion

	void Awake()
	{
		base.Awake();

		eff_selection = GetControlGameObject("Eff_Selection", gameObject);
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	void OnEnable()
	{
		DataAttendance row = DataAttendance.GetByID(1610001);

		if (null == list) { list = new List<UIAttendanceItem.AttendanceItemInfo>(); }

		list.Clear();

		if (null != row)
		{
			for (int i = 0; i < row.GetREWARD_TYPECount(); i++)
			{
				// Zero types are skipped, but the first argument stays i + 1, so it follows the
				// column index rather than the list position; e.g. types {5,0,7} give entries
				// numbered 1 and 3 that land in slots 0 and 1.
				if (row.GetREWARD_TYPE(i) != 0)
				{
					list.Add(new UIAttendanceItem.AttendanceItemInfo(i + 1, (EGoodsType)(int)row.GetREWARD_TYPE(i), row.GetREWARD_VALUE(i), DatabaseHelper.OnLocalization(row.GetNAME(i))));
				}
			}
		}

		GameObject goCompebackList = GetControlGameObject("list", gameObject);
		if (null != goCompebackList)
		{
			for (int i = 0; i < goCompebackList.transform.childCount; ++i)
			{
				Transform trCompbackItem = goCompebackList.transform.GetChild(i);

				if (i < list.Count)
				{
					trCompbackItem.gameObject.SetActive(true);
					UIAttendanceItem uiComeback = trCompbackItem.gameObject.GetComponentInChildren<UIAttendanceItem>();

					if (null != uiComeback)
					{
						uiComeback.RefreshRewardItem(list[i], Root.Instance.UserInfo.ReturnCount);
					}

					if (i + 1 == Root.Instance.UserInfo.ReturnCount)
					{
						if (null != eff_selection)
						{
							// World position is copied from the slot, then only the local z is
							// replaced with -30.
							eff_selection.transform.position = trCompbackItem.position;
							Vector3 pos = eff_selection.transform.localPosition;
							pos.z = -30f;
							eff_selection.transform.localPosition = pos;
						}
					}
				}
				else
				{
					trCompbackItem.gameObject.SetActive(false);
				}
			}
		}
	}

	void OnDisable()
	{
		// Nothing opens unless the attendance check flag is set; when it is, the hero event window
		// takes priority over the attendance window.
		if (Root.Instance.UserInfo.IsAttendanceCheck)
		{
			if (Root.Instance.UserInfo.haveHeroEvent)
			{
				UIWindowManager.Instance.OnShowUIWindow("EventPage", true);
			}
			else
			{
				UIWindowManager.Instance.OnShowUIWindow("AttendanceCheck", true);
			}
		}
	}

	#endregion    
}
