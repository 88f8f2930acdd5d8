// Stand-in for Unity: the host-facing side of the engine (reset, the frame loop, output, input feed, layers)
// and Time, Input, KeyCode and Screen.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What the host does in Unity's place: build objects, feed input, step frames, read output.</summary>
    public static class EngineHost
    {
        /// <summary>Every line the engine or a stand-in prints goes through here.</summary>
        public static Action<string> Output = Console.WriteLine;

        /// <summary>Read by EventSystem.IsPointerOverGameObject().</summary>
        public static bool PointerOverUi;

        internal static void Print(string line)
        {
            Action<string> output = Output;
            if (output != null) output(line);
        }

        /// <summary>Destroys all objects at once (no messages) and clears the engine's statics.</summary>
        public static void Reset()
        {
            EngineCore.Clear();
            Time.reset();
            Input.reset();
            LayerMask.reset();
            Physics2D.ResetAll();
            Application.quitRequested = false;
            Application.openedUrls.Clear();
            SceneManager.requestedScene = null;
            EventSystem.current = null;
            PointerOverUi = false;
        }

        /// <summary>
        /// One frame: pending Starts, FixedUpdate, physics, Update, animations, LateUpdate, deferred destroys;
        /// then time advances by 0.02 s.
        /// </summary>
        public static void Step()
        {
            Input.beginFrame();
            EngineCore.RunStarts();
            EngineCore.Broadcast(EngineCore.FixedUpdate);
            Physics2D.Step(Time.fixedDeltaTime);
            EngineCore.Broadcast(EngineCore.Update);
            foreach (Component c in EngineCore.components.ToArray())
            {
                if (c is Animation animation && animation.m_Live && !animation.m_Destroyed) animation.advance(Time.deltaTime);
            }
            EngineCore.Broadcast(EngineCore.LateUpdate);
            EngineCore.FlushDestroys();
            Time.advance();
        }

        /// <summary>Live root objects in creation order.</summary>
        public static IEnumerable<GameObject> RootObjects()
        {
            foreach (GameObject go in EngineCore.gameObjects.ToArray())
            {
                if (!go.m_Destroyed && ReferenceEquals(go.m_Transform.m_Parent, null)) yield return go;
            }
        }

        /// <summary>
        /// Pointer state for the next frame (screen pixels, origin bottom left). Calls queue up, one a frame, so a
        /// press and a release given before one frame still give a down frame and then an up frame.
        /// </summary>
        public static void SetPointer(Vector3 screenPos, bool held) { Input.pointerQueue.Enqueue((screenPos, held)); }

        /// <summary>The key reads as down for the next frame only.</summary>
        public static void PressKey(KeyCode key) { Input.pendingKeys.Add(key); }

        /// <summary>Names a layer for LayerMask.NameToLayer.</summary>
        public static void DefineLayer(int index, string name) { LayerMask.names[index] = name; }
    }

    public static class Time
    {
        private const float step = 0.02f;
        private static int frames;

        public static float deltaTime { get { return step; } }
        public static float fixedDeltaTime { get { return step; } }
        public static float time { get { return (float)(frames * (double)step); } }
        public static float realtimeSinceStartup { get { return time; } }

        internal static void advance() { frames++; }
        internal static void reset() { frames = 0; }
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Input
    {
        internal static readonly Queue<(Vector3, bool)> pointerQueue = new Queue<(Vector3, bool)>();
        internal static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static bool held, down, up;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void beginFrame()
        {
            down = up = false;
            if (pointerQueue.Count > 0)
            {
                (Vector3 position, bool nowHeld) = pointerQueue.Dequeue();
                mousePosition = position;
                down = nowHeld && !held;
                up = !nowHeld && held;
                held = nowHeld;
            }
            keysDown = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();
        }

        internal static void reset()
        {
            pointerQueue.Clear();
            pendingKeys.Clear();
            keysDown.Clear();
            held = down = up = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static float dpi { get; set; } = 320f;
    }
}
