/*
 * Static confirmation-dialog callbacks for guild actions, each taking the pressed button index and
 * a data string. Button index 1 is treated as confirm, and every other index does nothing, except
 * in BattleGiveUp. The data string is either "memberKey,content" for actions on a member, a bare
 * numeric key for board posts and sign-ups, or a skill name. Each handler parses and checks its
 * input, then passes a NetworkCallback, a GuildService method name and the arguments to
 * NetworkManager.Instance.Call. Most handlers check Guild.isExist before reading
 * Guild.instance.key.
 */
using UnityEngine;
using System;

namespace GuildDef
{
	class MessageBoxCallback : CallBackBase
	{
		// Method

		public MessageBoxCallback()
		{
		}

		// 길드해체에 대한 경고 메시지 박스
		public static void DeleteGuildWarning(int buttonIndex, string data)
		{
			// Deleting needs both a logged-in user and a current guild, because the request is
			// built from Guild.instance.key.
			if (Root.Instance.UserInfo == null || !Guild.isExist)
			{
				return;
			}

			// 확인
			if (buttonIndex == 1)
			{
				// 길드해체
				NetworkManager.Instance.Call(NetworkCallback.DeleteGuild, "GuildService.deleteGuild", Guild.instance.key);
			}
		}

		// 길드탈퇴에 대한 경고 메시지 박스
		public static void OutGuildWarning(int buttonIndex, string data)
		{
			// This uses the same guard as DeleteGuildWarning, since leaving also sends the current
			// guild's key.
			if (Root.Instance.UserInfo == null || !Guild.isExist)
			{
				return;
			}

			// 확인
			if (buttonIndex == 1)
			{
				// 길드탈퇴
				NetworkManager.Instance.Call(NetworkCallback.DeactivateGuild, "GuildService.deactivateGuild", Guild.instance.key);
			}
		}

		// 길드원추방에 대한 경고 메시지 박스
		public static void KickWarning(int buttonIndex, string data)
		{
			// 확인
			if (buttonIndex == 1)
			{
				// 길드원추방 [길드멤버키, 내용]
				string[] keyAndData = data.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
				// At least two parts are required. For example, "123" alone splits to one entry
				// and sends nothing.
				if (keyAndData.Length > 1)
				{
					uint key = 0;
					// TryParse rejects negative or non-numeric keys, so "-5,spam" sends nothing.
					if (uint.TryParse(keyAndData[0], out key))
					{
						// Only the member key and the content are sent here, with no guild key,
						// unlike the delegate, assign and dismiss requests.
						NetworkManager.Instance.Call(NetworkCallback.BanGuildMember, "GuildService.banGuildMember", key, keyAndData[1]);
					}
				}
			}
		}

		// 길드장대리에 대한 경고 메시지 박스
		public static void DelegateWarning(int buttonIndex, string data)
		{
			// 확인
			if (buttonIndex == 1)
			{
				// 길드마스터위임 [길드멤버키, 내용]
				string[] keyAndData = data.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
				if (keyAndData.Length > 1)
				{
					uint key = 0;
					// The guild check comes after parsing, so a valid key still sends nothing when
					// there is no current guild.
					if (uint.TryParse(keyAndData[0], out key) && Guild.isExist)
					{
						NetworkManager.Instance.Call(NetworkCallback.DelegateGuildMaster, "GuildService.delegateGuildMaster", Guild.instance.key, key, keyAndData[1]);
					}
				}
			}
		}

		// 부길드장임명에 대한 경고 메시지 박스
		public static void AssignWarning(int buttonIndex, string data)
		{
			// 확인
			if (buttonIndex == 1)
			{
				// 부길드장임명 [길드멤버키, 내용]
				string[] keyAndData = data.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
				if (keyAndData.Length > 1)
				{
					uint key = 0;
					if (uint.TryParse(keyAndData[0], out key) && Guild.isExist)
					{
						NetworkManager.Instance.Call(NetworkCallback.AssignSubMaster, "GuildService.assignSubMaster", Guild.instance.key, key, keyAndData[1]);
					}
				}
			}
		}

		// 부길드장해임에 대한 경고 메시지 박스
		public static void DismissWarning(int buttonIndex, string data)
		{
			// 확인
			if (buttonIndex == 1)
			{
				// 부길드장해임 [길드멤버키, 내용]
				string[] keyAndData = data.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
				if (keyAndData.Length > 1)
				{
					uint key = 0;
					if (uint.TryParse(keyAndData[0], out key) && Guild.isExist)
					{
						NetworkManager.Instance.Call(NetworkCallback.DismissSubMaster, "GuildService.dismissSubMaster", Guild.instance.key, key, keyAndData[1]);
					}
				}
			}
		}

