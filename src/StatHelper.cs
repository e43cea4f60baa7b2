/// <summary>
/// Stat values of characters and equipment and their texts. Chances and rates are stored per mille
/// (150 is 15%), counts and damage as whole numbers, times, speeds and ranges as decimals.
/// </summary>
public class StatHelper
{
	/// <summary>
	/// A stat of a character's data row at its first level, without items.
	/// </summary>
	public static float statWithoutItem(DataActor data, EAppliableStat stat)
	{
		if (data == null)
		{
			return 0f;
		}

		switch (stat)
		{
			case EAppliableStat.AS_MinDamage: return data.GetMIN_DAMAGE();
			case EAppliableStat.AS_MaxDamage: return data.GetMAX_DAMAGE();
			case EAppliableStat.AS_AverDamage: return (data.GetMIN_DAMAGE() + data.GetMAX_DAMAGE()) * 0.5f;
			case EAppliableStat.AS_MaxHp: return data.GetMAX_HP();
			case EAppliableStat.AS_Defence: return data.GetDEFENCE();
			default: return BaseStat(data, stat);
		}
	}

	/// <summary>
	/// A stat of a character at its level, without items.
	/// </summary>
	public static float statWithoutItem(CharInfo info, EAppliableStat stat)
	{
		if (info == null || info.CharacterData == null)
		{
			return 0f;
		}

		switch (stat)
		{
			case EAppliableStat.AS_MinDamage: return info.MinDamage;
			case EAppliableStat.AS_MaxDamage: return info.MaxDamage;
			case EAppliableStat.AS_AverDamage: return (info.MinDamage + info.MaxDamage) * 0.5f;
			case EAppliableStat.AS_MaxHp: return info.MaxHP;
			case EAppliableStat.AS_Defence: return info.Defence;
			default: return BaseStat(info.CharacterData, stat);
		}
	}

	/// <summary>
	/// A stat of a character with its equipped items (enchant bonus included); items giving
	/// average damage add to both minimum and maximum damage.
	/// </summary>
	public static float statWithItem(CharInfo info, EAppliableStat stat)
	{
		return statWithoutItem(info, stat) + augmentedStat(info, stat);
	}

	/// <summary>
	/// What the equipped items add to a stat.
	/// </summary>
	public static float augmentedStat(CharInfo info, EAppliableStat stat)
	{
		if (info == null)
		{
			return 0f;
		}

		switch (stat)
		{
			case EAppliableStat.AS_MinDamage: return info.ItemMinDamage;
			case EAppliableStat.AS_MaxDamage: return info.ItemMaxDamage;
			case EAppliableStat.AS_AverDamage: return (info.ItemMinDamage + info.ItemMaxDamage) * 0.5f;
			default: return info.ApplyItemValue(stat);
		}
	}

	/// <summary>
	/// The largest value an equipment row gives to a stat, over all its stat lines.
	/// </summary>
	public static float statEquipment(DataEquipment data, EAppliableStat stat)
	{
		if (data == null)
		{
			return 0f;
		}

		float sum = 0f;
		for (int i = 0; i < data.GetAPPLY_STATCount() && i < data.GetMAX_APPLY_VALUECount(); ++i)
		{
			if ((EAppliableStat)data.GetAPPLY_STAT(i) == stat)
			{
				sum += data.GetMAX_APPLY_VALUE(i);
			}
		}
		return sum;
	}

	/// <summary>
	/// Whether a change of the stat by value hurts: longer cool times, or a drop of any other
	/// stat.
	/// </summary>
	public static bool setPenalty(float value, EAppliableStat stat)
	{
		if (stat == EAppliableStat.AS_AtkCooltime || stat == EAppliableStat.AS_SkillCooltime)
		{
			return value > 0f;
		}
		return value < 0f;
	}

	/// <summary>
	/// Per-mille stats show as percent with one decimal ("15.5%"), decimal stats with one decimal,
	/// the rest as whole numbers. signed puts '+' before values that are not negative.
	/// </summary>
	public static string statToString(float value, EAppliableStat stat, bool signed = false)
	{
		string text;
		if (IsPerMille(stat))
		{
			text = (value / 10f).ToString("0.#") + "%";
		}
		else if (IsDecimal(stat))
		{
			text = value.ToString("0.#");
		}
		else
		{
			text = ((int)value).ToString();
		}

		if (signed && value >= 0f)
		{
			text = "+" + text;
		}
		return text;
	}

