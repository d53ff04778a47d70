/*
 * Carries one attack's configuration: source, move settings, direction, target layers, power-shot
 * flag and move target. Configure fills all of these in at once.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.components.attackdata
{
    [System.Serializable]
    public class AttackData : DorvinoComponent
    {
        public Entity SourceEntity;
        public CombatMoveData CombatMoveSettings;
        public Vector2 Direction = Vector2.right;
        public Vector2 PointOfContact;
        public LayerMask TargetMask;
        public bool Powershot;
        public Transform MoveTarget;

        /// <summary>
        /// combatMoveSettings must not be null. Friendly fire adds the source's own layer to the
        /// mask, so with targets on layer 8 and the source on layer 9 the mask becomes (1 &lt;&lt;
        /// 8) | (1 &lt;&lt; 9) = 768. AffectDestructibles adds the Hitable_Environment layer, and
        /// PointOfContact is reset to zero.
        /// </summary>
        public void Configure(Entity source, CombatMoveData combatMoveSettings, Vector2 direction, LayerMask targetMask, Transform moveTarget)
        {
            this.SourceEntity = source;
            this.CombatMoveSettings = combatMoveSettings;
            this.TargetMask = targetMask;

            if (this.CombatMoveSettings.FriendlyFireOn)
            {
                this.TargetMask |= (1 << this.SourceEntity.gameObject.layer);
            }

            if(this.CombatMoveSettings.AffectDestructibles)
            {
                this.TargetMask |= (1 << LayerMask.NameToLayer("Hitable_Environment"));
            }

            this.Direction = direction;
            this.Powershot = combatMoveSettings.Powershot;
            this.PointOfContact = new Vector2();

            this.MoveTarget = moveTarget;
        }
    }
}
