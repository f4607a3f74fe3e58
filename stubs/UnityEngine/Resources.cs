// Stand-in for Unity's Resources: the assets the host registered with Engine.RegisterResource, built once on first load.
namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Engine.LoadResource(path);
        public static T Load<T>(string path) where T : Object => Engine.LoadResource(path) as T;
    }
}
