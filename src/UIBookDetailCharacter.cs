/// <summary>
/// Shows a character book with a detail panel. Awake files every DataActor into a Category group by
/// scenario, role and class, gathering the grade variants of each root character, and shows the top
/// grade of each root. It also gives each group a header line plus enough item lines. OnEnable
/// builds the draggable panel from the summed item counts, and OnRefreshCharacter fills each line
/// from those line ranges. The detail side keeps one CharInfo in target: clicks change it through
/// targetID, and Setup redraws the frame, stats, description and skills. Fighter gets no lines.
/// </summary>
public class UIBookDetailCharacter : UnityEngine.MonoBehaviour {

	/// <summary>
	/// GetCategory turns GetECLASSTYPE()+1 into a value of this enum, so the entries from Knight on
	/// must stay in step with the class values. Max sizes charaCategory and also marks an actor
	/// that belongs to no group.
	/// </summary>
	enum Category
	{
		KingsGuarders,
		RenvanixHero,
		Knight,
		Paladin,
		Warrior,
		Fighter,
		Gladiator,
		Berserker,
		Lancer,
		Archer,
		Gunner,
		Rogue,
		Sorcerer,
		Wizard,
		Cleric,
		Priest,
		Etc,
		Max
	}

	UICharacterBook.CharacterCategory[] charaCategory = new UICharacterBook.CharacterCategory[(int)Category.Max];
	/// <summary>
	/// Includes header slots; Fighter adds 0 because Awake never fills its count.
	/// </summary>
	private int charaCategoryTotalCount{
		get{
			var total = 0;
			for(int i = 0; i < charaCategory.Length; ++i)
			{
				total += charaCategory[i].itemCount;
			}
			return total;
		}
	}

	#region Components
	public XSUIDraggablePanelInventory panelList;
	public UIGrid panelGrid;
	public UICharacterFrameMid characterFrame;
	public UIStatInfo statBasic;
	public UISkillFrame[] skill;
	public UISkillDetailInfo detailSkill;
	public UILabel labelDesc;
	public UILabel labelEnchant;
	public UISprite imgGrade;
	public UIStatInfo statDetail;
	#endregion

	#region Properties
	private CharInfo target;
	/// <summary>
	/// The setter creates target on first use, then sets the character to its max level. The skill
	/// level string is four copies of the grade's max skill level, for example "5555" for a max of
	/// 5. The getter returns 0 while no target exists.
	/// </summary>
	public uint targetID{
		get { return (target == null) ? 0 : target.ID; }
		set {
			if(target == null)
			{
				target = new CharInfo(0, value);
			}
			target.ID = value;
			target.Level = target.CharacterData.GetMAX_LEVEL();
			target.SkillLevel = string.Empty;
			for(int i = 0; i < 4; ++i)
			{
				target.SkillLevel += NavigateHelper.GetMaxSkillLevel(target.GetGrade()).ToString();
			}
			target.IsSettingEquipItem = true;
		}
	}

	/// <summary>
	/// Returns the grade variants stored for the target's root character, or null when the target
	/// has no category, no root or no stored entry.
	/// </summary>
	public System.Collections.Generic.List<DataActor> targets{
		get{
			var category = GetCategory(target.CharacterData);
			if((int)category < charaCategory.Length)
			{
				var cData = target.CharacterData.GetROOT_CHARACTER();
				if(cData != null && charaCategory[(int)category].dic.ContainsKey(cData.GetID()))
				{
					return charaCategory[(int)category].dic[cData.GetID()];
				}
			}
			return null;
		}
	}
	#endregion

	#region Event Handler
	void OnClickPreveiw(UnityEngine.GameObject go)
	{
	}

	void OnClickStatDetail(UnityEngine.GameObject go)
	{
		statDetail.gameObject.SetActive(!statDetail.gameObject.activeSelf);
		if(statDetail.gameObject.activeSelf)
		{
			statDetail.Setup(target);
		}
	}

	void OnClickRatingBoard(UnityEngine.GameObject go)
	{
		UIWindowManager.Instance.OnShowUIWindow("RatingBoard", true);
	}

