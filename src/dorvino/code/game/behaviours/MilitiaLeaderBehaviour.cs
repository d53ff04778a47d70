/*
 * Controls the militia leader. Each frame it polls two persistent events. LeshyWasKilled freezes
 * the leader's state, AI and movement. ReadyMilitiaLeaderForBattle wakes him with god mode,
 * pathfinding and the Player layer.
 */
using NodeCanvas.BehaviourTrees;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
    public class MilitiaLeaderBehaviour : DorvinoBehaviour
    {
        public void Start()
        {
            // The instance id keys this leader's event processing, so each instance handles events
            // apart.
            UniqueName = base.GetInstanceID().ToString();
        }

        private void Update()
        {
            // Leshy death freezes the leader; event ReadyMilitiaLeaderForBattle later wakes him.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.LeshyWasKilled, UniqueName, OnLeshyKilled);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ReadyMilitiaLeaderForBattle, UniqueName, ReadyMilitiaLeaderForBattle);
        }

        private void OnLeshyKilled(DorvinoEventArgs eventArgs)
        {
            CharState.enabled = false;
            BehaviourTree.enabled = false;
            entity.MovementEnable(false);
        }

        private void ReadyMilitiaLeaderForBattle(DorvinoEventArgs eventArgs)
        {
            CharState.enabled = true;
            BehaviourTree.enabled = true;
            entity.MovementEnable(true);
            Stats.GodMode = true;
            PathfinderBehaviour.enabled = true;
            // On the Player layer the leader takes the player's side.
            gameObject.layer = LayerMask.NameToLayer("Player");
        }

        public CharacterStats Stats;

        public CharacterState CharState;

        public BehaviourTreeOwner BehaviourTree;

        public PathfinderBehaviour PathfinderBehaviour;

        private string UniqueName = "MilitiaLeaderBehaviour";
    }
}
