/*
 * A character-screen button that, after the base selection logic, also sends EventSystem select
 * and deselect events to its own object. Components that handle those events therefore react to
 * controller navigation too. The events are sent even when base returned early for a
 * non-interactable element.
 */
using UnityEngine.EventSystems;

namespace dorvino.code.game.UI
{
    public class UINavigationElementCharacterScreenButton : UINavigationElementButton
    {
        public override void Selected()
        {
            base.Selected();

            PointerEventData data = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(gameObject, data, ExecuteEvents.selectHandler);
        }

        public override void Deselected()
        {
            base.Deselected();

            PointerEventData data = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(gameObject, data, ExecuteEvents.deselectHandler);
        }
    }
}
