/*
 * Shows one character as a small portrait card. Setup looks up actor data by ID and fills the
 * face, element state, level, enchant text, star list, grade, role, master mark and name; Reset
 * hides or blanks these parts and also runs when the ID is unknown. The card switches which
 * UIButtonMessage components are enabled and dims itself through Lock. Each frame, if
 * CalculateBounds found a draggable panel, it enables its collider according to how far the card
 * lies outside that panel. When Setup got an atlas and animFace is set, Update swaps the face
 * frame.
 */
using System.Collections;
using UnityEngine;

public class UICharacterFrameLow : MonoBehaviour
{
	[HideInInspector]
	public uint ID;

	[HideInInspector]
	public CharInfo info;
	[HideInInspector]
	public DataActor data;
	[HideInInspector]
	public UIFaceAnimation animFace;

	private UIAtlas atlasFace;
	public UISprite faceIcon;
	public UISprite gradeFrame;
	public UISprite gradeIcon;
	public UISprite roleIcon;
	public UISprite masterIcon;
	public UISprite backSelected;
	public UILabel labelLevel;
	public UILabel labelEnchant;
	public UILabel labelName;
	public XSUIState element;
	public XSUIList listEnchant;
	public bool isBookUI = false;

	private UIPanel m_dragPannel; 
	private Bounds m_desiredBounds;
	private Vector3 localScale;
	private bool initializedOriginScale = false;
	
	/// <summary>
	/// Keeps the scale from the first access: the getter calls the setter on first use, and the
	/// setter stores the transform's scale only once, ignoring the assigned value. Awake triggers
	/// this, so the Awake-time scale is kept.
	/// </summary>
	public Vector3 originLocalScale {
		get {
			if(this.initializedOriginScale == false)
				originLocalScale = this.transform.localScale;
			return localScale;
		}
		set {
			if(this.initializedOriginScale == false)
				localScale = this.transform.localScale;
			this.initializedOriginScale = true;
		}
	}

	/// <summary>
	/// Must be called after the card is placed in a draggable panel; until then Update does not
	/// change the collider.
	/// </summary>
	public void CalculateBounds()
	{
		UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(this.gameObject);
		if (draggablePanel != null)
		{
			m_dragPannel = draggablePanel.panel;
			m_desiredBounds  = NGUIMath.CalculateRelativeWidgetBounds(m_dragPannel.transform, this.transform);
		}
	}

	void Awake()
	{
		originLocalScale = this.transform.localScale;
	}

	void Start()
	{
	}
	
	void OnEnable()
	{
	}

	/// <summary>
	/// With an atlas, the face uses the icon name plus "_01" and Update later follows the animation
	/// frame; without one, the plain icon name is used.
	/// </summary>
	public void Setup(uint id, int level = 1, int enchant = 0, int ultimate = 0, UIAtlas icon = null, bool showSimpleInfo = false)
	{
		data = DataActor.GetByID(id);
		if(data != null)
		{
			this.ID = id;
			if(this.faceIcon != null)
			{
				this.faceIcon.gameObject.SetActive(true);
				if(icon != null)
				{
					faceIcon.atlas = atlasFace = icon;
					faceIcon.spriteName = data.GetICON_NAME() + "_01";
				}
				else
				{
					faceIcon.spriteName = data.GetICON_NAME();
				}
			}
						
			// The actor's scenario type picks the element state; any type not listed shows
			// "Normal".
			var scenarioType = (EScenarioType)(int)data.GetSCENARIO();
			if(scenarioType == EScenarioType.MainHero)
			{
				this.element.SetActive("KingsGuarders");
			}
			else if(scenarioType == EScenarioType.SubHero)
			{
				this.element.SetActive("Special");
			}
			else if(scenarioType == EScenarioType.Boss)
			{
				this.element.SetActive("Boss");
			}
			else if(scenarioType == EScenarioType.Vehicle)
			{
				this.element.SetActive("Vehicle");
			}
			else
			{
				this.element.SetActive("Normal");
			}
			
			if(this.labelLevel != null)
			{
				if(level > 0)
				{
					this.labelLevel.gameObject.SetActive(true);
					// Shows "Max" once the level reaches the actor's maximum: with maximum 60,
					// level 60 shows "LV.Max" unless isBookUI is set.
					this.labelLevel.text = "LV." + ((data.GetMAX_LEVEL() > level || this.isBookUI) ? (level.ToString()) : ("Max"));
				}
				else
				{
					this.labelLevel.gameObject.SetActive(false);
				}
			}
			
			if(this.labelEnchant != null)
			{
				if(enchant > 0)
				{
					this.labelEnchant.gameObject.SetActive(true);

					var maxEnchantCountByGrade = NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>("maxes", "characterEnchantCountByGrade");
					// The server list is indexed by the grade number to get the enchant cap for
					// that grade.
					var maxEnchanted = int.Parse(maxEnchantCountByGrade[(int)data.GetGRADE()].ToString());

					// With a cap of 5, enchant 3 shows "+3" and enchant 5 shows "+Max".
					this.labelEnchant.text = string.Format("+{0}", (maxEnchanted > enchant) ? enchant.ToString() : "Max");
				}
				else
				{
					this.labelEnchant.text = string.Empty;
					this.labelEnchant.gameObject.SetActive(false);
				}
			}
			SetEnchant(ultimate);
			
			if(this.gradeIcon != null)
			{
				this.gradeIcon.gameObject.SetActive(true);
				this.gradeIcon.spriteName = "GradeMark" + ((EGrade)((int)data.GetGRADE())).ToString();
				this.gradeIcon.MakePixelPerfect();
			}
			
			if(this.gradeFrame != null)
			{
				this.gradeFrame.spriteName = GameHelper.GetGradeFrame((EGrade)((int)data.GetGRADE()));
			}
			
			if(this.roleIcon != null)
			{
				this.roleIcon.gameObject.SetActive(true);
				this.roleIcon.spriteName = ((EClassType)((int)data.GetECLASSTYPE())).ToString();
				this.roleIcon.MakePixelPerfect();
			}
			
			if(this.masterIcon != null)
			{
				this.masterIcon.gameObject.SetActive(Root.Instance.UserInfo.isMasterCharacter(id));
			}

			if(this.labelName != null)
			{
				this.labelName.text = data.GetNAME();
			}

			this.SetSimpleInfoButton(showSimpleInfo);
		}
		else
		{
			Debug.LogError("Not Exist Character :"+id);
			Reset();
		}
	}

