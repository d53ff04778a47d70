/*
 * Gives an insect critter a biome-specific skin and, when it is destroyed, scatters smaller flies
 * around it. Start reads the first environment tag of the current map and looks up a Spine skin
 * for it, falling back to farms and bumblebee. Initialize keeps the collider off for the first
 * half second. On Destroyed, each spawned fly gets a random spot near this one. That spot must lie
 * inside the parent room's bounds and away from the obstacle layers.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using dorvino.code.game.utils;
using dorvino.code.game.map_generation;
using Spine;
using System.Collections;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
    internal class FlyBehaviour : DorvinoBehaviour
    {
        public GameObject spawnedFlyPrefab;
        public int spawnedFlyCount = 0;

        /// <summary>
        /// Single-slot buffer handed to GetTagsList; only element 0 is read afterwards.
        /// </summary>
        string[] environmentTags = new string[1];

        private int obstacleLayers;
        /// <summary>
        /// Maps an environment tag to a skin name; any tag not listed here gets bumblebee.
        /// </summary>
        private static Dictionary<string, string> skins = new Dictionary<string, string>
        {
            {"farms", "bumblebee"},
            {"forest", "beetle"},
            {"swamp", "firefly"},
            {"creepy_forest", "moth"},
            {"corrupted_forest", "beetle"}
        };

        private const float SpawnRadius = 2;
        private const float FlySpaceRadius = 0.75f;

        /// <summary>
        /// Bounds of the parent room; stays null when there is no DorvinoRoom parent, and spawning
        /// then skips the room check.
        /// </summary>
        Rect? roomRekt;
        public void Start()
        {
            DorvinoRoom _room = GetComponentInParent<DorvinoRoom>();
            if (_room)
                roomRekt = _room.GetRekt();

            obstacleLayers = LayerMask.GetMask("EnvironmentBox", "EnvironmentGap", "Default");

            
            SkeletonAnimation skeletonAnimation = GetComponent<SkeletonAnimation>();

            if ((DorvinoGame.CurrentGame != null) && (DorvinoGame.CurrentGame.MapTransition != null) 
                && (DorvinoGame.CurrentGame.MapTransition.CurrentMapData != null))
            {
                DorvinoGame.CurrentGame.MapTransition.CurrentMapData.EnvironmentTag.GetTagsList(environmentTags);
            }

            // If no map data was available, slot 0 is still null, so the tag falls back to farms.
            if ((environmentTags == null) || ((environmentTags != null) && (environmentTags[0] == null)))
            {
                environmentTags = new string[] { "farms" };
            }


            if (!skins.TryGetValue(environmentTags[0], out var skin))
                skin = "bumblebee";

            skeletonAnimation.skeleton.SetSkin(skin);
        }

        public override void Initialize()
        {
            var flyCollider = GetComponent<Collider2D>();
            flyCollider.enabled = false;
            StartCoroutine(ActivateCollidersLater(flyCollider, 0.5f));
        }

        IEnumerator ActivateCollidersLater(Collider2D flyCollider, float time)
        {
            yield return new WaitForSeconds(time);
            flyCollider.enabled = true;
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId)
            {
                case DorvinoEvents.Destroyed:
                    if (spawnedFlyPrefab != null)
                        for (var i = 0; i < spawnedFlyCount; i++)
                        {
                            SpawnFly();
                        }
                    break;

            }
        }

        void SpawnFly()
        {
            Vector3 spawnPoint = Vector3.zero;
            bool valid = false;
            // Allows up to ten random tries; if all of them fail, the last candidate is used
            // anyway.
            int count = 10;
            while (!valid && count > 0)
            {
                count--;
                valid = true;

                // Each try picks an offset of up to SpawnRadius units, for example (0.6, -1.2). It
                // is rejected if it falls outside the room bounds or if any obstacle collider lies
                // within FlySpaceRadius of it.
                spawnPoint = UnityEngine.Random.insideUnitCircle * SpawnRadius;
                if (roomRekt != null && !roomRekt.Value.Contains(transform.position + spawnPoint))
                    valid = false;

                if (Physics2D.OverlapCircle(transform.position + spawnPoint, FlySpaceRadius, obstacleLayers))
                    valid = false;
            }

            
            var fly = spawnedFlyPrefab.Spawn(transform.position + spawnPoint);
            // New flies become siblings of this one under the same parent.
            fly.transform.SetParent(transform.parent);
        }
    }
}
