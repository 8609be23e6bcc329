// A plain stand-in for the Unity engine: values, attributes, and the parts that only record what scripts do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new(0, 0);
        public static Vector2 up => new(0, 1);

        public static Vector2 operator *(Vector2 vector, float factor) => new(vector.x * factor, vector.y * factor);

        public static implicit operator Vector2(Vector3 vector) => new(vector.x, vector.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector3(Vector2 vector) => new(vector.x, vector.y, 0);
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;

        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color red => new() { r = 1, a = 1 };

        public override string ToString() => FormattableString.Invariant($"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})");
    }

    /// <summary>Nothing is drawn: each box is printed.</summary>
    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireCube(Vector3 center, Vector3 size) =>
            Console.WriteLine(FormattableString.Invariant($"gizmo wire cube {color} center=({center.x:F2},{center.y:F2}) size=({size.x:F2},{size.y:F2})"));
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    public class SpaceAttribute : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    /// <summary>Records the state played, the triggers set and the parameters.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new();
        public readonly List<string> Triggers = new();
        public string State { get; private set; } = "-";
        public float NormalizedTime { get; private set; } = float.NegativeInfinity;

        /// <summary>
        /// Only records the state and time; no clip plays or advances, and layer is ignored.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            State = stateName;
            NormalizedTime = normalizedTime;
        }

        /// <summary>
        /// Each call appends and nothing clears the list, unlike Unity, where a transition consumes
        /// the trigger.
        /// </summary>
        public void SetTrigger(string name) => Triggers.Add(name);
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out var value) && (bool)value;
    }

    /// <summary>Counts its plays; no sound.</summary>
    public class AudioSource : Behaviour
    {
        public int Plays { get; private set; }

        public void Play() => Plays++;
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        /// <summary>
        /// A plain field with no range, unlike Unity's Slider, which clamps its value between
        /// minValue and maxValue.
        /// </summary>
        public float value;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private event Action _calls;

        public void AddListener(Action call) => _calls += call;
        public void Invoke() => _calls?.Invoke();
    }
}
