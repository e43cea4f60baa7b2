// Stand-in for Google Play Games' events client (not available here).
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEventsClient
	{
		void IncrementEvent(string eventId, uint stepsToIncrement);
	}

	/// <summary>
	/// Keeps each event's count on this machine.
	/// </summary>
	internal class LocalEventsClient : IEventsClient
	{
		private Dictionary<string, ulong> counts = new Dictionary<string, ulong>();

		public void IncrementEvent(string eventId, uint stepsToIncrement)
		{
			ulong count;
			counts.TryGetValue(eventId, out count);
			counts[eventId] = count + stepsToIncrement;
		}
	}
}
