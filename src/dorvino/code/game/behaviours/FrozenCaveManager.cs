/*
 * Runs a one-time dialogue when something enters the cave's trigger zone. Once that has happened,
 * the dialogue can use Trigger to open the golden forge crafting menu.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.utils;
using dorvino.code.game.behaviours.dialogue.triggers;

namespace dorvino.code.game.behaviours
{
	public class FrozenCaveManager : DorvinoBehaviour, ITrigger
    {
		public GameObject ExitLeft;
		public GameObject ExitRight;

		public Entity DialogueEncounterEntity;

		bool dialogueTriggered = false;

        public void Trigger(params string[] parameters)
        {
            // Dialogue actions are ignored until the trigger zone has fired.
            if (!dialogueTriggered)
			{
				return;
			}

			if (parameters.Length == 0)
			{
				return;
			}

			string action = parameters[0];

			// Opens the menu for the entity tagged zaldezo, not for whatever entered the zone.
			if (action.Equals("forge"))
			{
				Entity playersEntity = Globals.Instance.EntityStore.GetEntityWithTag("zaldezo");
				Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.AddMenu,
					new CraftingUIRequestedArgs
					{
						MenuName = "crafting_menu",
						ForgeType = ForgeType.ForgeTypeGolden,
						PlayerController = playersEntity.GetComponent<PlayerController>(),
					});
			}
        }

        private void OnTriggerEnter2D(Collider2D collision)
		{
			if (dialogueTriggered)
			{
				return;
			}

			// The flag is set before the Entity check, so the first collider to enter uses up the
			// one-shot trigger even if it has no Entity.
			dialogueTriggered = true;

			Entity playersEntity = collision.GetComponent<Entity>();
			if (playersEntity == null)
			{
				return;
			}

			DialogueEncounterEntity.PostSelfEvent(DorvinoEvents.InteractedWith,
				new InteractedWithEventArgs
				{
					SourceEntity = playersEntity,
				});
		}
	}
}
