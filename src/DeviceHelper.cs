using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

using UnityEngine;

public class DeviceHelper
{
	// http://theiphonewiki.com/wiki/Models	
	// http://theiphonewiki.com/wiki/User-agent
	public static string platformString(string platform)
	{
		if (platform == "iPhone1,1") return "iPhone 1G";
		if (platform == "iPhone1,2") return "iPhone 3G";
		if (platform == "iPhone2,1") return "iPhone 3GS";
		if (platform == "iPhone3,1") return "iPhone 4";
		if (platform == "iPhone3,3") return "Verizon iPhone 4";
		if (platform == "iPhone4,1") return "iPhone 4S";
		if (platform == "iPod1,1")   return "iPod Touch 1G";
		if (platform == "iPod2,1")   return "iPod Touch 2G";
		if (platform == "iPod3,1")   return "iPod Touch 3G";
		if (platform == "iPod4,1")   return "iPod Touch 4G";
		if (platform == "iPad1,1")   return "iPad";
		if (platform == "iPad2,1")   return "iPad 2 (WiFi)";
		if (platform == "iPad2,2")   return "iPad 2 (GSM)";
		if (platform == "iPad2,3")   return "iPad 2 (CDMA)";
		if (platform == "i386")      return "Simulator";
		if (platform == "x86_64")    return "Simulator";
		return "Unknown OS";
	}
	
	public static string deviceModel()
	{
		return SystemInfo.deviceModel;
	}
	
	// mainland-chinese 등은 BuildSettings 에 정의하지 않았으므로 찾지 않는다.
	public static BuildSettings.LanguageType GetSystemLanguageType()
	{
		BuildSettings.LanguageType type = BuildSettings.LanguageType.en;
		SystemLanguage systemLang = Application.systemLanguage;		
		switch (systemLang)
		{
		case SystemLanguage.Chinese:			return BuildSettings.LanguageType.zh_TW;
		case SystemLanguage.English:			return BuildSettings.LanguageType.en;
		case SystemLanguage.Spanish:			return BuildSettings.LanguageType.es;
		case SystemLanguage.French:				return BuildSettings.LanguageType.fr;
		case SystemLanguage.German:				return BuildSettings.LanguageType.de;
		case SystemLanguage.Italian:			return BuildSettings.LanguageType.it;
		case SystemLanguage.Japanese:			return BuildSettings.LanguageType.ja;
		case SystemLanguage.Korean:				return BuildSettings.LanguageType.ko;
		case SystemLanguage.Portuguese:			return BuildSettings.LanguageType.pt;
		case SystemLanguage.Indonesian:			return BuildSettings.LanguageType.id;
		case SystemLanguage.Thai:				return BuildSettings.LanguageType.th;
		}
		
		return BuildSettings.LanguageType.en;
	}
		
	// 세이브데이터를 아이튠즈에 싱크할 수 있도록 어플리케이션 상위 디렉토리의 Documents 폴더를 얻어낸다.
	public static string GetiPhoneDocumentsPath()
	{
		// Your game has read+write access to /var/mobile/Applications/< Application ID >/Documents
		// Application.dataPath returns
		// /var/mobile/Applications/< Application ID >/myappname.app/Data
		string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
		// Strip "/Data" from path 
		path = path.Substring(0, path.LastIndexOf("/"));
		// Then add "/Documents" to path
		return path + "/Documents/LocalCaches/";		
	}
	
	public static void OnVibrate()
	{
		if (SettingPrefs.Instance.VibrationAlarm)
		{
			Handheld.Vibrate();
		}
	}
	
	public static string GetDeviceUDID()
	{
		string strUDID = string.Empty;
		return strUDID;
	}
	
	
	// APK 서명값들의 해시코드를 이어붙여 반환한다.
	public static string GetKeySignature() {
		string pacakgeName = string.Empty;
		
		#if UNITY_ANDROID
		AndroidJavaObject objActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject objPackageManager = objActivity.Call<AndroidJavaObject>("getPackageManager");			
		string packageName = objActivity.Call<string>("getPackageName");			
		AndroidJavaObject objPackageInfo = objPackageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 64);	// (GET_SIGNATURES 64)
		AndroidJavaObject[] arrSignatures = objPackageInfo.Get<AndroidJavaObject[]>("signatures");		
    	foreach (AndroidJavaObject signature in arrSignatures) {
    		pacakgeName += signature.Call<int>("hashCode").ToString("X");
    	}
		#endif
		return pacakgeName;
	}
	
	public static string GetAPKSignature()
	{
		string md5Value = string.Empty;
		
		if(Root.Instance.buildSettings.buildUser.Contains("LocalPC") == true)
		{
			return "dprthtmeoqkr";
		}
		
		string apk = Application.dataPath;
		
		FileStream fs = new FileStream(apk, FileMode.Open, FileAccess.Read);
		try {
			int len = (int)fs.Length;
			byte[] data = new byte[len];
			int rb;
			int r = 0;
			while ((rb = fs.Read(data, r, len - r)) > 0)
				r += rb;

			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] result = md5.ComputeHash(data);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < result.Length; i++) {
				sb.Append(result[i].ToString("x2"));
			}
			md5Value = sb.ToString();
		} finally {
			fs.Close();
		}
		
		return md5Value;
	}
	
	public static string GetSoSignature()
	{
		string soSignature = string.Empty;
	    
		#if UNITY_ANDROID
		AndroidJavaClass objUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject objActivity = objUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject info = objActivity.Call<AndroidJavaObject>("getApplicationInfo");
		string nativeLibPath = info.Get<string>("nativeLibraryDir");
        string soLibPath = System.IO.Path.Combine(nativeLibPath, "libunity.so");

        FileStream fs = new FileStream(soLibPath, FileMode.Open, FileAccess.Read);
        SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider(); //SHA-1
        
		byte[] hashValue = sha.ComputeHash(fs);
        fs.Close();
        
		StringBuilder sb = new StringBuilder();
		for (int i = 0 ; i < hashValue.Length ; i++)
			sb.Append(hashValue[i].ToString("x2"));
		soSignature = sb.ToString();
		#endif
		
		return soSignature;
	}
}
