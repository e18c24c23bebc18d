// Stand-in for Unity's Time, Application, Debug, Input, Random and inspector attributes (UnityEngine). Time
// advances only through EngineLoop.Step; Debug writes one line to standard output; the mouse button state and
// position are the ones a host or test sets (stand-in-only Input.SetMouseButton, a settable mousePosition).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }
    }

    public class Application
    {
        public static int targetFrameRate { get; set; } = -1;
    }

    public class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public class Input
    {
        static readonly HashSet<int> sPressed = new HashSet<int>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) { return sPressed.Contains(button); }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed) sPressed.Add(button);
            else sPressed.Remove(button);
        }
    }

    // Seeded anew at each launch, as Unity does.
    public static class Random
    {
        static readonly System.Random sRandom = new System.Random();

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * (float)(sRandom.Next(int.MaxValue) / (double)(int.MaxValue - 1));
        }

        // The max is excluded (min when the range is empty).
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? sRandom.Next(minInclusive, maxExclusive) : minInclusive;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    public class HideInInspector : Attribute
    {
    }

    // AddComponent adds the named component first when the object lacks it.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
