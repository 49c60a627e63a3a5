// Stand-in of the Unity engine API (plain, written from the callers in src/): immediate mode GUI.
// GUI and GUILayout calls draw nothing but record the text they show during the current OnGUI pass;
// Engine wraps each frame's pass in GUI.BeginPass()/GUI.EndPass(), which publishes the texts in
// GUI.LastPassTexts. GUI.Button returns true once for a click the host queued with GUI.QueueClick.
// Styles only keep their values; CalcSize gives a size growing with font size and text length.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class GUI
	{
		static List<string> sTexts = new List<string>();
		static IList<string> sLastPassTexts = new List<string>().AsReadOnly();
		static readonly List<KeyValuePair<string, int>> sClicks = new List<KeyValuePair<string, int>>();
		static readonly GUISkin sDefaultSkin = new GUISkin { name = "DefaultSkin" };
		static GUISkin sSkin;
		static int sPass;

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static GUISkin skin { get { return sSkin != null ? sSkin : sDefaultSkin; } set { sSkin = value; } }

		/// <summary>Host and tests: the texts drawn in the last completed OnGUI pass, in draw order.</summary>
		public static IList<string> LastPassTexts { get { return sLastPassTexts; } }
		/// <summary>Host and tests: a click on the button with this text, taken by the first such Button drawn in a later pass.</summary>
		public static void QueueClick(string text) { sClicks.Add(new KeyValuePair<string, int>(text, sPass)); }

		internal static void Reset()
		{
			sTexts = new List<string>(); sLastPassTexts = new List<string>().AsReadOnly(); sClicks.Clear();
			sSkin = null; matrix = Matrix4x4.identity; sPass = 0;
		}
		// Unity sets the skin and matrix back to their defaults before each OnGUI.
		internal static void BeginPass() { sPass++; sTexts = new List<string>(); sSkin = null; matrix = Matrix4x4.identity; }
		internal static void EndPass() { sLastPassTexts = sTexts.AsReadOnly(); sTexts = new List<string>(); }
		internal static void Record(string text) { sTexts.Add(text ?? ""); }

		public static void Label(Rect position, string text, GUIStyle style) { Record(text); }
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Record(text);
			int i = sClicks.FindIndex(c => c.Key == text && c.Value < sPass);
			if (i < 0) return false;
			sClicks.RemoveAt(i);
			return true;
		}
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void Label(string text) { GUI.Record(text); }
		public static void Label(string text, GUIStyle style) { GUI.Record(text); }
		public static string TextArea(string text, int maxLength, GUIStyle style) { GUI.Record(text); return text; }
	}

	public class GUIContent
	{
		public string text { get; set; }
		public GUIContent() { text = ""; }
		public GUIContent(string text) { this.text = text; }
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public const int kDefaultFontSize = 14;
		public string name { get; set; } = "";
		public int fontSize { get; set; } = kDefaultFontSize;
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public RectOffset padding { get; set; } = new RectOffset();
		public RectOffset margin { get; set; } = new RectOffset();

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; fontSize = other.fontSize;
			normal = new GUIStyleState { textColor = other.normal.textColor };
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
		}

		// A plain monospaced measure: each character is 0.6 of the font size wide, each line 1.2 high.
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content == null || content.text == null ? "" : content.text).Split('\n');
			int longest = lines.Max(l => l.Length);
			return new Vector2(0.6f * fontSize * longest + padding.horizontal, 1.2f * fontSize * lines.Length + padding.vertical);
		}
	}

	public class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> m_styles = new Dictionary<string, GUIStyle>();
		/// <summary>The named style; a name the skin lacks gets a new default style, kept for later calls.</summary>
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s;
			if (!m_styles.TryGetValue(styleName ?? "", out s)) m_styles[styleName ?? ""] = s = new GUIStyle { name = styleName ?? "" };
			return s;
		}
	}
}
