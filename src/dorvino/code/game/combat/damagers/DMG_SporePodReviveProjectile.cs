using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.combat.damagers
{
    /// <summary>
    /// Lobbed at a fallen creature; when it splashes, the creature, if still dead, is moved under
    /// spawnParent (when set) and revived.
    /// </summary>
    public class DMG_SporePodReviveProjectile : DMG_BallisticProjectile
    {
        [HideInInspector]
        public Entity TargetCreature;
        [HideInInspector]
        public Transform spawnParent;

        protected override void TriggerSplash(bool disableSpawnOnGround = false, Entity hitTarget = null)
        {
            // Only the first splash revives; the target is cleared so a recycled copy starts empty.
            bool firstSplash = !isAnimatingSplash;
            base.TriggerSplash(disableSpawnOnGround, hitTarget);
            if (!firstSplash || TargetCreature == null)
            {
                return;
            }

            if (TargetCreature.IsDead)
            {
                if (spawnParent != null)
                {
                    TargetCreature.transform.SetParent(spawnParent, true);
                }

                var creatureState = TargetCreature.GetComponent<CharacterState>();
                if (creatureState)
                {
                    creatureState.ReviveNonZaldezoEntity(Strings.Animations.Appear);
                }
            }
            TargetCreature = null;
        }
    }
}
