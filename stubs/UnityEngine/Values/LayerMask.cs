// Stand-in for UnityEngine.LayerMask: a 32-bit layer mask value, with Unity's built-in layer names.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
        };

        private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static string LayerToName(int layer) =>
            layer >= 0 && layer < layerNames.Length ? layerNames[layer] : "";

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < layerNames.Length; i++)
                if (layerNames[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }

        public override string ToString() => m_Mask.ToString();
    }
}
