/*
 * Switches an NPC from dialogue to combat in two steps, each driven by its own events. A
 * FightActor event hides the start-dialogue root and plays "transition_to_combat". That
 * animation's Complete event turns on state, behaviour tree and movement, drops god mode, sets the
 * Enemy layer and starts the nearby combat encounter.
 */
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
	public class MoneyHaterBehaviour : DorvinoBehaviour
	{
		public GameObject StartDialogueSysRoot;
		public CharacterStats Stats;
		public CharacterState CharState;
		public BehaviourTreeOwner BehaviourTree;

		public void ReadyForBattle() 
		{
			if (StartDialogueSysRoot)
				StartDialogueSysRoot.SetActive(false);

			entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "transition_to_combat", Loop = false, TimeScale = 1f, DoNothingIfSameAnimation = true });
			
		}

		private void StartBattle()
		{
			CharState.enabled = true;
			BehaviourTree.enabled = true;

			entity.MovementEnable(true);

			Stats.GodMode = false;

			gameObject.layer = LayerMask.NameToLayer("Enemy");

			// Searches the grandparent's hierarchy for the encounter. When none is found, the NPC
			// is still set up to fight, but no encounter is started.
			var encounter = transform.parent.parent.GetComponentInChildren<combat.CombatEncounter>(); if (encounter != null) encounter.StartNPCCombat(transform);
		}

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);

			if (eventId == DorvinoEvents.AnimationEvent)
			{
				var eventArgument = eventArgs as AnimationEventArgs;
				if (eventArgument.AnimationName == "transition_to_combat" && eventArgument.AnimationEvent == "Complete")
				{
					StartBattle();
					return;
				}
			}

			if (eventId == DorvinoEvents.FightActor)
			{
				ReadyForBattle();
			}
		}
	}
}
