/*
 * Static network state: a game counts as networked whenever manager is non-null, and IsServer just
 * reports the server flag.
 */
namespace IndustryModel.Tool
{
    public class NetworkTools
    {

        public static GlobalTools.GetValue GetPlayerName;

        /// <summary>
        /// Falls back to "First Player" when no GetPlayerName callback is set.
        /// </summary>
        public static string PlayerName {
            get {
                if (GetPlayerName != null) {
                    return GetPlayerName();
                }
                return "First Player";
            }
        }

        public static object manager;

        public static bool IsNetworkGame {
            get {
                return (manager != null);
            }
        }

        public static bool server;

        public static bool IsServer {
            get {
                return server;
            }
        }
    }
}
