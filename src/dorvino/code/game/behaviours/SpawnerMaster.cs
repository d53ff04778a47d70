/*
 * Counts the entities spawned under this master and reports when the count reaches
 * MaxSpawnedEntities. TrackSpawnedEntity adds each spawned object's Entity component and skips
 * objects without one. Each update drops entries that are destroyed or dead, so HasReachedMax
 * counts only living spawns.
 */
using System.Collections.Generic;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class SpawnerMaster : DorvinoBehaviour
    {
        public int MaxSpawnedEntities = 12;
        /// <summary>
        /// Before anything is tracked, the list is null and this returns false; with the default of
        /// 12, the twelfth living spawn makes it true.
        /// </summary>
        public bool HasReachedMax { get { if (spawnedEntities == null) return false; return spawnedEntities.Count >= MaxSpawnedEntities; } }
        [UnityEngine.HideInInspector]
        public List<Entity> spawnedEntities;

        public void TrackSpawnedEntity(UnityEngine.GameObject go)
        {
            if(spawnedEntities == null)
                spawnedEntities = new List<Entity>();
            var entComp = go.GetComponent<Entity>();
            if (entComp != null)
                spawnedEntities.Add(entComp);
        }

        public override void OnUpdate()
        {
            for (int i = spawnedEntities.Count -1; i >= 0; i--)
            {
                // The == null check also catches Unity objects that have already been destroyed.
                if (spawnedEntities[i] == null || spawnedEntities[i].IsDead)
                {
                    spawnedEntities.RemoveAt(i);
                }
            }
            base.OnUpdate();
        }

        public override void OnDestroy()
        {
            spawnedEntities.Clear();
            base.OnDestroy();
        }

    }
}
