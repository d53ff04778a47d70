/*
 * Detects the player near a secret room's treasure and reports the entrance as found. On enable,
 * it sizes its trigger circle to the room and, after one second, hides the parent's
 * "action_sensor" prompt. When the player enters the trigger, it posts SecretRoomPortalFound once,
 * then shows the prompt only if IsZaldezoInsideThisRoom returns true for the enclosing room.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class SecretRoomTreasureSensor : MonoBehaviour
    {
        private Entity selfEntity;
        private bool entranceAlreadyFound = false;
        private GameObject prompt;
        public float activationSensorRadius = 10f;
        private CircleCollider2D coll;
        private DorvinoRoom room;
        /// <summary>
        /// Smallest radius the trigger circle is given.
        /// </summary>
        private float minColliderSize = 2f;

        void OnEnable()
        {
            selfEntity = GetComponent<Entity>();
            TweakColliderSize();
            StartCoroutine(TurnOffInteractionSensor());
            
        }

        private void TweakColliderSize()
        {
            coll = GetComponent<CircleCollider2D>();
            room = GetComponentInParent<DorvinoRoom>();
            // With no enclosing room or no circle collider, the radius stays as set in the
            // inspector.
            if (room == null || coll == null) return;
            var roomBounds = room.GetComponent<BoxCollider2D>().bounds;
            bool isInside = roomBounds.Intersects(coll.bounds);
            if (isInside)
            {
                var xPosDistance = Mathf.Abs(coll.transform.position.x - roomBounds.center.x);
                var yPosDistance = Mathf.Abs(coll.transform.position.y - roomBounds.center.y);
                
                // The radius becomes the distance to the room edge along the axis on which the
                // collider lies farther from the room centre. For a room 20 wide and 10 tall, with
                // the collider 6 right and 1 up from centre, this gives |10 - 6| = 4, then Max(4,
                // 2) = 4.
                var colliderSize = xPosDistance > yPosDistance ? Mathf.Abs((roomBounds.size.x / 2) - xPosDistance) : Mathf.Abs((roomBounds.size.y / 2) - yPosDistance);


                coll.radius = Mathf.Max(colliderSize, minColliderSize);


            }
        }

        IEnumerator TurnOffInteractionSensor()
        {
            // The one-second wait comes before the search of the parent hierarchy for the prompt.
            yield return new WaitForSeconds(1);
            prompt = transform.parent.FindDeepChild("action_sensor").gameObject;
            if(prompt){
                prompt.SetActive(false);
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag != "Player") return;
            // Invoke calls the check by method name 0.1 seconds after entry, so renaming
            // CheckForZaldezoLocation breaks it without a compile error.
            Invoke("CheckForZaldezoLocation", 0.1f);
        }
        private void CheckForZaldezoLocation()
        {
            // The found event is posted only on the first check for this component; later entries
            // only update the prompt.
            if (!entranceAlreadyFound) {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.SecretRoomPortalFound, new EntityRefEventArgs { entity = selfEntity });
                entranceAlreadyFound = true;
            }
            DorvinoRoom room = GetComponentInParent<DorvinoRoom>();
            if (room && prompt)
            {
                if (room.IsZaldezoInsideThisRoom())
                {

                    prompt.SetActive(true);
                }
                else
                    prompt.SetActive(false);
            }
        }
    }
}
