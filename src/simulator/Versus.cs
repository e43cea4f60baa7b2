/*
 * Pairs a home group and an away group for one match, recording the winner, the play time and a
 * random priority from 0 to 99.
 */
using System;
using UnityEngine;

namespace simulator
{
	public class Versus
	{
		public Versus()
		{
			this.priority = UnityEngine.Random.Range(0, 100);
		}

		#region param
		public Group	home;
		public Group	away;

		public int		priority;
		public Group	winner;

		public float	playTime;
		public bool		isEndBattle;
		#endregion
	}
}
