// Stand-in for the game server's special shop and package shop lists: goods from the DataSpecialShop records, paid from the in-memory account.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace GameServerStandIn
{
	/// <summary>A special shop's goods as the account last got them (UserInfo.SpecialShopGoods).</summary>
	public class SpecialShopGoods
	{
		public uint ID;
		public int Count;
		public bool Sold;
	}

	/// <summary>The special shop of one kind the account holds: its DataSpecialShop id, refreshes and goods.</summary>
	public class SpecialShopState
	{
		public uint ShopID;
		public int Refresh;
		/// <summary>The day (turning at specialShopDailyResetHour) the refreshes were counted on.</summary>
		public DateTime RefreshDay;
		public DateTime LastUpdate;
		public List<SpecialShopGoods> Goods = new List<SpecialShopGoods>();
	}

	/// <summary>A package bought in the package shop (Root.AddPackageItem): the shop item, the package mail's key, when.</summary>
	public class BoughtPackage
	{
		public uint ShopID;
		public uint Key;
		public DateTime Time;
	}

	public partial class User
	{
		/// <summary>The special shops by ESpecialShopType.</summary>
		public Dictionary<int, SpecialShopState> SpecialShops = new Dictionary<int, SpecialShopState>();
		public List<BoughtPackage> Packages = new List<BoughtPackage>();
	}

	/// <summary>
	/// ShopService's special shop (UISpecialShop, UIBuyShopItemInfo) and the package shop list
	/// (Intro's getPackageShop). A DataSpecialShop record gives its goods: STATIC_ITEM_ID always,
	/// then RANDOM_ITEM_MAXCOUNT drawn from RANDOM_VALUE by the weights of RANDOM_RATIO (each
	/// list ';' separated, a goods "id,count"); they are drawn again after each DAILY_REFRESH_TIME
	/// hour. A goods' price is GameHelper.GetBuyItemPrice's, from the extra infos' prices, paid in
	/// the shop kind's currency.
	/// </summary>
	public partial class Api
	{
		// ESpecialShopType
		public const int SpecialNormal = 0, SpecialArena = 1, SpecialTreasure = 2, SpecialGuerrilla = 3,
			SpecialHeroTournament = 4, SpecialGuild = 5, SpecialEvent = 6;

		private readonly Random shop2Random = new Random();

		private void RegisterSpecialShop()
		{
			Add("ShopService.getSpecialShop", GetSpecialShop);
			Add("ShopService.buySpecialShopGoods", BuySpecialShopGoods);
			Add("ShopService.refreshSpecialShop", RefreshSpecialShop);
			Add("ShopService.getPackageShop", GetPackageShop);
		}

		/// <summary>The "specialShop" object UserInfo.SpecialShop keeps: one entry a kind, and the day's reset time.</summary>
		private Dictionary<string, object> SpecialShopJson(User u)
		{
			int resetHour = SocialExtraInt("times", "specialShopDailyResetHour");
			Dictionary<string, object> all = new Dictionary<string, object>();
			foreach (KeyValuePair<int, SpecialShopState> s in u.SpecialShops)
			{
				CountRefreshesToday(s.Value, resetHour);
				all[s.Key.ToString()] = SpecialShopJson(s.Value);
			}
			all["lastResetDateTime"] = ResetDay(DateTime.Now, resetHour).AddHours(resetHour).ToString(TimeFormat);
			return all;
		}

		/// <summary>Refreshes count again from 0 each day.</summary>
		private static void CountRefreshesToday(SpecialShopState s, int resetHour)
		{
			DateTime today = ResetDay(DateTime.Now, resetHour);
			if (s.RefreshDay != today)
			{
				s.RefreshDay = today;
				s.Refresh = 0;
			}
		}

		private static Dictionary<string, object> SpecialShopJson(SpecialShopState s)
		{
			string goods = string.Join(";", s.Goods.Select(g => string.Format("{0},{1},{2}", g.ID, g.Count, g.Sold ? 1 : 0)));
			return Reply("shopID", s.ShopID, "refresh", s.Refresh, "goods", goods, "lastUpdateTime", s.LastUpdate.ToString("yyyyMMddHHmm"));
		}

		/// <summary>The last DAILY_REFRESH_TIME hour passed (yesterday's last one before today's first).</summary>
		private static DateTime LastRefreshTime(SocialTables.Record shop, DateTime now)
		{
			List<int> hours = shop.Str("DAILY_REFRESH_TIME").Split(',').Select(h => int.Parse(h)).ToList();
			DateTime last = now.Date.AddDays(-1).AddHours(hours[hours.Count - 1]);
			foreach (int hour in hours)
			{
				if (now.Date.AddHours(hour) <= now)
					last = now.Date.AddHours(hour);
			}
			return last;
		}

		private static List<SpecialShopGoods> ParseGoods(string list)
		{
			List<SpecialShopGoods> goods = new List<SpecialShopGoods>();
			foreach (string one in list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = one.Split(',');
				goods.Add(new SpecialShopGoods { ID = uint.Parse(parts[0]), Count = parts.Length > 1 ? int.Parse(parts[1]) : 1 });
			}
			return goods;
		}

		/// <summary>The shop's goods: the static ones and its random draws.</summary>
		private List<SpecialShopGoods> DrawSpecialGoods(SocialTables.Record shop)
		{
			List<SpecialShopGoods> goods = ParseGoods(shop.Str("STATIC_ITEM_ID"));
			List<SpecialShopGoods> pool = ParseGoods(shop.Str("RANDOM_VALUE"));
			List<int> weights = shop.Str("RANDOM_RATIO").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(w => int.Parse(w)).ToList();
			int total = weights.Take(pool.Count).Sum();
			for (int i = 0; i < shop.Int("RANDOM_ITEM_MAXCOUNT") && total > 0; i++)
			{
				int roll;
				lock (shop2Random)
					roll = shop2Random.Next(total);
				int pick = 0;
				while (roll >= weights[pick])
					roll -= weights[pick++];
				goods.Add(new SpecialShopGoods { ID = pool[pick].ID, Count = pool[pick].Count });
			}
			return goods;
		}

		// UISpecialShop.OnNetworkCallback_GetSpecialShop: the shop the id names, if the user's level
		// and last dungeon open it; its goods drawn anew when the account holds another shop of the
		// kind or a refresh hour has passed since.
		private Dictionary<string, object> GetSpecialShop(Call c)
		{
			User u = c.Account.User;
			SocialTables.Record shop = socialTables.Get("DataSpecialShop", ArgUInt(c, 0));
			if (shop == null)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such special shop");
			if (shop.Int("LIMIT_USER_LEVEL") > SocialUserLevel(u) || shop.Int("LAST_DUNGEON_ID") > u.LastDungeonID)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "special shop not open");
			int type = shop.Int("TYPE");
			SpecialShopState state;
			DateTime now = DateTime.Now;
			if (!u.SpecialShops.TryGetValue(type, out state) || state.ShopID != shop.UInt("ID") || state.LastUpdate < LastRefreshTime(shop, now))
			{
				u.SpecialShops[type] = new SpecialShopState { ShopID = shop.UInt("ID"), Refresh = state != null ? state.Refresh : 0,
					RefreshDay = state != null ? state.RefreshDay : DateTime.MinValue, LastUpdate = now, Goods = DrawSpecialGoods(shop) };
			}
			return Reply("specialShop", SpecialShopJson(u));
		}

		/// <summary>The currency a special shop kind sells for (UIBuyShopItemInfo.OnClickBuy).</summary>
		private static int SpecialShopCurrency(int type)
		{
			switch (type)
			{
				case SpecialArena: return GoodsGem;
				case SpecialTreasure: return GoodsSkullRing;
				case SpecialHeroTournament: return GoodsTrophy;
				case SpecialGuild: return GoodsSilver;
				case SpecialEvent: return GoodsMaterial;
				default: return GoodsGold;
			}
		}

		private double ExtraNumber(params string[] path)
		{
			JsonElement e = SocialExtra(path);
			return e.ValueKind == JsonValueKind.Number ? e.GetDouble() : 0;
		}

		private double ExtraNumberAt(string list, params int[] indexes)
		{
			JsonElement e = SocialExtra("prices", list);
			foreach (int i in indexes)
			{
				if (e.ValueKind != JsonValueKind.Array || i >= e.GetArrayLength())
					return 0;
				e = e[i];
			}
			return e.ValueKind == JsonValueKind.Number ? e.GetDouble() : 0;
		}

		/// <summary>GameHelper.GetBuyItemPrice: the goods' gold price by its grades and level, at the currency's exchange rate, times count.</summary>
		private int SpecialPrice(uint id, int goodsType, int count)
		{
			double price = 0;
			SocialTables.Record data;
			switch (id / 100000)
			{
				case 1:
					data = socialTables.Get("DataActor", id);
					if (data != null)
						price = ExtraNumberAt("buyCharacterConstantValueByGachaGrade", data.Int("GACHA_GRADE")) * ExtraNumberAt("buyCharacterGoldByGrade", data.Int("GRADE"));
					break;
				case 4:
					data = socialTables.Get("DataEquipment", id);
					if (data != null)
						price = ExtraNumberAt("buyEquipmentConstantValueByGachaGrade", data.Int("GACHA_GRADE")) * ExtraNumberAt("buyEquipmentGoldByLevel", data.Int("LEVEL"), data.Int("GRADE"));
					break;
				case 22:
					data = socialTables.Get("DataMaterial", id);
					if (data == null)
						break;
					string[] byType = { null, "Character", "Equipment", "Skill", "CharacterPotion", "EquipmentPotion", null, "Antiquity" };
					int type = data.Int("TYPE");
					if (type >= byType.Length || byType[type] == null)
						break;
					string list = "buyMaterialGoldOf" + byType[type] + "ByLevel";
					double value = type == 4 || type == 5 ? ExtraNumberAt(list, data.Int("LEVEL")) : ExtraNumberAt(list, data.Int("LEVEL"), data.Int("GRADE"));
					price = ExtraNumberAt("buyMaterialConstantValueByGachaGrade", data.Int("GACHA_GRADE")) * value;
					break;
			}
			double rate = ExtraNumber("etc", "goodsExchangeRate", goodsType.ToString());
			return (int)Math.Round((float)price * (float)rate, 0, MidpointRounding.AwayFromZero) * count;
		}

		// UIBuyShopItemInfo.OnNetworkCallback_BuySpecialShopGoods: params shop id, goods index, goods
		// id. The goods at the index of the account's shop, not sold yet, for its price in the shop's
		// currency; the kind's shop, the currency's new amount and the item given.
		private Dictionary<string, object> BuySpecialShopGoods(Call c)
		{
			User u = c.Account.User;
			SocialTables.Record shop = socialTables.Get("DataSpecialShop", ArgUInt(c, 0));
			SpecialShopState state;
			if (shop == null || !u.SpecialShops.TryGetValue(shop.Int("TYPE"), out state) || state.ShopID != shop.UInt("ID"))
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such special shop");
			int index = ArgInt(c, 1);
			if (index < 0 || index >= state.Goods.Count || state.Goods[index].ID != ArgUInt(c, 2))
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such goods");
			SpecialShopGoods goods = state.Goods[index];
			if (goods.Sold)
				return Error(SocialError.ERROR_GAME_CHARACTER_BUY, "sold out");
			int goodsType = SpecialShopCurrency(shop.Int("TYPE"));
			Dictionary<string, object> refused = PayGoods(u, goodsType, SpecialPrice(goods.ID, goodsType, goods.Count));
			if (refused != null)
				return refused;

			goods.Sold = true;
			uint key;
			int count = goods.Count;
			if (goods.ID / 100000 == 1)
			{
				key = u.AddHero(goods.ID).Key;
				count = 1;
			}
			else
			{
				key = u.AddItem(goods.ID, goods.Count).Key;
			}
			return Reply("specialShop", SpecialShopJson(state), "goodsType", goodsType, "goods", GetGoods(u, goodsType),
				"itemID", goods.ID, "itemKey", key, "itemCount", count);
		}

		// UISpecialShop.OnNetworkCallback_RefreshSpecialShop: new goods for the COST_TABLE balance's
		// level of the day's refreshes (its last level past the end), paid in the kind's refresh
		// currency (UISpecialShop.OnClickRefresh); the shops and the currency's new amount.
		private Dictionary<string, object> RefreshSpecialShop(Call c)
		{
			User u = c.Account.User;
			SocialTables.Record shop = socialTables.Get("DataSpecialShop", ArgUInt(c, 0));
			if (shop == null || shop.Int("LIMIT_USER_LEVEL") > SocialUserLevel(u) || shop.Int("LAST_DUNGEON_ID") > u.LastDungeonID)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such special shop");
			SocialTables.Record balance = socialTables.Get("DataBalance", shop.UInt("COST_TABLE"));
			List<string> costs = balance == null ? new List<string>() : balance.List("LEVEL");
			if (costs.Count == 0)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no refresh costs");
			int type = shop.Int("TYPE");
			SpecialShopState state;
			if (!u.SpecialShops.TryGetValue(type, out state))
				u.SpecialShops[type] = state = new SpecialShopState();
			CountRefreshesToday(state, SocialExtraInt("times", "specialShopDailyResetHour"));
			int goodsType = SpecialShopCurrency(type);
			if (goodsType == GoodsGold || goodsType == GoodsMaterial)
				goodsType = GoodsCash;
			Dictionary<string, object> refused = PayGoods(u, goodsType, int.Parse(costs[Math.Min(state.Refresh, costs.Count - 1)]));
			if (refused != null)
				return refused;
			state.ShopID = shop.UInt("ID");
			state.Refresh++;
			state.LastUpdate = DateTime.Now;
			state.Goods = DrawSpecialGoods(shop);
			return Reply("specialShop", SpecialShopJson(u), "goods", GetGoods(u, goodsType));
		}

		// Intro_Packet.OnNetworkCallback_PackageShop: the packages the account bought, each with its
		// package shop (the shop item's PACKAGESHOP_ID), reward package and rebuy terms.
		private Dictionary<string, object> GetPackageShop(Call c)
		{
			List<object> list = new List<object>();
			foreach (BoughtPackage p in c.Account.User.Packages)
			{
				SocialTables.Record shop = socialTables.Get("DataShop", p.ShopID);
				SocialTables.Record packageShop = shop == null ? null : socialTables.Get("DataPackageShop", shop.UInt("PACKAGESHOP_ID"));
				if (packageShop == null)
					continue;
				list.Add(Reply("packageShopID", packageShop.UInt("ID"), "packageRewardID", shop.UInt("VALUE"), "packageShopKey", p.Key,
					"rebuyPeriod", packageShop.Int("REBUY_PERIOD"), "rebuyType", packageShop.Int("REBUY_TYPE"),
					"updateDateTime", p.Time.ToString(TimeFormat, CultureInfo.InvariantCulture)));
			}
			return Reply("packageShop", list);
		}
	}
}
