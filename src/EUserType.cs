/*
 * Account kinds; gaps group players 0–2, testers 10–11 and management 100–101.
 */
using UnityEngine;

public enum EUserType
{
	UserAlpha = 0,
	UserBeta = 1,
	UserOpen = 2,
	Tester = 10,
	VirtualUser = 11,

	Manager = 100,
	Admin = 101,
}
