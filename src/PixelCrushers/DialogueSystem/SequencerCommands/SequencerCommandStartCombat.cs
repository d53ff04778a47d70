using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.map_generation;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Triggers combat without exit. Requires the subject to be in the room with all enemies to be fought.
	/// </summary>
	public class SequencerCommandStartCombat : SequencerCommandDorvinoBase
	{
		public SequencerCommandStartCombat()
		{
		}

		/// <summary>
		/// The room is found above the subject; enemies are then gathered from the dialogue actors
		/// inside it.
		/// </summary>
		protected override void OnStart()
		{
			SetContinueBehaviour(false, true);
			Transform subject = GetSubject(0);
			DorvinoRoom room = subject.GetComponentInParent<DorvinoRoom>();
			if (room)
			{
				var combatTrigger = room.GetComponentInChildren<CombatEncounter>();
				if (combatTrigger)
				{
					combatTrigger.StartCombat();	
				}
				var actors = room.GetComponentsInChildren<DialogueSystem.DialogueActor>();
				
				foreach (var actor in actors)
				{
					var entities = actor.GetComponentsInChildren<Entity>();
					for (int i = 0; i < entities.Length; i++)
					{
						if (entities[i] && entities[i].Tags.HasTag("enemy"))
						{
							// Cleans up death-related state such as loot before the enemy joins
							// the combat.
							entities[i].PostSelfEvent(DorvinoEvents.FightActor); //remove loot etc
							// Moves the enemy into the encounter when a CombatEncounter was found.
							if (combatTrigger)
								combatTrigger.MoveEnemy(entities[i].transform);
						}
					}

				}				
			}
			
			Stop();
		}

		
	}
}
