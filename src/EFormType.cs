/*
 * Unit form, ground or air, marked Serializable; None is the zero default.
 */
using System;

[ Serializable ]
public enum EFormType
{
	None,
	Ground,
	Air,
}
