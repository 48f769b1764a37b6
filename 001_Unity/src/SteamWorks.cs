using Steamworks;

/// <summary>
/// The game's door to Steam (Steamworks.NET). Steam is started on first use; Ready tells whether
/// that worked, and the callers run nothing Steam-only without it.
/// </summary>
public static class SteamWorks
{
	private static bool tried;
	private static bool ready;

	public static bool Ready
	{
		get
		{
			if(!tried)
			{
				tried = true;
				ready = SteamAPI.Init();
			}
			return ready;
		}
	}

	public static ulong AppID
	{
		get { return SteamUtils.GetAppID().m_AppId; }
	}

	/// <summary>
	/// Opens the game's review page in the Steam overlay.
	/// </summary>
	public static void ActivateReview()
	{
		SteamFriends.ActivateGameOverlayToWebPage("http://store.steampowered.com/recommended/recommendgame/" + AppID);
	}
}
