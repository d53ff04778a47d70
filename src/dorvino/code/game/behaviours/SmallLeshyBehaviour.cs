/*
 * Controls a Leshy boss that starts dormant and keeps a list of its minions. ReadyLeshyForBattle
 * turns on its state, behaviour tree and movement, ends god mode, shows the boss health bar and
 * moves it to the Enemy layer. AddMinion and GetMinionsCount keep and prune the minion list, and
 * destruction posts LeshyWasKilled.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using dorvino.code.game.utils;
namespace dorvino.code.game.behaviours
{
    public class SmallLeshyBehaviour : DorvinoBehaviour
    {
        public Collider2D RaisedShieldCollider;
        public CharacterStats Stats;
        public CharacterState CharState;
        public BehaviourTreeOwner BehaviourTree;
        /// <summary>
        /// Created in Start or AddMinion, whichever runs first, so minions added before Start are
        /// kept.
        /// </summary>
        private List<CharacterStats> MinionsRoot;


        private void Start()
        {
            if (MinionsRoot == null) MinionsRoot = new List<CharacterStats>();
        }

        public void ReadyLeshyForBattle()
        {
            CharState.enabled = true;
            BehaviourTree.enabled = true;
            entity.MovementEnable(true);
            Stats.GodMode = false;
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowBossHealthBar, new ShowBossHealthBarEventArgs() { Entity = entity, CharStats = GetComponent<CharacterStats>() });
            gameObject.layer = LayerMask.NameToLayer("Enemy");
        }

        public int GetMinionsCount()
        {
            if (MinionsRoot == null) return 0;
            // Walks backwards so that RemoveAt does not shift entries not yet visited. Minions at
            // 0 willpower or below are dropped for good: minions with 5, 0 and 2 willpower leave
            // two entries, and the method returns 2.
            for (int i = MinionsRoot.Count - 1; i >= 0; i--)
            {
                if (MinionsRoot[i].CurrentWillpower <= 0f)
                {
                    MinionsRoot.RemoveAt(i);
                }
            }
            return MinionsRoot.Count;

        }

        public void AddMinion(GameObject Minion)
        {
            if (MinionsRoot == null) MinionsRoot = new List<CharacterStats>();
            MinionsRoot.Add(Minion.GetComponent<CharacterStats>());
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId != DorvinoEvents.Destroyed) return;

            EntityKilledEventHandler(eventArgs);
        }

        private void EntityKilledEventHandler(DorvinoEventArgs eventArgs)
        {
            // Posted with null arguments.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.LeshyWasKilled, null);
        }
    }
}
