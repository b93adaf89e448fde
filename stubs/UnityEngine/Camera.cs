// Stand-in for the engine's cameras and immediate-mode GUI. Nothing is rendered: a camera maps
// points one to one, and the immediate-mode GUI draws nothing and reports no clicks.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    public struct Matrix4x4
    {
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) { return new Matrix4x4(); }
    }

    public static class GUI
    {
        public static Matrix4x4 matrix { get; set; }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static bool Button(string text) { return false; }
        public static string TextArea(string text) { return text; }
    }
}
