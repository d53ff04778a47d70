/*
 * When interacted with, gifts itemId from this entity to the interacting entity through the trade
 * animation stack. It then starts that stack's animation with a persistent event and hides
 * itemRoot if one is set.
 */
namespace dorvino.code.game.behaviours
{
    using UnityEngine;

    using dorvino.code.engine;
    using dorvino.code.game.utils;

    [RequireComponent(typeof(InteractionPrompt))]
    public class TakeItemBehaviour : DorvinoBehaviour
    {
        [SerializeField] InteractionPrompt prompt;
        [SerializeField] string itemId;
        [SerializeField] GameObject itemRoot;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.InteractedWith)
            {
                var args = eventArgs as InteractedWithEventArgs;

                Globals.Instance.TradeAnimationsStackController.GiftItem(itemId, transform.position, this.entity.Id, args.SourceEntity.Id);
                // The gift is queued before the start event is posted, so the animation run
                // includes this item.
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartTradeStackAnimation, null);

                if(itemRoot)
                {
                    itemRoot.SetActive(false);
                }
            }
        }
    }
}
