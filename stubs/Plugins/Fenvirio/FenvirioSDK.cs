// Stand-in for the publisher's Fenvirio SDK: sign-in, in-game menus, billing and push (not available here).
using System;
using System.Collections;
using UnityEngine;

namespace Fenvirio
{
	/// <summary>
	/// The game's side of the SDK: each answer is delivered here, at once, from the call that asked.
	/// </summary>
	public interface IFenvirioListener
	{
		/// <summary>
		/// True when a remembered account signed in on its own.
		/// </summary>
		void onInitAuth(bool signedIn);
		void onLogin(bool success, bool guest);
		void onLogout(bool success);
		/// <summary>
		/// purchaseData is the store receipt on success; error says why otherwise.
		/// </summary>
		void onPay(bool success, string itemID, string purchaseData, string error);
		void onCloseFullBanner();
	}

	/// <summary>
	/// Works on this machine only: the account is a local test user that starts remembered on the
	/// device, web views and pop-ups are logged, and billing answers unpaid.
	/// </summary>
	public static class FenvirioSDK
	{
		private static IFenvirioListener listener;

		public static void setListener(IFenvirioListener sdkListener)
		{
			listener = sdkListener;
		}

		public static class Core
		{
			public static void initCore()
			{
				Debug.Log("FenvirioSDK.Core.initCore");
			}

			public static void setUserInfo(string userNo, string nickname, int branchCode, int serverID, string userKey)
			{
				Debug.Log("FenvirioSDK.Core.setUserInfo " + userNo + " " + nickname + " " + branchCode + " " + serverID + " " + userKey);
			}

			public static void setLanguage(string language)
			{
				Debug.Log("FenvirioSDK.Core.setLanguage " + language);
			}
		}

		public static class Auth
		{
			private static bool remembered = true;
			private static bool signedIn;
			private static bool guest;

			public static void initAuth()
			{
				signedIn = remembered;
				if (listener != null)
				{
					listener.onInitAuth(signedIn);
				}
			}

			public static void checkAutoLogin()
			{
				signedIn = remembered;
				if (listener != null)
				{
					listener.onLogin(signedIn, guest);
				}
			}

			public static void showLoginView()
			{
				SignIn(false);
			}

			public static void showGuestLoginView()
			{
				SignIn(true);
			}

			/// <summary>
			/// Turns a signed-in guest into a member; anyone else is refused.
			/// </summary>
			public static void showConvertMember()
			{
				if (signedIn && guest)
				{
					SignIn(false);
				}
				else if (listener != null)
				{
					listener.onLogin(false, guest);
				}
			}

			public static void showMyInfoWebView()
			{
				Debug.Log("FenvirioSDK.Auth.showMyInfoWebView");
			}

			public static void logout()
			{
				bool wasSignedIn = signedIn;
				signedIn = false;
				remembered = false;
				if (listener != null)
				{
					listener.onLogout(wasSignedIn);
				}
			}

			private static void SignIn(bool asGuest)
			{
				signedIn = true;
				remembered = true;
				guest = asGuest;
				Debug.Log("FenvirioSDK.Auth: local test user signed in" + (asGuest ? " as guest" : string.Empty));
				if (listener != null)
				{
					listener.onLogin(true, guest);
				}
			}
		}

		public static class InGameSP
		{
			private static bool fullBannerOpen;

			public static void initFloatingMenu(int x, int y)
			{
				Debug.Log("FenvirioSDK.InGameSP.initFloatingMenu " + x + "," + y);
			}

			public static void initExitPopup()
			{
				Debug.Log("FenvirioSDK.InGameSP.initExitPopup");
			}

			public static void requestFloatingMenuInfo()
			{
				Debug.Log("FenvirioSDK.InGameSP.requestFloatingMenuInfo");
			}

			public static void requestExitPopupInfo()
			{
				Debug.Log("FenvirioSDK.InGameSP.requestExitPopupInfo");
			}

			public static void showFloatingMenu()
			{
				Debug.Log("FenvirioSDK.InGameSP.showFloatingMenu");
			}

			public static void hideFloatingMenu()
			{
				Debug.Log("FenvirioSDK.InGameSP.hideFloatingMenu");
			}

			public static void showAgreement()
			{
				Debug.Log("FenvirioSDK.InGameSP.showAgreement");
			}

			public static void showCouponWebView()
			{
				Debug.Log("FenvirioSDK.InGameSP.showCouponWebView");
			}

			public static void showNoticeWebView()
			{
				Debug.Log("FenvirioSDK.InGameSP.showNoticeWebView");
			}

			public static void showWebViewWithTitle(string url, string title)
			{
				Debug.Log("FenvirioSDK.InGameSP.showWebViewWithTitle " + title + " " + url);
			}

			public static void showOfferWall()
			{
				Debug.Log("FenvirioSDK.InGameSP.showOfferWall");
			}

			public static void showExitPopup()
			{
				Debug.Log("FenvirioSDK.InGameSP.showExitPopup");
			}

			public static void showFullBanner(string type)
			{
				fullBannerOpen = true;
				Debug.Log("FenvirioSDK.InGameSP.showFullBanner " + type);
			}

			/// <summary>
			/// False when no full banner is open.
			/// </summary>
			public static bool closeFullBanner()
			{
				if (!fullBannerOpen)
				{
					return false;
				}
				fullBannerOpen = false;
				if (listener != null)
				{
					listener.onCloseFullBanner();
				}
				return true;
			}
		}

		public static class Pay
		{
			private static bool inited;
			private static bool paidForTest;

			/// <summary>
			/// For tests only: makes the next purchases paid (true) or unpaid (false, the default).
			/// </summary>
			public static void SetPaidForTest(bool paid)
			{
				paidForTest = paid;
			}

			public static void initPay()
			{
				inited = true;
			}

			public static void pay(string itemID, string itemInfo, string itemOption)
			{
				if (listener == null)
				{
					return;
				}
				if (!inited)
				{
					listener.onPay(false, itemID, null, "pay is not initialized");
				}
				else if (!paidForTest)
				{
					listener.onPay(false, itemID, null, "unpaid");
				}
				else
				{
					Hashtable receipt = new Hashtable();
					receipt["orderId"] = Guid.NewGuid().ToString();
					receipt["productId"] = itemID;
					receipt["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
					listener.onPay(true, itemID, MiniJSON.jsonEncode(receipt), null);
				}
			}
		}

		public static class Push
		{
			private static string token = string.Empty;

			/// <summary>
			/// Registers this device once, with a token made here.
			/// </summary>
			public static void registerGCM(string senderID)
			{
				if (token.Length == 0)
				{
					token = Guid.NewGuid().ToString("N");
				}
			}

			/// <summary>
			/// Empty until registerGCM.
			/// </summary>
			public static string getPushToken()
			{
				return token;
			}

			public static void updateFenvirioPush(string pushToken, bool isOn)
			{
				Debug.Log("FenvirioSDK.Push " + (isOn && pushToken.Length > 0 && pushToken == token ? "on" : "off"));
			}
		}
	}
}
