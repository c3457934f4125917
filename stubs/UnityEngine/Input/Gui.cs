// Stands in for the engine's immediate-mode drawing (Gizmos, GUI, GUILayout). Nothing is drawn and no click arrives:
// draw calls do nothing, a GUI button is never pressed, a scroll view keeps its position and a text area its text.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
		public static string TextArea(Rect position, string text) { return text; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
	}
}
