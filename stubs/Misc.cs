// Stand-in for Unity's AudioSource, Time, Application and inspector attributes, used so the game builds and runs without the engine.
using System;
using System.IO;

namespace UnityEngine
{
    // There is no sound device: nothing ever plays.
    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;

        public bool isPlaying
        {
            get { return false; }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            // Returns the process's working directory; Unity returns a per-user folder for the
            // application, so files land elsewhere here.
            get { return Directory.GetCurrentDirectory(); }
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        public int order { get; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
