/*
 * Tracks the player objects and handles bus events about weapons, items and kills. OnStart
 * publishes this instance in Globals and stores each handler in a delegate field. OnUpdate then
 * drains five persistent event queues every frame under the "game_state" reader name. AddPlayer
 * appends a player, pushes its list position into its PlayerController and PlayerSprint, and posts
 * NewPlayerSpawned. The drop and gift handlers remove the item from the current game's player
 * inventory and post InventoryChanged. Gifts are passed on to TradeAnimationsStackController, and
 * received items go to GameActions.AddItem.
 */
using System.Collections.Generic;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;
using dorvino.code.engine;
using dorvino.code.engine.systems;

namespace dorvino.code.game.gameplay
{
    public class GameState : DorvinoSystem
    {
        /// <summary>
        /// A player's position in this list is the player index given to its PlayerController and
        /// PlayerSprint. Entries are only appended in this class.
        /// </summary>
        public List<PlayerReference> Players;

        /// <summary>
        /// Reader name passed to ProcessPersistentEvents for every queue this system drains.
        /// </summary>
        const string UniqueName = "game_state";

        /// <summary>
        /// Filled once in OnStart, so each OnUpdate passes the same delegate instances instead of
        /// converting the method groups again on every call.
        /// </summary>
        DorvinoBusSystem.FrameEventCallback NewWeaponReceived_cb;
        DorvinoBusSystem.FrameEventCallback ItemReceived_cb;
        DorvinoBusSystem.FrameEventCallback ItemDrop_cb;
        DorvinoBusSystem.FrameEventCallback ItemGift_cb;
        DorvinoBusSystem.FrameEventCallback OnEntityKilled_cb;

        /// <summary>
        /// With no players it returns null without logging. An out-of-range index logs an error and
        /// also returns null; for example, with two players, index 2 does this.
        /// </summary>
        public PlayerReference GetPlayer(int playerIndex)
        {
            if (Players.Count == 0)
            {
                return null;
            }

            if (playerIndex < 0 || playerIndex >= Players.Count)
            {
                DorvinoDebug.LogError($"Player with index {playerIndex} was not found");
                return null;
            }

            return Players[playerIndex];
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Other code reaches the players through this reference, for example
            // TradeAnimationsStackController reading Players[0].
            Globals.Instance.CurentGameState = this;

            NewWeaponReceived_cb = NewWeaponReceived;
            ItemReceived_cb = ItemReceived;
            ItemDrop_cb = ItemDrop;
            ItemGift_cb = ItemGift;
            OnEntityKilled_cb = OnEntityKilled;
        }

        protected override void OnUpdate()
        {
            DorvinoBusSystem events = Globals.Instance.Events;
            events.ProcessPersistentEvents(DorvinoEvents.NewWeaponReceived, UniqueName, NewWeaponReceived_cb);
            events.ProcessPersistentEvents(DorvinoEvents.ItemReceived, UniqueName, ItemReceived_cb);
            events.ProcessPersistentEvents(DorvinoEvents.ItemDrop, UniqueName, ItemDrop_cb);
            events.ProcessPersistentEvents(DorvinoEvents.ItemGift, UniqueName, ItemGift_cb);
            events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, UniqueName, OnEntityKilled_cb);
        }

        public void AddPlayer(PlayerReference player)
        {
            // IndexOf right after Add gives the new entry's position, for example 1 when one
            // player was already present. If the same reference was already listed, it gives the
            // earlier position instead.
            Players.Add(player);

            int playerIndex = Players.IndexOf(player);

            // The components are used without null checks, so every player object must carry both
            // PlayerController and PlayerSprint.
            PlayerController playerController = player.GetComponent<PlayerController>();
            playerController.SetPlayerIndex(playerIndex);

            PlayerSprint playerSprint = player.GetComponent<PlayerSprint>();
            playerSprint.SetPlayerIndex(playerIndex);
            
            DorvinoBusSystem events = Globals.Instance.Events;
            // StaticSceneActivator reads this event to request the player UI.
            events.PostPersistentEvent(DorvinoEvents.NewPlayerSpawned, new PlayerRefEventArgs()
            {
                Player = player
            });
        }