	/// <summary>
	/// Defence weighted by the share of hits blocked: defence * (1 + block chance * block rate).
	/// withItem adds the items, withBlock the block weighting.
	/// </summary>
	public static float expectDefence(CharInfo info, bool withItem, bool withBlock)
	{
		float defence = withItem ? statWithItem(info, EAppliableStat.AS_Defence) : statWithoutItem(info, EAppliableStat.AS_Defence);
		if (!withBlock)
		{
			return defence;
		}

		float blockChance = withItem ? statWithItem(info, EAppliableStat.AS_BlockChance) : statWithoutItem(info, EAppliableStat.AS_BlockChance);
		float blockRate = withItem ? statWithItem(info, EAppliableStat.AS_BlockDefenceRate) : statWithoutItem(info, EAppliableStat.AS_BlockDefenceRate);
		return defence * (1f + (blockChance / 1000f) * (blockRate / 1000f));
	}

	/// <summary>
	/// Average damage of one attack over the attack cool time (one second when none is set).
	/// withItem adds the items, withCritical the expected extra of critical hits.
	/// </summary>
	public static float damagePerSecond(CharInfo info, bool withItem, bool withCritical)
	{
		float damage = withItem ? statWithItem(info, EAppliableStat.AS_AverDamage) : statWithoutItem(info, EAppliableStat.AS_AverDamage);
		if (withCritical)
		{
			float chance = withItem ? statWithItem(info, EAppliableStat.AS_CHitChance) : statWithoutItem(info, EAppliableStat.AS_CHitChance);
			float extra = withItem ? statWithItem(info, EAppliableStat.AS_CHitDamage) : statWithoutItem(info, EAppliableStat.AS_CHitDamage);
			damage *= 1f + (chance / 1000f) * (extra / 1000f);
		}

		float coolTime = withItem ? statWithItem(info, EAppliableStat.AS_AtkCooltime) : statWithoutItem(info, EAppliableStat.AS_AtkCooltime);
		return coolTime > 0f ? damage / coolTime : damage;
	}

	private static float BaseStat(DataActor data, EAppliableStat stat)
	{
		switch (stat)
		{
			case EAppliableStat.AS_CHitChance: return data.GetC_HIT_CHANCE();
			case EAppliableStat.AS_CHitDamage: return data.GetC_HIT_DAMAGE();
			case EAppliableStat.AS_DodgeValue: return data.GetDODGE_VALUE();
			case EAppliableStat.AS_BlockChance: return data.GetBLOCK_CHANCE();
			case EAppliableStat.AS_BlockDefenceRate: return data.GetBLOCK_DEFENCE_RATE();
			case EAppliableStat.AS_AtkCount: return data.GetMAX_ATK_COUNT();
			case EAppliableStat.AS_AtkCooltime: return data.GetATK_COOLTIME();
			case EAppliableStat.AS_AtkSpeed: return data.GetATK_SPEED();
			case EAppliableStat.AS_MoveSpeed: return data.GetMOVE_SPEED();
			case EAppliableStat.AS_HitValue: return data.GetHIT_VALUE();
			case EAppliableStat.AS_KnockbackAtkChance: return data.GetKNOCKBACKATTACK_CHANCE();
			case EAppliableStat.AS_StunAtkChance: return data.GetSTUNATTACK_CHANCE();
			case EAppliableStat.AS_StrongChance: return data.GetSTRONG_CHANCE();
			case EAppliableStat.AS_ComboAtkChance: return data.GetCOMBOATTACK_CHANCE();
			case EAppliableStat.AS_DamageReduceRate: return data.GetDAMAGE_REDUCE_RATE();
			case EAppliableStat.AS_AtkRange: return data.GetATK_RANGE();
			case EAppliableStat.AS_SplashAtkArea: return data.GetSPLASH_ATK_AREA();
		}
		return 0f;
	}

	private static bool IsPerMille(EAppliableStat stat)
	{
		switch (stat)
		{
			case EAppliableStat.AS_CHitChance:
			case EAppliableStat.AS_CHitDamage:
			case EAppliableStat.AS_BlockChance:
			case EAppliableStat.AS_BlockDefencePlusRate:
			case EAppliableStat.AS_BlockDefenceRate:
			case EAppliableStat.AS_KnockbackAtkChance:
			case EAppliableStat.AS_StunAtkChance:
			case EAppliableStat.AS_PlusHealRate:
			case EAppliableStat.AS_StrongChance:
			case EAppliableStat.AS_ComboAtkChance:
			case EAppliableStat.AS_DamageReduceRate:
				return true;
		}
		return false;
	}

	private static bool IsDecimal(EAppliableStat stat)
	{
		switch (stat)
		{
			case EAppliableStat.AS_AtkCooltime:
			case EAppliableStat.AS_AtkSpeed:
			case EAppliableStat.AS_MoveSpeed:
			case EAppliableStat.AS_SkillCooltime:
			case EAppliableStat.AS_AtkRange:
			case EAppliableStat.AS_SplashAtkArea:
				return true;
		}
		return false;
	}
}
