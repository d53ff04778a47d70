/*
 * A pickable item that lives in the world and is driven by self-events. A spawn event sets the
 * item id, loads its sprite, places it and starts a one-shot animation, and a coroutine makes it
 * pickable after a delay. Animation events switch pickability, the collider and movement on and
 * off. A sensor hit while pickable plays the collect animation and posts ItemReceived, and the end
 * of that animation recycles the object. A gift event instead tweens the item from a source to a
 * recipient and posts ItemReceived when the tween finishes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.items;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;
using Random = UnityEngine.Random;

namespace dorvino.code.game.behaviours {
    public class WorldItem : DorvinoBehaviour {
        public string ItemID;
        public float minWaitForPickup = 1.0f;
        public SpriteRenderer ItemSprite;
        /// <summary>
        /// Id whose sprite was last applied. OnUpdate compares it with ItemID to reload on change.
        /// It is set only when loading succeeds, so an id with no item or sprite is retried every
        /// frame.
        /// </summary>
        private string loadedIdemID;
        private Collider2D polyCollider;
        private MovementData movementData;
        private Spine.Unity.SkeletonAnimation skeleton;
        private bool canBePickedUp;
        private bool moving;
        private Vector2 facingAtSpawn;
        public float GiftingTimeScale = 0.5f;
        public Ease GiftingEase = Ease.InBack;

        public override void GetReferences() {
            base.GetReferences();
            movementData = GetComponent<MovementData>();
            skeleton = GetComponent<Spine.Unity.SkeletonAnimation>();
            polyCollider = GetComponent<Collider2D>();
            // The collider starts off and is switched on only by Colliders animation events.
            polyCollider.enabled = false;
        }

        /// <summary>
        /// Loading stops early and leaves loadedIdemID untouched when the item is unknown or has no
        /// sprite. If no renderer is assigned, it looks one up once on the "item_sprite" child.
        /// </summary>
        private void LoadItemID() {
            Item item = Globals.Content.Items.GetById(ItemID);
            if (item == null) {
                return;
            }

            if (item.SpineSprite == null) {
                return;
            }

            if (ItemSprite == null) {
                var itemSpriteTransform = this.transform.FindDeepChild("item_sprite");
                if (itemSpriteTransform != null) {
                    ItemSprite = itemSpriteTransform.GetComponent<SpriteRenderer>();
                }
            }

            if (ItemSprite != null) {
                ItemSprite.sprite = item.SpineSprite;
            }

            loadedIdemID = ItemID;
        }

        protected override void OnGlobalsLoaded() {
            base.OnGlobalsLoaded();
            LoadItemID();
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId) {
                case DorvinoEvents.ItemSpawned:
                    OnItemSpawned(eventArgs);
                    break;
                case DorvinoEvents.ItemGift:
                    OnItemGifted(eventArgs);
                    break;
                case DorvinoEvents.SensorEnter:
                    OnSensorEnter(eventArgs);
                    break;
                case DorvinoEvents.AnimationEvent:
                    OnAnimationEvent(eventArgs);
                    break;
            }
        }

        /// <summary>
        /// Expects AnimationEventArgs. The start of any animation other than Idle clears
        /// pickability, so the collect animation's start locks the item again. The drop,
        /// fall-from-sky and crow-drop animations chain into a looping Idle on completion, and that
        /// Idle's start makes the item pickable.
        /// </summary>
        private void OnAnimationEvent(DorvinoEventArgs eventArgs) {
            var entityArgs = eventArgs as AnimationEventArgs;
            if (entityArgs.AnimationEvent == AnimationEvents.Start) {
                canBePickedUp = entityArgs.AnimationName == Animations.Idle;
            }

            if (entityArgs.AnimationEvent == AnimationEvents.Pickup) {
                canBePickedUp = true;
            }

            if (entityArgs.AnimationEvent == AnimationEvents.Complete) {
                if (entityArgs.AnimationName == Animations.WorldItemDrop ||
                    entityArgs.AnimationName == Animations.WorldItemFallFromSky ||
                    entityArgs.AnimationName == Animations.CrowDropItem) {
                    entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs {
                        AnimationName = Animations.Idle,
                        Loop = true
                    });
                }

                if (entityArgs.AnimationName == Animations.WorldItemCollect) {
                    gameObject.Recycle();
                }
            }

            // An IntParam of 1 enables the collider, and any other value disables it.
            if (entityArgs.AnimationEvent == AnimationEvents.Colliders && polyCollider) {
                polyCollider.enabled = entityArgs.IntParam == 1;
            }

            if (entityArgs.AnimationEvent == AnimationEvents.Translation) {
                // The moving flag gates HandleItemMovement each frame.
                moving = entityArgs.IntParam == 1;
            }
        }

        /// <summary>
        /// After minWaitForPickup seconds the item becomes pickable. The child circle collider is
        /// then turned off for one fixed step and back on, so overlaps that already exist can be
        /// reported again as new contacts.
        /// </summary>
        private IEnumerator MakeItemPickupable() {
            yield return new WaitForSeconds(minWaitForPickup);
            canBePickedUp = true;
            var collider = GetComponentInChildren<CircleCollider2D>();
            if (collider) {
                collider.enabled = false;
                yield return new WaitForFixedUpdate();
                collider.enabled = true;
            }
        }

        /// <summary>
        /// Sensor hits are ignored until the item is pickable. After a pickup, colliders and
        /// movement are disabled so the same item is not collected twice.
        /// </summary>
        private void OnSensorEnter(DorvinoEventArgs eventArgs) {
            if (!canBePickedUp) {
                return;
            }

            // This is a direct cast, so args of another type throw instead of yielding null.
            var senArgs = (SensorEventArgs) eventArgs;

            entity.PostSelfEvent(DorvinoEvents.AnimationChanging,
                new AnimationChangingEventArgs {AnimationName = Animations.WorldItemCollect, Loop = false});

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ItemReceived,
                new ItemReceivedEventArgs {EntityId = senArgs.OtherEntityId, ItemId = ItemID});
            DisableCollider();
        }

        private void DisableCollider() {
            entity.CollidersEnable(false);
            entity.MovementEnable(false);
        }

        private void OnItemSpawned(DorvinoEventArgs eventArgs) {
            // Wrong argument types are logged and ignored, leaving the item unchanged.
            var args = eventArgs as ItemSpawnedEventArgs;
            if (args == null) {
                DorvinoDebug.LogError("Invalid parameters passed to WorldItem spawned");
                return;
            }

            ItemID = args.ItemId;
            LoadItemID();
            StartCoroutine(MakeItemPickupable());

            // A zero direction is replaced by a random mostly-downward one. For example, a roll of
            // 0.3 gives (0.3, -1), which normalizes to about (0.287, -0.958).
            var dir = args.Direction == Vector2.zero
                ? new Vector2(Random.Range(-0.5f, 0.5f), -1).normalized
                : args.Direction;

            transform.position = args.Position;
            // Stored for HandleItemMovement, which pushes the item this way while a Translation
            // event has movement on.
            facingAtSpawn = dir;

            entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs {
                AnimationName = args.Animation,
                Loop = false
            });
        }

        /// <summary>
        /// The tween length is the give animation's duration divided by GiftingTimeScale. At 0.5, a
        /// 0.8 s animation becomes a 1.6 s tween, matching the slowed animation. The destination is
        /// the recipient's position at this moment; the tween does not follow the recipient
        /// afterwards.
        /// </summary>
        private void OnItemGifted(DorvinoEventArgs eventArgs) {
            var args = eventArgs as ItemGiftedEventArgs;

            ItemID = args.ItemId;
            LoadItemID();

            transform.position = args.Source;
            
            var recipient = Globals.Instance.EntityStore.GetEntityFromId(args.DestinationEntityId);
            var animationTime = skeleton.skeleton.Data.FindAnimation(Animations.WorldItemGive).duration;
            animationTime /= GiftingTimeScale;
            var tweener = transform.DOMove(recipient.transform.position, animationTime);
            tweener.SetEase(GiftingEase);
            // The sprite is flipped when the recipient lies to the left of the source position set
            // above.
            skeleton.skeleton.flipX = recipient.transform.position.x - transform.position.x < 0;
            
            // ItemReceived carries the source entity too, and the item is recycled right after
            // posting it.
            tweener.OnComplete(() => {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ItemReceived,
                    new ItemReceivedEventArgs {
                        EntityId = args.DestinationEntityId,
                        ItemId = ItemID,
                        SourceEntityId = args.SourceEntityId
                    });
                DisableCollider();
                gameObject.Recycle();
            });

            entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs {
                AnimationName = Animations.WorldItemGive,
                Loop = false,
                TimeScale = GiftingTimeScale
            });
        }
        

        public override void OnUpdate() {
            base.OnUpdate();
            HandleItemMovement();
            // This catches ItemID changes made outside the spawn and gift handlers, such as edits
            // in the inspector.
            if (loadedIdemID != ItemID) {
                LoadItemID();
            }
        }
        
        /// <summary>
        /// Each frame while moving, the spawn facing is reapplied and the movement data recomputes
        /// its desired speed.
        /// </summary>
        private void HandleItemMovement() {
            if (!moving) {
                return;
            }

            movementData.Facing = facingAtSpawn;
            movementData.ComputeDesiredSpeed();
        }
    }
}
