// Stand-in for the game server's shop service: prices and goods from the DataShop records, paid from the in-memory account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServerStandIn
{
	/// <summary>
	/// ShopService (UIShopItem, UIMenuShop*, UIPackageShop) and the stamina recharges. A DataShop
	/// record names the item: CATEGORY what it sells, COST a price in COST_TYPE (for heroes and
	/// items a price per draw, VALUE draws from the DataGacha whose id VALUE_TYPE holds), and
	/// LIMITED_TYPE how often it may be bought. Items sold for real money (COST_TYPE Dollar) are
	/// given only for a store receipt of their product; none is made here, the billing stand-in
	/// answers unpaid unless a test says otherwise.
	/// </summary>
	public partial class Api
	{
		// EShopCategory
		public const int ShopNation = 1, ShopCharacter = 2, ShopEquipItem = 3, ShopStamina = 4, ShopGold = 5, ShopCash = 6,
			ShopPStamina = 7, ShopPackage = 8;

		// EShopLimitedType
		public const int LimitNormal = 1, LimitRebuy = 2, LimitDailyRebuy = 3, LimitFreeRebuy = 4, LimitDailyFreeRebuy = 5,
			LimitMonthly = 6, LimitRebuyVip = 7, LimitDailyRebuyVip = 8;

		/// <summary>Days a monthly item sends its daily reward.</summary>
		public const int MonthlyDays = 30;

		/// <summary>Order ids of the store receipts already used.</summary>
		private readonly HashSet<string> usedReceipts = new HashSet<string>();

		private void RegisterShop()
		{
			Add("ShopService.buyCharacter", BuyCharacter);
			Add("ShopService.buyItem", BuyItem);
			Add("ShopService.buyStamina", BuyStamina);
			Add("ShopService.buyGold", BuyGold);
			Add("ShopService.buyNation", BuyNation);
			Add("ShopService.checkBuyCash", CheckBuyCash);
			Add("ShopService.buyCash", BuyCash);
			Add("ShopService.checkBuyPackage", CheckBuyCash);
			Add("ShopService.buyPackage", BuyPackage);
			Add("ShopService.buyUserGold", BuyUserGold);
			Add("ShopService.buyUserCash", c => Error(SocialError.ERROR_NOT_FOUND_PURCHASE_CASHKEY, "cash is sold through the store only"));
			Add("UserService.rechargeUserStamina", RechargeUserStamina);
			Add("UserService.rechargeUserPStamina", RechargeUserPStamina);
		}

		#region Purchase limits

		private Purchase PurchaseOf(User u, SocialTables.Record shop)
		{
			Purchase p;
			if (!u.Purchases.TryGetValue(shop.UInt("ID"), out p))
			{
				p = new Purchase { ShopID = shop.UInt("ID"), LimitedType = shop.Int("LIMITED_TYPE") };
				u.Purchases[p.ShopID] = p;
			}
			// Daily counts start again each day at the rebuy reset hour.
			DateTime today = ResetDay(DateTime.Now, SocialExtraInt("times", "rebuyDailyResetHour"));
			if (p.Day != today)
			{
				p.Day = today;
				p.Count = 0;
			}
			return p;
		}

		private static bool IsDaily(int limitedType)
		{
			return limitedType == LimitDailyRebuy || limitedType == LimitDailyFreeRebuy || limitedType == LimitDailyRebuyVip;
		}

		/// <summary>How many times a day (or a month) the item may be bought; LIMITED_COUNT, by VIP level for the VIP kinds.</summary>
		private int LimitedCount(User u, SocialTables.Record shop)
		{
			string limited = shop.Str("LIMITED_COUNT");
			int count;
			if (int.TryParse(limited, out count))
				return count;
			SocialTables.Record balance = socialTables.Table("DataBalance").Values.FirstOrDefault(b => b.Str("DESC") == limited);
			if (balance == null)
				return 0;
			List<string> levels = balance.List("LEVEL");
			int level = VipLevel(u);
			return level < levels.Count ? int.Parse(levels[level]) : 0;
		}

		/// <summary>Why the item can't be bought now, or null: sold out for the day, or waiting to be bought again.</summary>
		private Dictionary<string, object> CheckLimit(User u, SocialTables.Record shop, Purchase p)
		{
			int limitedType = shop.Int("LIMITED_TYPE");
			if ((IsDaily(limitedType) || limitedType == LimitMonthly) && p.Count >= LimitedCount(u, shop))
				return Error(SocialError.ERROR_GAME_CHARACTER_BUY, "sold out");
			bool waiting = p.ExpiredTime > DateTime.Now;
			if (waiting && (limitedType == LimitRebuy || limitedType == LimitDailyRebuy || limitedType == LimitMonthly || limitedType == LimitDailyRebuyVip))
				return Error(SocialError.ERROR_GAME_CHARACTER_BUY, "waiting to be bought again");
			return null;
		}

		/// <summary>A free rebuy item costs nothing while it is not waiting to be bought again.</summary>
		private static bool IsFreeNow(SocialTables.Record shop, Purchase p)
		{
			int limitedType = shop.Int("LIMITED_TYPE");
			return (limitedType == LimitFreeRebuy || limitedType == LimitDailyFreeRebuy) && p.ExpiredTime <= DateTime.Now;
		}

		/// <summary>Counts a purchase: REBUY_PERIOD minutes until it may be bought again.</summary>
		private static void Bought(SocialTables.Record shop, Purchase p)
		{
			p.Count++;
			p.ExpiredTime = DateTime.Now.AddMinutes(shop.Int("REBUY_PERIOD"));
		}

		/// <summary>The VIP price of a VIP rebuy item: the COST balance's level for the purchases made.</summary>
		private int Price(User u, SocialTables.Record shop, Purchase p)
		{
			int limitedType = shop.Int("LIMITED_TYPE");
			string cost = shop.Str("COST");
			int price;
			if (int.TryParse(cost, out price))
				return price;
			if (limitedType == LimitRebuyVip || limitedType == LimitDailyRebuyVip)
			{
				SocialTables.Record balance = socialTables.Table("DataBalance").Values.FirstOrDefault(b => b.Str("DESC") == cost);
				if (balance != null)
				{
					List<string> levels = balance.List("LEVEL");
					return levels.Count == 0 ? 0 : int.Parse(levels[Math.Min(p.Count, levels.Count - 1)]);
				}
			}
			return 0;
		}

		/// <summary>The "rebuy" JSON UserInfo.Rebuy reads: limited type, shop id, eTime, rewardExpiredTime, cnt.</summary>
		private static string RebuyJson(User u)
		{
			Dictionary<string, Dictionary<string, object>> byType = new Dictionary<string, Dictionary<string, object>>();
			foreach (Purchase p in u.Purchases.Values)
			{
				if (p.Count == 0 && p.ExpiredTime == DateTime.MinValue)
					continue;
				Dictionary<string, object> ofType;
				if (!byType.TryGetValue(p.LimitedType.ToString(), out ofType))
					byType[p.LimitedType.ToString()] = ofType = new Dictionary<string, object>();
				Dictionary<string, object> entry = new Dictionary<string, object>();
				entry["eTime"] = p.ExpiredTime.ToString("yyyyMMddHHmm");
				if (p.RewardExpiredTime != DateTime.MinValue)
					entry["rewardExpiredTime"] = p.RewardExpiredTime.ToString("yyyyMMddHHmm");
				entry["cnt"] = p.Count;
				ofType[p.ShopID.ToString()] = entry;
			}
			return byType.Count == 0 ? string.Empty : JsonSerializer.Serialize(byType);
		}

		private int VipLevel(User u)
		{
			SocialTables.Record balance = socialTables.Get("DataBalance", 1100012);
			int level = 0;
			if (balance != null)
			{
				List<string> levels = balance.List("LEVEL");
				for (int i = levels.Count - 1; i >= 0; i--)
				{
					if (u.VipExp >= int.Parse(levels[i]))
					{
						level = i + 1;
						break;
					}
				}
			}
			return level;
		}

		/// <summary>The shop record of the call's first param, if it sells the category.</summary>
		private SocialTables.Record ShopItem(Call c, params int[] categories)
		{
			SocialTables.Record shop = socialTables.Get("DataShop", ArgUInt(c, 0));
			return shop != null && categories.Contains(shop.Int("CATEGORY")) ? shop : null;
		}

		/// <summary>
		/// The shop item's limit checked and count times its price (nothing while it is free) paid in
		/// its COST_TYPE; the refusal's answer, or null once paid.
		/// </summary>
		private Dictionary<string, object> PayShopItem(User u, SocialTables.Record shop, Purchase p, int count)
		{
			return CheckLimit(u, shop, p) ?? PayGoods(u, shop.Int("COST_TYPE"), IsFreeNow(shop, p) ? 0 : Price(u, shop, p) * count);
		}

		#endregion

		// UIShopItem.OnNetworkCallback_BuyCharacter: VALUE heroes drawn, at COST each (nothing for
		// a free rebuy); keys and ids comma separated, the paid currency's new amount.
		private Dictionary<string, object> BuyCharacter(Call c)
		{
			User u = c.Account.User;
			SocialTables.Record shop = ShopItem(c, ShopCharacter);
			if (shop == null)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such shop item");
			int draws = Math.Max(1, shop.Int("VALUE"));
			uint gachaID = shop.UInt("VALUE_TYPE");
			if (socialTables.Get("DataGacha", gachaID) == null)
				return Error(SocialError.ERROR_GAME_NOT_EXIST_CHARACTERGACHAGRADE, "no such gacha");
			int costType = shop.Int("COST_TYPE");
			Purchase p = PurchaseOf(u, shop);
			Dictionary<string, object> refused = PayShopItem(u, shop, p, draws);
			if (refused != null)
				return refused;

			List<string> keys = new List<string>();
			List<string> ids = new List<string>();
			for (int i = 0; i < draws; i++)
			{
				Character hero = u.AddHero(DrawGacha(gachaID));
				keys.Add(hero.Key.ToString());
				ids.Add(hero.ID.ToString());
			}
			Bought(shop, p);
			u.BuyCharacterCount += draws;
			return Reply("characterKeys", string.Join(",", keys), "characterIDs", string.Join(",", ids),
				"costType", costType, "resultGoods", GetGoods(u, costType));
		}

		// UIShopItem.OnNetworkCallback_BuyItem: "key,itemID,count,total" for each item drawn.
		private Dictionary<string, object> BuyItem(Call c)
		{
			User u = c.Account.User;
			SocialTables.Record shop = ShopItem(c, ShopEquipItem);
			if (shop == null)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such shop item");
			int draws = Math.Max(1, shop.Int("VALUE"));
			uint gachaID = shop.UInt("VALUE_TYPE");
			if (socialTables.Get("DataGacha", gachaID) == null)
				return Error(SocialError.ERROR_GAME_NOT_EXIST_CHARACTERGACHAGRADE, "no such gacha");
			int costType = shop.Int("COST_TYPE");
			Purchase p = PurchaseOf(u, shop);
			Dictionary<string, object> refused = PayShopItem(u, shop, p, draws);
			if (refused != null)
				return refused;

			Dictionary<uint, int> won = new Dictionary<uint, int>();
			for (int i = 0; i < draws; i++)
			{
				uint id = DrawGacha(gachaID);
				won[id] = (won.ContainsKey(id) ? won[id] : 0) + 1;
			}
			List<string> items = new List<string>();
			foreach (KeyValuePair<uint, int> w in won)
			{
				ItemStack item = u.AddItem(w.Key, w.Value);
				items.Add(string.Format("{0},{1},{2},{3}", item.Key, item.ID, w.Value, item.Count));
			}
			Bought(shop, p);
			return Reply("costType", costType, "resultGoods", GetGoods(u, costType), "items", string.Join(";", items));
		}

		// UIShopItem.OnNetworkCallback_BuyStamina: VALUE stamina (or friend stamina) at COST each.
		private Dictionary<string, object> BuyStamina(Call c)
		{
			User u = c.Account.User;
			SocialTables.Record shop = ShopItem(c, ShopStamina, ShopPStamina);
			if (shop == null)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such shop item");
			int goodsType = shop.Int("CATEGORY") == ShopStamina ? GoodsStamina : GoodsPStamina;
			int costType = shop.Int("COST_TYPE");
			Purchase p = PurchaseOf(u, shop);
			Dictionary<string, object> refused = PayShopItem(u, shop, p, shop.Int("VALUE"));
			if (refused != null)
				return refused;
			SetGoods(u, goodsType, GetGoods(u, goodsType) + shop.Int("VALUE"));
			Bought(shop, p);
			return Reply("stamina", GetGoods(u, goodsType), "goodsType", goodsType, "costGoodsType", costType, "cash", GetGoods(u, costType));
		}

		// UIShopItem.OnNetworkCallback_BuyGold: VALUE gold for COST.
		private Dictionary<string, object> BuyGold(Call c)
		{
			User u = c.Account.User;
			SocialTables.Record shop = ShopItem(c, ShopGold);
			if (shop == null)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such shop item");
			Purchase p = PurchaseOf(u, shop);
			Dictionary<string, object> refused = PayShopItem(u, shop, p, 1);
			if (refused != null)
				return refused;
			u.Gold += shop.Int("VALUE");
			Bought(shop, p);
			return Reply("gold", u.Gold, "cash", u.Cash);
		}

		// UIShopItem.OnNetworkCallback_BuyNation: the nation VALUE names, with its heroes (the
		// DataNation record's ACTOR_ID, in order).
		private Dictionary<string, object> BuyNation(Call c)
		{
			User u = c.Account.User;
			SocialTables.Record shop = ShopItem(c, ShopNation);
			if (shop == null)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such shop item");
			int nation = shop.Int("VALUE");
			if ((Nations(u) & (1 << nation)) != 0)
				return Error(SocialError.ERROR_GAME_ALREADY_EXIST_NATION, "nation owned");
			// DataNation ids run from 1000000 for the first nation (DataNation.eNationID).
			SocialTables.Record nationData = socialTables.Get("DataNation", (uint)(1000000 + nation - 1));
			if (nationData == null)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such nation");
			Dictionary<string, object> refused = PayGoods(u, shop.Int("COST_TYPE"), Price(u, shop, PurchaseOf(u, shop)));
			if (refused != null)
				return refused;
			u.BoughtNations |= 1 << nation;
			List<object> keys = new List<object>();
			foreach (string id in nationData.List("ACTOR_ID"))
				keys.Add(u.AddHero(uint.Parse(id)).Key.ToString());
			return Reply("nations", Nations(u), "nation", nation, "cash", u.Cash, "characterKeys", keys);
		}

		private static int Nations(User u)
		{
			return (1 << u.SelectedNation) | u.BoughtNations;
		}

		// UIShopItem.OnMessageBoxCallback_Buy (cash) and UIPackageShop: may the item be bought
		// now? The client then goes to the store.
		private Dictionary<string, object> CheckBuyCash(Call c)
		{
			User u = c.Account.User;
			SocialTables.Record shop = ShopItem(c, ShopCash, ShopPackage);
			if (shop == null || shop.Int("COST_TYPE") != GoodsDollar)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such shop item");
			Dictionary<string, object> refused = CheckLimit(u, shop, PurchaseOf(u, shop));
			return refused ?? Reply();
		}

		/// <summary>
		/// The store's receipt (the purchase data its pay callback gives) for the item: a JSON
		/// object naming the product (the item's store key) and an order id not used before. Null
		/// when it is one; the error otherwise.
		/// </summary>
		private Dictionary<string, object> CheckReceipt(SocialTables.Record shop, string purchaseData)
		{
			string productId = null;
			string orderId = null;
			try
			{
				using (JsonDocument receipt = JsonDocument.Parse(purchaseData))
				{
					JsonElement e;
					if (receipt.RootElement.TryGetProperty("productId", out e))
						productId = e.GetString();
					if (receipt.RootElement.TryGetProperty("orderId", out e))
						orderId = e.GetString();
				}
			}
			catch (JsonException)
			{
			}
			if (string.IsNullOrEmpty(productId) || string.IsNullOrEmpty(orderId)
				|| (productId != shop.Str("GOOGLE_STORE_KEY") && productId != shop.Str("T_STORE_KEY")))
				return Error(SocialError.ERROR_NOT_FOUND_PURCHASE_CASHKEY, "no receipt for the item");
			lock (usedReceipts)
			{
				if (!usedReceipts.Add(orderId))
					return Error(SocialError.ERROR_NOT_FOUND_PURCHASE_CASHKEY, "receipt already used");
			}
			return null;
		}

		// UIShopItem.OnNetworkCallback_BuyCash: params shop id, the store's purchase data and the
		// price shown. VALUE cash and BONUS more, VIP_POINT VIP exp; a monthly item also sends
		// BONUS cash a day for MonthlyDays days. A running purchase hot time (BuffPurchaseAdd)
		// adds its rate of VALUE, listed as a bonus.
		private Dictionary<string, object> BuyCash(Call c)
		{
			User u = c.Account.User;
			SocialTables.Record shop = ShopItem(c, ShopCash);
			if (shop == null || shop.Int("COST_TYPE") != GoodsDollar)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such shop item");
			Purchase p = PurchaseOf(u, shop);
			Dictionary<string, object> refused = CheckLimit(u, shop, p) ?? CheckReceipt(shop, c.Arg(1));
			if (refused != null)
				return refused;

			int bonus;
			int.TryParse(shop.Str("BONUS"), out bonus);
			u.VipExp += shop.Int("VIP_POINT");
			if (shop.Int("LIMITED_TYPE") == LimitMonthly)
			{
				u.Cash += shop.Int("VALUE");
				p.RewardExpiredTime = DateTime.Now.Date.AddDays(MonthlyDays);
				SendMonthlyRewards(u);
			}
			else
			{
				u.Cash += shop.Int("VALUE") + bonus;
			}
			List<object> bonuses = new List<object>();
			int addBonus = shop.Int("VALUE") * BuffRate(BuffPurchaseAdd) / 100;
			if (addBonus > 0)
			{
				u.Cash += addBonus;
				bonuses.Add(Reply("type", BuffPurchaseAdd, "addBonus", addBonus));
			}
			Bought(shop, p);
			return Reply("cash", u.Cash, "vipExp", u.VipExp, "bonus", bonuses);
		}

		/// <summary>Today's reward mail of each monthly item still running, once a day.</summary>
		private void SendMonthlyRewards(User u)
		{
			DateTime today = ResetDay(DateTime.Now, SocialExtraInt("times", "rebuyDailyResetHour"));
			foreach (Purchase p in u.Purchases.Values.Where(x => x.LimitedType == LimitMonthly))
			{
				if (p.RewardExpiredTime <= DateTime.Now || p.LastRewardDay == today)
					continue;
				SocialTables.Record shop = socialTables.Get("DataShop", p.ShopID);
				if (shop == null)
					continue;
				p.LastRewardDay = today;
				SendMail(u, MailMonthly, GoodsCash, shop.Str("BONUS"), shop.Str("NAME"), string.Empty);
			}
		}

		// UIPackageShop.OnNetworkCallback_BuyPackage: params shop id, purchase data, price. The
		// package (the DataPackage VALUE names) comes by mail.
		private Dictionary<string, object> BuyPackage(Call c)
		{
			User u = c.Account.User;
			SocialTables.Record shop = ShopItem(c, ShopPackage);
			if (shop == null || shop.Int("COST_TYPE") != GoodsDollar)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such shop item");
			Purchase p = PurchaseOf(u, shop);
			Dictionary<string, object> refused = CheckLimit(u, shop, p) ?? CheckReceipt(shop, c.Arg(1));
			if (refused != null)
				return refused;
			u.VipExp += shop.Int("VIP_POINT");
			Mail mail = SendMail(u, MailPackageShop, GoodsPackage, shop.Str("VALUE"), shop.Str("NAME"), string.Empty);
			u.Packages.Add(new BoughtPackage { ShopID = shop.UInt("ID"), Key = mail.Key, Time = DateTime.Now });
			Bought(shop, p);
			return Reply("vipExp", u.VipExp, "packageShopKey", mail.Key.ToString(), "serverTime", Now());
		}

		// UIMenuShopGold: a "purchases" key of the extra infos, "goldN.AMOUNT", for its cash price.
		private Dictionary<string, object> BuyUserGold(Call c)
		{
			User u = c.Account.User;
			string key = c.Arg(0);
			int price = SocialExtraInt("purchases", key);
			string[] parts = key.Split('.');
			int amount;
			if (price <= 0 || parts.Length < 2 || !key.StartsWith("gold") || !int.TryParse(parts[1], out amount))
				return Error(SocialError.ERROR_NOT_FOUND_PURCHASE_GOLDKEY, "no such gold item");
			Dictionary<string, object> refused = PayGoods(u, GoodsCash, price);
			if (refused != null)
				return refused;
			u.Gold += amount;
			return Reply("gold", u.Gold, "cash", u.Cash);
		}

		// UIMenuShop: stamina up to the user level's USER_MAX_STAMINA for prices.rechargeStamina cash.
		private Dictionary<string, object> RechargeUserStamina(Call c)
		{
			User u = c.Account.User;
			int max = SocialMaxStamina(u);
			if (u.Stamina >= max)
				return Error(SocialError.ERROR_GAME_STAMINA_ALREADY_FULL, "stamina full");
			Dictionary<string, object> refused = PayGoods(u, GoodsCash, SocialExtraInt("prices", "rechargeStamina"));
			if (refused != null)
				return refused;
			u.Stamina = max;
			return Reply("stamina", u.Stamina);
		}

		private Dictionary<string, object> RechargeUserPStamina(Call c)
		{
			User u = c.Account.User;
			int max = SocialExtraInt("maxes", "pstamina");
			if (u.PStamina >= max)
				return Error(SocialError.ERROR_GAME_PSTAMINA_ALREADY_FULL, "friend stamina full");
			Dictionary<string, object> refused = PayGoods(u, GoodsCash, SocialExtraInt("prices", "rechargeStamina"));
			if (refused != null)
				return refused;
			u.PStamina = max;
			return Reply("pstamina", u.PStamina);
		}

		/// <summary>The user level (the USER_EXP balance) and its max stamina (USER_MAX_STAMINA).</summary>
		private int SocialUserLevel(User u)
		{
			return LevelOf(1100000, u.Exp);
		}

		private int SocialMaxStamina(User u)
		{
			SocialTables.Record balance = socialTables.Get("DataBalance", 1100011);
			if (balance == null)
				return 0;
			List<string> levels = balance.List("LEVEL");
			int level = SocialUserLevel(u);
			return levels.Count == 0 ? 0 : int.Parse(levels[Math.Min(level, levels.Count) - 1]);
		}

		/// <summary>GameHelper.CalculateLevel: the highest level whose threshold the exp reaches, 1 at least.</summary>
		private int LevelOf(uint balanceID, int exp)
		{
			SocialTables.Record balance = socialTables.Get("DataBalance", balanceID);
			if (balance == null)
				return 1;
			List<string> levels = balance.List("LEVEL");
			for (int i = levels.Count - 1; i >= 0; i--)
			{
				if (exp >= int.Parse(levels[i]))
					return i + 1;
			}
			return 1;
		}
	}
}
