/*
 * After a hammer call, waits Delay seconds of game time and then spawns ToCreate at the spot where
 * the call happened, with VFX shown there at once if set. The asset is shared between hammers, so
 * its fields are only working copies. Each method Loads the hammer's tuple from perHammer, changes
 * the fields and Saves them back. OnInit starts each throw fresh, and shot stops a second call on
 * the same throw from paying or spawning again.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/SpawnOnCall")]
    public class HE_SpawnOnCall : HammerExtension
    {
        public GameObject ToCreate;
        public GameObject VFX;
        public float Delay = 0.2f;

        /// <summary>
        /// These flags are kept per hammer, and OnInit resets them for every throw.
        /// </summary>
        private bool StartCoutdownToSpawn;
        private bool shot;
        private float timelapse;
        Vector2 PositionOnCall;
        private readonly Dictionary<DMG_FlyingHammer, (bool, bool, float, Vector2)> perHammer = new Dictionary<DMG_FlyingHammer, (bool, bool, float, Vector2)>();

        private void Load(DMG_FlyingHammer hammer)
        {
            // A hammer with no entry yields the default tuple: both flags false, zero time and
            // Vector2.zero.
            perHammer.TryGetValue(hammer, out var s);
            (StartCoutdownToSpawn, shot, timelapse, PositionOnCall) = s;
        }

        private void Save(DMG_FlyingHammer hammer)
        {
            perHammer[hammer] = (StartCoutdownToSpawn, shot, timelapse, PositionOnCall);
        }

        public override void OnInit(DMG_FlyingHammer hammer)
        {
            base.OnInit(hammer);
            StartCoutdownToSpawn = false;
            timelapse = 0;
            shot = false;
            Save(hammer);
        }

        public override void OnHammerCall(DMG_FlyingHammer hammer)
        {
            Load(hammer);
            if (shot)
                return;

            // Reached only on the first call of a throw, so bad luck is paid once per throw.
            PayBadLuckCost(hammer);

            PositionOnCall = hammer.transform.position;
            StartCoutdownToSpawn = true;
            shot = true;
            Save(hammer);
            if(VFX != null)
            {
                ObjectPoolExtensions.Spawn(VFX, PositionOnCall);
            }
        }

        public override void OnHammerUpdate(DMG_FlyingHammer hammer)
        {
            base.OnHammerUpdate(hammer);
            Load(hammer);

            if (StartCoutdownToSpawn)
            {
                // Uses the hammer entity's game time. Example: Delay 0.2 with 0.1 per update
                // spawns on the second update, then clears the countdown, so each call spawns
                // once.
                timelapse += DorvinoTime.GetElapsedGameTime(hammer.Entity);
                if(timelapse >= Delay)
                {
                        StartCoutdownToSpawn = false;
                        timelapse = 0;
                    ObjectPoolExtensions.Spawn(ToCreate, PositionOnCall);
                }
            }
            Save(hammer);
        }
    }
}
