// Stand-in for UnityEngine.Screen, Resolution and FullScreenMode: a fixed 1920 x 1080 display that holds the chosen size and mode.
namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3,
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        /// <summary>
        /// This stub has a fixed list of three 60 Hz modes. Unity reports the modes that the
        /// display supports.
        /// </summary>
        private static readonly Resolution[] available =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        private static FullScreenMode mode = FullScreenMode.FullScreenWindow;

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static Resolution[] resolutions => (Resolution[])available.Clone();

        public static FullScreenMode fullScreenMode
        {
            get => mode;
            set => mode = value;
        }

        public static bool fullScreen
        {
            get => mode != FullScreenMode.Windowed;
            set
            {
                if (value && mode == FullScreenMode.Windowed) mode = FullScreenMode.FullScreenWindow;
                else if (!value) mode = FullScreenMode.Windowed;
            }
        }

        /// <summary>
        /// In this stub, width and height change at once. Unity applies a resolution change only
        /// after the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullscreen;
        }
    }
}
