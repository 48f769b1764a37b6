// Stand-in for Master Audio (Dark Tonic's sound manager asset). Nothing is played here: the sound,
// bus and playlist calls do nothing, the master and playlist volumes are kept.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		static MasterAudio s_Instance;
		static float s_MasterVolume = 1f, s_PlaylistVolume = 1f;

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

		public static void SetBusVolumeByName(string busName, float newVolume) { }
		public static void ChangePlaylistByName(string playlistName, bool start) { }
		public static void PlaySound(string sType) { }
		public static void PlaySoundAndForget(string sType) { }
		public static void StopAllOfSound(string sType) { }
		public static void StopEverything() { }
	}

	public class PlaylistController : MonoBehaviour
	{
		// The enabled controllers of the loaded scenes.
		public static List<PlaylistController> Instances { get { return new List<PlaylistController>(FindObjectsOfType<PlaylistController>()); } }
	}
}
