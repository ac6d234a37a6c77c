/*
 * The engine stand-in's own members for the host (no part of the Unity API): starting afresh,
 * registering prefabs, feeding input and clicks, running a frame and reading what its OnGUI drew.
 */
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 0.02f;

		internal static List<GameObject> scene = new List<GameObject>();
		internal static List<Object> toDestroy = new List<Object>();
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static List<GUIEntry> drawing = new List<GUIEntry>();
		internal static Vector2? click;
		internal static List<Touch> touches = new List<Touch>();
		internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 acceleration;
		/// <summary>Set by Application.Quit.</summary>
		public static bool quit;
		/// <summary>What the last frame's OnGUI drew, in order.</summary>
		public static List<GUIEntry> drawn = new List<GUIEntry>();

		/// <summary>Starts the engine afresh: no objects, prefabs or input, time running.</summary>
		public static void Reset()
		{
			foreach (GameObject go in scene.ToArray())
				Object.DestroyImmediate(go);
			assets.Clear();
			drawn.Clear();
			axes.Clear();
			touches.Clear();
			keysUp.Clear();
			toDestroy.Clear();
			click = null;
			quit = false;
			acceleration = Vector3.zero;
			Time.timeScale = 1f;
			AudioListener.pause = false;
		}

		/// <summary>Takes the object and its children out of the scene; Resources.Load(path) gives it.</summary>
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			foreach (Transform t in prefab.GetComponentsInChildren<Transform>())
				scene.Remove(t.gameObject);
			assets[path] = prefab;
		}

		/// <summary>Makes GetKeyUp true for the next frame.</summary>
		public static void KeyUp(KeyCode key) { keysUp.Add(key); }

		/// <summary>The next OnGUI's first button whose rect holds this point returns true.</summary>
		public static void Click(Vector2 guiPoint) { click = guiPoint; }

		/// <summary>A finger goes down at a GUI point: it begins for one frame, then stays.</summary>
		public static void TouchDown(Vector2 guiPoint)
		{
			int id = 0;
			while (touches.Exists(t => t.fingerId == id))
				id++;
			touches.Add(new Touch { fingerId = id, position = new Vector2(guiPoint.x, Screen.height - guiPoint.y), phase = TouchPhase.Began });
		}

		/// <summary>Every finger ends for one frame, then is gone.</summary>
		public static void TouchUp()
		{
			touches = touches.ConvertAll(t => new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Ended });
		}

		/// <summary>One frame: Start for new behaviours, FixedUpdate (not while time is stopped),
		/// Update, OnGUI, then the frame's Destroy calls.</summary>
		public static void RunFrame()
		{
			Time.frameCount++;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in scene)
			{
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour)
						behaviours.Add((MonoBehaviour)c);
				}
			}
			foreach (MonoBehaviour b in behaviours)
			{
				if (b && b.enabled && !b.started)
				{
					b.started = true;
					b.Call("Start");
				}
			}
			if (Time.timeScale > 0)
				Run(behaviours, "FixedUpdate");
			Run(behaviours, "Update");
			drawing = new List<GUIEntry>();
			Run(behaviours, "OnGUI");
			drawn = drawing;
			click = null;
			foreach (Object o in toDestroy.ToArray())
				Object.DestroyImmediate(o);
			toDestroy.Clear();
			keysUp.Clear();
			touches.RemoveAll(t => t.phase == TouchPhase.Ended);
			touches = touches.ConvertAll(t => new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary });
		}

		static void Run(List<MonoBehaviour> behaviours, string method)
		{
			foreach (MonoBehaviour b in behaviours)
			{
				if (b && b.enabled && b.started)
					b.Call(method);
			}
		}
	}
}
