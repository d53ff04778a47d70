/*
 * Pushes an entity away from the buff target when the configurable BuffEvent fires for a melee
 * hit. The pushback event carries PushbackDistance, the target's position as the pusher position,
 * the shared pushback curve and the target's Weight stat. PushbackType and PushDirection are not
 * set here.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - pushback on event")]
    class PushbackOnEvent : BuffEffect
    {
        public BuffEvent Event;
        public float PushbackDistance = 4;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            // Event is chosen per instance in the inspector. Any event passes only when its hit
            // results are melee and another entity is supplied.
            if (eventId == Event && hitResults.IsMelee && other != null)
            {
                other.PostSelfEvent(DorvinoEvents.PushbackEvent, new PushbackEventArgs
                {
                    Distance = PushbackDistance,
                    PusherPosition = (Vector2)buffTarget.transform.position,
                    PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackCurve,
                    PusherWeight = buffTarget.GetComponent<CharacterStats>()[Stat.Weight]
                });
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
