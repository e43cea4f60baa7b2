using UnityEngine;

/// <summary>
/// Random rolls and rate texts.
/// </summary>
public class MathHelper
{
	/// <summary>
	/// True with a chance of rate (1 is always), rolled in max steps: the battle passes its hit
	/// chance (GameHelper.GetHitChance, 0.25 and up) and critical, block and combo chances as
	/// rates with 1000 steps, so a rate of 1 never fails (a raid boss never dodges).
	/// </summary>
	public static bool IsPercentChanceByFloat(float rate, float max = 100f)
	{
		return Random.Range(0, (int)max) < rate * max;
	}

	public static bool RandomBoolean()
	{
		return Random.Range(0, 2) == 0;
	}

	/// <summary>
	/// A random index from 0 up to but not including count.
	/// </summary>
	public static int RndRange(int count)
	{
		return Random.Range(0, count);
	}

	/// <summary>
	/// A rate (1 is all) as a whole percent text, cut down: 0.456 gives "45%".
	/// </summary>
	public static string GetPercentageString(float rate)
	{
		return ((int)(rate * 100f)).ToString() + "%";
	}

	/// <summary>
	/// Scales the weights in place so that they add up to 100, the rounding rest going to the
	/// largest one; negative weights count as 0. All zero stays all zero.
	/// </summary>
	public static void RevisionFloatRateArray(int[] rates)
	{
		int sum = 0;
		int largest = 0;
		for (int i = 0; i < rates.Length; ++i)
		{
			if (rates[i] < 0)
			{
				rates[i] = 0;
			}
			sum += rates[i];
			if (rates[i] > rates[largest])
			{
				largest = i;
			}
		}

		if (sum <= 0 || sum == 100)
		{
			return;
		}

		int revised = 0;
		for (int i = 0; i < rates.Length; ++i)
		{
			rates[i] = rates[i] * 100 / sum;
			revised += rates[i];
		}
		rates[largest] += 100 - revised;
	}

	/// <summary>
	/// Picks an index with a chance of its weight over the sum of weights; with no weight at all,
	/// index 0.
	/// </summary>
	public static int GetRandomIndexFloatRateArray(int[] rates)
	{
		int sum = 0;
		for (int i = 0; i < rates.Length; ++i)
		{
			sum += rates[i];
		}
		if (sum <= 0)
		{
			return 0;
		}

		int roll = Random.Range(0, sum);
		for (int i = 0; i < rates.Length; ++i)
		{
			if (roll < rates[i])
			{
				return i;
			}
			roll -= rates[i];
		}
		return rates.Length - 1;
	}
}
