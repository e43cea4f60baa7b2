// Stand-in for the game server's mail service: mailboxes kept in the in-memory account.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	/// <summary>
	/// MailService (UIMailBox, UIMessage, UIAlly). A mail's reward is given when it is received:
	/// currencies add to the account, heroes, items and packages come as the client's confirm
	/// callbacks read them. Received and deleted mails leave the list.
	/// </summary>
	public partial class Api
	{
		// EMailConfirmType
		public const int MailUnConfirm = 0, MailConfirmMessage = 1, MailConfirmGift = 10, MailDeleted = 11;

		private void RegisterMail()
		{
			Add("MailService.getMails", GetMails);
			Add("MailService.readMail", ReadMail);
			Add("MailService.confirmMail", ConfirmMail);
			Add("MailService.confirmCharacterMail", ConfirmCharacterMail);
			Add("MailService.confirmItemMail", ConfirmItemMail);
			Add("MailService.confirmPackageMail", ConfirmPackageMail);
			Add("MailService.sendPresentToAlly", SendPresentToAlly);

			// The lobby's badges: new mails and ally requests received (Lobby.OnNetworkCallback_GetBadgeCount).
			Func<Call, Dictionary<string, object>> badgeCount = handlers["UserService.getBadgeCount"];
			Add("UserService.getBadgeCount", c =>
			{
				Dictionary<string, object> reply = badgeCount(c);
				if (reply.ContainsKey("errorCode"))
					return reply;
				User u = c.Account.User;
				reply["badgeCount"] = Reply(
					"mailCount", OpenMails(u).Count(m => m.Confirm == MailUnConfirm),
					"allyCount", u.Allies.Count(a => a.State == AllyAllied),
					"receiveAllyCount", u.Allies.Count(a => a.State == AllyWaitingForAccept));
				return reply;
			});
		}

		/// <summary>Puts a mail in the user's mailbox; a system mail when from is null.</summary>
		public Mail SendMail(User to, int mainType, int subType, string value, string title, string message, User from = null)
		{
			Mail mail = new Mail
			{
				Key = NewSocialKey(),
				SendUserKey = from == null ? 0 : from.Key,
				SendNickName = from == null ? SystemSender : from.Nickname,
				MainType = mainType,
				SubType = subType,
				Value = value,
				Title = title ?? string.Empty,
				Message = message ?? string.Empty,
				SendDate = DateTime.Now,
			};
			lock (to.Mails)
				to.Mails.Add(mail);
			return mail;
		}

		/// <summary>
		/// Mails not yet received, deleted or out of date.
		/// </summary>
		private List<Mail> OpenMails(User u)
		{
			lock (u.Mails)
			{
				return u.Mails.Where(m => m.Confirm < MailConfirmGift && m.SendDate.AddDays(m.ValidDays) > DateTime.Now).ToList();
			}
		}

		private Mail OpenMail(User u, uint key)
		{
			return OpenMails(u).FirstOrDefault(m => m.Key == key);
		}

		// MailInfo(Hashtable): every field parsed from its string.
		private Dictionary<string, object> GetMails(Call c)
		{
			List<object> mails = new List<object>();
			foreach (Mail m in OpenMails(c.Account.User))
			{
				mails.Add(Reply(
					"mailKey", m.Key.ToString(),
					"sendUserKey", m.SendUserKey.ToString(),
					"sendNickName", m.SendNickName,
					"mainType", m.MainType.ToString(),
					"subType", m.SubType.ToString(),
					"mailTitle", m.Title,
					"message", m.Message,
					"sendDateTime", SocialTime(m.SendDate),
					"value", m.Value,
					"validDays", m.ValidDays.ToString(),
					"confirm", m.Confirm.ToString()));
			}
			return Reply("mails", mails);
		}

		// UIMailBox.OnNetworkCallback_ReadMail: the key as a string.
		private Dictionary<string, object> ReadMail(Call c)
		{
			Mail mail = OpenMail(c.Account.User, ArgUInt(c, 0));
			if (mail == null)
				return Error(SocialError.ERROR_NOT_FOUND_MAIL, "no such mail");
			if (mail.Confirm == MailUnConfirm)
				mail.Confirm = MailConfirmMessage;
			return Reply("mailKey", mail.Key.ToString());
		}

		// UIMailBox.OnNetworkCallback_ConfirmMail: comma separated keys of message, currency and
		// stamina mails. A message is deleted; a currency that would pass its cap stays in the
		// mailbox and is named in notConfirmMailKeys.
		private Dictionary<string, object> ConfirmMail(Call c)
		{
			User u = c.Account.User;
			List<string> notConfirmed = new List<string>();
			foreach (string part in c.Arg(0).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				uint key;
				Mail mail = uint.TryParse(part, out key) ? OpenMail(u, key) : null;
				if (mail == null)
					continue;
				if (mail.SubType == GoodsNone)
				{
					mail.Confirm = MailDeleted;
					continue;
				}
				if (!IsCurrency(mail.SubType))
				{
					notConfirmed.Add(part);
					continue;
				}
				int amount;
				int.TryParse(mail.Value, out amount);
				int cap = GoodsCap(mail.SubType);
				if (cap > 0 && GetGoods(u, mail.SubType) + amount > cap)
				{
					notConfirmed.Add(part);
					continue;
				}
				SetGoods(u, mail.SubType, GetGoods(u, mail.SubType) + amount);
				mail.Confirm = MailConfirmGift;
			}
			return Reply("goods", GoodsReply(u), "notConfirmMailKeys", string.Join(",", notConfirmed));
		}

		// UIMailBox.OnNetworkCallback_ConfirmCharacter: the new hero's key and id as numbers. A
		// character mail names the hero, a character gacha mail the gacha it is drawn from.
		private Dictionary<string, object> ConfirmCharacterMail(Call c)
		{
			User u = c.Account.User;
			Mail mail = OpenMail(u, ArgUInt(c, 0));
			if (mail == null)
				return Error(SocialError.ERROR_NOT_FOUND_MAIL, "no such mail");
			uint value;
			uint.TryParse(mail.Value, out value);
			uint id = mail.SubType == GoodsCharacterGacha ? DrawGacha(value) : mail.SubType == GoodsCharacter ? value : 0;
			if (socialTables.Get("DataActor", id) == null)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such hero");
			Character hero = u.AddHero(id);
			mail.Confirm = MailConfirmGift;
			return Reply("characterKey", hero.Key, "characterID", hero.ID);
		}

		// UIMailBox.OnNetworkCallback_ConfirmItem: the stack's key, id and new count. An item mail
		// names the equipment, or "id,count" of a material; a gacha mail the gacha.
		private Dictionary<string, object> ConfirmItemMail(Call c)
		{
			User u = c.Account.User;
			Mail mail = OpenMail(u, ArgUInt(c, 0));
			if (mail == null)
				return Error(SocialError.ERROR_NOT_FOUND_MAIL, "no such mail");
			string[] parts = mail.Value.Split(',');
			uint id;
			uint.TryParse(parts[0], out id);
			int count = 1;
			if (mail.SubType == GoodsMaterial && parts.Length > 1)
				int.TryParse(parts[1], out count);
			else if (mail.SubType == GoodsEquipmentGacha || mail.SubType == GoodsMaterialGacha || mail.SubType == GoodsItemGacha)
				id = DrawGacha(id);
			else if (mail.SubType != GoodsEquipment && mail.SubType != GoodsMaterial)
				return Error(SocialError.ERROR_GAME_MAIL_NOT_EXIST_SUBTYPE, "not an item mail");
			if (id == 0)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such item");
			ItemStack item = u.AddItem(id, count);
			mail.Confirm = MailConfirmGift;
			return Reply("itemKey", item.Key.ToString(), "itemID", item.ID.ToString(), "count", item.Count.ToString());
		}

		// UIMailBox.OnNetworkCallback_ConfirmPackage: every reward of the DataPackage the mail
		// names; a select-character or select-item reward gives the id the player chose (the
		// second param, UISelectCatalogue).
		private Dictionary<string, object> ConfirmPackageMail(Call c)
		{
			User u = c.Account.User;
			Mail mail = OpenMail(u, ArgUInt(c, 0));
			if (mail == null)
				return Error(SocialError.ERROR_NOT_FOUND_MAIL, "no such mail");
			uint packageID;
			uint.TryParse(mail.Value, out packageID);
			Dictionary<string, object> reply = GivePackage(u, packageID, ArgUInt(c, 1));
			if (!reply.ContainsKey("errorCode"))
				mail.Confirm = MailConfirmGift;
			return reply;
		}

		/// <summary>
		/// Gives the rewards of a DataPackage record and answers them as the package callbacks
		/// read them: goods, characters, equipments and materials.
		/// </summary>
		private Dictionary<string, object> GivePackage(User u, uint packageID, uint selected)
		{
			SocialTables.Record package = socialTables.Get("DataPackage", packageID);
			if (package == null)
				return Error(SocialError.ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no such package");
			List<string> types = package.List("REWARD_TYPE");
			List<string> values = package.List("REWARD_VALUE");
			List<object> characters = new List<object>();
			List<object> equipments = new List<object>();
			List<object> materials = new List<object>();
			for (int i = 0; i < types.Count && i < values.Count; i++)
			{
				int type = int.Parse(types[i]);
				string[] parts = values[i].Split(',');
				uint id;
				uint.TryParse(parts[0], out id);
				int count = 1;
				if (parts.Length > 1)
					int.TryParse(parts[1], out count);
				if (type == GoodsSelectCharacter || type == GoodsSelectItem)
				{
					if (selected == 0)
						continue;
					id = selected;
					type = type == GoodsSelectCharacter ? GoodsCharacter : (selected / 100000 == 22 ? GoodsMaterial : GoodsEquipment);
				}
				else if (type == GoodsCharacterGacha)
				{
					id = DrawGacha(id);
					type = GoodsCharacter;
				}

				if (IsCurrency(type))
				{
					int amount;
					int.TryParse(values[i], out amount);
					SetGoods(u, type, GetGoods(u, type) + amount);
				}
				else if (type == GoodsCharacter && id != 0)
				{
					Character hero = u.AddHero(id);
					characters.Add(Reply("characterKey", hero.Key.ToString(), "characterID", hero.ID.ToString()));
				}
				else if (type == GoodsEquipment && id != 0)
				{
					ItemStack item = u.AddItem(id, count);
					equipments.Add(Reply("equipmentKey", item.Key.ToString(), "equipmentID", item.ID.ToString(), "count", item.Count.ToString()));
				}
				else if (type == GoodsMaterial && id != 0)
				{
					ItemStack item = u.AddItem(id, count);
					materials.Add(Reply("materialKey", item.Key.ToString(), "materialID", item.ID.ToString(), "count", item.Count.ToString()));
				}
			}
			return Reply("goods", GoodsReply(u), "characters", characters, "equipments", equipments, "materials", materials);
		}

		// UIAlly / UIAllyDetailInfo / UIMessage: params allyUserKey, count, goodsType, title,
		// message. A present of ally points reaches an ally once per sendAllyPointWithMessage
		// minutes (remainTime the seconds left); a message (goods 0) any time, to an ally or a
		// member of the user's guild (UIGuild's note button).
		private Dictionary<string, object> SendPresentToAlly(Call c)
		{
			User u = c.Account.User;
			uint allyUserKey = ArgUInt(c, 0);
			int count = ArgInt(c, 1);
			int goodsType = ArgInt(c, 2);
			AllyLink link = u.Allies.FirstOrDefault(a => a.UserKey == allyUserKey && a.State == AllyAllied);
			User to = UserByKey(allyUserKey);
			if (to == null)
				return Error(SocialError.ERROR_GAME_MAIL_NOT_EXIST_RECV_USER, "no such user");
			Guild guild = Guilds.OfUser(u.Key);
			if (link == null && !(goodsType == GoodsNone && guild != null && guild.Member(allyUserKey) != null))
				return Error(SocialError.ERROR_NOT_FOUND_ALLY_BY_USERKEY, "not an ally");

			if (goodsType == GoodsNone)
			{
				SendMail(to, MailMessage, GoodsNone, "0", c.Arg(3), c.Arg(4), u);
				return Reply("allyKey", allyUserKey.ToString(), "result", 1, "allyPoint", u.AllyPoint, "remainTime", 0, "subType", goodsType);
			}
			if (goodsType != GoodsAllyPoint || count <= 0)
				return Error(SocialError.ERROR_GAME_MAIL_NOT_EXIST_SUBTYPE, "not a present");

			TimeSpan wait = link.AllyPointSendTime.AddMinutes(SocialExtraInt("times", "sendAllyPointWithMessage")) - DateTime.Now;
			if (link.AllyPointSendTime != DateTime.MinValue && wait > TimeSpan.Zero)
				return Reply("allyKey", allyUserKey.ToString(), "result", 0, "allyPoint", u.AllyPoint, "remainTime", (int)Math.Ceiling(wait.TotalSeconds), "subType", goodsType);

			link.AllyPointSendTime = DateTime.Now;
			SendMail(to, MailPresent, GoodsAllyPoint, count.ToString(), c.Arg(3), c.Arg(4), u);
			return Reply("allyKey", allyUserKey.ToString(), "result", 1, "allyPoint", u.AllyPoint, "remainTime", 0, "subType", goodsType);
		}
	}
}