	void OnClickCharacter(UnityEngine.GameObject go)
	{
		uint cID = 0;
		// OnRefreshCharacter names each item frame with its character ID, so parsing the clicked
		// object's name recovers that ID; a non-numeric name does nothing.
		if(uint.TryParse(go.name, out cID))
		{
			targetID = cID;
			Setup(target);
		}
	}
	void OnClickGrade(UnityEngine.GameObject go)
	{
		if(target.ID != 0)
		{
			// A name containing Up asks for the next grade, and any other name asks for the
			// previous one. If no variant of the same root has that grade, nothing changes.
			var sign = go.name.Contains("Up") ? 1 : -1;
			var grade = target.CharacterData.GetGRADE() + (uint)sign;
			var category = GetCategory(target.CharacterData);

			System.Collections.Generic.List<DataActor> list = 
				charaCategory[(int)category].dic[target.CharacterData.GetROOT_CHARACTER().GetID()];
			for(int i = 0; i < list.Count; ++i)
			{
				if(list[i].GetGRADE() == grade)
				{
					var lv = target.LvEnchant;
					targetID = list[i].GetID();
					// The carried-over enchant level is capped at the new variant's
					// maxEnchnatCount, so +7 moving to a variant capped at 5 becomes +5.
					target.LvEnchant = lv <= target.maxEnchnatCount ? lv : target.maxEnchnatCount; 
					imgGrade.spriteName = "GradeMark"+ ((EGrade)(int)target.CharacterData.GetGRADE()).ToString();
					labelEnchant.text = "+"+ target.LvEnchant.ToString();
					Setup(target);
					break;
				}
			}
		}
	}

	void OnClickEnchant(UnityEngine.GameObject go)
	{
		if(target.ID != 0)
		{
			var sign = go.name.Contains("Up") ? 1 : -1;
			var enchant = target.LvEnchant + sign;
			if(enchant >= 0 && enchant <= target.maxEnchnatCount)
			{
				target.LvEnchant = enchant;
				labelEnchant.text = "+"+ target.LvEnchant.ToString(); 
				Setup(target);
			}
		}
	}
	#endregion
	#region Methods
	public void Setup(CharInfo info)
	{
		// The grade mark and enchant label read the field target rather than info; every caller in
		// this class passes target itself.
		if(info.ID != 0)
		{
			imgGrade.spriteName = "GradeMark"+ ((EGrade)(int)target.CharacterData.GetGRADE()).ToString();
			labelEnchant.text = "+"+ target.LvEnchant.ToString();

			characterFrame.SetCharacterID((int)info.ID);
			statBasic.Setup(info);
			labelDesc.text = info.CharacterData.GetDESC();
			// Slots beyond the character's skill count are reset: two skills in four slots fill
			// two slots and clear two.
			for(int i = 0; i < skill.Length; ++i)
			{
				if(i < info.CharacterData.GetSKILL_IDCount())
				{			
					var cSkill = info.CharacterData.GetSKILL_ID(i);
					skill[i].Set(cSkill.GetID(), info, UISkillFrame.ECurrentState.Normal, true);
				}
				else
				{
					skill[i].Reset(UISkillFrame.ECurrentState.Normal);
				}
			}

			StartCoroutine(GameHelper.PlayCharacterSound(gameObject, ECharacterSoundType.Idle, info.CharacterData));
		}
		else
		{
			// An ID of 0 clears the frame, stats, description and skills, but leaves the grade
			// mark and enchant label as they were.
			characterFrame.Reset();
			statBasic.Reset();
			labelDesc.text = string.Empty;
			for(int i = 0; i < skill.Length; ++i)
			{
				skill[i].Reset(UISkillFrame.ECurrentState.Normal);
			}
		}
	}

