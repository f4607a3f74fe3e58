// Stand-in for Unity's rendering types (Renderer, MeshRenderer, SpriteRenderer, LineRenderer, Material, Mesh, Sprite): they hold values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [NonSerialized] internal Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : Color.white;
    }

    public class Mesh : Object
    {
    }

    public class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material m_Material;
        [NonSerialized] private bool instanced;

        public Material material
        {
            get
            {
                if (!instanced)
                {
                    m_Material = m_Material == null ? new Material() : new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }

        // A unit cube scaled by the transform, at its position.
        public virtual Bounds bounds
        {
            // Unity derives renderer bounds from the mesh or sprite under the full transform,
            // while here mesh, sprite and rotation play no part.
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public int numCapVertices, numCornerVertices;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(0, value));
        }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] private HashSet<string> triggers = new HashSet<string>();
        public string currentState { get; private set; }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);
        /// <summary>
        /// Only the state name is recorded, the layer and time are ignored, and the stored
        /// parameters and triggers drive nothing, unlike in Unity's Animator.
        /// </summary>
        public void Play(string stateName) => currentState = stateName;
        public void Play(string stateName, int layer) => currentState = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => currentState = stateName;
    }
}
