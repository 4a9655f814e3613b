// Stand-in for UnityEngine's runtime services (Unity is not on this machine): Time, Input (state set by the
// player's commands), Screen (1920x1080), Application, SystemInfo, Handheld, Debug (silent unless the
// UNITY_LOG environment variable is set, then to stderr), Gizmos (no-ops), IMGUI's GUI and GUIStyle (buttons
// answer Engine.ClickGui), and AsyncOperation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 and read-only here, while Unity lets a script set fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
    }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// No touch input exists here: touches is always a new empty array and touchCount is 0,
        /// whatever the player sends.
        /// </summary>
        public static Touch[] touches => new Touch[0];
        public static int touchCount => 0;

        /// <summary>
        /// An axis the player never set reads 0 here, while Unity throws an ArgumentException for
        /// an axis name not set up in its input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        // Fed by the player.
        public static void SetAxisRaw(string axis, float v) => axes[axis] = v;
        public static void SetMousePosition(Vector3 screenPoint) => mousePosition = screenPoint;
        public static void SetMouseButton(int b, bool isDown)
        {
            if (isDown && !held[b]) down[b] = true;
            if (!isDown && held[b]) up[b] = true;
            held[b] = isDown;
        }

        internal static void EndFrame() { Array.Clear(down); Array.Clear(up); }
        internal static void Reset() { axes.Clear(); Array.Clear(held); EndFrame(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static string version => "1.0";
        public static string companyName => "BeltaFen";
        /// <summary>
        /// Only raises Engine.QuitRequested and returns; nothing here ends the process.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class SystemInfo
    {
        // Stable for this machine and user.
        public static string deviceUniqueIdentifier
        {
            get
            {
                var bytes = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(bytes).ToLowerInvariant();
            }
        }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    public static class Debug
    {
        static readonly bool on = Environment.GetEnvironmentVariable("UNITY_LOG") != null;
        public static void Log(object message) { if (on) Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { if (on) Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { if (on) Console.Error.WriteLine("Error: " + message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color { set { } }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public bool wordWrap, richText;
    }

    public static class GUI
    {
        // True once after Engine.ClickGui(text); the drawn labels are listed in Engine.GuiLabels.
        public static bool Button(Rect position, string text) => Engine.GuiButton(text);
        /// <summary>
        /// Hands back the text it was given, so no edit is ever returned, unlike Unity's TextArea,
        /// which returns the text as the user edited it.
        /// </summary>
        public static string TextArea(Rect position, string text) => text;
        public static string TextArea(Rect position, string text, GUIStyle style) => text;
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