        void OnEntityKilled(DorvinoEventArgs eventArgs)
        {
        }

        void NewWeaponReceived(DorvinoEventArgs eventArgs)
        {
            NewWeaponReceivedEventArgs eventData = eventArgs as NewWeaponReceivedEventArgs;
            // The event's EntityId must belong to a registered player, because the index is used
            // directly.
            int playerIndex = GetPlayerIndex(eventData.EntityId);
            var player = Players[playerIndex];

            Entity entity = player.GetComponent<Entity>();
            // Re-posts the event on the player's own entity so components listening on that entity
            // see it too.
            entity.PostSelfEvent(DorvinoEvents.NewWeaponReceived);

            DorvinoDebug.Log($"{player.Name} received weapon {eventData.WeaponName}");
        }

        void ItemReceived(DorvinoEventArgs eventArgs)
        {
            var contentEventData = eventArgs as ItemReceivedEventArgs;

            // Resolves the receiving entity by id and hands the item id and the source entity id
            // to GameActions.AddItem.
            Entity owner = Globals.Instance.EntityStore.GetEntityFromId(contentEventData.EntityId);

            Globals.Instance.GameActions.AddItem(owner, contentEventData.ItemId, contentEventData.SourceEntityId);
        }

        void ItemGift(DorvinoEventArgs eventArgs)
        {
            ItemInventoryActionEventArgs eventData = eventArgs as ItemInventoryActionEventArgs;

            Entity owner = Globals.Instance.EntityStore.GetEntityFromId(eventData.EntityId);

            // The item is always removed from the current game's player inventory; the gifting
            // entity is passed along as the owner.
            Inventory inventory = DorvinoGame.CurrentGame.Player.Inventory;
            inventory.RemoveItem(eventData.Item.Id, owner);
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryChanged, null);

            int targetEntityID = eventData.TargetEntityId;

            // Only queues the animation at the owner's position; it plays once
            // TradeAnimationsStackController is triggered.
            Globals.Instance.TradeAnimationsStackController.GiftItem(eventData.Item.Id, owner.transform.position, eventData.EntityId, targetEntityID);
        }

        void ItemDrop(DorvinoEventArgs eventArgs)
        {
            ItemInventoryActionEventArgs eventData = eventArgs as ItemInventoryActionEventArgs;
            // The dropping entity must be a registered player, because the index is used below to
            // read its MovementData.
            int playerIndex = GetPlayerIndex(eventData.EntityId);
            Entity owner = Globals.Instance.EntityStore.GetEntityFromId(eventData.EntityId);

            var CurrentGame = DorvinoGame.CurrentGame;
            CurrentGame.Player.Inventory.RemoveItem(eventData.Item.Id, owner);

            Globals.Instance.GameActions.ShowNotification(owner.transform.position, NotificationType.ItemPasiveLost, 0, eventData.Item.DisplayName);

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryChanged, null);

            var movementData = Players[playerIndex].GetComponent<MovementData>();
            // A random drop calls the SpawnItem overload without a direction; otherwise the
            // player's Facing is passed so the item is thrown the way the player looks.
            if (eventData.RandomDropDirection)
            {
                Globals.Instance.GameActions.SpawnItem(eventData.Item.Id, movementData.transform.position, "drop");
            }
            else
            {
                Globals.Instance.GameActions.SpawnItem(eventData.Item.Id, movementData.transform.position, movementData.Facing, "drop");
            }
        }

        /// <summary>
        /// Find returns the first player with a matching EntityId, or -1 when none matches; IndexOf
        /// then gives that reference's position.
        /// </summary>
        public int GetPlayerIndex(int entityId)
        {
            var player = Players.Find(x => x.EntityId == entityId);
            if (player == null)
                return -1;

            return Players.IndexOf(player);
        }
    }
}
