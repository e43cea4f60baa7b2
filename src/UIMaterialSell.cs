/*
 * Runs the sell panel for the selected inventory item. The sell count is kept between 0 and the
 * item's bundle count and is changed by the minus, plus and max buttons. Holding minus or plus
 * repeats the step through Update. Every change redraws the labels through RefreshMaterial, and
 * OnClickSell passes the count to the item's Sell.
 */
using UnityEngine;

public class UIMaterialSell : MonoBehaviour {
	public UIItemInventory uiInven;
	public UIItemDetailInfo itemDetail;

	public UILabel labelPricePerOne;
	public UILabel labelTotalPrice;
	public UILabel labelTotalCount;
	public UILabel labelSellCount;

	public GameObject btnMinus;
	public GameObject btnPlus;
	public GameObject btnMax;
	public GameObject btnSell;

	private int maxCount; // 보유 수량
	private int count; // 판매 수량
	private float accumulateTime;

	/// <summary>
	/// Rows are indexed by Button (minus, plus) and columns by State (over, press, auto). OnEnable
	/// allocates the array as 2 by 3.
	/// </summary>
	private bool[,] btn; // [][0:over, 1:press]

	private enum Button {minus, plus, max};
	private enum State {over, press, auto, max};

	private int SellCount { get
		{
			return count;
		}
		// The value is clamped to 0..maxCount, so with maxCount 10, setting 12 gives 10 and
		// setting -1 gives 0. The sell button is locked while the count is 0.
		set
		{
			count = value;
			
			if (count > maxCount)
				count = maxCount;
			if (count < 0)
				count = 0;

			UIManager.Lock(btnSell, (count <= 0), UIManager.LockStyle.Alpha);
		} }

	#region btn click
	void OnClickSell(GameObject go)
	{
		uiInven.selectedItem.Sell (SellCount);
	}

	void OnClickMax(GameObject go)
	{
		SellCount = maxCount;
		RefreshMaterial (uiInven.selectedItem);
	}

	void OnClickMinus(GameObject go)
	{		
		SellCount -= 1;
		RefreshMaterial (uiInven.selectedItem);
	}
	void OnOverMinus(GameObject go)
	{
		ButtonState (Button.minus, State.over, true);
	}
	void OnOutMinus(GameObject go)
	{
		ButtonState (Button.minus, State.over, false);
	}
	void OnPressMinus(GameObject go)
	{		
		ButtonState (Button.minus, State.press, true);
		// Pressing one button clears the other's press flag, so only one button repeats at a time.
		ButtonState (Button.plus, State.press, false);
	}
	void OnReleaseMinus(GameObject go)
	{
		ButtonState (Button.minus, State.press, false);
		// Clearing auto on release means the next hold waits the full initial delay again.
		ButtonState (Button.minus, State.auto, false);
	}

	void OnClickPlus(GameObject go)
	{
		SellCount += 1;
		RefreshMaterial (uiInven.selectedItem);
	}
	void OnOverPlus(GameObject go)
	{
		ButtonState (Button.plus, State.over, true);
	}
	void OnOutPlus(GameObject go)
	{
		ButtonState (Button.plus, State.over, false);
	}
	void OnPressPlus(GameObject go)
	{		
		ButtonState (Button.plus, State.press, true);
		ButtonState (Button.minus, State.press, false);
	}
	void OnReleasePlus(GameObject go)
	{
		ButtonState (Button.plus, State.press, false);
		ButtonState (Button.plus, State.auto, false);
	}
	#endregion


	void ButtonState(Button button, State state, bool value)
	{
		// Any press change restarts the timer, so both repeat delays are measured from the press.
		if (state == State.press)
			accumulateTime = 0;

		btn [(int)button, (int)state] = value;
	}

	void RefreshMaterial(InvenItem item)
	{
		if (item != null)
		{
			item.SetUI (itemDetail);

			int pricePerOne = item.priceOfSale;
			labelPricePerOne.text = pricePerOne.ToString();
			labelTotalPrice.text = (pricePerOne * SellCount).ToString();
			labelTotalCount.text = string.Format(Localization.instance.Get("UI_LABEL_ITEM_MATERIAL_COUNT"), maxCount);
			labelSellCount.text = string.Format(Localization.instance.Get("UI_LABEL_ITEM_MATERIAL_SELL_COUNT"), SellCount, maxCount);
		}
		else
		{
			itemDetail.Reset ();
			labelPricePerOne.text = (0).ToString();
			labelTotalPrice.text = (0).ToString();
			labelTotalCount.text = string.Format(Localization.instance.Get("UI_LABEL_ITEM_MATERIAL_COUNT"), 0);
			labelSellCount.text = string.Empty;
		}
	}

	void OnEnable()
	{
		btn = new bool[2,3];
		// maxCount is taken from the selected item's bundle count, and the sell count is reset to
		// 0 before drawing.
		maxCount = uiInven.selectedItem.bundleCount;
		SellCount = 0;

		RefreshMaterial (uiInven.selectedItem);
	}

	void OnDisable()
	{

	}

	void Start ()
	{
	
	}

	void Update ()
	{
		// Minus is checked first, and the break stops after the first pressed button. After 0.5 s
		// of holding, auto mode turns on. From then on the count steps by one every 0.1 s, so
		// holding plus for 1 s adds about four or five.
		for (int btnIdx = 0; btnIdx < 2; ++btnIdx)
		if (btn [btnIdx, (int) State.press])
		{
			accumulateTime += Time.deltaTime;
			if (btn [btnIdx, (int) State.auto])
			{
				if (accumulateTime > 0.1f)
				{
					SellCount += btnIdx == (int) Button.minus ? -1 : 1;
					RefreshMaterial (uiInven.selectedItem);
					accumulateTime = 0;
				}
			}
			else
				if (accumulateTime > 0.5f)
				{
					ButtonState ((Button) btnIdx, State.auto, true);
					accumulateTime = 0;
				}					
			break;
		}
	}
}
