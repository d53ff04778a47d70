/*
 * Counts recent hits per entity so a caller can tell whether an entity was hit at least NrHits
 * times within the last TimeToForget of elapsed time. Remember adds one record per hit and Update
 * ages every record and drops expired ones. IsRemembered counts the records left for that entity's
 * Id.
 */
using System;
using System.Collections.Generic;

namespace dorvino.code.engine
{
    [Serializable]
    public class CollisionHitMemory
    {
        public float TimeToForget;
        public float NrHits;

        private List<CollisionHit> collisionList;

        private struct CollisionHit
        {
            public float ElapsedTime;
            public float EntityID;

            public CollisionHit(float EntityID)
            {
                this.EntityID = EntityID;
                ElapsedTime = 0f;
            }
        }

        public CollisionHitMemory()
        {
            collisionList = new List<CollisionHit>();
        }

        public void SetProperties(float timeToForget, float nrHits)
        {
            TimeToForget = timeToForget;
            NrHits = nrHits;
        }

        public void Remember(Entity entity)
        {
            collisionList.Add(new CollisionHit(entity.Id));
        }

        public bool IsRemembered(Entity entity)
        {
            int hitCount = 0;
            foreach (var hit in collisionList)
            {
                if (hit.EntityID == entity.Id)
                {
                    hitCount++;
                }
            }

            if (hitCount == 0)
            {
                return false;
            }

            // With NrHits 2, one live record gives false and two give true. No records give false
            // whatever NrHits is.
            if (hitCount < NrHits)
            {
                return false;
            }

            return true;
        }

        public void Remove(Entity entity)
        {
            collisionList.RemoveAll(x => x.EntityID == entity.Id);
        }

        public void Update(float deltaTime)
        {
            // The loop walks backwards so RemoveAt does not shift records not yet visited.
            // CollisionHit is a struct, so the aged copy must be written back. With TimeToForget
            // 0.5 and steps of 0.2, a record goes 0.2, 0.4, 0.6 and is dropped on the third call.
            for (int i = collisionList.Count - 1; i >= 0; i--)
            {
                var hit = collisionList[i];
                hit.ElapsedTime += deltaTime;
                collisionList[i] = hit;

                if (hit.ElapsedTime >= TimeToForget)
                {
                    collisionList.RemoveAt(i);
                }
            }
        }

        public void Clear()
        {
            collisionList.Clear();
        }
    }
}
