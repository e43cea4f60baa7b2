/*
 * Shares one static UIJewel reference among subclasses, which alone can construct it.
 */
namespace JewelDef
{
	class CallBackBase
	{
		public static UIJewel ui;
		protected CallBackBase(){}
	}
}
