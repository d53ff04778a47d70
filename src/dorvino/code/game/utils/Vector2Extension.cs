/*
 * Adds a Rotate extension that turns a Vector2 counterclockwise about the origin by degrees,
 * returning the rotated copy.
 */
using UnityEngine;
using DG.Tweening;

namespace dorvino.code.game.utils
{
    public static class Vector2Extension
    {
        public static Vector2 Rotate(this Vector2 v, float degrees)
        {
            float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);

            var tx = v.x;
            var ty = v.y;
            // tx and ty hold the old components because v.x changes first; (1,0) rotated 90 gives
            // about (0,1).
            v.x = (cos * tx) - (sin * ty);
            v.y = (sin * tx) + (cos * ty);
            return v;
        }
    }
}
