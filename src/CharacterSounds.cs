/*
 * Plays a character's sounds in response to its own events, building each sound path from
 * characterId, packId and an animation or event name. Only the sound started by an animation's
 * Start event is tracked, in currentActiveSound, and it is stopped before the next Start sound, on
 * disable and on destroy; every other sound is fire-and-forget.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.game.utils;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;

public class CharacterSounds : DorvinoBehaviour
{
    [Header("Auto Link")]
    public string characterId;

    public string packId;

    public List<string> oneShotEvents;

    private AudioEventInstance currentActiveSound;

    /// <summary>
    /// Fills characterId from the skeleton data asset name with everything from "_SkeletonData"
    /// onward cut off, so "bear_SkeletonData" gives "bear". The GameObject name is kept when there
    /// is no SkeletonAnimation or the asset name is empty.
    /// </summary>
    [ContextMenu("Set Leshy Stuff")]
    void SetLeshyStuff()
    {
        characterId = gameObject.name;

        SkeletonAnimation skelAnim = GetComponent<SkeletonAnimation>();
        if (skelAnim != null)
        {
            string dataName = skelAnim.SkeletonDataAsset.name;
            if (!string.IsNullOrEmpty(dataName))
            {
                dataName = dataName.Remove(dataName.IndexOf("_SkeletonData"));
                characterId = dataName;
            }
        }

        packId = "characters_dlc_leshy";
    }

    /// <summary>
    /// With packId empty, character "bear" and animation "footstep" give
    /// "event:/characters/bear/bear_footstep"; a non-empty packId takes the place of the characters
    /// segment.
    /// </summary>
    protected virtual string GetCharacterSfxEventId(string animationId)
    {
        if (string.IsNullOrEmpty(packId))
        {
            return $"event:/characters/{characterId}/{characterId}_{animationId}";
        }
        else
        {
            return $"event:/{packId}/{characterId}/{characterId}_{animationId}";
        }
    }

    protected AudioEventInstance TryPlayCharacterSound(string animationId)
    {
        // Without a characterId no path can be built, so an empty instance is returned instead of
        // playing anything.
        if (string.IsNullOrEmpty(characterId))
        {
            return AudioEventInstance.Empty;
        }

        var soundEventID = GetCharacterSfxEventId(animationId);
        return DorvinoAudioHelper.TryPlaySoundWithID(soundEventID, gameObject);
    }

    private void StopSound(AudioEventInstance savedEvent)
    {
        if (savedEvent.isValid())
        {
            savedEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            savedEvent.release();
            savedEvent.clearHandle();
        }
    }

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        if (!enabled)
        {
            return;
        }

        base.OnSelfEvent(eventId, eventArgs);
        if (eventId == DorvinoEvents.Hit)
        {
            TryPlayCharacterSound("onhit");

        }

        if (eventId == DorvinoEvents.AnimationEvent)
        {
            var animationArgs = eventArgs as AnimationEventArgs;
            var animName = animationArgs.AnimationName;
            var eventName = animationArgs.AnimationEvent;


            switch (eventName)
            {
                case "Footstep":
                    TryPlayCharacterSound("footstep");
                    break;

                case "Start":
                    // Stopping first keeps at most one animation-long sound alive; the returned
                    // instance replaces the old one.
                    StopSound(currentActiveSound);
                    currentActiveSound = TryPlayCharacterSound(animName);
                    break;

            }


            // Runs after the switch, so one animation event can play both a footstep or Start
            // sound and a one-shot. The key is lowercased but matched case-sensitively, so list
            // entries must be lowercase: animation "Attack" with event "Hit" matches only
            // "attack_hit".
            if (oneShotEvents != null && oneShotEvents.Count > 0)
            {
                var targetEvent = animName + "_" + eventName;
                targetEvent = targetEvent.ToLower();
                if (oneShotEvents.Contains(targetEvent))
                {
                    TryPlayCharacterSound(targetEvent);
                }
            }

        }
    }

    public override void OnDestroy()
    {
        StopSound(currentActiveSound);
        base.OnDestroy();
    }
    private void OnDisable()
    {

        StopSound(currentActiveSound);
    }

}
