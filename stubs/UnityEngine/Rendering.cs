// Stand-in for the engine's rendering types (UnityEngine): renderers, materials, meshes, sprites,
// textures, projector, trail, particle system, canvas group. Holders of values; nothing is drawn.
// The host makes assets with the parameterless constructors (the engine loads them from files).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [NonSerialized] private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        [NonSerialized] private readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

        public Material()
        {
        }

        public Material(Material _source)
        {
            name = _source.name;
            m_colors = new Dictionary<string, Color>(_source.m_colors);
            m_offsets = new Dictionary<string, Vector2>(_source.m_offsets);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Color GetColor(string _name)
        {
            return m_colors.TryGetValue(_name, out Color c) ? c : Color.white;
        }

        public void SetColor(string _name, Color _color)
        {
            m_colors[_name] = _color;
        }

        public void SetTextureOffset(string _name, Vector2 _offset)
        {
            m_offsets[_name] = _offset;
        }
    }

    public class Mesh : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class Renderer : Component
    {
        [NonSerialized] private bool m_instanced;

        public bool enabled = true;
        public Material sharedMaterial;

        // The engine gives a renderer its own copy of the shared material on first use.
        public Material material
        {
            get
            {
                if (!m_instanced && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    m_instanced = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                m_instanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        [NonSerialized] private Vector3[] m_positions = new Vector3[0];

        public void SetVertexCount(int _count)
        {
            Array.Resize(ref m_positions, _count);
        }

        public void SetPosition(int _index, Vector3 _position)
        {
            m_positions[_index] = _position;
        }
    }

    public sealed class Projector : Behaviour
    {
        public Material material;
    }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized] private bool m_playing;

        public float startLifetime = 5f;
        public Color startColor = Color.white;

        public bool isPlaying { get { return m_playing; } }

        public void Play()
        {
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
        }
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}
