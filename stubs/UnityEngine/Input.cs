// Stand-in for Unity's input and GUI: keys, clicks and typed text come from the start; controls are drawn as text lines.
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode { Escape, Mouse0, Mouse1 }

	public static class Input {
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static bool GetKeyDown (KeyCode key) {
			return keys.Contains(key);
		}
	}

	public static class GUILayout {
		public static List<string> lines = new List<string>();
		public static List<string> clicks = new List<string>();
		public static Dictionary<int, string> typed = new Dictionary<int, string>();
		static int fields;
		static bool row;

		internal static void Begin () {
			lines.Clear();
			fields = 0;
			row = false;
		}

		static void Draw (string text) {
			if (row) {
				lines[lines.Count - 1] += text + " ";
			} else {
				lines.Add(text);
			}
		}

		public static string TextField (string text) {
			fields++;
			text = typed.GetValueOrDefault(fields, text);
			Draw("(" + fields + ") " + text);
			return text;
		}

		public static string TextArea (string text) {
			return TextField(text);
		}

		public static void Label (string text) {
			Draw(text);
		}

		public static bool Button (string text) {
			Draw("<" + text + ">");
			// Unlike Unity's mouse-driven button, this returns true by consuming one queued click
			// whose text equals the label.
			return clicks.Remove(text);
		}

		public static void Space (float pixels) {
		}

		public static void FlexibleSpace () {
		}

		public static void BeginHorizontal () {
			lines.Add("");
			row = true;
		}

		public static void EndHorizontal () {
			row = false;
		}
	}
}
