// A plain stand-in for the Unity engine: the frame loop, time, input and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's side: the loaded scene's objects and the loop that runs one frame.</summary>
    public static class Engine
    {
        internal class Repeat
        {
            public MonoBehaviour Script;
            public string Method;
            public float At, Rate;
        }

        internal static readonly List<GameObject> Objects = new();
        internal static readonly List<Repeat> Repeats = new();
        private static readonly List<(IEnumerator Routine, float At)> _routines = new();
        internal static int Frames;
        internal static bool InFrame;

        internal static IEnumerable<T> Live<T>() where T : class =>
            Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<T>();

        /// <summary>Start where due, FixedUpdate, the physics step, Update, coroutines and invokes; then a scene load asked for.</summary>
        public static void Frame()
        {
            InFrame = true;
            Frames++;
            foreach (var script in Live<MonoBehaviour>().Where(s => s.enabled && !s.Started).ToList())
            {
                script.Started = true;
                script.Call("Start");
            }
            // FixedUpdate runs exactly once per frame, just before the physics step and Update;
            // Unity runs it on its own fixed clock, zero or several times per frame.
            Send("FixedUpdate");
            Physics2D.Step();
            Send("Update");
            foreach (var routine in _routines.Where(r => Due(r.At)).ToList())
            {
                _routines.Remove(routine);
                Resume(routine.Routine);
            }
            foreach (var repeat in Repeats.ToList())
            {
                for (; Due(repeat.At); repeat.At += repeat.Rate)
                {
                    repeat.Script.Call(repeat.Method);
                }
            }
            Input.EndFrame();
            InFrame = false;
            SceneManager.LoadPending();
        }

        private static bool Due(float at) => Time.time + 0.001f >= at;

        private static void Send(string method)
        {
            foreach (var script in Live<MonoBehaviour>().ToList())
            {
                if (script.enabled && script.gameObject.activeInHierarchy)
                {
                    script.Call(method);
                }
            }
        }

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                _routines.Add((routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.Seconds : Time.deltaTime)));
            }
        }

        internal static void Unload()
        {
            foreach (var script in Live<MonoBehaviour>().ToList())
            {
                script.Call("OnDestroy");
            }
            Objects.Clear();
            Repeats.Clear();
            _routines.Clear();
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 0.02 s per frame, and time is frames times that, e.g. 50 frames give 1.00; Unity
        /// measures real elapsed time instead.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => Engine.Frames * deltaTime;
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    /// <summary>The host sets the level's axes and buttons (held or not) before each frame.</summary>
    public static class Input
    {
        public static readonly Dictionary<string, float> Axes = new();
        public static readonly Dictionary<string, bool> Buttons = new();
        private static HashSet<string> _heldBefore = new();

        public static float GetAxisRaw(string axisName) =>
            Axes.TryGetValue(axisName, out var value) ? value : throw new ArgumentException($"Input Axis {axisName} is not setup.");

        public static bool GetButton(string buttonName) =>
            Buttons.TryGetValue(buttonName, out var held) ? held : throw new ArgumentException($"Input Button {buttonName} is not setup.");

        public static bool GetButtonDown(string buttonName) => GetButton(buttonName) && !_heldBefore.Contains(buttonName);

        public static bool GetButtonUp(string buttonName) => !GetButton(buttonName) && _heldBefore.Contains(buttonName);

        internal static void EndFrame() => _heldBefore = Buttons.Where(b => b.Value).Select(b => b.Key).ToHashSet();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _scenes = new();
        private static string _active, _pending;

        /// <summary>For the host: how many scenes have loaded.</summary>
        public static int LoadCount { get; private set; }

        /// <summary>For the host: the scene's name and the code that creates its objects and sets their fields.</summary>
        public static void Register(string name, Action build) => _scenes[name] = build;

        /// <summary>Loads at the end of the frame, or at once when called between frames.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!_scenes.ContainsKey(sceneName))
            {
                throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
            }
            _pending = sceneName;
            // Between frames the load happens inside this call, while Unity's LoadScene completes
            // only in the next frame.
            if (!Engine.InFrame)
            {
                LoadPending();
            }
        }

        public static Scene GetActiveScene() => new() { name = _active };

        internal static void LoadPending()
        {
            if (_pending == null)
            {
                return;
            }
            Engine.Unload();
            _active = _pending;
            _pending = null;
            _scenes[_active]();
            foreach (var script in Engine.Live<MonoBehaviour>().ToList())
            {
                script.Call("Awake");
            }
            LoadCount++;
        }
    }
}
