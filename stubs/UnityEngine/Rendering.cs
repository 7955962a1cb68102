// Stand-in for the Unity engine: rendering parts (plain state, nothing is drawn) and the Camera's top-down mapping.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            mainTextureScale = source.mainTextureScale;
            foreach (var pair in source._colors)
            {
                _colors[pair.Key] = pair.Value;
            }
        }

        public Color color
        {
            get => _colors.TryGetValue("_Color", out var c) ? c : Color.white;
            set => SetColor("_Color", value);
        }

        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public void SetColor(string propertyName, Color value) => _colors[propertyName] = value;
    }

    public class Renderer : Component
    {
        [SerializeField] private Material[] _materials = new Material[0];
        private bool _instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set => SetFirst(value, false);
        }

        public Material material
        {
            get
            {
                if (!_instanced || sharedMaterial == null)
                {
                    SetFirst(sharedMaterial == null ? new Material() : new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }, true);
                }
                return _materials[0];
            }
            set => SetFirst(value, true);
        }

        public Material[] sharedMaterials => (Material[])_materials.Clone();

        public Material[] materials
        {
            set
            {
                _materials = (Material[])value.Clone();
                _instanced = true;
            }
        }

        private void SetFirst(Material m, bool instanced)
        {
            if (_materials.Length == 0)
            {
                _materials = new Material[1];
            }
            _materials[0] = m;
            _instanced = instanced;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] _positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main =>
            Runtime.FindObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        private const float Height = 10f;
        private static float Width => Height * Screen.width / Screen.height;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3((position.x - c.x) / Width + 0.5f, (position.z - c.z) / Height + 0.5f, c.y - position.y);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width - 0.5f) * Width, c.y - position.z, c.z + (position.y / Screen.height - 0.5f) * Height);
        }
    }
}
