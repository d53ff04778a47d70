/*
 * Makes a golden apple pickup. When interacted with, it gives item_golden_apple to the interacting
 * entity, posts its own Destroyed event and hides itself.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    internal class GoldenApple : DorvinoBehaviour
    {
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId)
            {
                case DorvinoEvents.InteractedWith:
                    OnPickupApple(eventArgs);
                    break;
            }
        }

        void OnPickupApple(DorvinoEventArgs eventArgs)
        {
            InteractedWithEventArgs args = eventArgs as InteractedWithEventArgs;
            // The item goes to the entity that interacted, identified by its Id.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ItemReceived,
                    new ItemReceivedEventArgs
                    {
                        EntityId = args.SourceEntity.Id,
                        ItemId = "item_golden_apple"

                    });
            entity.PostSelfEvent(DorvinoEvents.Destroyed, null);

            // The apple is hidden by turning off its animator, if it has one, and its sprite
            // renderer; the GameObject itself stays active.
            TryDisableAnimator(gameObject);

            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.enabled = false;
        }

        void TryDisableAnimator(GameObject go)
        {
            var animator = go.GetComponent<Animator>();
            if (animator)
            {
                animator.enabled = false;
            }
        }
    }
}
