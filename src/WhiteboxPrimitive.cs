/*
 * Treats the PolygonCollider2D points as the shape of a placeholder object. The reset methods
 * overwrite those points, and GenerateMeshFromCollider triangulates them through WhiteboxUtils
 * into a vertex-colored mesh on the same object, also moving any child TextMeshPro label to the
 * shape's center. The mesh is rebuilt in Awake, which ExecuteInEditMode also runs in the editor;
 * the reset methods do not rebuild it themselves. Context menu commands rename the object or strip
 * away everything but the collider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using dorvino.code.engine;

[ExecuteInEditMode, SelectionBase, RequireComponent(typeof(PolygonCollider2D))]
public class WhiteboxPrimitive : MonoBehaviour
{
    public Color color = Color.white;
    PolygonCollider2D myCollider;

    [SortingLayer]
    public int SortingLayer;
    private bool dirty;
    /// <summary>
    /// Sum of every point's x plus y from the last CheckColliderDirty call.
    /// </summary>
    private float colliderHash;
    // Start is called before the first frame update
    void Start()
    {
        myCollider = GetComponent<PolygonCollider2D>();
    }

    public void ResetToShape(int sides)
    {
        if (myCollider == null)
        {
            myCollider = GetComponent<PolygonCollider2D>();
        }

        // Only the collider points change here; call GenerateMeshFromCollider afterwards to update
        // the visible mesh.
        myCollider.CreatePrimitive(sides, Vector2.one, Vector2.zero);
    }

    public void ResetToSimpleSquare()
    {
        if (myCollider == null)
        {
            myCollider = GetComponent<PolygonCollider2D>();
        }

        // Corners at ±1 give a 2 by 2 square around the origin, listed clockwise, so Area returns
        // -4 and Triangulate reverses the vertex order.
        Vector2[] points = new Vector2[4];

        points[0] = new Vector2(-1, -1);
        points[1] = new Vector2(-1,  1);
        points[2] = new Vector2( 1, 1);
        points[3] = new Vector2( 1, -1);
        myCollider.points = points;
    }

    public void ResetToRect(Vector2 size)
    {
        if (myCollider == null)
        {
            myCollider = GetComponent<PolygonCollider2D>();
        }

        Vector2[] points = new Vector2[4];

        // The component-wise product halves the size into corner offsets, e.g. size (4, 2) gives
        // corners at (±2, ±1).
        points[0] = new Vector2(-1, -1) * size * 0.5f;
        points[1] = new Vector2(-1,  1) * size * 0.5f;
        points[2] = new Vector2( 1, 1) * size * 0.5f;
        points[3] = new Vector2( 1, -1) * size * 0.5f;
        myCollider.points = points;
    }

    /// <summary>
    /// Runs when an inspector value changes in the editor.
    /// </summary>
    void OnValidate()
    {
        dirty = true;
    }

    public void CheckColliderDirty()
    {
        if (myCollider == null)
        {
            myCollider = GetComponent<PolygonCollider2D>();
        }

        float hash = 0.0f;

        foreach (var p in myCollider.points)
        {
            hash += p.x + p.y;
        }

        // A changed sum sets dirty and stores the new sum; an equal sum leaves dirty untouched.
        if (hash != colliderHash)
        {
            dirty = true;
            colliderHash = hash;
        }
    }

    void Awake()
    {
        GenerateMeshFromCollider();
    }

    [ContextMenu("ItsAPod")]
    public void RenamePod()
    {
        gameObject.name = "pod_" + gameObject.GetInstanceID();
    }

    [ContextMenu("ConvertToColliderAndRename")]
    public void ConvertToColliderAndRename()
    {
        gameObject.name = "collider_" + gameObject.GetInstanceID();
        ConvertToCollider();
    }

    [ContextMenu("ConvertToCollider")]
    public void ConvertToCollider()
    {
        // Walks backwards because DestroyImmediate removes each child at once and would shift the
        // later indices.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Transform child = transform.GetChild(i);
            GameObject.DestroyImmediate(child.gameObject);
        }

        var meshRend = gameObject.GetComponent<MeshRenderer>();
        if (meshRend != null)
            GameObject.DestroyImmediate(meshRend);

        var meshFilter = gameObject.GetComponent<MeshFilter>();
        if (meshFilter != null)
            GameObject.DestroyImmediate(meshFilter);

        var entity = gameObject.GetComponent<dorvino.code.engine.Entity>();
        if (entity != null)
            GameObject.DestroyImmediate(entity);

        // Removing this component last leaves the object with the collider and any components not
        // destroyed above.
        GameObject.DestroyImmediate(this);
    }

    [ContextMenu("MeshFromCollider")]
    public void GenerateMeshFromCollider()
    {
        // Looked up directly instead of through the cached field, since Awake calls this before
        // Start sets that field.
        PolygonCollider2D collider = GetComponent<PolygonCollider2D>();

        Vector2[] points = collider.points;

        // Indices come back three per triangle and point into points; fewer than 3 points give
        // none.
        var tris = WhiteboxUtils.Triangulate(points);

        Vector3[] verts = new Vector3[points.Length];
        for (int i = 0; i < verts.Length; i++)
        {
            verts[i] = new Vector3(points[i].x, points[i].y, 0);
        }

        Vector2[] uvs = new Vector2[points.Length];
        Color[] colors = new Color[points.Length];
        for (int i = 0; i < uvs.Length; i++)
        {
            // UVs equal the local coordinates, so a point at (2, 1) samples UV (2, 1).
            uvs[i] = points[i];
            colors[i] = color;
        }

        Mesh mesh = new Mesh();
        mesh.name = name + "_mesh" + GetInstanceID();
        mesh.vertices = verts;
        mesh.triangles = tris;
        mesh.uv = uvs;
        mesh.colors = colors;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        
        var meshRend = gameObject.GetComponent<MeshRenderer>();
        if (meshRend == null)
        {
            meshRend = gameObject.AddComponent<MeshRenderer>();
        }

        var meshFilter = gameObject.GetComponent<MeshFilter>();
        if (meshFilter == null)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }

        meshFilter.mesh = mesh;
        meshFilter.sharedMesh = mesh;
        meshRend.sortingLayerID = SortingLayer;

        var label = GetComponentInChildren<TextMeshPro>();

        // The label goes to the collider's world-space bounds center, with z one less than the
        // object's.
        var labelPosition = collider.bounds.center;
        labelPosition.z = transform.position.z - 1;
        if (label != null)
        {
            label.transform.position = labelPosition;
        }
    }
}

public class WhiteboxUtils : MonoBehaviour
{
    /// <summary>
    /// Ear clipping: V lists the remaining vertices counterclockwise, and each pass tests the
    /// corner at consecutive positions u, m, w. A valid ear emits (V[u], V[m], V[w]) and drops m,
    /// which gives n - 2 triangles for a simple polygon.
    /// </summary>
    public static int[] Triangulate(Vector2[] points)
    {
        List<int> indices = new List<int>();

        int n = points.Length;
        if (n < 3)
            return indices.ToArray();

        int[] V = new int[n];
        // A positive signed area means the points are already counterclockwise; otherwise V walks
        // them backwards, e.g. the clockwise square becomes 3, 2, 1, 0.
        if (Area(points) > 0)
        {
            for (int v = 0; v < n; v++)
                V[v] = v;
        }
        else
        {
            for (int v = 0; v < n; v++)
                V[v] = (n - 1) - v;
        }

        int nv = n;
        // count limits the tries without finding an ear to 2 * nv; when it runs out, the triangles
        // found so far are returned instead of looping forever.
        int count = 2 * nv;
        int m = nv - 1;
        while (nv > 2)
        {
            if ((count--) <= 0)
            {
                return indices.ToArray();
            }

            // Positions wrap around V, so the first pass tests u = nv - 1, m = 0, w = 1.
            int u = m;
            if (nv <= u)
                u = 0;

            m = u + 1;
            if (nv <= m)
                m = 0;

            int w = m + 1;
            if (nv <= w)
                w = 0;

            if (Snip(points, u, m, w, nv, V))
            {
                int a, b, c, s, t;

                a = V[u];
                b = V[m];
                c = V[w];

                indices.Add(a);
                indices.Add(b);
                indices.Add(c);

                // Shifts the later entries down one place to remove position m.
                for (s = m, t = m + 1; t < nv; s++, t++)
                {
                    V[s] = V[t];
                }
                nv--;

                count = 2 * nv;
            }
        }

        // Reversing the list turns each counterclockwise triangle clockwise, the winding Unity
        // draws as front-facing when looking along +z.
        indices.Reverse();
        return indices.ToArray();

    }

    /// <summary>
    /// Shoelace formula giving the signed area, positive for counterclockwise points; the first
    /// pair is the closing edge from the last point to the first.
    /// </summary>
    private static float Area(Vector2[] points)
    {
        int n = points.Length;
        float A = 0.0f;
        int p, q;

        for (p = n - 1, q = 0; q < n; p = q++)
        {
            Vector2 pval = points[p];
            Vector2 qval = points[q];
            A += pval.x * qval.y - qval.x * pval.y;
        }
        return (A * 0.5f);
    }

    /// <summary>
    /// Accepts the corner as an ear only when it turns left and no other remaining vertex lies in
    /// or on the triangle.
    /// </summary>
    private static bool Snip(Vector2[] points, int u, int v, int w, int n, int[] V)
    {
        int p;

        Vector2 A = points[V[u]];
        Vector2 B = points[V[v]];
        Vector2 C = points[V[w]];

        // This is the z of the cross product AB x AC; a value below Mathf.Epsilon means a reflex
        // or collinear corner.
        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
            return false;

        for (p = 0; p < n; p++)
        {
            if ((p == u) || (p == v) || (p == w))
                continue;

            Vector2 P = points[V[p]];
            if (InsideTriangle(A, B, C, P))
                return false;
        }

        return true;
    }

    /// <summary>
    /// P counts as inside when it lies left of or on each edge of the counterclockwise triangle, so
    /// boundary points are inside.
    /// </summary>
    private static bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x;
        ay = C.y - B.y;
        bx = A.x - C.x;
        by = A.y - C.y;
        cx = B.x - A.x;
        cy = B.y - A.y;
        apx = P.x - A.x;
        apy = P.y - A.y;
        bpx = P.x - B.x;
        bpy = P.y - B.y;
        cpx = P.x - C.x;
        cpy = P.y - C.y;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }

}
