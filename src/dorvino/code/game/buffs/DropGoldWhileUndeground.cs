/*
 * Drops gold at random intervals while the holder moves with the underground flag set. It
 * subscribes to the holder's own events on apply to watch for the Underground event and
 * unsubscribes on removal. On Update it compares the current position with the one stored on the
 * previous Update; only frames with real movement add elapsed game time, and when the timer
 * reaches currentDropTime a gold pickup spawns and a new delay is drawn between MinTimeDelay and
 * MaxTimeDelay.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.buffs
{
    class DropGoldWhileUndeground : BuffEffect
    {
        [DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;

        private float timelapse;
        private float travelDistance;
        private int currentDropAmount;
        private bool isUnderground;
        private Vector2 previousTargetPosition;
        private Transform targetTransform;
        private CombatMoves cm;

        public float MinTimeDelay = 2f;
        public float MaxTimeDelay = 5f;
        /// <summary>
        /// The first drop waits for this initial 5 of moving time; later delays come from the Min
        /// and Max fields.
        /// </summary>
        private float currentDropTime = 5f;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            cm = buffTarget.GetComponent<CombatMoves>();
            buffTarget.RegisterForEvents(OnEntityEvents);
            targetTransform = buffTarget.transform;
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.Underground && cm.ActiveCombatMove.Settings.Name == TargetCombatMove)
            {
                isUnderground = true;
                previousTargetPosition = targetTransform.position;
            }

            if (eventId == DorvinoEvents.Underground)
            {
                isUnderground = false;
            }
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);

            if (isUnderground && eventId == BuffEvent.Update)
            {
                // Distance covered since the last Update; standing still pauses the timer but does
                // not reset it.
                travelDistance = Vector2.Distance(targetTransform.position, previousTargetPosition);

                if (travelDistance > Mathf.Epsilon)
                {
                    timelapse += DorvinoTime.GetElapsedGameTime(buffTarget);

                    if (timelapse >= currentDropTime)
                    {
                        timelapse = 0f;
                        currentDropTime = UnityEngine.Random.Range(MinTimeDelay, MaxTimeDelay);
                        Globals.Instance.GameActions.SpawnItem(Strings.PickUps.GoldPickUp, buffTarget.transform.position, "drop");
                    }
                }

                // Stored on every underground Update, moving or not, so each comparison spans a
                // single frame.
                previousTargetPosition = targetTransform.position;
            }
        }
    }
}
