/*
 * Plays FMOD sounds for a Spine skeleton. Each animation start plays an event built from objectId
 * and the animation name, and each Spine event listed in triggerEvents plays a one-shot sound.
 * Start subscribes both handlers to the AnimationState of the SkeletonAnimation on this same
 * object. Only the animation sound is kept in currentActiveSound; it is stopped when the next
 * animation starts, on disable and on destroy, while event sounds are not tracked.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.game.utils;

/// <summary>
/// Component used by all enemies and the player
/// Handles animation sounds
/// </summary>
public class SpineAnimSounds : MonoBehaviour
{
  [Header("Auto Link")]
  public string objectId;

  public List<string> triggerEvents;

  public bool PlayIdleOnEveryStart;

  public SkeletonAnimation skeletonAnimation;

  private AudioEventInstance currentActiveSound;
  private string currentPlayingAnimation;

  void Start()
  {
    skeletonAnimation = GetComponent<SkeletonAnimation>();
    skeletonAnimation.AnimationState.Event += animation_Event;
    skeletonAnimation.AnimationState.Start += animation_Start;
  }
  protected virtual string GetSfxEventId(string sfx_id)
  {
    // For objectId "wolf" and sfx_id "attack" this yields "event:/sfx/wolf_attack".
    return string.Format("event:/sfx/{0}_{1}", objectId, sfx_id);
  }

  protected AudioEventInstance TryPlaySound(string animationId)
  {
    // An empty objectId turns off every sound for this object.
    if (string.IsNullOrEmpty(this.objectId))
    {
      return AudioEventInstance.Empty;
    }

    string sfxEventId = GetSfxEventId(animationId);

    return DorvinoAudioHelper.TryPlaySoundWithID(sfxEventId, this.gameObject);
  }

  private void StopSound(AudioEventInstance savedEvent)
  {
    if (savedEvent.isValid())
    {
      savedEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
      savedEvent.release();
      savedEvent.clearHandle();
    }

    // Cleared even when no sound was valid, so the next idle start counts as a new animation.
    currentPlayingAnimation = null;
  }

  private void animation_Event(TrackEntry trackEntry, Spine.Event e)
  {
    string eventName = e.Data.name;
    // The returned instance is dropped, so these sounds play to their end and are not stopped
    // here.
    if (triggerEvents.Contains(eventName))
    {
      TryPlaySound(eventName);
    }
  }

  private void animation_Start(TrackEntry trackEntry)
  {
    var animName = trackEntry.Animation.Name;


    // When idle starts again over idle, its sound keeps running rather than restarting, and it is
    // only replayed once it has stopped or become invalid.
    if (!PlayIdleOnEveryStart && currentPlayingAnimation == animName && animName == "idle")
    {
      if (currentActiveSound.isStopped() || !currentActiveSound.isValid())
      {
        currentActiveSound = TryPlaySound(animName);
        currentPlayingAnimation = animName;
      }
      return;
    }

    StopSound(currentActiveSound);

    currentActiveSound = TryPlaySound(animName);
    currentPlayingAnimation = animName;
  }

  private void OnDisable()
  {
    StopSound(currentActiveSound);
  }
  //on death of the enemy
  public void OnDestroy()
  {
    StopSound(currentActiveSound);
  }
}
