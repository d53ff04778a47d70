/*
 * A hammer extension that, while the hammer is being called, steers it around its thrower on a
 * circle of the given Radius. It sets a new direction objective on every update and charges the
 * per-second bad-luck rate while it does.
 */
using UnityEngine;
using dorvino.code.game.combat.damagers;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/OrbitOnCall")]
    public class HE_OrbitOnCall : HammerExtension
    {
        public float Radius = 2f;

        public override void OnHammerUpdate(DMG_FlyingHammer hammer)
        {
            if (hammer.IsHammerBeingCalled())
            {
                Vector3 sourcePosition = hammer.AttackData.SourceEntity.transform.position;
                Vector3 hammerPosition = hammer.transform.position;
                Vector3 sourceToHammer = hammerPosition - sourcePosition;
                sourceToHammer.Normalize();

                // Turning the source-to-hammer direction by -10 degrees about the z axis picks a
                // point slightly further along the circle. Steering at that point every frame
                // walks the hammer around the source.
                sourceToHammer = Quaternion.AngleAxis(-10f, new Vector3(0f, 0f, 1f)) * sourceToHammer;

                // For example, with Radius 2 and the hammer 5 units away, the aim point sits 2
                // units from the source. The hammer is therefore drawn inward before it settles
                // into circling.
                Vector3 targetPosition = sourcePosition + sourceToHammer * Radius;
                Vector3 directionToTargetPosition = targetPosition - hammerPosition;
                directionToTargetPosition.Normalize();

                hammer.State.SetObjective(directionToTargetPosition, hammer.BaseSpeed, hammer.DefaultOutgoingSpeed, HammerObjectivesPriority);
                PayBadLuckCost(hammer, true);
            }

            base.OnHammerUpdate(hammer);
        }
    }
}
