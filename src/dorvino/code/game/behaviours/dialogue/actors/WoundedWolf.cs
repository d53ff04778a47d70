/*
 * Switches a wounded wolf on a dialogue outcome. "ally" turns on its state component, movement and
 * behaviour tree so it can act. "die" plays the violent death animation and moves the object to
 * the Default layer. Any other parameter does nothing.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;
using Spine.Unity;
using UnityEngine;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class WoundedWolf : DorvinoBehaviour, ITriggeredActor
    {
        SkeletonAnimation skeleton;

        void Start()
        {
            skeleton = GetComponent<SkeletonAnimation>();
        }

        public void Trigger(params string[] parameters)
        {
            // Exact string match on the first parameter, which must exist.
            switch (parameters[0])
            {
                case "ally":
                    GetComponent<CharacterState>().enabled = true;
                    entity.MovementEnable(true);
                    GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>().enabled = true;
                    break;
                case "die":
                    DorvinoEventsHelper.ChangeAnimation(entity, "npc_death_violent", false);
                    entity.gameObject.layer = LayerMask.NameToLayer("Default");
                    break;
            }
        }
    }
}
