/*
 * Stand-in for the Unity engine's immediate-mode GUI (not rebuilt): nothing is drawn; each call of
 * a frame's OnGUI is recorded for the host to print, and a click that the host gives makes the
 * first button under it return true.
 */
namespace UnityEngine
{
	public class GUISkin : Object
	{
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
	}

	/// <summary>One recorded GUI call: a button or label with its style's name and text (a button
	/// also with its style's picture, if it has one), or a texture with its name.</summary>
	public class GUIEntry
	{
		public string kind, text, style, picture;
		public Rect rect;

		public override string ToString() { return kind + (style != null ? " " + style : "") + (picture != null ? " " + picture : "") + (text != "" ? " " + text : "") + " [" + rect + "]"; }
	}

	public static class GUI
	{
		public static GUISkin skin;
		public static Color color = new Color(1, 1, 1, 1);

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Record("button", text == "" ? "" : "\"" + text + "\"", style.name, position);
			if (style.normal.background)
				EngineHost.drawing[EngineHost.drawing.Count - 1].picture = style.normal.background.name;
			Vector2? click = EngineHost.click;
			if (click == null || !position.Contains(click.Value))
				return false;
			EngineHost.click = null;
			return true;
		}

		public static void Label(Rect position, string text, GUIStyle style) { Record("label", "\"" + text + "\"", style.name, position); }

		public static void Label(Rect position, Texture image) { Record("texture", Name(image), null, position); }

		public static void DrawTexture(Rect position, Texture image) { Record("texture", Name(image), null, position); }

		static string Name(Texture image) { return image ? image.name : "(none)"; }

		static void Record(string kind, string text, string style, Rect position)
		{
			EngineHost.drawing.Add(new GUIEntry { kind = kind, text = text, style = style, rect = position });
		}
	}
}
