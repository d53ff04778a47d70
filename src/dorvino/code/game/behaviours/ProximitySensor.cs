/*
 * Posts InteractedWith to TargetEntity when a collider with the target tag enters the trigger.
 * With AffectEntireRoom set, it does so instead when the player enters the room that contains the
 * sensor. If the entering player's controller is disabled, a coroutine checks again every half
 * second until the controller is enabled, and leaving the trigger stops that check.
 * userInProximitySensor blocks repeated entries until the collider exits. With SingleUsage set,
 * the sensor fires only once.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    public class ProximitySensor : DorvinoBehaviour {
        public string TargetColliderTag = "Player";
        public Entity TargetEntity;

        public bool SingleUsage;
        public bool AffectEntireRoom;

        bool wasTriggerd = false;

        bool userInProximitySensor = false;

        /// <summary>
        /// Key passed to ProcessPersistentEvents. Every sensor uses the same string.
        /// </summary>
        private string UniqueId = "ProximitySensor";

        // Coroutine trigger

        Coroutine availabilityCor;

        void OnTriggerEnter2D (Collider2D collision) {
            // Skips entry when someone is already inside, the tag differs, a single-use sensor has
            // fired, or room mode is on.
            if (userInProximitySensor == true || collision.tag != TargetColliderTag || (SingleUsage && wasTriggerd) || AffectEntireRoom)
                return;

            // The collider is expected to carry an Entity component.
            Entity subject = collision.GetComponent<Entity> ();

            PlayerController controller = subject.GetComponent<PlayerController> ();

            if (controller != null && controller.enabled == false)
            {
                // A disabled controller postpones the entry until the controller comes back.
                availabilityCor = StartCoroutine (CheckPlayerAvailability (controller, subject));
            }
            else
            {
                HandleEnter (subject);
            }
        }

        void HandleEnter (Entity subject)
        {
            userInProximitySensor = true;
            wasTriggerd = true;

            TargetEntity.PostSelfEvent (DorvinoEvents.InteractedWith, new InteractedWithEventArgs () {
                SourceEntity = subject
            });
        }

        void HandleExit ()
        {
            userInProximitySensor = false;
            // Stopping the stored coroutine cancels a pending delayed entry when the player leaves
            // first.
            if(availabilityCor != null)
                        StopCoroutine (availabilityCor);
        }

        void OnTriggerExit2D (Collider2D collision) {
            if (collision.tag != TargetColliderTag)
                return;

            if (AffectEntireRoom)
                return;

            HandleExit ();
        }

        public override void OnUpdate ()
        {
            base.OnUpdate ();

            if (!AffectEntireRoom)
                return;

            if (SingleUsage && wasTriggerd)
                return;

            // In room mode, PlayerEnteredRoom events are processed every update until the
            // single-use sensor has fired.
            Globals.Instance.Events.ProcessPersistentEvents (DorvinoEvents.PlayerEnteredRoom, UniqueId, OnPlayerEnteredRoom);
        }

        void OnPlayerEnteredRoom (DorvinoEventArgs eventArgs)
        {
            DorvinoRoomArgs args = eventArgs as DorvinoRoomArgs;

            DorvinoRoom parentRoom = GetComponentInParent<DorvinoRoom> ();
            if (parentRoom != args.Room) // It's not OUR room, event came from other room.
                return;

            // Room mode always reports the entity tagged "zaldezo" as the source.
            Entity player = Globals.Instance.EntityStore.GetEntityWithTag ("zaldezo");

            HandleEnter (player);
        }

        IEnumerator CheckPlayerAvailability (PlayerController controller, Entity playerEntity)
		{
			yield return new WaitForSeconds (.5f);

			if (controller != null)
			{
				if (controller.enabled == false)
				{
                    // Restarts itself and stores the new handle, so HandleExit always stops the
                    // current check. If the controller is gone, the check ends silently.
                    availabilityCor = StartCoroutine (CheckPlayerAvailability (controller, playerEntity));
				}
				else
				{
					HandleEnter (playerEntity);
				}
			}
		}
    }
}
