// Stand-in for Unity: Screen, SleepTimeout, SystemInfo, QualitySettings and RenderSettings. Plain values; the device
// memory comes from the OFFROAD_DEVICE_MEMORY_MB environment variable (default 4096).
using System;

namespace UnityEngine
{
    public sealed class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; } = -2;
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public sealed class SystemInfo
    {
        public static int systemMemorySize
        {
            get { return int.TryParse(Environment.GetEnvironmentVariable("OFFROAD_DEVICE_MEMORY_MB"), out int mb) ? mb : 4096; }
        }

        // No graphics device is used.
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.Null; } }
    }

    public sealed class QualitySettings
    {
        public static int masterTextureLimit { get; set; }
    }

    public sealed class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4, OpenGLES2 = 8 }
}