	/// <summary>
	/// Hides or blanks every part, clears the stars, restores white, and sets ID, info and
	/// atlasFace back to empty so Update stops animating.
	/// </summary>
	public void Reset()
	{
		if(this.faceIcon != null)
		{
			this.faceIcon.gameObject.SetActive(false);
		}
		
		if(this.labelLevel != null)
		{
			this.labelLevel.gameObject.SetActive(false);
		}
		
		if(this.roleIcon != null)
		{
			this.roleIcon.gameObject.SetActive(false);
		}
		
		if(this.gradeFrame != null)
		{
			this.gradeFrame.spriteName = "Frame" + EGrade.D.ToString();
		}
		
		if(this.gradeIcon != null)
		{
			this.gradeIcon.gameObject.SetActive(false);
		}
		
		if(this.labelName != null)
		{
			this.labelName.text = string.Empty;
		}
		
		if(this.labelEnchant != null)
		{
			this.labelEnchant.gameObject.SetActive(false);
		}
		
		if(this.element != null)
		{
			this.element.SetActive(string.Empty);
		}

		this.SetSimpleInfoButton(false);
		SetEnchant(0);
		ResetColor(Color.white);
		ID = 0;

		info = null;
		atlasFace = null;
	}

	void SetEnchant(int enchant)
	{
		if (this.listEnchant == null)
			return;

		// Rebuilds the star list: enchant 3 adds Star01, Star02 and Star03; 0 or less leaves it
		// empty.
		this.listEnchant.ClearItems ();
		for (int i = 0; i < enchant; i++)
		{
			GameObject go = this.listEnchant.AddItem("Star0" + (i + 1));
			go.SetActive(true);
		}

		this.listEnchant.OnReposition ();
	}
	
	public void ResetColor(Color col)
	{
		if(this.faceIcon != null)
		{
			UIManager.SetColor(this.faceIcon, col);
		}
		
		if(this.gradeFrame != null)
		{
			UIManager.SetColor(this.gradeFrame, col);
		}
		
		if(this.gradeIcon != null)
		{
			UIManager.SetColor(this.gradeIcon, col);
		}
		
		if(this.roleIcon != null)
		{
			UIManager.SetColor(this.roleIcon, col);
		}
	}
	
	public void ResetScale()
	{
		// A zero scale is treated as not recorded and is not applied.
		if(originLocalScale != Vector3.zero)
		{
			this.transform.localScale = originLocalScale;
		}
	}

	void Update()
	{
		if (m_dragPannel != null)
		{
			Vector3 offset = m_dragPannel.CalculateConstrainOffset(m_desiredBounds.min, m_desiredBounds.max);

			// The collider is on only while the panel's constrain offset is no larger than the
			// card's height, so cards scrolled well outside the panel cannot be clicked.
			if (Mathf.Abs(offset.y) <= m_desiredBounds.size.y)
				this.collider.enabled = true;
			else
				this.collider.enabled = false;
		}

		if (atlasFace != null && animFace != null && faceIcon != null)
		{
			// The frame suffix follows the animation index: index 2 gives the icon name plus
			// "_02".
			faceIcon.spriteName = data.GetICON_NAME() + "_0" + animFace.index.ToString();
		}
	}

	/// <summary>
	/// Turns on the UIButtonMessage that calls OnClickShowSimpleInfo and turns off every other one,
	/// or the reverse when show is false.
	/// </summary>
	void SetSimpleInfoButton(bool show)
	{
		var comps = this.gameObject.GetComponents<UIButtonMessage>();
		
		for(int i = 0 ; i < comps.Length ; ++i)
		{
			if(comps[i].functionName == "OnClickShowSimpleInfo")
				comps[i].enabled = show;
			else
				comps[i].enabled = !show;
		}
	}

	public void ShowBackSelected(bool on) 
	{
		if(this.backSelected != null) {
			// Only the alpha changes: fully visible when on, fully transparent otherwise.
			this.backSelected.color = new Color(1.0f, 1.0f, 1.0f, (on == false)?0:1);
		}
	}
	
	public void Lock(bool on) 
	{
		var inactiveColor = new Color(0.26f, 0.26f, 0.26f);
		var col = (on == false)?Color.white:inactiveColor;
		UIManager.SetColor(faceIcon, col);
		UIManager.SetColor(gradeFrame, col);
		UIManager.SetColor(gradeIcon, col);
		UIManager.SetColor(roleIcon, col);
		// A locked card is grey and cannot be clicked; unlocking restores white and the collider.
		this.GetComponent<BoxCollider>().enabled = !on;
	}

	void OnClickShowSimpleInfo()
	{
		Root.Instance.CommonUIManager.OnShowCharacterSimpleInfo(this.ID);
	}
}
