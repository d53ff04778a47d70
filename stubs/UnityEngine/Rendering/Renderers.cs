// Stand-in for Unity's rendering components (UnityEngine Renderer, SpriteRenderer, MeshRenderer, MeshFilter, TrailRenderer, SortingLayer; UnityEngine.Rendering SortingGroup): state kept, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        private static readonly List<string> names = new List<string> { "Default" };

        private int m_Id;

        public string name => IDToName(m_Id);

        // Ids are given to layer names in the order they are first named (Default is 0).
        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            int i = names.IndexOf(name);
            if (i < 0)
            {
                names.Add(name);
                i = names.Count - 1;
            }
            return i;
        }

        public static string IDToName(int id)
        {
            return id >= 0 && id < names.Count ? names[id] : "<unknown layer>";
        }
    }

    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }

    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_SharedMaterials = new Material[0];
        private bool m_InstancedMaterials;
        private string m_SortingLayerName = "Default";
        private MaterialPropertyBlock m_Block;

        public int sortingOrder;
        public bool forceRenderingOff;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        /// <summary>
        /// Computed only from the enabled, forceRenderingOff and active flags, unlike Unity, where
        /// isVisible is true only while some camera actually sees the renderer.
        /// </summary>
        public bool isVisible => m_Enabled && !forceRenderingOff && gameObject.activeInHierarchy;

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = string.IsNullOrEmpty(value) ? "Default" : value;
        }

        public int sortingLayerID
        {
            get => SortingLayer.NameToID(m_SortingLayerName);
            set => m_SortingLayerName = SortingLayer.IDToName(value);
        }

        public Material sharedMaterial
        {
            get => m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null;
            set
            {
                if (m_SharedMaterials.Length == 0)
                {
                    m_SharedMaterials = new Material[1];
                }
                m_SharedMaterials[0] = value;
                m_InstancedMaterials = false;
            }
        }

        // Reading material(s) makes this renderer's own copies, as in Unity.
        public Material material
        {
            get
            {
                InstanceMaterials();
                return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null;
            }
            set
            {
                sharedMaterial = value;
                m_InstancedMaterials = true;
            }
        }

        private void InstanceMaterials()
        {
            if (m_InstancedMaterials)
            {
                return;
            }
            m_InstancedMaterials = true;
            for (int i = 0; i < m_SharedMaterials.Length; i++)
            {
                Material m = m_SharedMaterials[i];
                if (m != null)
                {
                    Material copy = new Material(m);
                    copy.name = m.name + " (Instance)";
                    m_SharedMaterials[i] = copy;
                }
            }
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_Block = null;
                return;
            }
            m_Block = new MaterialPropertyBlock();
            m_Block.values.CopyFrom(properties.values);
        }

        // World bounds of a local box through the transform.
        internal Bounds WorldBounds(Bounds local)
        {
            Vector3 min = local.min;
            Vector3 max = local.max;
            Bounds b = new Bounds(transform.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                b.Encapsulate(transform.TransformPoint(corner));
            }
            return b;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Sprite m_Sprite;
        private Vector2 m_Size = Vector2.one;

        public Color color = Color.white;
        public SpriteDrawMode drawMode = SpriteDrawMode.Simple;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                m_Sprite = value;
                if (value != null && drawMode == SpriteDrawMode.Simple)
                {
                    Bounds b = value.bounds;
                    m_Size = new Vector2(b.size.x, b.size.y);
                }
            }
        }

        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = m_Sprite.bounds;
                if (drawMode != SpriteDrawMode.Simple)
                {
                    local = new Bounds(local.center, new Vector3(m_Size.x, m_Size.y, local.size.z));
                }
                return WorldBounds(local);
            }
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;
        private bool m_Instanced;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set
            {
                m_Mesh = value;
                m_Instanced = false;
            }
        }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                    m_Instanced = true;
                }
                else if (!m_Instanced)
                {
                    Mesh copy = new Mesh();
                    copy.name = m_Mesh.name + " Instance";
                    copy.vertices = m_Mesh.vertices;
                    copy.normals = m_Mesh.normals;
                    copy.uv = m_Mesh.uv;
                    copy.colors = m_Mesh.colors;
                    copy.triangles = m_Mesh.triangles;
                    m_Mesh = copy;
                    m_Instanced = true;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_Instanced = true;
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                if (f == null || f.sharedMesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                return WorldBounds(f.sharedMesh.bounds);
            }
        }
    }

    /// <summary>
    /// time is stored but no trail points are recorded or drawn, and bounds stay the zero-size box
    /// at the transform position from Renderer, unlike Unity, whose trail bounds enclose the trail.
    /// </summary>
    public sealed class TrailRenderer : Renderer
    {
        public float time = 5f;
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}
