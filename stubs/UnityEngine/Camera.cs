// Stand-in for the engine's cameras, immediate-mode GUI and input. Nothing is rendered: a camera maps
// points one to one, the immediate-mode GUI draws nothing and reports no clicks, no key is ever down and a touch is only what UICamera.Tap gives.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The scene's first camera, made on demand.</summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>() ?? new GameObject("Main Camera").AddComponent<Camera>(); } }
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

namespace UnityEngine
{
    public enum KeyCode { None, Escape, Space, Return }

    /// <summary>Stand-in for the engine's input: this host has no keyboard, and no touch but UICamera.Tap's.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return false; }
        /// <summary>True in the frame after a touch that UICamera.Tap gives.</summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == UICamera.touchFrame; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButton(string buttonName) { return false; }
    }
}
