/*
 * Extension helpers for layer-mask tests and pooled spawning. The layer tests check a single bit
 * of the mask, and the pool helpers hand prefabs to ObjectPoolExtensions, with SpawnAsVFX also
 * linking the spawned object to a parent transform.
 */
using UnityEngine;
namespace dorvino.code.game.utils
{
    public static class GameObjectExtensions
    {
        public static bool IsInLayerMask(this GameObject go, LayerMask mask)
        {
            if (go == null)
                return false;

            // Example: layer 3 gives 1 << 3 = 8, so a mask value of 8 or 12 matches and 4 does
            // not.
            return (mask.value & (1 << go.layer)) > 0;
        }

        public static bool ContainsLayer(this LayerMask mask, int layer)
        {
            return (mask.value & (1 << layer)) > 0;
        }

        public static void PreloadInObjectPool(this GameObject prefab, int count = 1)
        {
            if (prefab == null)
                return;

            ObjectPoolExtensions.CreatePool(prefab, count);
        }

        /// <summary>
        /// parentTransform must not be null, since its position is read for the spawn point even
        /// when setParent is false.
        /// </summary>
        public static GameObject SpawnAsVFX(this GameObject prefab, Transform parentTransform, bool setParent = false)
        {
            if (prefab == null)
                return null;

            GameObject vfx = ObjectPoolExtensions.Spawn(prefab, parentTransform.position);

            // worldPositionStays keeps the spawn position unchanged when reparenting.
            if (setParent)
                vfx.transform.SetParent(parentTransform, worldPositionStays: true);

            var isoObj = vfx.GetComponent<IsometricObject>();

            // Set whether or not setParent is true, so the Target link exists even when the object
            // is not reparented.
            if (isoObj)
            {
                isoObj.Target = parentTransform;
            }

            return vfx;
        }
    }
}
