/*
 * Keeps a pie-slice area around the object filled with up to InstancesCount child copies of a
 * prefab. Initialize re-randomizes the children already present. Each Update tops the child count
 * up to InstancesCount. Every new or reset child is placed at a random point in the slice, with
 * its rotation cleared and any Spine animation started at a random time.
 */
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.effects
{
    public class FillArcAreaWithPrefab : DorvinoBehaviour
    {
        public GameObject Prefab;
        public float Range = 4f;
        public float SpreadAngle = 60;
        public int InstancesCount = 30;

        private int currentInstances;
        private float elapsedTime = 0f;

        void Update()
        {
            elapsedTime += DorvinoTime.GetElapsedTime();
            GenerateInstances();
        }

        public override void Initialize()
        {
            currentInstances = transform.childCount;
            for (int k = 0; k < currentInstances; k++)
            {
                Transform t = transform.GetChild(k);
                RanzomizeProperties(t.gameObject);
            }
        }

        public void GenerateInstances(int maxNewInstances = 1000)
        {
            currentInstances = transform.childCount;
            if (currentInstances >= InstancesCount)
            {
                return;
            }

            // maxNewInstances caps how many are spawned in one call, and the default lets Update
            // fill the whole shortfall at once. Example: 30 wanted and 25 present gives 5 new
            // children.
            int n = Mathf.Min(InstancesCount - currentInstances, maxNewInstances);

            for (int k = 0; k < n; k++)
            {
                GameObject go = Prefab.Spawn(transform);
                RanzomizeProperties(go);
            }
        }

        private void RanzomizeProperties(GameObject go)
        {
            float randomAngle = Random.Range(-SpreadAngle * 0.5f, SpreadAngle * 0.5f) * Mathf.Deg2Rad;
            float value = Random.Range(0, 1f);
            // Taking the square root of a uniform value spreads points evenly over the slice's
            // area, rather than crowding them near the centre.
            float randomRadius = Range * Mathf.Sqrt(value);

            var position = DorvinoMath.GetArcPoint(Vector2.zero, randomAngle, randomRadius);
            
            go.transform.localPosition = position;
            go.transform.rotation = Quaternion.identity;

            SkeletonAnimation animation = go.GetComponent<SkeletonAnimation>();
            if (animation)
            {
                // Advancing each animation by up to half a second keeps the copies from moving in
                // step.
                animation.Update(Random.Range(0f, 0.5f));
            }
        }
    }
}
