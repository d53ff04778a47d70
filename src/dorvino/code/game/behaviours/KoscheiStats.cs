/*
 * Replaces willpower loss for Koschei so lethal damage does not kill him while dancing weapons
 * remain. Instead his shield goes up, his hurtbox is disabled and he runs the combat move that
 * teleports him to the furthest weapon.
 */
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.game.combat;

namespace dorvino.code.game.behaviours
{
    public class KoscheiStats : CharacterStats
    {
        private KoscheiBehaviour koscheiBehaviour;
        public float postTeleportWaitForHPBar = 2.0f;

        public override void GetReferences()
        {
            base.GetReferences();

            koscheiBehaviour = GetComponent<KoscheiBehaviour>();
        }

        protected override float ChangeWillpower(float delta, bool isLethal = true, Entity attacker = null, bool godMode = false)
        {
            float old = CurrentWillpower;

            CurrentWillpower += delta;
            // Willpower is clamped to [0, max] and the method returns the change actually applied.
            // Example: 3 willpower taking -5 ends at 0 and returns -3.
            CurrentWillpower = Mathf.Clamp(CurrentWillpower, 0f, this[Stat.MaxWillpower]);


            if (CurrentWillpower <= 0)
            {
               // The count also prunes destroyed weapons; with none left, KillMe runs with the
               // attacker.
               if(koscheiBehaviour.GetDancingWeaponsCount() > 0)
                {
                    koscheiBehaviour.KoscheiShieldBehaviour.EnableShield(true);
                    IsHurtboxDisabled = true;
                    CombatMoves combatMoves = entity.GetComponent<CombatMoves>();
                    combatMoves.ExecuteCombatMove("KoscheiTeleportToFurthestWeapon", "near_death_teleport_start",(1 << LayerMask.NameToLayer("Enemy")));
                }
               else if (koscheiBehaviour.GetDancingWeaponsCount() == 0)
                {
                    KillMe(attacker);
                }
            }

            return CurrentWillpower - old;
        }
        
        
    }
}
