// Stand-in for Unity's rendering components (UnityEngine Renderer, SpriteRenderer, MeshRenderer, MeshFilter, LineRenderer, TrailRenderer, SortingLayer; UnityEngine.Rendering SortingGroup): state kept, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        private static readonly List<string> names = new List<string> { "Default" };

        private int m_Id;

        public int id => m_Id;

        public string name => IDToName(m_Id);

        public int value => GetLayerValueFromID(m_Id);

        public static SortingLayer[] layers
        {
            get
            {
                SortingLayer[] result = new SortingLayer[names.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i].m_Id = i;
                }
                return result;
            }
        }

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

        public static int GetLayerValueFromID(int id)
        {
            return id;
        }

        public static int GetLayerValueFromName(string name)
        {
            return NameToID(name);
        }

        public static bool IsValid(int id)
        {
            return id >= 0 && id < names.Count;
        }
    }

    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }

    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
        VisibleOutsideMask = 2
    }

    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_SharedMaterials = new Material[0];
        private bool m_InstancedMaterials;
        private string m_SortingLayerName = "Default";
        private MaterialPropertyBlock m_Block;

        public int sortingOrder;
        public bool receiveShadows;
        public bool forceRenderingOff;
        public uint renderingLayerMask = 1;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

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

        public Material[] sharedMaterials
        {
            get => (Material[])m_SharedMaterials.Clone();
            set
            {
                m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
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

        public Material[] materials
        {
            get
            {
                InstanceMaterials();
                return (Material[])m_SharedMaterials.Clone();
            }
            set
            {
                sharedMaterials = value;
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

        public bool HasPropertyBlock()
        {
            return m_Block != null && !m_Block.isEmpty;
        }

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

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            SetPropertyBlock(properties);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (dest == null)
            {
                return;
            }
            if (m_Block != null)
            {
                dest.values.CopyFrom(m_Block.values);
            }
            else
            {
                dest.Clear();
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex)
        {
            GetPropertyBlock(dest);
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
        public bool flipX;
        public bool flipY;
        public SpriteDrawMode drawMode = SpriteDrawMode.Simple;
        public SpriteMaskInteraction maskInteraction = SpriteMaskInteraction.None;
        public float adaptiveModeThreshold = 0.5f;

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

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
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
        public Mesh additionalVertexStreams;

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

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        public float startWidth = 1f;
        public float endWidth = 1f;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public bool useWorldSpace = true;
        public bool loop;
        public int numCornerVertices;
        public int numCapVertices;
        public AnimationCurve widthCurve;

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(m_Positions, positions, n);
            return n;
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time = 5f;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public float minVertexDistance = 0.1f;
        public bool autodestruct;
        public bool emitting = true;
        public int numCornerVertices;
        public int numCapVertices;
        public AnimationCurve widthCurve;

        public int positionCount => 0;

        public void Clear()
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }

    public sealed class SortingGroup : Behaviour
    {
        private string m_SortingLayerName = "Default";

        public int sortingOrder;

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
    }
}
