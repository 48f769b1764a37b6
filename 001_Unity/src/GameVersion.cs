/// <summary>
/// The game's version, taken from the scripts' assembly version.
/// </summary>
public static class GameVersion
{
	public static readonly string ver = typeof(GameVersion).Assembly.GetName().Version.ToString();
}
