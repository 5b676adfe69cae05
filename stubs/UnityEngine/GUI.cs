// Stand-in for the engine's immediate-mode GUI: nothing is rendered; each drawn control is
// recorded for the frame with its on-screen rect and its text or texture name. A click of the
// frame is taken by the first control that lies under it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class DrawnControl
	{
		public string kind;
		public Rect rect;
		public string text;

		public override string ToString() { return kind + " " + rect + " " + text; }
	}

	public static class GUI
	{
		// What OnGUI drew this frame.
		public static List<DrawnControl> drawn = new List<DrawnControl>();
		public static int depth;
		public static Color color = new Color(1, 1, 1, 1);
		public static string tooltip = "";
		static GUISkin chosenSkin;
		static GUISkin defaultSkin = new GUISkin();
		static List<Rect> groups = new List<Rect>();
		static bool clickTaken;

		// A null skin gives the default one.
		public static GUISkin skin { get { return chosenSkin ?? defaultSkin; } set { chosenSkin = value; } }

		internal static void BeginFrame() { drawn.Clear(); clickTaken = false; }

		internal static void BeginScript() { chosenSkin = null; depth = 0; color = new Color(1, 1, 1, 1); tooltip = ""; groups.Clear(); }

		static Vector2 Mouse() { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }

		// Records the control on screen; true when the mouse lies in it (and in its groups).
		static bool Record(string kind, Rect rect, string text, string tip)
		{
			float x = 0, y = 0;
			bool inGroups = true;
			foreach (Rect g in groups)
			{
				x += g.x; y += g.y;
				inGroups = inGroups && new Rect(x, y, g.width, g.height).Contains(Mouse());
			}
			Rect onScreen = new Rect(rect.x + x, rect.y + y, rect.width, rect.height);
			drawn.Add(new DrawnControl { kind = kind, rect = onScreen, text = text });
			bool under = inGroups && onScreen.Contains(Mouse());
			if (under && tip != null) tooltip = tip;
			return under;
		}

		static bool Clicked(bool under)
		{
			// A control here counts as clicked on the frame the button goes down, while Unity's
			// GUI.Button returns true when the button is released over it.
			if (!under || clickTaken || !Input.GetMouseButtonDown(0)) return false;
			clickTaken = true;
			return true;
		}

		static string Name(Texture t) { return t == null ? "(no texture)" : t.name; }

		public static void Label(Rect position, string text) { Record("Label", position, text, null); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text, null); }
		public static void Label(Rect position, Texture image) { Record("Label", position, Name(image), null); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, text, null); }
		public static void DrawTexture(Rect position, Texture image) { Record("Texture", position, Name(image), null); }

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content, skin.button); }

		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			return Clicked(Record("Button", position, content.image != null ? Name(content.image) : content.text, content.tooltip));
		}

		// Its text plus this frame's typed text.
		public static string TextArea(Rect position, string text)
		{
			// Typed text goes into every TextArea drawn this frame, focused or not, unlike Unity,
			// where only the control with keyboard focus receives it.
			text += Input.typed;
			Record("TextArea", position, text, null);
			return text;
		}

		// The clicked cell, else the index given.
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			int rows = (texts.Length + xCount - 1) / xCount;
			float w = position.width / xCount, h = position.height / Math.Max(rows, 1);
			int chosen = selected;
			for (int i = 0; i < texts.Length; i++)
			{
				Rect cell = new Rect(position.x + i % xCount * w, position.y + i / xCount * h, w, h);
				if (Clicked(Record(i == selected ? "Grid selected" : "Grid", cell, texts[i], null))) chosen = i;
			}
			return chosen;
		}

		// Flips when clicked.
		public static bool Toggle(Rect position, bool value, string text)
		{
			return Clicked(Record(value ? "Toggle on" : "Toggle off", position, text, null)) ? !value : value;
		}

		public static void BeginGroup(Rect position) { groups.Add(position); }
		public static void EndGroup() { groups.RemoveAt(groups.Count - 1); }
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";

		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
	}

	[Serializable]
	public class GUIStyle
	{
		// Word wrap with a fixed character width and line height.
		public const float characterWidth = 8, lineHeight = 20;
		public string name = "";

		/// <summary>
		/// This only makes a new style carrying the name, unlike Unity, which looks the name up in
		/// the current skin.
		/// </summary>
		public static implicit operator GUIStyle(string name) { return new GUIStyle { name = name }; }

		public float CalcHeight(GUIContent content, float width)
		{
			int perLine = Math.Max(1, (int)(width / characterWidth));
			int lines = 0;
			foreach (string paragraph in (content.text ?? "").Split('\n'))
			{
				int used = 0;
				lines++;
				foreach (string word in paragraph.Split(' '))
				{
					if (used > 0 && used + 1 + word.Length > perLine) { lines++; used = word.Length; }
					else used += (used > 0 ? 1 : 0) + word.Length;
				}
			}
			return lines * lineHeight;
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle label = "label";
		public GUIStyle button = "button";
		public GUIStyle box = "box";
	}
}
