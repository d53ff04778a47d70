/*
 * Acts on dialogue triggers at the Leshy village entrance. When the first parameter names a door,
 * it ends the running conversation and posts a global room transition that puts the player at the
 * matching spawn point. The player is read from player slot zero.
 */
using PixelCrushers.DialogueSystem;
using System;
using System.Linq;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.utils;

public class LeshysVillageEntranceBehaviour : MonoBehaviour, ITriggeredActor
{
    public void Trigger(params string[] parameters)
    {
        Entity playerEntity = Globals.Instance.CurentGameState.GetPlayer(0).Entity;

        // Contains is used rather than equality, so any parameter text including the key matches.
        // Indexing parameters[0] requires at least one parameter.
        if (parameters[0].Contains("go_front_door"))
        {
            DialogueManager.StopConversation();
            // PortalUsed is this object's transform, naming the entrance as the portal the
            // transition came through.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.TransitionToAnotherRoom, new TransitionToAnotherRoomEventArgs() { Entity = playerEntity, SpawnPointName = "LeshysVillageFrontdoor", PortalUsed = (transform) });
        }
        if (parameters[0].Contains("go_back_door"))
        {
            DialogueManager.StopConversation();
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.TransitionToAnotherRoom, new TransitionToAnotherRoomEventArgs() { Entity = playerEntity, SpawnPointName = "LeshysVillageBackdoor", PortalUsed = (transform) });
        }
    }
}
