/*
 * Stand-in for the Unity engine's runtime services (not rebuilt): resources, time, screen,
 * application, log, input fed by the host, and the social leaderboards kept in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The prefab that the host registered under that path; any other path is missing
		/// art: a blank Texture2D named after the path's last part.</summary>
		public static Object Load(string path)
		{
			Object asset;
			if (!EngineHost.assets.TryGetValue(path, out asset))
				EngineHost.assets[path] = asset = new Texture2D { name = path.Substring(path.LastIndexOf('/') + 1) };
			return asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get { return EngineHost.FrameTime * timeScale; } }
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		public static int width = 853;
		public static int height = 480;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL " + url); }

		public static void ExternalEval(string script) { Console.WriteLine("Application.ExternalEval " + script); }

		/// <summary>Ends the host's run.</summary>
		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			EngineHost.quit = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public enum KeyCode { Escape, L }

	public enum TouchPhase { Began, Stationary, Ended }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Vector3 acceleration { get { return EngineHost.acceleration; } }
		public static int touchCount { get { return EngineHost.touches.Count; } }

		public static Touch GetTouch(int index) { return EngineHost.touches[index]; }

		public static float GetAxis(string axisName)
		{
			float value;
			return EngineHost.axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		/// <summary>True during the one frame after the host released the key.</summary>
		public static bool GetKeyUp(KeyCode key) { return EngineHost.keysUp.Contains(key); }
	}

	public static class Social
	{
		internal static Dictionary<string, List<long>> leaderboards = new Dictionary<string, List<long>>();

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!leaderboards.ContainsKey(board))
				leaderboards[board] = new List<long>();
			leaderboards[board].Add(score);
			callback(true);
		}

		/// <summary>Prints each leaderboard's scores, highest first.</summary>
		public static void ShowLeaderboardUI()
		{
			foreach (KeyValuePair<string, List<long>> board in leaderboards)
				Console.WriteLine("Leaderboard " + board.Key + ": " + string.Join(", ", board.Value.OrderByDescending(s => s)));
		}
	}
}
