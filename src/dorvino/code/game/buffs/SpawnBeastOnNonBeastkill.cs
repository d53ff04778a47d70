/*
 * When the holder kills, with this effect's WeaponType, a victim tagged both "enemy" and
 * "unclean", this rolls ChanceToSpawn percent. On success SpawnFriend places a random prefab from
 * Beasts within 2 units of the holder. SpawnFriend can also add a small puff effect, limit the
 * beast's life with KillAfterTime, and give it FriendlyBuff with the holder as Leader.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs.passives;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Bad Spawn Beast On Non Beast Kill")]
    internal class SpawnBeastOnNonBeastkill : WeaponBuffEffect
    {
        /// <summary>
        /// A percentage from 0 to 100, passed to Chance100.
        /// </summary>
        [Range(0, 100)]
        public float ChanceToSpawn = 1;
        public GameObject VFXPuff;
        public GameObject[] Beasts;
        public Buff FriendlyBuff;

        /// <summary>
        /// When greater than 0, the spawned beast is destroyed after this many seconds. It is also
        /// copied into FriendlyBuff's Lifetime.
        /// </summary>
        public float Lifetime;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.HasKilledOther)
            {
                // Kills with other weapon types, or without hit results, never spawn a beast.
                if(hitResults != null && hitResults.WeaponType == WeaponType)
                {
                    if (other != null)
                    {
                        if (other.HasTag("enemy") && other.HasTag("unclean"))
                        {
                            if (MathHelpers.Chance100(ChanceToSpawn))
                            {
                                SpawnFriend(buffTarget);
                            }
                        }
                    }
                }
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }

        private void SpawnFriend(Entity buffTarget)
        {
            // A random offset up to 2 units from the holder.
            Vector2 pos = Random.insideUnitCircle * 2 ;
            pos += (Vector2)buffTarget.transform.position;
            // Random.Range with ints excludes the upper bound, so any index of Beasts can be
            // picked. Beasts must be non-empty.
            var beastPrefab = Beasts[Random.Range(0, Beasts.Length)];
            var spawned = beastPrefab.Spawn(pos);
            if(VFXPuff)
            {
                var puff= VFXPuff.Spawn(pos);
                // The puff is drawn at half size.
                puff.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            }
            if (Lifetime > 0)
            {
                // Reuses a KillAfterTime already on the prefab, adding one only if missing. A
                // Lifetime of 0 or less leaves any existing one untouched.
                var kill = spawned.GetComponent<KillAfterTime>();
                if(kill)
                {
                    kill.Duration = Lifetime;
                }
                else
                {
                    var killTime = spawned.AddComponent<KillAfterTime>();
                    killTime.Duration = Lifetime;
                }


            }
            if(FriendlyBuff)
            {
                // The spawned beast must have a BuffHolder when FriendlyBuff is set.
                BuffHolder bh = spawned.GetComponent<BuffHolder>();
                bh.AddAndCustomizeBuff(FriendlyBuff, (Buff buff) =>
                {

                    // The added buff must carry a FriendlyBuff component.
                    FriendlyBuff friendlyBuff = buff.GetComponent<FriendlyBuff>();

                    friendlyBuff.Leader = buffTarget;

                    // Set even when Lifetime is 0 or less.
                    buff.Lifetime = Lifetime;

                });
            }
        }
    }
}
