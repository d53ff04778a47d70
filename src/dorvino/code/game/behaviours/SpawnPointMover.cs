using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// Moves the spawn point to Zaldezo's registered actor transform whenever this entity teleports.
    /// </summary>
    class SpawnPointMover : DorvinoBehaviour
    {
        public Transform spawnPointToMove;
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId != DorvinoEvents.PositionChanged) return;
            if(spawnPointToMove != null)
            {
                // Zaldezo must be registered with the dialogue system, or zaldezoPosition can be null.
                Transform zaldezoPosition = PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform("Zaldezo");
                spawnPointToMove.position = zaldezoPosition.position;
            }

        }

    }
}