		// 게시물삭제에 대한 경고 메시지 박스
		public static void DeletePostingWarning(int buttonIndex, string data)
		{
			// 확인
			if (buttonIndex == 1)
			{
				// 길드게시물삭제 [게시물키]
				uint key = 0;
				// Here data is the post key on its own, for example "42", not a comma pair.
				if (uint.TryParse(data, out key) && Guild.isExist)
				{
					NetworkManager.Instance.Call(NetworkCallback.DeleteGuildBoard, "GuildService.deleteGuildBoard", Guild.instance.key, key);
				}
			}
		}

		// 가입신청거절에 대한 경고 메시지 박스
		public static void RejectWarning(int buttonIndex, string data)
		{
			// 확인
			if (buttonIndex == 1)
			{
				// 가입신청거절 [가입신청키]
				uint key = 0;
				// Data is the sign-up key on its own and is parsed the same way as a post key.
				if (uint.TryParse(data, out key) && Guild.isExist)
				{
					NetworkManager.Instance.Call(NetworkCallback.RejectSignUp, "GuildService.rejectSignUp", Guild.instance.key, key);
				}
			}
		}

		// 길드레이드보상받기에 대한 경고 메시지 박스
		public static void ReceiveRaidRewardWarning(int buttonIndex, string data)
		{
			// 확인
			if (buttonIndex == 1)
			{
				// 길드레이드보상받기
				NetworkManager.Instance.Call(NetworkCallback.ReceiveRaidReward, "GuildService.receiveRaidReward", Guild.instance.key);
			}
		}

		// 전투포기에 대한 경고 메시지 박스
		public static void BattleGiveUp(int buttonIndex, string data)
		{
			// Confirming leaves the battle, and any other button broadcasts Play instead.
			if (buttonIndex == 1)
			{
				BattleInfo battle = GameDataManager.Instance.GetBattleInfo();
				if (battle != null)
				{
					// 시즈 결과 전송
					if (battle.CurrentWave > 1)
					{
						// The completion check result is attached only when it is not empty, and
						// it is added before the finish call is made.
						string checkCompletions = CompletionHelper.checkCompletion(ECompletionType.EnterSiegeWarfare, "0", 1);
						if (checkCompletions != string.Empty)
						{
							NetworkManager.Instance.AddPayload("checkCompletions", checkCompletions);
						}

						// The result is sent only after the first wave. It reports the accumulated
						// Siege.Record damage, the play time truncated to whole units, the battle
						// ID and the siege deck's attack power.
						NetworkManager.Instance.Call(NetworkCallback.FinishSiegeWarfare, "GuildService.finishSiegeWarfare",
							Guild.instance.key, Siege.Record.instance.damage, (int)BattleSystem.Instance.BattlePlayTime, battle.ID, Member.instance.siege.deck.GetAttackPower());
					}

					// The flag is set before the Exit state is broadcast. The broadcast does not
					// require a listener, so it does not fail when nobody is subscribed.
					UIWindowManager.Instance.RestoreSceneWindow = true;
					Messenger<PlaySiege.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlaySiege.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
				}
			}
			else
			{
				// Cancelling broadcasts the Play state to resume the siege.
				Messenger<PlaySiege.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlaySiege.EPlayState.Play, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
			}
		}

		// 길드스킬레벨업에 대한 경고 메시지 박스
		public static void SkillLevelUp(int buttonIndex, string data)
		{
			// 확인
			if (buttonIndex == 1)
			{
				// The skill is read from its name in data, with EGuildSkill.Max as the fallback
				// value.
				EGuildSkill type = (EGuildSkill)EnumHelper.EnumValue(typeof(EGuildSkill), data, EGuildSkill.Max.ToString());
				// Max works as a sentinel for an unrecognised name, so no request is sent in that
				// case.
				if (type != EGuildSkill.Max)
				{
					NetworkManager.Instance.Call(NetworkCallback.OpenGuildSkill, "GuildService.openGuildSkill", Guild.instance.key, (int)type);
				}
			}
		}

		// 길드스킬초기화에 대한 경고 메시지 박스
		public static void SkillInitialize(int buttonIndex, string data)
		{
			// 확인
			if (buttonIndex == 1)
			{
				NetworkManager.Instance.Call(NetworkCallback.ResetGuildSkill, "GuildService.resetGuildSkill", Guild.instance.key);
			}
		}
	}
}
