using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;

namespace dorvino.code.game.behaviours.dialogue.triggers
{
    [RequireComponent(typeof(CombatEncounter))]
    public class CombatTrigger : MonoBehaviour, ITrigger
    {
        CombatEncounter encounter;
        void Start()
        {
            encounter = GetComponent<CombatEncounter>();
        }

        public void Trigger(params string[] parameters)
        {
            bool execute = true;

            // With ifNearPlayer, combat starts only if a collider on the Player layer lies within
            // 5 units. Without it, combat always starts.
            if (parameters.Length > 0 && parameters[0] == "ifNearPlayer")
            {
                // NOTE: this is currently too limiting for when player approaches NPC from different direction from where encounter is defined
                Collider2D c = Physics2D.OverlapCircle(transform.position, 5f, (1 << LayerMask.NameToLayer("Player")));
                execute = c != null ? true : false;
            }

            if (execute)
            {
                encounter.StartCombat();
            }
        }
    }
}
