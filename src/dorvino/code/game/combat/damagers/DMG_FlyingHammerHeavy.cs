/*
 * Heavy flying-hammer variant that keeps the hammer's "body" child at its recorded starting local
 * height plus a vault offset after each base steering step. Environment hits call DropToGround
 * instead of the base stop, return and camera shake.
 */
using Spine;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.combat.damagers
{
    class DMG_FlyingHammerHeavy : DMG_FlyingHammer
    {
        private AnimationCurve vaultCurve;
        private Transform body;
        private float initialBodyY;

        public override void SetProperties(DamagerData data, AttackValues damageValues, CombatMoveInstanceData instanceData, float entityNrAttacks)
        {
            base.SetProperties(data, damageValues, instanceData, entityNrAttacks);

            
            vaultCurve = data.MagicHammerHeavyVault;
            body = transform.Find("body");
            // The body and its starting height are captured in SetProperties, so SetProperties
            // must run before any UpdateDirectionAndSpeed.
            initialBodyY = body.transform.localPosition.y;

        }

        protected override void UpdateDirectionAndSpeed()
        {
            base.UpdateDirectionAndSpeed();
            // Only y is rewritten, and x and z of the body's local position are kept.
            var vault = 0;
            var position = body.transform.localPosition;
            position.y = initialBodyY + vault;
            body.transform.localPosition = position;
        }

        protected override void OnHitEnvironment()
        {
            DropToGround();
        }

        void DropToGround()
        {
        }
    }
}
