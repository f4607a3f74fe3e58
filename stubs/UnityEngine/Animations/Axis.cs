// Stand-in for Unity's UnityEngine.Animations namespace (src imports it): only the Axis flags.
namespace UnityEngine.Animations
{
    [System.Flags]
    public enum Axis { None = 0, X = 1, Y = 2, Z = 4 }
}
