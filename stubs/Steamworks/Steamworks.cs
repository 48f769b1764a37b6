// Stand-in for Steamworks.NET (the C# binding of Valve's Steam API). Steam is not running here, so
// the API reports not initialised: SteamAPI.Init() returns false, the calls return false, empty
// strings or defaults, and callbacks and call results never fire.
namespace Steamworks
{
	public enum EResult { k_EResultOK = 1 }
	public enum EGamepadTextInputMode { k_EGamepadTextInputModeNormal = 0 }
	public enum EGamepadTextInputLineMode { k_EGamepadTextInputLineModeSingleLine = 0 }

	public struct AppId_t
	{
		public uint m_AppId;
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserStatsStored_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}

	public static class SteamAPI
	{
		public static bool Init() { return false; }
	}

	// A registered Steam callback; Steam never calls it here.
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);
		public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(); }
	}

	// The result of an asynchronous Steam call; none comes here.
	public sealed class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);
		public static CallResult<T> Create(APIDispatchDelegate func) { return new CallResult<T>(); }
	}

	public static class SteamApps
	{
		public static string GetCurrentGameLanguage() { return ""; }
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() { return ""; }
		public static void ActivateGameOverlay(string pchDialog) { }
		public static void ActivateGameOverlayToWebPage(string pchURL) { }
	}

	public static class SteamUserStats
	{
		public static bool RequestCurrentStats() { return false; }
		public static bool StoreStats() { return false; }
		public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }
		public static bool GetStat(string pchName, out float pData) { pData = 0f; return false; }
		public static bool SetStat(string pchName, int nData) { return false; }
		public static bool SetStat(string pchName, float fData) { return false; }
		public static bool GetAchievement(string pchName, ref bool pbAchieved) { pbAchieved = false; return false; }
		public static bool SetAchievement(string pchName) { return false; }
		public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress) { return false; }
		public static bool ResetAllStats(bool bAchievementsToo) { return false; }
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID() { return new AppId_t(); }
		public static bool ShowGamepadTextInput(EGamepadTextInputMode eInputMode, EGamepadTextInputLineMode eLineInputMode, string pchDescription, uint unCharMax, string pchExistingText) { return false; }
		public static bool GetEnteredGamepadTextInput(out string pchText, uint cchText) { pchText = ""; return false; }
	}
}
