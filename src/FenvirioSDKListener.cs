using UnityEngine;
using Fenvirio;

/// <summary>
/// Receives the publisher SDK's answers (FenvirioSDKManager registers it) and hands them to the
/// game: the sign-in state the intro waits for, the login kind, and logout and purchase results as
/// Messenger events.
/// </summary>
public class FenvirioSDKListener : IFenvirioListener
{
	/// <summary>
	/// Set by the option screen before a member conversion, so the next login is taken as the
	/// conversion and not as a new sign-in.
	/// </summary>
	public static bool isChangeMemver;

	public void onInitAuth(bool signedIn)
	{
		FenvirioSDKManager.authInitState = signedIn ? FenvirioSDKManager.eAuthInitState.Success : FenvirioSDKManager.eAuthInitState.Fail;
	}

	/// <summary>
	/// Login kind 2 is a member account, 3 a guest (see UIOption.RefreshLoginType).
	/// </summary>
	public void onLogin(bool success, bool guest)
	{
		bool changeMember = isChangeMemver;
		isChangeMemver = false;
		if (!success)
		{
			Debug.LogError("Fenvirio login failed");
			return;
		}

		GameDataManager.Instance.SetLoginKind(guest ? 3 : 2);
		GameDataManager.Instance.Save();
		if (changeMember)
		{
			Messenger.Broadcast("OnRefreshLoginType", MessengerMode.DONT_REQUIRE_LISTENER);
			Messenger.Broadcast("SetLogOutButton", MessengerMode.DONT_REQUIRE_LISTENER);
			return;
		}
		FenvirioSDKManager.authComplete = true;
	}

	public void onLogout(bool success)
	{
		Messenger.Broadcast(success ? "OnSuccessLogout" : "OnFailLogout", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// A purchase of a package-shop product goes to the package shop, any other to the shop.
	/// </summary>
	public void onPay(bool success, string itemID, string purchaseData, string error)
	{
		if (!success)
		{
			Messenger<string>.Broadcast("OnFailedPay", error, MessengerMode.DONT_REQUIRE_LISTENER);
			return;
		}

		bool isPackage = false;
		foreach (DataShop shop in DataShop.GetDicDataShop().Values)
		{
			if (shop.GetGOOGLE_STORE_KEY() == itemID || shop.GetT_STORE_KEY() == itemID)
			{
				isPackage = shop.GetCATEGORY() == (uint)EShopCategory.Package;
				break;
			}
		}
		Messenger<string, string, bool>.Broadcast("OnCompletePay", purchaseData, itemID, isPackage, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	public void onCloseFullBanner()
	{
		if (Root.Instance.CommonUIManager != null)
		{
			Root.Instance.CommonUIManager.OnBannerBackCollider(false);
		}
	}
}
