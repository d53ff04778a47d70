/*
 * Shows a thought when an entity enters this object's sensor. If ThoughtText resolves as a
 * localised string, it posts ThinkOutLoud to the entering entity with this object's position and
 * the forget, position and scale settings. When OverrideDialEncWhileOn is set, it hides a dialogue
 * prompt while enabled, shows it again OverrideWait seconds after an approach, and shows it at
 * once on leave. On leave it also hides its own speech bubble and can deactivate itself.
 * GetReferences spawns that bubble, which PlayerLeft requires.
 */
namespace dorvino.code.game.behaviours
{
  using System.Collections;
  using dorvino.code.engine;
  using dorvino.code.game.ui;
  using dorvino.code.game.utils;

  using UnityEngine;

  public class ThoughtGiver : DorvinoBehaviour
  {
    public SpeechBubble SpeechBubbleGO;
    public Vector2 SpeechBubbleOffset;
    public string Name;
    public string ThoughtText;
    public bool StaticPosition = true;
    public bool HasTail = true;
    public bool TriggerOnSelf = true;
    public float DistanceToForget;
    public float TimeToForget;
    public float OverrideWait = 2.5f;
    public float ScaleMultiplier = 1;
    public bool DisableAfterShowing = false;

    public bool OverrideDialEncWhileOn;
    public GameObject DialToOverridePrompt;


    SpeechBubble speechBubble;

    private void OnEnable()
    {
      // The prompt is hidden each time this component is enabled, so it returns only through the
      // delayed coroutine or PlayerLeft.
      if (OverrideDialEncWhileOn && DialToOverridePrompt)
      {
        DialToOverridePrompt.SetActive(false);
      }
    }

    public override void GetReferences()
    {
      base.GetReferences();
      speechBubble = SpeechBubbleGO.Spawn();
      speechBubble.gameObject.name = "speech_bubble";
      speechBubble.transform.SetParent(transform);
      speechBubble.transform.localPosition = this.SpeechBubbleOffset;
      speechBubble.Hide(true);
    }

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
      base.OnSelfEvent(eventId, eventArgs);

      switch (eventId)
      {
        case DorvinoEvents.SensorEnter:
          PlayerApproached(eventArgs);
          break;
        case DorvinoEvents.SensorExit:
          PlayerLeft();
          break;
      }
    }

    private void PlayerApproached(DorvinoEventArgs eventArgs)
    {
      SensorEventArgs collisionData = eventArgs as SensorEventArgs;

      // The localised text is only a readiness check; the thought carries the key. If the lookup
      // fails, nothing happens, including the prompt override.
      var locReady = LocalizedStrings.TryGetString(this.ThoughtText, out var text);

      if (locReady)
      {

        if (OverrideDialEncWhileOn && DialToOverridePrompt)
        {
          // The prompt coroutine starts before the entering entity is looked up, so the prompt
          // reappears even if that lookup fails.
          StartCoroutine(UseDialogueOverride());
        }

        var insideEntity = Globals.Instance.EntityStore.GetEntityFromId(collisionData.OtherEntityId);
        if(insideEntity == null)
        {
          return;
        }

        // A zero multiplier is treated as unset and permanently replaced with 1 on this component.
        if(ScaleMultiplier == 0f)
        {
          ScaleMultiplier = 1f;
        }

        // The thinker is the entering entity, which receives the thought under its own EntityName.
        insideEntity.PostSelfEvent(DorvinoEvents.ThinkOutLoud, new ThinkOutLoudEventArgs()
        {
          TextKey = this.ThoughtText,
          ThinkerName = insideEntity.EntityName,
          ThoughtOrigin = transform.position,
          DistanceToForget = this.DistanceToForget,
          TimeToForget = this.TimeToForget,
          StaticPosition = this.StaticPosition,
          ScaleMultiplier = this.ScaleMultiplier
        });
      }
    }
    IEnumerator UseDialogueOverride()
    {
      yield return new WaitForSeconds(OverrideWait);
      DialToOverridePrompt.SetActive(true);
    }

    private void PlayerLeft()
    {
      speechBubble.Hide(false);
      if (OverrideDialEncWhileOn && DialToOverridePrompt)
      {
        DialToOverridePrompt.SetActive(true);
      }
      if (DisableAfterShowing)
      {
        // Deactivating happens on leave, not on show. Deactivating the GameObject also stops any
        // running prompt coroutine on this component.
        gameObject.SetActive(false);
      }
    }
  }
}
