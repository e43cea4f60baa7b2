/*
 * Holds one member's results from a single battle, with normal, skill and heal figures stored as
 * two-entry arrays indexed by the damage enum.
 */
namespace simulator
{
	public class Record {
		public Record(uint key) {
			this.member_key = key;
			this.kill = 0;
			this.death = false;
			this.normal = new uint[2];
			this.skill = new uint[2];
			this.heal = new uint[2];
		}

		#region param
		public uint member_key;

		public uint kill;
		public bool death;

		public uint[] normal;
		public uint[] skill;
		public uint[] heal;
		#endregion define

		#region enum
		public enum damage {
			send, receive, max
		}
		#endregion define
	}
}
