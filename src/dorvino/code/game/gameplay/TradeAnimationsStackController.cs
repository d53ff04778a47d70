/*
 * Queues gift animations and plays them one at a time. GiftItem appends entries, and a
 * StartTradeStackAnimation event starts the first entry not yet triggered. From then on, Update
 * starts the next untriggered entry each time the accumulated game time exceeds AnimationDelay.
 * Each ItemReceived event removes the oldest entry, and playback stops once the list is empty.
 * ReturnSoldItems puts the items of all queued entries back into the player inventory and clears
 * the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine.systems;
using dorvino.code.engine;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.gameplay
{
    public class TradeAnimationsStackController : MonoBehaviour
    {
        /// <summary>
        /// Measured in the units of DorvinoTime.GetElapsedGameTime. At 0.1 with steps of 0.016, the
        /// next animation starts on the seventh frame, when the total reaches 0.112.
        /// </summary>
        public float AnimationDelay = 0.1f;
        string uniqueName = "TradeAnimationsStackController";

        DorvinoBusSystem.FrameEventCallback ItemReachedDestination_cb;
        DorvinoBusSystem.FrameEventCallback TriggerAnimation_cb;

        /// <summary>
        /// Set by the first trigger and cleared only when the list becomes empty.
        /// </summary>
        private bool isDuringAnimation = false;
        private float timelapse = 0;
        /// <summary>
        /// Used first-in first-out: entries are appended at the end and removed at index 0.
        /// </summary>
        List<TradeAnimation> TradeAnimationsStack;
        /// <summary>
        /// The first player's entity; its game time paces the delay. It is set each time an
        /// animation starts.
        /// </summary>
        Entity playerEntity;

        // Start is called before the first frame update
        void Start()
        {
            // The list is created here, so GiftItem, ReturnSoldItems and ItemsInStack need Start
            // to have run first.
            TradeAnimationsStack = new List<TradeAnimation>();
            ItemReachedDestination_cb = ItemReachedDestination;
            TriggerAnimation_cb = TriggerAnimation;
        }

        // Update is called once per frame
        void Update()
        {
            // Each ItemReceived event removes the oldest queued entry, whichever item it concerns.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ItemReceived, uniqueName, ItemReachedDestination_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.StartTradeStackAnimation, uniqueName, TriggerAnimation_cb);

            TriggerAnimationIfAvialable();
        }

        public void ReturnSoldItems()
        {
            // Entries without an item, shown as coins, add nothing back. Every entry is cleared,
            // including ones already animating.
            foreach(var TradeAnimation in TradeAnimationsStack)
            {
                if (TradeAnimation.Item == null)
                    continue;
                Inventory inventory = DorvinoGame.CurrentGame.Player.Inventory;
                inventory.AddItem(TradeAnimation.Item.Id);
            }
            TradeAnimationsStack.Clear();
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryChanged, null);
        }

        public void GiftItem(string ItemID, Vector2 Position, int SourceID = 0, int TargetID = 0, bool forceSavePostAnim = false)
        {
            var item = Globals.Content.Items.GetById(ItemID);
            var TradeAnimation = new TradeAnimation();
            TradeAnimation.WasTriggered = false;
            TradeAnimation.Item = item;
            TradeAnimation.Position = Position;
            TradeAnimation.SourceID = SourceID;
            TradeAnimation.TargetID = TargetID;
            TradeAnimation.ForceSavePostAnim = forceSavePostAnim;
            TradeAnimationsStack.Add(TradeAnimation);
        }

        public void TriggerAnimationIfAvialable()
        {
            // Nothing advances until TriggerAnimation has set isDuringAnimation.
            if (isDuringAnimation == true)
            {
                if (TradeAnimationsStack.Count > 0)
                {
                    timelapse += DorvinoTime.GetElapsedGameTime(playerEntity);
                    if (timelapse > AnimationDelay)
                    {
                        TriggerAnimation(null);
                        // The counter is reset to 0 rather than reduced by the delay, so any time
                        // beyond the delay is dropped.
                        timelapse = 0;
                    }
                }
                else
                {
                    isDuringAnimation = false;
                    timelapse = 0;
                }
            }
        }

        void TriggerAnimation(DorvinoEventArgs eventArgs)
        {
            if (TradeAnimationsStack.Count > 0)
            {
                // Scans from the front and starts only the first untriggered entry; if all have
                // started, the call does nothing.
                for (var i = 0; i < TradeAnimationsStack.Count; i++)
                {
                    if (!TradeAnimationsStack[i].WasTriggered)
                    {
                        TradeAnimationsStack[i].WasTriggered = true;
                        isDuringAnimation = true;
                        // Always uses the player at index 0, so at least one player must be
                        // registered.
                        playerEntity = Globals.Instance.CurentGameState.Players[0].GetComponent<Entity>();

                        GameObject itemGO = Globals.Content.Items.WorldItemTemplate.Spawn();

                        // DestroyImmediate removes all 2D colliders of the spawned copy within
                        // this call, before the gift event is posted.
                        var myColliders = itemGO.GetComponentsInChildren<Collider2D>();
                        foreach (var collider in myColliders)
                        {
                            DestroyImmediate(collider);
                        }
                        Entity itemEntity = itemGO.GetComponent<Entity>();
                        // A null Item falls back to the "item_coin_pickup" id.
                        itemEntity.PostSelfEvent(DorvinoEvents.ItemGift, new ItemGiftedEventArgs {
                            ItemId = TradeAnimationsStack[i].Item != null ? TradeAnimationsStack[i].Item.Id : "item_coin_pickup",
                            Source = TradeAnimationsStack[i].Position,
                            SourceEntityId = TradeAnimationsStack[i].SourceID,
                            DestinationEntityId = TradeAnimationsStack[i].TargetID
                        });
                        if (TradeAnimationsStack[i].ForceSavePostAnim)
                        {
                            // The save runs 3 seconds after this animation starts, measured by
                            // WaitForSeconds in scaled time.
                            StartCoroutine(SaveGamePostTrade());
                        }
                        return;
                    }
                }
            }
        }

        IEnumerator SaveGamePostTrade()
        {
            yield return new WaitForSeconds(3f);
            DorvinoGame.MetaData.GameSaves.SaveCurrentGame(true);
        }

        void ItemReachedDestination(DorvinoEventArgs eventArgs)
        {
            // An empty list is left unchanged.
            if(TradeAnimationsStack.Count > 0)
                TradeAnimationsStack.RemoveAt(0);
        }

        public int ItemsInStack()
        {
            return TradeAnimationsStack.Count;
        }
    }
}
