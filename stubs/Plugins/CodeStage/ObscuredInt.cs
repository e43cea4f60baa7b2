// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt (not available here).
namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Behaves as the plain int it holds.
	/// </summary>
	public struct ObscuredInt
	{
		private int value;

		private ObscuredInt(int value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.value;
		}

		public static ObscuredInt operator ++(ObscuredInt input)
		{
			return new ObscuredInt(input.value + 1);
		}

		public static ObscuredInt operator --(ObscuredInt input)
		{
			return new ObscuredInt(input.value - 1);
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}
