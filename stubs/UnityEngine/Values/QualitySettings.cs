// Stand-in for UnityEngine.QualitySettings, ShadowQuality and AnisotropicFiltering: the quality level names, and the options holding their values.
namespace UnityEngine
{
    public enum ShadowQuality
    {
        Disable = 0,
        HardOnly = 1,
        All = 2,
    }

    public enum AnisotropicFiltering
    {
        Disable = 0,
        Enable = 1,
        ForceEnable = 2,
    }

    public static class QualitySettings
    {
        private static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        public static string[] names => (string[])levelNames.Clone();

        // Nothing here renders, so a level has nothing to change.
        public static void SetQualityLevel(int index) { }

        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int antiAliasing { get; set; } = 0;
        public static int vSyncCount { get; set; } = 1;
        public static int masterTextureLimit { get; set; } = 0;
    }
}
