/*
 * Base world charm. OnActivated subscribes OnPreprocessEvent to the global event bus and
 * OnDeactivated unsubscribes it, so calls must be paired: activating twice fires the handler twice
 * per event, and a missing deactivation leaves it attached. OnEvent and OnPreprocessEvent do
 * nothing here.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.scriptableobjects
{
    [CreateAssetMenu(
    menuName = "Dorvino/Charms/WorldCharmDefinition"
    )]
    public class WorldCharmDefinition : CharmDefinition
    {
        public virtual void OnActivated()
        {
            Globals.Instance.Events.OnPreprocessEvent +=  OnPreprocessEvent;
        }

        public virtual void OnDeactivated()
        {
            Globals.Instance.Events.OnPreprocessEvent -= OnPreprocessEvent;
        }

        public virtual void OnEvent(
            BuffEvent eventId,
            Entity target,
            Entity other = null) { }

        public virtual void OnPreprocessEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
        }
    }
}
