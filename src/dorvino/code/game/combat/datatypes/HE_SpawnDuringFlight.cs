/*
 * Drops a pooled copy of ToBeSpawned along a flying hammer's path each time it has moved
 * DistanceBetweenSpawns from the last drop point. The asset can serve several hammers at once, so
 * each hammer's last drop point is kept in perHammer. OnInit seeds that point with the throw's
 * start, and OnHammerUpdate compares the hammer's position against it.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.combat.damagers;
using UnityEngine.Rendering;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/SpawnDuringFlight")]

    public class HE_SpawnDuringFlight : HammerExtension
    {
        public GameObject ToBeSpawned;
        public float DistanceBetweenSpawns = 0.5f;
        public bool SpawnOnReturn;


        private Vector2 currentPos;
        /// <summary>
        /// Keyed by hammer, so hammers in flight at the same time keep separate spacing.
        /// </summary>
        private readonly Dictionary<DMG_FlyingHammer, Vector2> perHammer = new Dictionary<DMG_FlyingHammer, Vector2>();

        public override void OnInit(DMG_FlyingHammer hammer)
        {
            base.OnInit(hammer);

            currentPos = hammer.transform.position;
            perHammer[hammer] = currentPos;
        }

        public override void OnHammerUpdate(DMG_FlyingHammer hammer)
        {
            // With SpawnOnReturn false, nothing is dropped while the hammer flies back to its
            // owner.
            var canSpawn = SpawnOnReturn ? true : !hammer.State.IsReturningToOwner;
            perHammer.TryGetValue(hammer, out currentPos);
            // Example: spacing 0.5, last drop at (0,0) and the hammer at (0.6,0) gives a drop at
            // (0.6,0), which becomes the new reference. When spawning is not allowed, the
            // reference does not move.
            if (Vector2.Distance(currentPos, hammer.transform.position) >= DistanceBetweenSpawns)
            {
                if (canSpawn)
                {
                    currentPos = hammer.transform.position;
                    perHammer[hammer] = currentPos;
                    var spawn = ObjectPoolExtensions.Spawn(ToBeSpawned, currentPos);
                }
            }

            base.OnHammerUpdate(hammer);
        }
    }
}
