/*
 * Finds every active Entity in the scene that carries all the tags in parameter 0, split on '+',
 * and triggers its ITrigger with the '+'-separated values from parameter 1.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours.dialogue.triggers;
using dorvino.code.game.utils;


namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Parameters: Tags (separated by +), TirggerIds (separated by +). Triggers all the objects with the define tags.
	/// </summary>
	public class SequencerCommandTriggerItemsWithTags : SequencerCommand
	{
		public SequencerCommandTriggerItemsWithTags()
		{
		}

		public void Start()
		{
			var tagString = GetParameter(0, string.Empty).Split('+');
			var tags = new TagList(tagString);
			// An empty parameter still yields one empty string, so Trigger always receives at
			// least one entry.
			var triggerPram = GetParameter(1, string.Empty).Trim().Split('+');
			var items = Object.FindObjectsOfType<Entity>();
			foreach (var item in items)
			{
				// An entity must carry all the given tags, not just one of them.
				if (item.HasAllTags(tags))
				{
					var trigger = item.GetComponent<ITrigger>();
					if (trigger != null)
					{
						trigger.Trigger(triggerPram);
					}	
				}
			}
			Stop();
		}
	}
}
