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

        // Nothing is drawn and nothing reads it back, so the offset is not kept.
        public void SetTextureOffset(string _name, Vector2 _offset)
        {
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
        public bool enabled = true;
        public Material sharedMaterial;

        // The scripts only assign it; reading it (a per-renderer copy in the engine) never happens.
        public Material material
        {
            set { sharedMaterial = value; }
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

    // Nothing is drawn and nothing reads the line back, so its points are not kept.
    public class LineRenderer : Renderer
    {
        public void SetVertexCount(int _count)
        {
        }

        public void SetPosition(int _index, Vector3 _position)
        {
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
    }
}
