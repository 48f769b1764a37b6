// Stand-in for Master Audio (Dark Tonic's sound manager asset). Nothing is played here: the sound
// calls do nothing, the volumes, bus volumes and the playlist name are kept.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		static MasterAudio s_Instance;
		static float s_MasterVolume = 1f, s_PlaylistVolume = 1f;
		static readonly Dictionary<string, float> s_BusVolumes = new Dictionary<string, float>();
		static string s_Playlist;

		// The scene's MasterAudio; made on first use if there is none.
		public static MasterAudio Instance
		{
			get
			{
				if (s_Instance == null) s_Instance = FindObjectOfType<MasterAudio>();
				if (s_Instance == null) s_Instance = new GameObject("MasterAudio").AddComponent<MasterAudio>();
				return s_Instance;
			}
		}

		void Awake() { if (s_Instance == null) s_Instance = this; }

		public static float MasterVolumeLevel { get { return s_MasterVolume; } set { s_MasterVolume = Mathf.Clamp01(value); } }
		public static float PlaylistMasterVolume { get { return s_PlaylistVolume; } set { s_PlaylistVolume = Mathf.Clamp01(value); } }

		public static void SetBusVolumeByName(string busName, float newVolume) { s_BusVolumes[busName] = Mathf.Clamp01(newVolume); }

		// Stand-in only (no Master Audio member): a bus's volume as last set, 1 if never set.
		public static float BusVolume(string busName)
		{
			float v;
			return s_BusVolumes.TryGetValue(busName, out v) ? v : 1f;
		}

		// Stand-in only (no Master Audio member): the playlist last chosen, null before any.
		public static string CurrentPlaylistName { get { return s_Playlist; } }

		// Switches every playlist controller (and the kept name) to that playlist.
		public static void ChangePlaylistByName(string playlistName, bool start)
		{
			s_Playlist = playlistName;
			foreach (PlaylistController pc in PlaylistController.Instances) pc.ChangePlaylist(playlistName, start);
		}

		public static void PlaySound(string sType) { }
		public static void PlaySoundAndForget(string sType) { }
		public static void StopAllOfSound(string sType) { }
		public static void StopEverything() { }
	}

	public class PlaylistController : MonoBehaviour
	{
		public string startPlaylistName = "";

		// The playlist this controller has; nothing is played.
		public string PlaylistName { get; private set; }
		public bool isPlaying { get; private set; }

		// The enabled controllers of the loaded scenes.
		public static List<PlaylistController> Instances { get { return new List<PlaylistController>(FindObjectsOfType<PlaylistController>()); } }

		void Awake() { if (PlaylistName == null) PlaylistName = startPlaylistName; }

		public void ChangePlaylist(string playlistName, bool start)
		{
			PlaylistName = playlistName;
			isPlaying = start;
		}
	}
}
