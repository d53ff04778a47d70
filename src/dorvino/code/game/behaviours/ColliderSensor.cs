/*
 * Turns this GameObject into a trigger sensor. GetReferences finds or adds a CircleCollider2D and
 * sets its radius and offset, then Unity's trigger callbacks turn colliders carrying CollisionTag
 * entering and leaving into SensorEnter and SensorExit events. Those events go to Owner when it is
 * assigned, otherwise to the entity field.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    using dorvino.code.engine;

    internal class ColliderSensor : DorvinoBehaviour
    {
        [Tooltip("If left unassigned the component will trigger a persistent global event")]
        [Header("Entity on which to call SelfEvent")]
        public Entity Owner;

        public string CollisionTag = "Player";

        public float Radius;

        [Tooltip("Collider is relative to this object if specified")]
        public Transform TransformOffset;

        public override void GetReferences()
        {
            base.GetReferences();

            CircleCollider2D myCollider = gameObject.GetComponent<CircleCollider2D>();

            if (myCollider == null)
            {
                myCollider = gameObject.AddComponent<CircleCollider2D>();
            }

            myCollider.isTrigger = true;
            myCollider.radius = Radius;
            // The offset is the planar distance from this object to TransformOffset; for example,
            // TransformOffset at (3, 2) and this object at (1, 1) give (2, 1). Without
            // TransformOffset the circle stays centred.
            myCollider.offset = TransformOffset != null ? (Vector2)TransformOffset.transform.position - (Vector2)transform.position : Vector2.zero;
            // normal NPC greeting specifics
            if (gameObject.GetComponent<GreetingMessage>() != null && Globals.Instance)
            {
                // Objects with a GreetingMessage replace the Radius field with the global greeting
                // radius.
                myCollider.radius = Globals.Instance.GameFeelTweakables.GreetingBubbleRadius;
            }

        }

        /// <summary>
        /// Relies on the collider that GetReferences found or created, so call it only after
        /// GetReferences has run.
        /// </summary>
        public void UpdateColliderRadius(float radius)
        {
            CircleCollider2D myCollider = gameObject.GetComponent<CircleCollider2D>();

            myCollider.radius = radius;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag != CollisionTag)
            {
                return;
            }

            ThrowEvent(DorvinoEvents.SensorEnter, CreateEventArgs(other));
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (other.tag != CollisionTag)
            {
                return;
            }

            ThrowEvent(DorvinoEvents.SensorExit, CreateEventArgs(other));
        }

        private void ThrowEvent(uint eventId, SensorEventArgs eventArgs)
        {
            if (Owner == null)
            {
                entity.PostSelfEvent(eventId, eventArgs);
            }
            else
            {
                Owner.PostSelfEvent(eventId, eventArgs);
            }
        }

        private SensorEventArgs CreateEventArgs(Collider2D other)
        {
            // Colliders with the matching tag are expected to carry an Entity, since its Id is
            // read below.
            Entity otherEntity = other.GetComponent<Entity>();
            SensorEventArgs eventArgs = new SensorEventArgs();
            // Tag and EntityId describe the sensor's own entity, not the collider that entered.
            eventArgs.Tag = entity.Tags;
            eventArgs.EntityId = entity.Id;
            eventArgs.OtherEntityId = otherEntity.Id;

            return eventArgs;
        }
    }
}
