/*
 * When a TresureDigged event reaches this entity, it awards the shovel achievement, spawns a puff
 * effect, drops its loot config at its position with both factors at 1.0, and turns off its circle
 * collider.
 */
using dorvino.code.engine;
using UnityEngine;
using dorvino.code.game.items;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class BuriedTresureBehaviour:DorvinoBehaviour
    {

        public GameObject VFXPuff;
        public LootDropConfig Loot;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId != DorvinoEvents.TresureDigged)
            {
                return;
            }

            TresureDiggedHandler(eventArgs);
        }

        private void TresureDiggedHandler(DorvinoEventArgs eventArgs)
        {
            DorvinoGame.CurrentGame.Achievements.AwardAchievement("achievement.tool_shovel");
            VFXPuff.Spawn(transform.position);

            Loot.DropItems(transform.position, null, 1.0f, 1.0f);
            // Needs a CircleCollider2D on the same object.
            GetComponent<CircleCollider2D>().enabled = false;
        }
    }
}
