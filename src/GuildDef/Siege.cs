/*
 * Guild siege record for one member: best score, attendance count, weekly rank, the reward time,
 * and a five-slot attack deck. The deck is kept as a semicolon-separated string of character keys,
 * and it is rebuilt into DeckInfo through parsingDeck whenever changeDeckString or RefreshDeck
 * supplies a new string. Record is a separate lazily created shared instance that accumulates
 * battle damage and raises a refresh event on each hit.
 */
using UnityEngine;
using System.Collections;
using System;

namespace GuildDef
{
	class Siege
	{
		// Subclass

		public class Reward
		{
			// Method

			public Reward(int silver, CharInfo character, InvenItem item)
			{
				this.silver = silver;
				this.character = character;
				this.item = item;
			}

			// Property

			public int silver { get; private set; }

			public CharInfo character { get; private set; }

			public InvenItem item { get; private set; }
		}

		// Method

		public Siege()
		{
		}

		public Siege(Hashtable data)
		{
			// A missing score or count becomes 0, but the deck and reward time entries must be
			// present, because ToString on a missing entry throws.
			score = data["siegeWarfareScore"] == null ? 0 : uint.Parse(data["siegeWarfareScore"].ToString());
			attendanceCount = data["siegeWarfareCount"] == null ? 0 : int.Parse(data["siegeWarfareCount"].ToString());
			changeDeckString = data["siegeWarfareDeck"].ToString();
			rewardDateTime = DateTime.Parse(data["siegeWarfareRewardDateTime"].ToString());
		}

		// Property

		public Reward reward { get; set; }

		public DeckInfo deck { get; private set; }	// 공격덱

		public string deckString { get; private set; }	// 공격덱

		public string changeDeckString
		{
			set
			{
				// The deck is reparsed only when the string differs from the one last stored.
				if (deckString != value)
				{
					deckString = value;
					parsingDeck = deckString;
				}
			}
		}

		public string currentDeckString
		{
			get
			{
				if (deck != null)
				{
					string value = string.Empty;
					// Each of the five slots contributes its key, or "0" if empty. For example,
					// keys 12, none, 7, none, none give "12;0;7;0;0".
					for (int i = 0, count = 5; i < count; i++)
					{
						if (!string.IsNullOrEmpty(value))
						{
							value += ";";
						}
						CharInfo info = deck.GetCharInfo(i);
						value += info == null ? "0" : info.Key.ToString();
					}
					return value;
				}
				return string.Empty;
			}
		}

		public string parsingDeck
		{
			set
			{
				// The DeckInfo is created on the first parse and then updated in place.
				if (deck == null)
				{
					deck = new DeckInfo(0);
				}

				// Empty entries are dropped and bad numbers become 0. For example, "12;abc;7"
				// yields keys 12, 0, 7, 0, 0.
				string[] decks = value.Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);
				uint[] keys = new uint[5];
				for (int i = 0, count = 5; i < count; i++)
				{
					uint key = 0;
					if (i < decks.Length && uint.TryParse(decks[i], out key))
					{
						keys[i] = key;
					}
					else
					{
						keys[i] = 0;
					}
				}
				deck.UpdateDeckSlot(keys);
			}
		}

		/// <summary>
		/// The string is rebuilt with one slot replaced and then reparsed. deckString is not
		/// changed, so it keeps the last value given to changeDeckString.
		/// </summary>
		public void RefreshDeck(int slot, CharInfo info)
		{
			if (deck != null)
			{
				string value = string.Empty;
				for (int i = 0, count = 5; i < count; i++)
				{
					if (!string.IsNullOrEmpty(value))
					{
						value += ";";
					}
					CharInfo _info = i == slot ? info : deck.GetCharInfo(i);
					value += _info == null ? "0" : _info.Key.ToString();
				}
				parsingDeck = value;
			}
		}

		public uint score { get; protected set; }	// 최고 점수

		public uint changeScore
		{
			set
			{
				if (score != value)
				{
					score = value;
				}
			}
		}

		public int attendanceCount { get; protected set; }	// 참여 횟수

		public int changeAttendanceCount
		{
			set
			{
				if (attendanceCount != value)
				{
					attendanceCount = value;
				}
			}
		}

		public int rank { get; private set; }	// 주간 랭킹 등수

		public int changeRank
		{
			set
			{
				if (rank != value)
				{
					rank = value;
				}
			}
		}

		public string rankToString
		{
			get
			{
				// A rank of zero or below is shown as "-".
				return rank <= 0 ? "-" : rank.ToString();
			}
		}

		public DateTime rewardDateTime { get; private set; }	// 보상을 받은 시간

		public DateTime changeRewardDateTime
		{
			set
			{
				if (rewardDateTime != value)
				{
					rewardDateTime = value;
				}
			}
		}

		// 기록
		public class Record
		{
			// Delegate

			public delegate void Refresh_Event();	// 리스트 새로고침 이벤트
			/// <summary>
			/// This is invoked after every AddDamage. Reset does not invoke it.
			/// </summary>
			public Refresh_Event refresh_AddDamage;

			// Field
			static Record _instance;

			// Method
			public Record()
			{

			}

			// Property
			public static Record instance
			{
				get
				{
					// The single instance is created on first access and shared afterwards.
					if (_instance == null)
					{
						_instance = new Record();
					}
					return _instance;
				}
			}

			public int damage { get; private set; }		// 누적 피해

			public void AddDamage(int damage)
			{
				// Damage accumulates across calls until Reset sets it back to 0.
				this.damage += damage;
				if ( refresh_AddDamage != null)
					refresh_AddDamage();
			}

			public void Reset()
			{
				damage = 0;
			}
		}
	}
}
