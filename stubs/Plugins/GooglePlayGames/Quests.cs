// Stand-in for Google Play Games' quests client (not available here).
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi.Quests
{
	[Flags]
	public enum QuestFetchFlags
	{
		Upcoming = 1,
		Open = 2,
		Accepted = 4,
		Completed = 8,
	}

	public enum QuestUiResult
	{
		UserRequestsQuestAcceptance,
		UserRequestsMilestoneClaiming,
		UserCanceled,
	}

	public enum QuestAcceptStatus
	{
		Success,
		BadInput,
	}

	public enum QuestClaimMilestoneStatus
	{
		Success,
		BadInput,
	}

	public interface IQuest
	{
		string Name { get; }
		IQuestMilestone Milestone { get; }
	}

	public interface IQuestMilestone
	{
		string EventId { get; }
		byte[] CompletionRewardData { get; }
	}

	public interface IQuestsClient
	{
		void FetchMatchingState(DataSource source, QuestFetchFlags flags, Action<ResponseStatus, List<IQuest>> callback);
		void ShowAllQuestsUI(Action<QuestUiResult, IQuest, IQuestMilestone> callback);
		void Accept(IQuest quest, Action<QuestAcceptStatus, IQuest> callback);
		void ClaimMilestone(IQuestMilestone milestone, Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback);
	}

	/// <summary>
	/// No quests are published to this machine: every fetch finds none, the quest list closes
	/// without a choice, and a quest or milestone handed in is not one of ours.
	/// </summary>
	internal class LocalQuestsClient : IQuestsClient
	{
		public void FetchMatchingState(DataSource source, QuestFetchFlags flags, Action<ResponseStatus, List<IQuest>> callback)
		{
			callback(ResponseStatus.Success, new List<IQuest>());
		}

		public void ShowAllQuestsUI(Action<QuestUiResult, IQuest, IQuestMilestone> callback)
		{
			callback(QuestUiResult.UserCanceled, null, null);
		}

		public void Accept(IQuest quest, Action<QuestAcceptStatus, IQuest> callback)
		{
			callback(QuestAcceptStatus.BadInput, quest);
		}

		public void ClaimMilestone(IQuestMilestone milestone, Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback)
		{
			callback(QuestClaimMilestoneStatus.BadInput, null, milestone);
		}
	}
}
