// Stand-in for UnityEngine.Cursor: the mouse cursor's visibility, held as a value.
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
