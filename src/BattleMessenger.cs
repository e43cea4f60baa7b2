/*
 * Collects battle events and runs them in the order they were added when Process is called, then
 * empties the list.
 */
using System.Collections.Generic;

public class BattleMessenger
{
	public List<BattleEvent> eventList = new List<BattleEvent>();

	public BattleMessenger()
	{
	}

	public void AddEvent(BattleEvent evt)
	{
		this.eventList.Add(evt);
	}

	public void Process()
	{
		// Count is read on every pass, so an event added during processing also runs before the
		// list is cleared.
		for (int i = 0; i < this.eventList.Count; i++)
		{
			this.eventList[i].Process();
		}
		this.eventList.Clear();
	}

	public void Update()
	{
	}
}
