/*
 * Guild skill levels and how they are shown. Skill builds one Buff per skill number from the
 * server's guildSkill table. Buff reads the server property lists to get its per-level value,
 * description and point price. Skill answers state and level queries for each skill type, and it
 * joins the descriptions of active buffs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

namespace GuildDef
{
	class Buff
	{
		// Method

		public Buff()
		{
		}

		public Buff(EGuildSkill type, int level)
		{
			this.type = type;
			this.level = level;
		}

		// Property

		public EGuildSkill type { get; private set; }	// 스킬 타입

		public int level { get; private set; }	// 스킬 레벨

		public int changeLevel
		{
			set
			{
				if (level != value)
				{
					level = value;
				}
			}
		}

		public string title	// 스킬 레벨과 스킬 이름
		{
			get
			{
				// A Max type has no localized name, so "-" is returned.
				if (type != EGuildSkill.Max)
				{
					return string.Format("Lv.{0} {1}", level, Localization.instance.Get("UI_LABEL_GUILD_SKILL_TITLE_" + type.ToString()));
				}
				return "-";
			}
		}

		public string desc
		{
			get
			{
				if (type != EGuildSkill.Max && level > 0)
				{
					// guildSkillValue is indexed by skill type and then by level. Both indexes are
					// bounds-checked, otherwise an empty string is returned.
					ArrayList guildSkillValue = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("rewards", "guildSkillValue");
					if (guildSkillValue != null && (int)type < guildSkillValue.Count)
					{
						ArrayList gv = (ArrayList)guildSkillValue[(int)type];
						if (gv != null && level < gv.Count)
						{
							// AttendanceReward shows its level number, and the other skills show
							// the configured value for that level.
							return string.Format(Localization.instance.Get("UI_LABEL_GUILD_SKILL_DESC_" + type.ToString()), type == EGuildSkill.AttendanceReward ? level : gv[level]);
						}
					}
				}
				return string.Empty;
			}
		}

		public string value
		{
			get
			{
				if (type != EGuildSkill.Max && level >= 0)
				{
					ArrayList guildSkillValue = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("rewards", "guildSkillValue");
					if (guildSkillValue != null && (int)type < guildSkillValue.Count)
					{
						ArrayList gv = (ArrayList)guildSkillValue[(int)type];
						if (gv != null && level < gv.Count)
						{
							// The AttendanceReward entry is serialized as JSON. The other entries
							// are plain strings, and level 0 is allowed here.
							return type != EGuildSkill.AttendanceReward ? gv[level].ToString() : JsonMapper.ToJson(gv[level]);
						}
					}
				}
				return string.Empty;
			}
		}

		public int point
		{
			get
			{
				if (type != EGuildSkill.Max && level > 0)
				{
					ArrayList guildSkillPoint = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("prices", "guildSkillByIndex");
					if (guildSkillPoint != null && level - 1 < guildSkillPoint.Count)
					{
						// The price list is indexed from level 1, so level 3 reads element 2. Each
						// element must be a boxed long for the unboxing cast to succeed.
						return (int)(long)guildSkillPoint[level - 1];
					}
				}
				return 0;
			}
		}
	}

	class Skill
	{
		// Subclass

		public enum State
		{
			Activate,	// 활성화
			Deactive,	// 비활성화
			Lock		// 스킬 잠김
		}

		// Field

		Dictionary<EGuildSkill, Buff> buffs;

		// Method

		public Skill()
		{
		}

		public Skill(Hashtable data)
		{
			buffs = new Dictionary<EGuildSkill, Buff>();

			if (data["guildSkill"] != null)
			{
				Hashtable skill = (Hashtable)data["guildSkill"];
				// The keys skillNo1 to skillNo5 map to EGuildSkill values 0 to 4. Missing or
				// non-integer levels are skipped.
				for (int i = 0, count = 5; i < count; i++)
				{
					if (skill["skillNo" + (i + 1)] != null)
					{
						int level = 0;
						if (int.TryParse(skill["skillNo" + (i + 1)].ToString(), out level))
						{
							buffs[(EGuildSkill)i] = new Buff((EGuildSkill)i, level);
						}
					}
				}
			}
		}

		// Property

		public State GetState(EGuildSkill type, int level)	// 현 스킬 상태 얻기
		{
			if (buffs.ContainsKey(type))
			{
				Buff buff = buffs[type];
				// For a buff at level 2, asking for level 2 or lower gives Activate, level 3 gives
				// Deactive, and level 4 or higher gives Lock.
				return buff.level >= level ? State.Activate : (buff.level + 1 == level ? State.Deactive : State.Lock);
			}
			return State.Lock;
		}

		public Buff GetBuff(EGuildSkill type)	// 버프 얻기
		{
			if (buffs.ContainsKey(type))
			{
				return buffs[type];
			}
			// An unknown type gets a new level-0 Buff, which is not stored in buffs.
			return new Buff(type, 0);
		}

		public int GetLevel(EGuildSkill type)	// 활성화된 버프 레벨 얻기
		{
			if (buffs.ContainsKey(type))
			{
				return buffs[type].level;
			}
			return 0;
		}

		public string GetDesc()	// 활성화된 버프 설명 얻기
		{
			string desc = string.Empty;
			for (int i = 0, count = 5; i < count; i++)
			{
				if (buffs.ContainsKey((EGuildSkill)i) && buffs[(EGuildSkill)i].level > 0)
				{
					if (!string.IsNullOrEmpty(desc))
					{
						desc += "\n";
					}
					desc += string.Format(" - {0}", buffs[(EGuildSkill)i].desc);
				}
			}
			// Each active buff's description gets its own " - " line, and the localized NONE text
			// is returned when no buff has a level above 0.
			return !string.IsNullOrEmpty(desc) ? desc : Localization.instance.Get("NONE");
		}
	}
}
