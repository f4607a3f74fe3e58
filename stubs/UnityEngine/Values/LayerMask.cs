// Stand-in for UnityEngine.LayerMask: a 32-bit layer mask value.
namespace UnityEngine
{
    public struct LayerMask
    {
        private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public override string ToString() => m_Mask.ToString();
    }
}
