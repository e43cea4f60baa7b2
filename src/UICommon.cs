/*
 * UICommon is the shared UI layer on top of UIManager. It hosts message boxes, item and skill
 * detail panels, chat and notice lines, raid invites, level-up dialogs and package shop popups.
 * OnEnable subscribes private handlers to named Messenger events and OnDisable removes them, so
 * other code drives these panels by broadcasting those names. Most handlers look up a named
 * control through GetControlGameObject or GetControlComponent, fill in its component and toggle
 * whether it is active. Shared state is small: a FIFO of notice strings that feeds the single live
 * notice held in UIGameNotice.current, and a static pulse value that Update recomputes each frame.
 */
using Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICommon : UIManager
{
	public UISceneLoading sceneLoading;

	/// <summary>
	/// Phase timer in seconds that Update wraps back to 0 once it passes 1.57. It drives the sine
	/// pulse written to effectAlpha.
	/// </summary>
	private float alphaTime;

	[HideInInspector]
	public static float effectAlpha;

	/// <summary>
	/// Notice strings pushed by OnPushNotice and taken one at a time by OnNextNotice. Each entry is
	/// "label" or "label;state", where the part after the first ';' picks an XSUIState state.
	/// </summary>
	private Queue<string> noticeQueue = new Queue<string>();

	/// <summary>
	/// Set in Awake from a FadeInOut on this same GameObject. It is null if that component is not
	/// attached.
	/// </summary>
	public FadeInOut FadeInOut
	{
		get;
		set;
	}

	public override void Awake()
	{
		// The base Awake runs first, so UIManager's own setup is done before this class reads its
		// components.
		base.Awake();
		this.FadeInOut = base.GetComponent<FadeInOut>();
	}

	/// <summary>
	/// Every listener added here has a matching RemoveListener in OnDisable, with the same event
	/// name and the same type arguments. When adding an event, update both lists together.
	/// </summary>
	private void OnEnable()
	{
		global::Messenger<uint>.AddListener("OnShowItemDetailByID", new Callback<uint>(this.OnShowItemDetailByID));
		global::Messenger<uint, float, float>.AddListener("OnShowItemDetailByIDAndPos", new Callback<uint, float, float>(this.OnShowItemDetailByIDAndPos));
		global::Messenger<EquipItem, bool, GameObject>.AddListener("OnShowItemDetailByItem", new Callback<EquipItem, bool, GameObject>(this.OnShowItemDetailByItem));
		global::Messenger<int>.AddListener("OnShowItemDetailByGetDungeon", new Callback<int>(this.OnShowItemDetailByGetDungeon));
		Messenger.AddListener("OnHideItemDetail", new Callback(this.OnHideItemDetail));
		global::Messenger<bool, GameObject>.AddListener("OnEnchantItem", new Callback<bool, GameObject>(this.OnEnchantItem));
		global::Messenger<uint, CharInfo>.AddListener("OnShowSkillDetailInfo", new Callback<uint, CharInfo>(this.OnShowSkillDetailInfo));
		Messenger.AddListener("OnHideSkillDetailInfo", new Callback(this.OnHideSkillDetailInfo));
		Messenger.AddListener("OnShowChatting", new Callback(this.OnShowChatting));
		Messenger.AddListener("OnHideChatting", new Callback(this.OnHideChatting));
		global::Messenger<int, string>.AddListener("OnShowChattingOneLineMessage", new Callback<int, string>(this.OnShowChattingOneLineMessage));
		global::Messenger<UIChatting.ChatData>.AddListener("OnAddChattingMessage", new Callback<UIChatting.ChatData>(this.OnAddChattingMessage));
		global::Messenger<UIChatting.ChatData>.AddListener("OnAddNoticeMessage", new Callback<UIChatting.ChatData>(this.OnAddNoticeMessage));
		global::Messenger<string>.AddListener("OnAddChattingNotice", new Callback<string>(this.OnAddChattingNotice));
		global::Messenger<uint, uint, string>.AddListener("OnAddChattingGachaCharacter", new Callback<uint, uint, string>(this.OnAddChattingGachaCharacter));
		global::Messenger<int>.AddListener("OnChangeChannel", new Callback<int>(this.OnChangeChannel));
		Messenger.AddListener("OnGetNextArenaRankUpdateDateTime", new Callback(this.OnGetNextArenaRankUpdateDateTime));
		Messenger.AddListener("OnHideCharacterDetailInfo", new Callback(this.OnHideCharacterDetailInfo));
		Messenger.AddListener("OnShowNoticeEmptyList", new Callback(this.OnShowNoticeEmptyList));
		Messenger.AddListener("OnHideNoticeEmptyList", new Callback(this.OnHideNoticeEmptyList));
		global::Messenger<UILevelUpDialog.ELevelUp, int, int>.AddListener("OnShowLevelUp", new Callback<UILevelUpDialog.ELevelUp, int, int>(this.OnShowLevelUp));
		global::Messenger<bool>.AddListener("OnBattleStart", new Callback<bool>(this.OnBattleStart));
		global::Messenger<string>.AddListener("OnPushNotice", new Callback<string>(this.OnPushNotice));
		Messenger.AddListener("OnShowNotice", new Callback(this.OnShowNotice));
		Messenger.AddListener("OnNextNotice", new Callback(this.OnNextNotice));
		global::Messenger<UIRemind.Type>.AddListener("OnShowRemind", new Callback<UIRemind.Type>(this.OnShowRemind));
		Messenger.AddListener("OnHideRaidInvite", new Callback(this.OnHideRaidInvite));
	}

	private void OnDisable()
	{
		// A fresh delegate built from the same instance method compares equal to the one added in
		// OnEnable. That equality is what lets removal find it.
		global::Messenger<uint>.RemoveListener("OnShowItemDetailByID", new Callback<uint>(this.OnShowItemDetailByID));
		global::Messenger<EquipItem, bool, GameObject>.RemoveListener("OnShowItemDetailByItem", new Callback<EquipItem, bool, GameObject>(this.OnShowItemDetailByItem));
		global::Messenger<int>.RemoveListener("OnShowItemDetailByGetDungeon", new Callback<int>(this.OnShowItemDetailByGetDungeon));
		global::Messenger<uint, float, float>.RemoveListener("OnShowItemDetailByIDAndPos", new Callback<uint, float, float>(this.OnShowItemDetailByIDAndPos));
		Messenger.RemoveListener("OnHideItemDetail", new Callback(this.OnHideItemDetail));
		global::Messenger<bool, GameObject>.RemoveListener("OnEnchantItem", new Callback<bool, GameObject>(this.OnEnchantItem));
		global::Messenger<uint, CharInfo>.RemoveListener("OnShowSkillDetailInfo", new Callback<uint, CharInfo>(this.OnShowSkillDetailInfo));
		Messenger.RemoveListener("OnHideSkillDetailInfo", new Callback(this.OnHideSkillDetailInfo));
		Messenger.RemoveListener("OnShowChatting", new Callback(this.OnShowChatting));
		Messenger.RemoveListener("OnHideChatting", new Callback(this.OnHideChatting));
		Messenger.RemoveListener("OnGetNextArenaRankUpdateDateTime", new Callback(this.OnGetNextArenaRankUpdateDateTime));
		global::Messenger<UIChatting.ChatData>.RemoveListener("OnAddChattingMessage", new Callback<UIChatting.ChatData>(this.OnAddChattingMessage));
		global::Messenger<UIChatting.ChatData>.RemoveListener("OnAddNoticeMessage", new Callback<UIChatting.ChatData>(this.OnAddNoticeMessage));
		global::Messenger<int, string>.RemoveListener("OnShowChattingOneLineMessage", new Callback<int, string>(this.OnShowChattingOneLineMessage));
		global::Messenger<string>.RemoveListener("OnAddChattingNotice", new Callback<string>(this.OnAddChattingNotice));
		global::Messenger<uint, uint, string>.RemoveListener("OnAddChattingGachaCharacter", new Callback<uint, uint, string>(this.OnAddChattingGachaCharacter));
		global::Messenger<int>.RemoveListener("OnChangeChannel", new Callback<int>(this.OnChangeChannel));
		Messenger.RemoveListener("OnHideCharacterDetailInfo", new Callback(this.OnHideCharacterDetailInfo));
		Messenger.RemoveListener("OnShowNoticeEmptyList", new Callback(this.OnShowNoticeEmptyList));
		Messenger.RemoveListener("OnHideNoticeEmptyList", new Callback(this.OnHideNoticeEmptyList));
		global::Messenger<UILevelUpDialog.ELevelUp, int, int>.RemoveListener("OnShowLevelUp", new Callback<UILevelUpDialog.ELevelUp, int, int>(this.OnShowLevelUp));
		global::Messenger<bool>.RemoveListener("OnBattleStart", new Callback<bool>(this.OnBattleStart));
		global::Messenger<string>.RemoveListener("OnPushNotice", new Callback<string>(this.OnPushNotice));
		Messenger.RemoveListener("OnShowNotice", new Callback(this.OnShowNotice));
		Messenger.RemoveListener("OnNextNotice", new Callback(this.OnNextNotice));
		global::Messenger<UIRemind.Type>.RemoveListener("OnShowRemind", new Callback<UIRemind.Type>(this.OnShowRemind));
		Messenger.RemoveListener("OnHideRaidInvite", new Callback(this.OnHideRaidInvite));
	}

	/// <summary>
	/// Worked values: at alphaTime 0, sin(0) gives 0.1. At 0.785, sin(pi/2)=1 gives 1.0. Near 1.57
	/// the value returns toward 0.1. The reset after 1.57 makes one full pulse last about 1.57
	/// seconds, and any overshoot past 1.57 is dropped rather than carried over.
	/// </summary>
	private void Update()
	{
		this.alphaTime += Time.deltaTime;
		if (this.alphaTime > 1.57f)
		{
			this.alphaTime = 0f;
		}
		UICommon.effectAlpha = Mathf.Sin(3.14159274f * this.alphaTime / 1.57f) * 0.9f + 0.1f;
	}

	/// <summary>
	/// Key variants take localization keys, not display text. The one-button form passes
	/// string.Empty as the second button key.
	/// </summary>
	public void ShowMessageBoxKey_OneButton(string titleKey, string textKey, string btnTextKey, MessageBox.buttonDelegate callback = null, string data = "")
	{
		this.ShowMessageBoxKey(titleKey, textKey, MessageBox.Mode.OneButton, btnTextKey, string.Empty, callback, data);
	}

	public void ShowMessageBoxKey_TwoButton(string titleKey, string textKey, string btnTextKey1, string btnTextKey2, MessageBox.buttonDelegate callback = null, string data = "")
	{
		this.ShowMessageBoxKey(titleKey, textKey, MessageBox.Mode.TwoButton, btnTextKey1, btnTextKey2, callback, data);
	}

	/// <summary>
	/// All four strings go through Localization.Localize. Text that is already built, such as a
	/// formatted nickname, must use ShowMessageBox instead, as OnClickRaidInvite does.
	/// </summary>
	public void ShowMessageBoxKey(string titleKey, string textKey, MessageBox.Mode mode, string btnTextKey1, string btnTextKey2 = "", MessageBox.buttonDelegate callback = null, string data = "")
	{
		this.ShowMessageBox(Localization.Localize(titleKey), Localization.Localize(textKey), mode, Localization.Localize(btnTextKey1), Localization.Localize(btnTextKey2), callback, data);
	}

	public void ShowMessageBox_OneButton(string title, string text, string btnText, MessageBox.buttonDelegate callback = null, string data = "")
	{
		this.ShowMessageBox(title, text, MessageBox.Mode.OneButton, btnText, string.Empty, callback, data);
	}

	public void ShowMessageBox_TwoButton(string title, string text, string btnText1, string btnText2, MessageBox.buttonDelegate callback = null, string data = "")
	{
		this.ShowMessageBox(title, text, MessageBox.Mode.TwoButton, btnText1, btnText2, callback, data);
	}

	/// <summary>
	/// Every message box variant ends here and uses the one child control named "MessageBox", so
	/// only a single box instance exists for all callers.
	/// </summary>
	public void ShowMessageBox(string title, string text, MessageBox.Mode mode, string btnText1, string btnText2 = "", MessageBox.buttonDelegate callback = null, string data = "")
	{
		MessageBox controlComponent = base.GetControlComponent<MessageBox>("MessageBox", null);
		controlComponent.Show(title, text, mode, btnText1, btnText2, callback, data);
	}

	public void HideMessageBox()
	{
		MessageBox controlComponent = base.GetControlComponent<MessageBox>("MessageBox", null);
		controlComponent.Hide();
	}

	/// <summary>
	/// Reads activeSelf, so this reports the box's own flag even if a parent object is inactive.
	/// </summary>
	public bool IsShowMessageBox()
	{
		MessageBox controlComponent = base.GetControlComponent<MessageBox>("MessageBox", null);
		return controlComponent.gameObject.activeSelf;
	}

	/// <summary>
	/// Event-driven twin of HideInviteUser: it switches off the same "RaidInvite" control when
	/// "OnHideRaidInvite" is broadcast.
	/// </summary>
	private void OnHideRaidInvite()
	{
		GameObject controlGameObject = base.GetControlGameObject("RaidInvite", null);
		controlGameObject.SetActive(false);
	}

	/// <summary>
	/// Outside the lobby the invite cannot be taken, so the player is asked whether to reject it
	/// and the banner stays up. In the lobby the banner is hidden first. If the Raid window is
	/// already open, the invite is refused at once with the StaminaNotEnough reason. Otherwise the
	/// player is asked to accept, with the inviter's nickname formatted into MSG_RAID_INVITE.
	/// </summary>
	private void OnClickRaidInvite(GameObject go)
	{
		if (!SceneManager.Instance.IsLobby())
		{
			this.ShowMessageBoxKey_TwoButton("ALERT", "ERROR_RAID_INVITE_PLAY", "NO", "YES", new MessageBox.buttonDelegate(this.OnMessageBoxCallback_InviteReject), string.Empty);
			return;
		}
		this.HideInviteUser();
		if (UIWindowManager.Instance.IsShow("Raid"))
		{
			NetworkManager.ChatInterface.SendRejectUser((uint)GameDataManager.Instance.GetRaidInfo().inviteUserKey, InviteRejectType.StaminaNotEnough);
			this.ShowMessageBoxKey_OneButton("ALERT", "ERROR_RAID_INVITE_RAID", "CONFIRM", null, string.Empty);
			return;
		}
		// The second button reads YES, and OnMessageBoxCallback_Invite treats button index 1 as
		// acceptance.
		this.ShowMessageBox_TwoButton(Localization.Localize("ALERT"), string.Format(Localization.Localize("MSG_RAID_INVITE"), GameDataManager.Instance.GetRaidInfo().inviteNickName), Localization.Localize("NO"), Localization.Localize("YES"), new MessageBox.buttonDelegate(this.OnMessageBoxCallback_Invite), string.Empty);
	}

	/// <summary>
	/// On acceptance, three checks run in order: stamina, dungeon progress, then inventory space.
	/// The first one that fails sends its matching reject reason to the inviter and schedules an
	/// error box. Only when all three pass is the raid joined. Any other button index sends a plain
	/// rejection.
	/// </summary>
	private void OnMessageBoxCallback_Invite(int buttonIndex, string data)
	{
		if (buttonIndex == 1)
		{
			DataDungeon byID = DataDungeon.GetByID((uint)GameDataManager.Instance.GetRaidInfo().inviteDungeonID);
			if (Root.Instance.UserInfo.Stamina < byID.GetCOST_STAMINA())
			{
				NetworkManager.ChatInterface.SendRejectUser((uint)GameDataManager.Instance.GetRaidInfo().inviteUserKey, InviteRejectType.StaminaNotEnough);
				// Invoke calls the method by name 0.1 seconds later, so the error box opens after
				// this callback returns rather than inside it. Renaming the target method breaks
				// this call without a compile error.
				base.Invoke("ShowErrorMessage_NotEnough", 0.1f);
			}
			else if (Root.Instance.UserInfo.LastDungeonID < (long)((ulong)byID.GetOPEN_TRIGGER_DUNGEON_ID().GetID()))
			{
				NetworkManager.ChatInterface.SendRejectUser((uint)GameDataManager.Instance.GetRaidInfo().inviteUserKey, InviteRejectType.CannotEnterDungeonByLimit);
				base.Invoke("ShowErrorMessage_CannotEnterDungeon", 0.1f);
			}
			else if (!Root.Instance.UserInfo.isEnoughItemInventory())
			{
				NetworkManager.ChatInterface.SendRejectUser((uint)GameDataManager.Instance.GetRaidInfo().inviteUserKey, InviteRejectType.ItemFull);
				base.Invoke("ShowErrorMessage_ItemFull", 0.1f);
			}
			else
			{
				// The invite flag is set on the shared raid info before navigating, so it is in
				// place whether the Raid window opens directly or the lobby scene loads first.
				GameDataManager.Instance.GetRaidInfo().isInvite = true;
				if (SceneManager.Instance.IsLobby())
				{
					UIWindowManager.Instance.OnShowUIWindow("Raid", true);
				}
				else
				{
					// Covers the case where the player is no longer in the lobby by the time YES
					// is pressed. The scene change goes to the lobby instead of opening the
					// window.
					SceneManager.Instance.ChangeScene("04.Lobby", true);
				}
			}
		}
		else
		{
			// Any button index other than 1 reaches this branch and tells the inviter the invite
			// was declined, with no specific reason.
			NetworkManager.ChatInterface.SendRejectUser((uint)GameDataManager.Instance.GetRaidInfo().inviteUserKey, InviteRejectType.None);
		}
	}

	private void ShowErrorMessage_NotEnough()
	{
		// The second button hands off to GameHelper.OnMessageBoxCallback_Recharge, which takes the
		// shop action.
		this.ShowMessageBoxKey_TwoButton("ALERT", "ERROR_GAME_NOTENOUGH_STAMINA", "CONFIRM", "UI_LABEL_SHOP", new MessageBox.buttonDelegate(GameHelper.OnMessageBoxCallback_Recharge), string.Empty);
	}

	private void ShowErrorMessage_CannotEnterDungeon()
	{
		this.ShowMessageBoxKey_OneButton("ALERT", "ERROR_RAID_CANNOT_ENTER_DUNGEON_BY_LIMIT", "CONFIRM", null, string.Empty);
	}

	private void ShowErrorMessage_ItemFull()
	{
		this.ShowMessageBoxKey_OneButton("ALERT", "MSG_ITEM_SLOT_IS_FULL", "CONFIRM", null, string.Empty);
	}

	/// <summary>
	/// Used by the out-of-lobby prompt. Button index 1 (YES) declines the invite and hides the
	/// banner. Any other index does nothing, so the banner remains and can be clicked again later.
	/// </summary>
	private void OnMessageBoxCallback_InviteReject(int buttonIndex, string data)
	{
		if (buttonIndex == 1)
		{
			NetworkManager.ChatInterface.SendRejectUser((uint)GameDataManager.Instance.GetRaidInfo().inviteUserKey, InviteRejectType.None);
			this.HideInviteUser();
		}
	}

	public void ShowInviteUser()
	{
		GameObject controlGameObject = base.GetControlGameObject("RaidInvite", null);
		controlGameObject.SetActive(true);
	}

	public void HideInviteUser()
	{
		GameObject controlGameObject = base.GetControlGameObject("RaidInvite", null);
		controlGameObject.SetActive(false);
	}

	/// <summary>
	/// The panel and its child named "Collider" are switched together. The FindChild result is not
	/// checked, so that child must exist under "ServerLoading".
	/// </summary>
	public void ShowServerLoding()
	{
		GameObject controlGameObject = base.GetControlGameObject("ServerLoading", null);
		controlGameObject.SetActive(true);
		controlGameObject.transform.FindChild("Collider").gameObject.SetActive(true);
	}

	/// <summary>
	/// Mirrors ShowServerLoding and switches off the same two objects.
	/// </summary>
	public void HideServerLoading()
	{
		GameObject controlGameObject = base.GetControlGameObject("ServerLoading", null);
		controlGameObject.SetActive(false);
		controlGameObject.transform.FindChild("Collider").gameObject.SetActive(false);
	}

	private void OnHideCharacterDetailInfo()
	{
		GameObject controlGameObject = base.GetControlGameObject("CharacterDetailInfo", null);
		controlGameObject.SetActive(false);
	}

	private void OnShowNoticeEmptyList()
	{
		GameObject controlGameObject = base.GetControlGameObject("NoticeEmptyList", null);
		controlGameObject.SetActive(true);
	}

	private void OnHideNoticeEmptyList()
	{
		GameObject controlGameObject = base.GetControlGameObject("NoticeEmptyList", null);
		controlGameObject.SetActive(false);
	}

	/// <summary>
	/// Only queues the message. Nothing is displayed until "OnShowNotice" or "OnNextNotice" is
	/// broadcast.
	/// </summary>
	private void OnPushNotice(string msg)
	{
		this.noticeQueue.Enqueue(msg);
	}

	/// <summary>
	/// Starts the display chain only when no notice is live. A push made while one is showing waits
	/// until "OnNextNotice" is broadcast.
	/// </summary>
	private void OnShowNotice()
	{
		if (UIGameNotice.current == null)
		{
			this.OnNextNotice();
		}
	}

	/// <summary>
	/// Destroys the live notice, then builds the next one as a copy of the "NoticeGuerrillaShop"
	/// template. The template itself is never modified. With an empty queue the old notice is still
	/// destroyed and current stays null, which ends the chain.
	/// </summary>
	private void OnNextNotice()
	{
		GameObject controlGameObject = base.GetControlGameObject("NoticeGuerrillaShop", null);
		if (UIGameNotice.current != null)
		{
			UnityEngine.Object.Destroy(UIGameNotice.current);
		}
		UIGameNotice.current = null;
		if (controlGameObject != null && this.noticeQueue.Count > 0)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(controlGameObject) as GameObject;
			if (gameObject != null)
			{
				// The label is looked up inside the new copy. If it is missing, nothing is
				// dequeued, yet the copy still becomes the current notice.
				UILabel controlComponent = base.GetControlComponent<UILabel>("labelGuerrillaTitle", gameObject);
				if (controlComponent != null)
				{
					string text = this.noticeQueue.Dequeue();
					// Example: "Sale opened;Event" sets the label to "Sale opened" and the first
					// XSUIState to "Event". A string with no ';' sets the label to the whole text
					// and the state to "Default".
					string[] array = text.Split(new char[]
					{
						';'
					});
					if (array.Length > 0)
					{
						controlComponent.text = array[0];
					}
					else
					{
						controlComponent.text = text;
					}
					// The copy is placed under the template's parent at local origin and unit
					// scale. It does not take the template's own offset.
					gameObject.transform.parent = controlGameObject.transform.parent;
					gameObject.transform.localPosition = Vector3.zero;
					gameObject.transform.localScale = Vector3.one;
					gameObject.SetActive(true);
					// Passing true includes inactive children. Only the first XSUIState found
					// receives the state name.
					XSUIState[] componentsInChildren = gameObject.GetComponentsInChildren<XSUIState>(true);
					if (componentsInChildren.Length > 0)
					{
						if (array.Length > 1)
						{
							componentsInChildren[0].SetActive(array[1]);
						}
						else
						{
							componentsInChildren[0].SetActive("Default");
						}
					}
				}
				UIGameNotice.current = gameObject;
			}
		}
	}

	private void OnShowRemind(UIRemind.Type type)
	{
		// Set runs before activation, so the popup is filled in by the time it becomes visible.
		UIRemind controlComponent = base.GetControlComponent<UIRemind>("NoticeRemindPopup", null);
		if (controlComponent != null)
		{
			controlComponent.Set(type);
			controlComponent.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Opening the full chat hides the one-line ticker, so the two never show together.
	/// </summary>
	public void OnShowChatting()
	{
		GameObject controlGameObject = base.GetControlGameObject("Chatting", null);
		GameObject controlGameObject2 = base.GetControlGameObject("ChattingOneLine", null);
		controlGameObject2.SetActive(false);
		controlGameObject.SetActive(true);
	}

	public void OnHideChatting()
	{
		GameObject controlGameObject = base.GetControlGameObject("Chatting", null);
		controlGameObject.SetActive(false);
	}

	/// <summary>
	/// One-line messages are dropped while the full chat window is open, because that window
	/// already shows the conversation.
	/// </summary>
	public void OnShowChattingOneLineMessage(int title, string message)
	{
		GameObject controlGameObject = base.GetControlGameObject("Chatting", null);
		if (controlGameObject.activeSelf)
		{
			return;
		}
		GameObject controlGameObject2 = base.GetControlGameObject("ChattingOneLine", null);
		UIChattingOneLine component = controlGameObject2.GetComponent<UIChattingOneLine>();
		component.ShowMessage(title, message);
	}

	public void OnAddChattingMessage(UIChatting.ChatData data)
	{
		GameObject controlGameObject = base.GetControlGameObject("Chatting", null);
		UIChatting component = controlGameObject.GetComponent<UIChatting>();
		component.AddChattingMessage(data);
	}

	/// <summary>
	/// The message appears only if the "labelMessage" child is found. When it is, the notice banner
	/// is shown and the same data is also added to the chat log.
	/// </summary>
	public void OnAddNoticeMessage(UIChatting.ChatData data)
	{
		GameObject controlGameObject = base.GetControlGameObject("NoticeChatLine", null);
		Transform transform = GameObjectHelper.Search(controlGameObject.transform, "labelMessage");
		if (transform != null)
		{
			transform.GetComponent<UILabel>().text = data.message;
			controlGameObject.SetActive(true);
			GameObject controlGameObject2 = base.GetControlGameObject("Chatting", null);
			UIChatting component = controlGameObject2.GetComponent<UIChatting>();
			component.AddNoticeChattingMessage(data);
		}
	}

	public void OnAddChattingNotice(string message)
	{
		GameObject controlGameObject = base.GetControlGameObject("Chatting", null);
		UIChatting component = controlGameObject.GetComponent<UIChatting>();
		component.AddChattingNotice(message, ChatMessageType.Notice);
	}

	public void OnAddChattingGachaCharacter(uint key, uint itemCode, string nickName)
	{
		GameObject controlGameObject = base.GetControlGameObject("Chatting", null);
		UIChatting component = controlGameObject.GetComponent<UIChatting>();
		component.AddChattingGachaCharacter(key, itemCode, nickName);
	}

	public void OnChangeChannel(int channelNo)
	{
		GameObject controlGameObject = base.GetControlGameObject("Chatting", null);
		UIChatting component = controlGameObject.GetComponent<UIChatting>();
		component.ChangeChannel(channelNo);
	}

	public void OnGetNextArenaRankUpdateDateTime()
	{
		GameObject controlGameObject = base.GetControlGameObject("Chatting", null);
		UIChatting component = controlGameObject.GetComponent<UIChatting>();
		component.GetNextArenaRankUpdateDateTime();
	}

	/// <summary>
	/// Shows the panel through OnShowItemDetailByID, then moves it to world x and y while keeping
	/// its current z. The zero defaults apply only to direct calls, because the messenger always
	/// passes all three values.
	/// </summary>
	private void OnShowItemDetailByIDAndPos(uint ID, float x = 0f, float y = 0f)
	{
		this.OnShowItemDetailByID(ID);
		GameObject controlGameObject = base.GetControlGameObject("ItemDetail", null);
		controlGameObject.transform.position = new Vector3(x, y, controlGameObject.transform.position.z);
	}

	/// <summary>
	/// Activates the panel and restarts its fade from the start if a TweenAlpha is attached. The
	/// equipment row is then looked up, and an error is logged when the ID has no row.
	/// </summary>
	private void OnShowItemDetailByID(uint ID)
	{
		GameObject controlGameObject = base.GetControlGameObject("ItemDetail", null);
		controlGameObject.SetActive(true);
		TweenAlpha component = controlGameObject.GetComponent<TweenAlpha>();
		if (component != null)
		{
			component.Reset();
			component.Play(true);
		}
		UIItemDetail component2 = controlGameObject.GetComponent<UIItemDetail>();
		DataEquipment byID = DataEquipment.GetByID(ID);
		if (byID == null)
		{
			UnityEngine.Debug.LogError("Not Exist Item ID : " + ID.ToString());
			return;
		}
	}

	/// <summary>
	/// Shows the panel and replays its fade the same way OnShowItemDetailByID does.
	/// </summary>
	private void OnShowItemDetailByItem(EquipItem item, bool showEnchant = false, GameObject targetFrame = null)
	{
		GameObject controlGameObject = base.GetControlGameObject("ItemDetail", null);
		controlGameObject.SetActive(true);
		TweenAlpha component = controlGameObject.GetComponent<TweenAlpha>();
		if (component != null)
		{
			component.Reset();
			component.Play(true);
		}
	}

	private void OnShowItemDetailByGetDungeon(int index)
	{
		GameObject controlGameObject = base.GetControlGameObject("ItemDetail", null);
		controlGameObject.SetActive(true);
		// Unlike the other show methods, this one does not null-check TweenAlpha, so the
		// "ItemDetail" control must carry one.
		TweenAlpha component = controlGameObject.GetComponent<TweenAlpha>();
		component.Reset();
		component.Play(true);
		UIItemDetail component2 = controlGameObject.GetComponent<UIItemDetail>();
		ItemInfo item = GameDataManager.Instance.GetDungeonInfo().GetItem(index);
		DataEquipment byID = DataEquipment.GetByID(item.data.GetID());
		if (byID == null)
		{
			UnityEngine.Debug.LogError("Not Exist Item ID : " + item.data.GetID().ToString());
			return;
		}
		string text = string.Empty;
		// Stats are read in order and stop at the first AS_None. StatValues is indexed in parallel
		// with the APPLY_STAT slots. Example: slots [Attack, Defense, None] produce two lines,
		// each a localized stat name followed by its formatted value.
		for (int i = 0; i < byID.GetAPPLY_STATCount(); i++)
		{
			EAppliableStat value = (EAppliableStat)byID.GetAPPLY_STAT(i);
			if (value == EAppliableStat.AS_None)
			{
				break;
			}
			text = text + Localization.instance.Get(value.ToString()) + StatHelper.statToString(item.StatValues[i], value, false);
			text += "\n";
		}
	}

	public void OnHideItemDetail()
	{
		GameObject controlGameObject = base.GetControlGameObject("ItemDetail", null);
		controlGameObject.SetActive(false);
	}

	/// <summary>
	/// The particle is searched for under Anchor/Trigger. The first FindChild result is used
	/// without a check, so "Anchor" must exist. The result coroutine starts even when "Trigger" is
	/// not found.
	/// </summary>
	public void OnEnchantItem(bool success, GameObject target)
	{
		Transform transform = base.transform.FindChild("Anchor");
		transform = transform.FindChild("Trigger");
		if (transform != null)
		{
			ActiveSpawnParticle activeSpawnParticle = null;
			if (success)
			{
				activeSpawnParticle = base.GetControlComponent<ActiveSpawnParticle>("ItemEnchatSuccess", transform.gameObject);
			}
			else
			{
				activeSpawnParticle = base.GetControlComponent<ActiveSpawnParticle>("ItemEnchatFail", transform.gameObject);
			}
			if (activeSpawnParticle != null)
			{
				// The particle follows the passed target object, which can be a slot or frame
				// elsewhere in the UI.
				activeSpawnParticle.followTarget = target;
				activeSpawnParticle.gameObject.SetActive(true);
			}
		}
		// Starting the coroutine by string lets StopCoroutine("processResult") cancel it. The
		// string must match the method name exactly.
		base.StartCoroutine("processResult", success);
	}

	/// <summary>
	/// Waits 2 seconds so the enchant effect can play out, then refreshes the character detail
	/// panel on success. On failure, nothing happens after the wait.
	/// </summary>
	private IEnumerator processResult(bool isSuccess)
	{
		yield return new WaitForSeconds(2f);
		if (isSuccess)
		{
			UICharacterDetailInfo controlComponent = base.GetControlComponent<UICharacterDetailInfo>("CharacterDetailInfo", null);
			controlComponent.Refresh();
			UIItemDetail controlComponent2 = base.GetControlComponent<UIItemDetail>("ItemDetail", null);
		}
		yield break;
	}

	public void OnShowSkillDetailInfo(uint id, CharInfo info)
	{
		GameObject controlGameObject = base.GetControlGameObject("SkillDetail", null);
		DataSkill byID = DataSkill.GetByID(id);
		// Returns silently when either the skill row or the "SkillDetail" control is missing.
		// Setup runs before activation.
		if (byID == null || controlGameObject == null)
		{
			return;
		}
		controlGameObject.GetComponent<UISkillDetailInfo>().Setup(byID, info);
		controlGameObject.SetActive(true);
	}

	public void OnHideSkillDetailInfo()
	{
		GameObject controlGameObject = base.GetControlGameObject("SkillDetail", null);
		if (controlGameObject != null)
		{
			controlGameObject.SetActive(false);
		}
	}

	public void OnShowItemSimpleInfo(uint itemID)
	{
		GameObject controlGameObject = base.GetControlGameObject("ItemSimpleInfo", null);
		// Equipment and material IDs use different data tables but feed the same UIItemDetailInfo.
		// For any other goods type, an error is logged and the panel is still activated with
		// whatever it last displayed.
		if (GameHelper.GetGoodsTypeByID(itemID) == EGoodsType.Equipment)
		{
			DataEquipment byID = DataEquipment.GetByID(itemID);
			if (byID == null || controlGameObject == null)
			{
				return;
			}
			controlGameObject.GetComponent<UIItemDetailInfo>().Setup(byID, false);
		}
		else if (GameHelper.GetGoodsTypeByID(itemID) == EGoodsType.Material)
		{
			DataMaterial byID2 = DataMaterial.GetByID(itemID);
			if (byID2 == null || controlGameObject == null)
			{
				return;
			}
			controlGameObject.GetComponent<UIItemDetailInfo>().Setup(byID2, false);
		}
		else
		{
			UnityEngine.Debug.LogError("NotItem...");
		}
		controlGameObject.SetActive(true);
	}

	public void OnShowItemSimpleInfo(InvenItem item)
	{
		GameObject controlGameObject = base.GetControlGameObject("ItemSimpleInfo", null);
		// The inventory item fills the panel itself through SetUI, so no table lookup happens
		// here.
		item.SetUI(controlGameObject.GetComponent<UIItemDetailInfo>());
		controlGameObject.SetActive(true);
	}

	public void OnHideItemSimpleInfo()
	{
		GameObject controlGameObject = base.GetControlGameObject("ItemSimpleInfo", null);
		if (controlGameObject != null)
		{
			controlGameObject.SetActive(false);
		}
	}

	public void OnShowOtherItemSimpleInfo(EGoodsType type, int gachaItemID = 0)
	{
		// An ID of 0 means there is nothing to show. Because 0 is also the default, a call without
		// an ID does nothing.
		if (gachaItemID == 0)
		{
			return;
		}
		GameObject controlGameObject = base.GetControlGameObject("OtherItemSimpleInfo", null);
		controlGameObject.GetComponent<UIItemDetailInfo>().Setup(type, gachaItemID);
		controlGameObject.SetActive(true);
	}

	public void OnHideOtherItemSimpleInfo()
	{
		GameObject controlGameObject = base.GetControlGameObject("OtherItemSimpleInfo", null);
		if (controlGameObject != null)
		{
			controlGameObject.SetActive(false);
		}
	}

	public void OnShowCharacterSimpleInfo(uint id)
	{
		GameObject controlGameObject = base.GetControlGameObject("CharacterSimpleInfo", null);
		if (id == 0u || controlGameObject == null)
		{
			return;
		}
		// The panel is activated before Setup here, which is the reverse of the skill detail
		// order.
		controlGameObject.SetActive(true);
		controlGameObject.GetComponent<UICharacterSimpleInfo>().Setup(id);
	}

	public void OnHideCharacterSimpleInfo()
	{
		GameObject controlGameObject = base.GetControlGameObject("CharacterSimpleInfo", null);
		if (controlGameObject != null)
		{
			controlGameObject.SetActive(false);
		}
	}

	private void OnShowLevelUp(UILevelUpDialog.ELevelUp type, int prevLevel, int currentLevel)
	{
		GameObject controlGameObject = base.GetControlGameObject("LevelUpDialog", null);
		controlGameObject.SetActive(true);
		UILevelUpDialog component = controlGameObject.GetComponent<UILevelUpDialog>();
		component.Set(type, prevLevel, currentLevel);
	}

	/// <summary>
	/// Enabling is scheduled with no delay, and disabling after 0.2 seconds. Overlapping calls
	/// resolve by which coroutine finishes last, not which call came last. Example: off at t=0 then
	/// on at t=0.1 leaves the collider off once the off coroutine fires at t=0.2.
	/// </summary>
	public void OnBannerBackCollider(bool on)
	{
		if (on)
		{
			base.StartCoroutine(this.ColliderOnDelay(0f, on));
		}
		else
		{
			base.StartCoroutine(this.ColliderOnDelay(0.2f, on));
		}
	}

	/// <summary>
	/// Even with a 0-second delay, the WaitForSeconds yield defers the toggle by at least one
	/// frame.
	/// </summary>
	private IEnumerator ColliderOnDelay(float sec, bool on)
	{
		yield return new WaitForSeconds(sec);
        UnityEngine.Debug.Log("Active Collider " + on + " " + sec);
		GameObject goCollider = base.GetControlGameObject("BannerBackCollider", null);
		goCollider.SetActive(on);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Any battle start closes the skill detail popup. The isBoss value does not change the
	/// outcome.
	/// </summary>
	private void OnBattleStart(bool isBoss)
	{
		this.OnHideSkillDetailInfo();
	}

	private void OnShowMaterialCraft(DataMaterial data, UIMaterialCraft.CallbackFinishCraft callback)
	{
		if (data == null)
		{
			return;
		}
		// This panel is found with GameObjectHelper.Search under this transform. The target ID and
		// the static finish callback are set before activation, and the callback is shared by
		// every UIMaterialCraft.
		UIMaterialCraft component = GameObjectHelper.Search(base.transform, "MaterialCraft").GetComponent<UIMaterialCraft>();
		component.targetID = data.GetID();
		UIMaterialCraft.callbackFinishCraft = callback;
		component.gameObject.SetActive(true);
	}

	public void OnShowPackagePopup(uint packageID)
	{
		// Opens one specific package without the state, popup type, condition and chance checks
		// that the other overload applies.
		DataPackageShop byID = DataPackageShop.GetByID(packageID);
		this.ShowPackagePopupDialog(byID);
	}

	/// <summary>
	/// Considers only rows whose STATE is 3 and whose POPUP_TYPE matches. The remaining conditions
	/// chain, each checked only if the previous one passed: package condition, IsShowPackageItem,
	/// the player's saved popup setting, then tutorial completion. Several rows can pass in one
	/// call, and each one opens its own popup.
	/// </summary>
	public void OnShowPackagePopup(EPackageShopPopupType currentPopupType)
	{
		Dictionary<uint, DataPackageShop> dicDataPackageShop = DataPackageShop.GetDicDataPackageShop();
		foreach (KeyValuePair<uint, DataPackageShop> current in dicDataPackageShop)
		{
			DataPackageShop value = current.Value;
			if (value.GetSTATE() == 3u)
			{
				if (value.GetPOPUP_TYPE() == (uint)currentPopupType)
				{
					bool flag = Root.Instance.CheckPackageCondition(value.GetID());
					if (flag)
					{
						flag = Root.Instance.IsShowPackageItem(value.GetID());
					}
					if (flag)
					{
						flag = SettingPrefs.Instance.IsShowPackagePopupCheck((int)value.GetID());
					}
					if (flag)
					{
						flag = Root.Instance.UserInfo.isCompleteTutorial;
					}
					// The chance roll uses the row's POPUP_RATE. It runs for every row of the
					// matching type and state, even one whose condition flag is already false.
					bool flag2 = MathHelper.IsPercentChanceByFloat(value.GetPOPUP_RATE(), 100);
					if (flag2)
					{
						if (flag)
						{
							this.ShowPackagePopupDialog(value);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Each package gets one child under "PackagePopupList", named by its ID and reused on later
	/// calls. Example: the first call for ID 2001 clones the "PackagePopup" template into a child
	/// named "2001". A later call finds that child by a linear scan and reactivates it.
	/// </summary>
	private void ShowPackagePopupDialog(DataPackageShop shopData)
	{
        UnityEngine.Debug.Log("ShowPackagePopupDialog");
		GameObject controlGameObject = base.GetControlGameObject("PackagePopup", null);
		GameObject controlGameObject2 = base.GetControlGameObject("PackagePopupList", null);
		bool flag = false;
		for (int i = 0; i < controlGameObject2.transform.childCount; i++)
		{
			if (controlGameObject2.transform.GetChild(i).name == shopData.GetID().ToString())
			{
				flag = true;
				break;
			}
		}
		GameObject gameObject;
		if (!flag)
		{
			gameObject = (UnityEngine.Object.Instantiate(controlGameObject) as GameObject);
			gameObject.transform.parent = controlGameObject2.transform;
			// The copy takes the template's local position and scale, but under the list as its
			// new parent.
			gameObject.transform.localPosition = controlGameObject.transform.localPosition;
			gameObject.transform.localScale = controlGameObject.transform.localScale;
			gameObject.name = shopData.GetID().ToString();
            UnityEngine.Debug.Log("Init PackagePopup ID is " + gameObject.name);
		}
		else
		{
			gameObject = controlGameObject2.transform.FindChild(shopData.GetID().ToString()).gameObject;
			gameObject.SetActive(true);
            UnityEngine.Debug.Log("Active PackagePopup ID is " + gameObject.name);
		}
		// The shop ID is assigned and the object activated whether it was just created or reused.
		UIPackageShop component = gameObject.GetComponent<UIPackageShop>();
		component.ID = shopData.GetID();
		component.gameObject.SetActive(true);
	}

	/// <summary>
	/// Only a direct child of "Anchor" with exactly this name matches. Returns null if either
	/// "Anchor" or the named child is missing.
	/// </summary>
	public GameObject GetUI(string name)
	{
		Transform transform = base.transform.FindChild("Anchor");
		if (transform != null)
		{
			Transform transform2 = transform.FindChild(name);
			if (transform2 != null)
			{
				return transform2.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the UIGuide component found on the "Guide" control.
	/// </summary>
	public UIGuide GetGuide()
	{
		UIGuide component = base.GetControlGameObject("Guide", null).GetComponent<UIGuide>();
		return component;
	}
}
