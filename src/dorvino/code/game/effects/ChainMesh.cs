/*
 * Draws a flat textured strip between two points, built as a quad from two triangles.
 * GetReferences creates the mesh and caches the renderer's material. Init sets the strip width and
 * an offset added to both ends. Each UpdateStartEndPositions call then rebuilds the four corners,
 * uploads them again and sets the shader's horizontal tiling from the strip length. Init must run
 * before the first update, or the strip has zero width.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.effects
{
    class ChainMesh : DorvinoBehaviour
    {
        public Sprite HookSprite;
        private float meshWidth;
        private Vector2 endPosition;
        private Vector2 startPosition;
        private Vector3[] vertices;
        private Vector2[] uvs;
        private int[] triangles;
        private Mesh mesh;
        private Material material;
        private Vector2 handOffset;

        public override void GetReferences()
        {
            base.GetReferences();
            vertices = new Vector3[4];
            // Triangles 0-1-2 and 0-2-3 cover the quad. The UV at each index matches the corner
            // order built in UpdateVertices: indices 0 and 1 sit at the start edge with u=0, and 2
            // and 3 sit at the end edge with u=1.
            triangles = new[] { 0, 1, 2, 0, 2, 3 };
            uvs = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };

            var meshFilter = GetComponent<MeshFilter >();
            mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.uv = uvs;
            mesh.triangles = triangles;
            meshFilter.mesh = mesh;

            material = GetComponent<MeshRenderer>().material;
        }


        public void Init(float meshWidth, Vector2 offset)
        {
            this.meshWidth = meshWidth;
            handOffset = offset;
        }

        public void UpdateStartEndPositions(Vector2 startPosition, Vector2 endPosition)
        {
            this.endPosition = endPosition + handOffset;
            this.startPosition = startPosition + handOffset;
            UpdateVertices();
            SetVertices();
            SetShaderTiling();
        }

        private void SetVertices()
        {
            // Clearing first drops the old triangle data, so the vertex array can be assigned
            // without Unity checking the old indices against it. The triangles are then set again.
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.uv = uvs;
            mesh.triangles = triangles;
        }

        private void SetShaderTiling()
        {
            var mag = (endPosition - startPosition).magnitude;
            // The strip length divided by the sprite's width gives the repeat count. Example: a
            // length of 3 with a sprite 0.5 wide gives tiling 6, so the texture repeats six times
            // along the chain.
            var tiling = mag / HookSprite.bounds.size.x;
            material.SetFloat("_TilingX", tiling);
        }

        private void UpdateVertices()
        {
            var vectorBetween = endPosition - startPosition;
            var dir = vectorBetween.normalized;
            var magnitude = vectorBetween.magnitude;

            // Builds the quad along +x from the origin, as long as the distance and centred on the
            // x axis. It then rotates the quad to the direction and moves it to the start point.
            // Example: start (0,0), end (0,2) and width 1 give an angle of 90, so corner 2 at
            // (2,0.5) ends at (-0.5,2).
            vertices[0] = new Vector3(0, -meshWidth / 2, 0);
            vertices[1] = new Vector3(0, meshWidth / 2, 0);
            vertices[2] = new Vector3(magnitude, meshWidth / 2, 0);
            vertices[3] = new Vector3(magnitude, -meshWidth / 2, 0);

            var rotationAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            for (var i = 3; i >= 0; i--)
            {
                vertices[i] = Quaternion.AngleAxis(rotationAngle, Vector3.forward) * vertices[i] +
                              (Vector3) startPosition;
            }
        }
    }
}
