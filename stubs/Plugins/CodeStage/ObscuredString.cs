// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredString (not available here).
namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Behaves as the plain string it holds.
	/// </summary>
	public sealed class ObscuredString
	{
		private string value;

		private ObscuredString(string value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredString(string value)
		{
			return value == null ? null : new ObscuredString(value);
		}

		public static implicit operator string(ObscuredString value)
		{
			return value == null ? null : value.value;
		}

		public override string ToString()
		{
			return value;
		}
	}
}