	void OnRefreshCharacter(XSUIDraggablePanelInventory.Line line)
	{
		// Finds the first group, Fighter excluded, whose lastLineIdx reaches line.idx. Each group
		// passed on the way hides every slot, so a line beyond all groups ends up fully hidden.
		for(int categoryIndex=0; categoryIndex<charaCategory.Length; ++categoryIndex)
		{
			if(categoryIndex == (int)Category.Fighter)
			{
				continue;
			}
			if(line.idx <= charaCategory[categoryIndex].lastLineIdx)
			{
				// The group's first line is its header. Slot 0 shows the localized title, a
				// description and a role icon named after the category, except for the two hero
				// groups and Etc; the other slots are hidden.
				if(line.idx <= charaCategory[categoryIndex].firstLineIdx)
				{
					for(int i=0; i < line.go.Length; ++i)
					{
						if(i <= 0)
						{					
							line.go[i].SetActive(true);
							var item = line.go[i].GetComponent<UIBookItem>();
							item.frameCharacter.gameObject.SetActive(false);
							item.frameCharacter.ResetScale();
							item.frameEquipment.gameObject.SetActive(false);
							item.frameEquipment.ResetScale();
							item.goTitle.SetActive(true);
							item.labelTitle.text = Localization.instance.Get("CATEGORY_"+ ((Category)categoryIndex).ToString());
							item.labelTitle.text += string.Empty;
							if(categoryIndex == (int)Category.KingsGuarders || categoryIndex == (int)Category.RenvanixHero)
							{
								item.imgRole.gameObject.SetActive(false);
								item.labelDesc.gameObject.SetActive(true);
								item.labelDesc.text = DatabaseHelper.OnLocalization("DESC_CLASS_"+ (categoryIndex != 0 ? "HEROS" : "KINGS"));
							}
							else
							{
								item.imgRole.gameObject.SetActive(categoryIndex != (int)Category.Etc);
								if(item.imgRole.gameObject.activeSelf)
								{
									item.imgRole.spriteName = ((Category)categoryIndex).ToString();
									item.imgRole.MakePixelPerfect();
								}
								item.labelDesc.gameObject.SetActive(true);
								item.labelDesc.text = DatabaseHelper.OnLocalization("DESC_CLASS_"+ ((Category)categoryIndex).ToString().ToUpper());
							}
						}
						else
						{
							var items = line.go[i].GetComponentsInChildren<UIBookItem>(true);
							if(items.Length > 0)
							{
								items[0].frameCharacter.ResetScale();
								items[0].frameEquipment.ResetScale();
							}
							line.go[i].SetActive(false);
						}
					}
				}
				else
				{
					for(int i = 0; i < line.go.Length; ++i) 
					{
						int j = ((line.idx - charaCategory[categoryIndex].firstLineIdx - 1) * line.go.Length) + i;
						if(j < charaCategory[categoryIndex].list.Count)
						{
							line.go[i].SetActive(true);
							var item = line.go[i].GetComponent<UIBookItem>();
							var cData = charaCategory[categoryIndex].list[j];
							item.frameCharacter.gameObject.SetActive(true);
							item.frameCharacter.name = cData.GetID().ToString();
							item.frameCharacter.Setup(cData.GetID(), cData.GetMAX_LEVEL(), 0, 0, null, false);
							var checkbox = item.frameCharacter.GetComponent<UICheckbox>();
							if(checkbox != default(UICheckbox))
							{
								// optionCanBeNone is true only around the isChecked assignment;
								// the box is checked when this entry shares the target's root
								// character.
								checkbox.optionCanBeNone = true;
								checkbox.isChecked = (target != null && 
								                      target.CharacterData.GetROOT_CHARACTER().GetID() == cData.GetROOT_CHARACTER().GetID());
								checkbox.optionCanBeNone = false;
							}
							item.frameEquipment.gameObject.SetActive(false);
							item.frameEquipment.ResetScale();
							item.goTitle.SetActive(false);
							var bLocked = false;
							// The frame is white when any grade variant of this root passes
							// isInBook for the user, and gray otherwise.
							if(charaCategory[categoryIndex].dic.ContainsKey(cData.GetROOT_CHARACTER().GetID()))
							{
								var targets = charaCategory[categoryIndex].dic[cData.GetROOT_CHARACTER().GetID()];
								for(int k=0; k<targets.Count; ++k)
								{
									if(Root.Instance.UserInfo.isInBook(targets[k].GetID()))
									{
										bLocked = true;
										break;
									}
								}
							}
							item.frameCharacter.ResetColor(!bLocked ? UnityEngine.Color.gray : UnityEngine.Color.white);
						}	
						else
						{
							var items = line.go[i].GetComponentsInChildren<UIBookItem>(true);
							if(items.Length > 0)
							{
								items[0].frameCharacter.ResetScale();
								items[0].frameEquipment.ResetScale();
							}
							line.go[i].SetActive(false);
						}
					}
				}
				break;
			}
            else 
            {
                for (int i = 0; i < line.go.Length; ++i) 
                {
					var items = line.go[i].GetComponentsInChildren<UIBookItem>(true);
					if(items.Length > 0)
					{
						items[0].frameCharacter.ResetScale();
						items[0].frameEquipment.ResetScale();
					}
					line.go[i].SetActive(false);
				}
            }
		}
	}

	#endregion

