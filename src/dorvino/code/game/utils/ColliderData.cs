/*
 * 2D collider geometry given as points, edges and a center.
 */
using UnityEngine;

namespace dorvino.code.game.utils {
    public struct ColliderData {
        public Vector2[] Points;
        public Vector2[] Edges;
        public Vector2 Center;
    }
}
