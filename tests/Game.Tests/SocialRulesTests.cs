using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Xunit;

/// <summary>
/// Rules the shop, mail, missions and chat rest on: the chat packets as they come off a socket,
/// a mail's reward and the unread count, the progress entries of the missions and their targets,
/// the purchase records of the shop.
/// </summary>
[Collection("Social lobby")]
public class SocialRulesTests
{
	static byte[] Join(params byte[][] parts)
	{
		List<byte> all = new List<byte>();
		foreach (byte[] part in parts)
			all.AddRange(part);
		return all.ToArray();
	}

	static byte[] Message(string text)
	{
		byte[] packet = null;
		Protocol.ChatSender sender = new Protocol.ChatSender();
		sender.Send = bytes => { packet = bytes; return true; };
		sender.SendMessage(7, "0|nick", text);
		return packet;
	}

	/// <summary>Parse on another thread, so a parse that never ends fails the test instead of hanging it.</summary>
	static int Parse(Protocol.ChatReceiver receiver, byte[] buffer, int size)
	{
		int consumed = -1;
		Thread parse = new Thread(() => consumed = receiver.Parse(buffer, size)) { IsBackground = true };
		parse.Start();
		Assert.True(parse.Join(2000), "Parse did not end");
		return consumed;
	}

	// Chat packets: the reader takes only whole packets from what a read brought, leaving the rest
	// (a packet cut in its header too) for the next read; what the sender wrote reads back field by
	// field.
	[Fact]
	public void ChatReaderTakesWholePacketsOnly()
	{
		List<string> heard = new List<string>();
		Protocol.ChatReceiver receiver = new Protocol.ChatReceiver();
		receiver.OnSendMessage = (type, key, nick, message) => { heard.Add(string.Join("/", type, key, nick, message)); return true; };
		byte[] first = Message("hello");
		byte[] second = Message("안녕");
		byte[] buffer = new byte[256];
		byte[] read = Join(first, second);
		Array.Copy(read, buffer, read.Length);

		Assert.Equal(0, Parse(receiver, buffer, 3));
		Assert.Equal(0, Parse(receiver, buffer, first.Length - 1));
		Assert.Equal(first.Length + second.Length, Parse(receiver, buffer, read.Length));
		Assert.Equal(new[] { "Normal/7/0|nick/hello", "Normal/7/0|nick/안녕" }, heard);
	}

	// The receive buffer keeps the bytes a parse left, at the front, for the next read.
	[Fact]
	public void ChatBufferKeepsTheRestInFront()
	{
		BufferBlock block = new BufferBlock(256);
		byte[] read = Join(Message("a"), Message("b"));
		block.PushBackUsage(read, read.Length);
		block.PopFrontUsage(Message("a").Length);
		Assert.Equal(Message("b").Length, block.Usage);
		Assert.Equal(Message("b"), new ArraySegment<byte>(block.Storage, 0, block.Usage).ToArray());
	}

	// Mail rewards: a material mail carries "id,count", a currency mail its amount; reading a
	// mail takes it off the unread count once.
	[Fact]
	public void MailRewardAndUnreadCount()
	{
		Hashtable row = new Hashtable
		{
			{ "mailKey", "9" }, { "sendUserKey", "5" }, { "sendNickName", "friend" }, { "mainType", "1" },
			{ "subType", "12" }, { "mailTitle", "t" }, { "message", "m" }, { "sendDateTime", "2026-01-02 03:04:05" },
			{ "value", "2200001,5" }, { "validDays", "30" }, { "confirm", "0" },
		};
		MailInfo material = new MailInfo(row);
		Assert.Equal(2200001, material.value);
		Assert.Equal(5, material.count);
		row["subType"] = "1";
		row["value"] = "500";
		Assert.Equal(500, new MailInfo(row).value);

		int unread = MailInfo.notConfirmCount;
		material.confirm = EMailConfirmType.ConfirmMessage;
		material.confirm = EMailConfirmType.ConfirmMessage;
		Assert.Equal(unread - 1, MailInfo.notConfirmCount);
		material.confirm = EMailConfirmType.UnConfirm;
		Assert.Equal(unread - 1, MailInfo.notConfirmCount);
	}

	// Mission targets: a count at or past the target completes the entry and stays at the target;
	// an id below the tutorial range counts as done.
	[Fact]
	public void CompletionCountStopsAtItsTarget()
	{
		CompletionInfo past = new CompletionInfo(1120002, 13);
		Assert.Equal(10, past.count);
		Assert.Equal((int)ECompletionRewardState.즉시실행, past.rewardState);
		CompletionInfo under = new CompletionInfo(1120002, 3);
		Assert.Equal(3, under.count);
		Assert.Equal((int)ECompletionRewardState.불가, under.rewardState);
		Assert.Equal((int)ECompletionRewardState.즉시실행, new CompletionInfo(1000, 0).rewardState);
	}

	// Progress entries: a completion reported twice in one batch goes once, with the first entry;
	// a gold present counts for the ally point achievement only when it is ally points.
	[Fact]
	public void CompletionEntriesGoOncePerCompletion()
	{
		Assert.Equal("0,1120002,28,2,0;0,1120003,21,1,3", CompletionHelper.Distinct("0,1120002,28,2,0;0,1120002,28,3,0;0,1120003,21,1,3"));
		Assert.Contains(",1120003,21,1,3", CompletionHelper.checkCompletion(ECompletionType.SendPresent, ((int)EGoodsType.AllyPoint).ToString(), 1));
		Assert.DoesNotContain(",1120003,", CompletionHelper.checkCompletion(ECompletionType.SendPresent, ((int)EGoodsType.Gold).ToString(), 1));
	}
}
