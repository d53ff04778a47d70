/*
 * Serializable prefab placement: a prefab reference plus position, scale and rotation vectors.
 */
using System;
using UnityEngine;

namespace dorvino.code.game.map_generation {
    [Serializable]
    public struct RoomObject
    {
        public GameObject PrefabLink;
        public Vector3 Position;
        public Vector3 Scale;
        public Vector3 Rotation;
    }
}
