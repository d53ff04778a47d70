/*
 * When gameplay starts, asks its own entity to start a dialogue conversation; it requires a
 * SpawnDorvinoHut on the same object.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;

namespace dorvino.code.game.behaviours {
    [RequireComponent(typeof(SpawnDorvinoHut))]
	class ExitRoomDorvino : DorvinoBehaviour
	{
		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);

			switch (eventId)
			{
				case DorvinoEvents.GameplayStart:
                {
                    entity.PostSelfEvent(DorvinoEvents.StartDialogueConversation);
                    break;
                }
			}
		}

	} }