	#region UnityFunctions
	void OnEnable()
	{
		// Awake has already filled the item counts; the panel then draws each line on demand
		// through OnRefreshCharacter.
		panelList.BuildInventory((int)charaCategoryTotalCount, 
		                         (line) => {OnRefreshCharacter(line);}, 
		                         gameObject);
	}
	void OnDisable()
	{
	}

	Category GetCategory(DataActor data)
	{
		// Actors with scenario None return Max and are left out. Reinforce and Ultimate roles go
		// to Etc, MainHero and SubHero go to the two hero groups, and any other scenario actor
		// goes to its class offset by one.
		var scenarioType = (EScenarioType)(int)data.GetSCENARIO();
		if(scenarioType != EScenarioType.None)
		{
			var role = (ERole)(int)data.GetROLE();
			if(role == ERole.Reinforce || role == ERole.Ultimate)
			{
				return Category.Etc;
			}
			else
			{
				if(scenarioType == EScenarioType.MainHero)
				{
					return Category.KingsGuarders;
				}
				else if(scenarioType == EScenarioType.SubHero)
				{
					return Category.RenvanixHero;
				}
				else
				{
					return (Category)(int)(data.GetECLASSTYPE()+1);
				}
			}
		}

		return Category.Max;
	}

	void Awake()
	{
		for(int i = 0; i < charaCategory.Length; ++i)
		{
			charaCategory[i] = new UICharacterBook.CharacterCategory();
		}

		// 카테고리 분류
		var dataDb = DataActor.GetDicDataActor();
		// Each actor is filed under its root character's ID, so one list gathers every grade
		// variant of that root; actors with no root or no group are dropped.
		foreach(var v in dataDb)
		{
			var category = GetCategory(v.Value);
			if((int)category < charaCategory.Length)
			{
				var cData = v.Value.GetROOT_CHARACTER();
				if(cData != null)
				{
					if(!charaCategory[(int)category].dic.ContainsKey(cData.GetID()))
					{
						charaCategory[(int)category].dic.Add(cData.GetID(), new System.Collections.Generic.List<DataActor>());
					}
					charaCategory[(int)category].dic[cData.GetID()].Add(v.Value);
				}
			}
		}

		int currentIndex = 0;
		for(int categoryIndex=0; categoryIndex < charaCategory.Length; ++categoryIndex)
		{
			if(categoryIndex == (int)Category.Fighter)
			{
				continue;
			}
			foreach(var list in charaCategory[categoryIndex].dic)
			{
				// Highest grade first, so the entry added below is the root's top-grade variant;
				// the shown entries are then ordered by grade descending and nation ascending.
				list.Value.Sort((l, r) =>
				{
					return (int)((r.GetGRADE()) - (l.GetGRADE()));
				});

				if(list.Value.Count > 0)
				{
					charaCategory[categoryIndex].list.Add(list.Value[0]);
				}
			}

			charaCategory[categoryIndex].list.Sort((l, r) => 
			                                       {
				if(l.GetGRADE() != r.GetGRADE())
				{
					return (int)((r.GetGRADE()) - (l.GetGRADE()));
				}
				else
				{
					return (int)((l.GetNATION()) - (r.GetNATION()));
				}
			});
	
			int j = 0;
			// Each group gets one header line of maxPerLine slots plus enough item lines for its
			// list. With currentIndex 0, 12 entries and 5 per line, j is 3, itemCount is 20,
			// firstLineIdx is 0 and lastLineIdx is 3, and the next group starts at 4. An empty
			// group has only its header, with lastLineIdx equal to firstLineIdx.
			charaCategory[categoryIndex].itemCount += panelGrid.maxPerLine;
			charaCategory[categoryIndex].firstLineIdx = currentIndex;

            j = charaCategory[categoryIndex].list.Count / panelGrid.maxPerLine;
			if(charaCategory[categoryIndex].list.Count % panelGrid.maxPerLine > 0)
			{
				j++;
			}
			charaCategory[categoryIndex].itemCount += j * panelGrid.maxPerLine;
            charaCategory[categoryIndex].lastLineIdx = currentIndex + j;
            currentIndex = charaCategory[categoryIndex].lastLineIdx + 1;
		}
		
		// The default target is the first KingsGuarders entry; if that group is empty, targetID is
		// not set here.
		if(charaCategory[0].list.Count > 0)
		{
			targetID = charaCategory[0].list[0].GetID();
		}
	}
	
	void Start()
	{
		Setup(target);
	}

	void Update()
	{
	}
	#endregion
}
