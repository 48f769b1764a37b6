// Stand-in for the Unity engine (UnityEngine): Application (scene loading through the engine's scene
// builder, quitting, log events, URLs to open: logged), AsyncOperation, Debug.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		internal static bool s_QuitCancelled;

		// Unity's is read-only; the player sets it (the folder that holds _gamedata).
		public static string dataPath { get; set; }
		public static string loadedLevelName { get; private set; }
		/// <summary>
		/// Always false here, whereas Unity gives true when the game runs inside the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		// No browser here: the URL is logged.
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; }
		public static RuntimePlatform platform
		{
			get
			{
				switch (Environment.OSVersion.Platform)
				{
					case PlatformID.Win32NT: return RuntimePlatform.WindowsPlayer;
					case PlatformID.MacOSX: return RuntimePlatform.OSXPlayer;
					default: return RuntimePlatform.LinuxPlayer;
				}
			}
		}

		static Application() { ResetState(); }

		internal static void ResetState()
		{
			logMessageReceived = null;
			loadedLevelName = "";
			s_QuitCancelled = false;
			targetFrameRate = -1;
			if (dataPath == null) dataPath = Directory.GetCurrentDirectory();
		}

		internal static void SetLoadedLevel(string name)
		{
			loadedLevelName = name;
		}

		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return new AsyncOperation(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return new AsyncOperation(name, true); }

		public static void Quit() { Engine.Quit(); }
		public static void CancelQuit() { s_QuitCancelled = true; }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback h = logMessageReceived;
			if (h != null) h(condition, stackTrace, type);
		}
	}

	// A scene load over a few frames: progress rises to 0.9, waits there until allowSceneActivation, then
	// the scene loads and it is done.
	public class AsyncOperation : YieldInstruction
	{
		internal static readonly List<AsyncOperation> s_Running = new List<AsyncOperation>();
		readonly string m_Scene;
		readonly bool m_Additive;

		public bool isDone { get; private set; }
		public float progress { get; private set; }
		public bool allowSceneActivation { get; set; }

		internal AsyncOperation(string scene, bool additive)
		{
			m_Scene = scene;
			m_Additive = additive;
			allowSceneActivation = true;
			s_Running.Add(this);
		}

		internal static void TickAll()
		{
			foreach (AsyncOperation op in s_Running.ToArray())
			{
				if (op.progress < 0.9f) { op.progress = Mathf.Min(0.9f, op.progress + 0.3f); continue; }
				if (!op.allowSceneActivation) continue;
				s_Running.Remove(op);
				Engine.LoadScene(op.m_Scene, op.m_Additive);
				op.progress = 1f;
				op.isDone = true;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message, null); }
		/// <summary>
		/// The context object is ignored in this stub, while Unity attaches it to the console
		/// message so that the object can be picked out in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}
		/// <summary>
		/// Does nothing here, whereas Unity pauses the editor.
		/// </summary>
		public static void Break() { }
		/// <summary>
		/// Draws nothing here, whereas Unity draws the line in the editor's Scene view for the
		/// given duration.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

		static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			if (stackTrace == null) stackTrace = type == LogType.Log || type == LogType.Warning ? "" : Environment.StackTrace;
			Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
			if (type == LogType.Exception) Console.Error.WriteLine(stackTrace);
			Application.RaiseLog(text, stackTrace, type);
		}
	}
}
