/*
 * A hammer extension that, on each hit, posts a pushback event to the hit entity. The event
 * carries the configured distance, the hammer's position as the push origin, the global pushback
 * curve and the thrower's Weight stat.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/TargetPushback")]
    public class HE_Pushback : HammerExtension
    {
        public float PushbackDistance = 2f;

        public override void OnHammerHit(DMG_FlyingHammer hammer, Entity other, Vector2 direction)
        {
            PushbackEventArgs pushbackEventData = new PushbackEventArgs();
            pushbackEventData.Distance = PushbackDistance;
            pushbackEventData.PusherPosition = hammer.transform.position;
            pushbackEventData.PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackCurve;
            // This needs a source entity that has CharacterStats; the weight is read from the
            // thrower, not from the hammer.
            pushbackEventData.PusherWeight = hammer.AttackData.SourceEntity.GetComponent<CharacterStats>()[Stat.Weight];
            other.PostSelfEvent(DorvinoEvents.PushbackEvent, pushbackEventData);
        }
    }
}
