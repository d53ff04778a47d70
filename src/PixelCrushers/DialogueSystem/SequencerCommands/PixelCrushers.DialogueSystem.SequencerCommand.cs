/*
 * Sequencer commands that let Dialogue System sequences change the game: they move items, equip
 * gear, fade the screen, move actors, change rooms or chapters, and open crafting, salvage and
 * gift menus. Commands derived directly from SequencerCommand do all their work in Start and call
 * Stop at once. Those derived from SequencerCommandDorvinoBase begin in OnStart. They then poll
 * persistent events on the Globals.Instance event bus in OnUpdate, or listen to an Entity, and
 * call EndCommand once the awaited event arrives. Shared game state is reached through
 * Globals.Instance and DorvinoGame.CurrentGame. The gift screens hand their results back to the
 * dialogue through the Lua variables received_item and no_of_gifts.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    using PixelCrushers.DialogueSystem;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.engine.systems;
    using dorvino.code.game;
    using dorvino.code.game.behaviours;
    using dorvino.code.game.behaviours.dialogue;
    using dorvino.code.game.behaviours.dialogue.actors;
    using dorvino.code.game.gameplay;
    using dorvino.code.game.items;
    using dorvino.code.game.map_generation;
    using dorvino.code.game.UI;
    using dorvino.code.game.user_data;
    using dorvino.code.game.utils;

    /// <summary>
    /// Asks the Vendor on subject 0 to duplicate an item for the Entity on subject 1. Parameter 2
    /// is the item id, and parameter 3 is the duplication number, which defaults to 0 when absent.
    /// </summary>
    public class SequencerCommandDuplicateItem : SequencerCommand
    {
        private Vendor vendor;
        private Entity buyer;
        private string itemID;
        private int duplicationNo;

        public SequencerCommandDuplicateItem()
        {
        }

        public void Start()
        {
            this.vendor = base.GetSubject(0, null).GetComponent<Vendor>();
            this.buyer = base.GetSubject(1, null).GetComponent<Entity>();
            this.itemID = base.GetParameter(2, null);
            this.duplicationNo = base.GetParameterAsInt(3, 0);
            // If either component is missing, the command logs a warning and ends without any
            // duplication.
            if ((this.vendor == null) || (this.buyer == null))
            {
                DorvinoDebug.LogWarning("SequencerCommandDuplicateItem: Invalid vendor and buyer");
                base.Stop();
                return;
            }
            this.vendor.DuplicateItem(this.vendor, this.buyer, this.itemID, this.duplicationNo);
            // UpdateResponses makes the Dialogue System re-evaluate the current response menu, so
            // responses whose conditions depend on the new item are refreshed.
            DialogueManager.UpdateResponses();
            base.Stop();
        }
    }

    /// <summary>
    /// Equips the magic item whose id is in parameter 1 through the current game's player
    /// inventory. Subject 0 only supplies the Entity passed to EquipMagicItem.
    /// </summary>
    public class SequencerCommandEquipItem : SequencerCommand
    {
        public SequencerCommandEquipItem()
        {
        }

        public void Start()
        {
            Transform subject = base.GetSubject(0, null);
            Entity subjectEntity = subject.GetComponent<Entity>();
            string item = base.GetParameter(1, null);
            // The equip call is skipped when this item is already the equipped one, so running the
            // command twice has no further effect.
            if ((DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem == null) || (DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem != item))
            {
                DorvinoGame.CurrentGame.Player.Inventory.EquipMagicItem(subjectEntity, item);
            }
            base.Stop();
        }
    }

    /// <summary>
    /// Equips a weapon by id in the same way as the magic-item command, fetching the Weapon from
    /// the player's inventory with GetTool.
    /// </summary>
    public class SequencerCommandEquipWeapon : SequencerCommand
    {
        public SequencerCommandEquipWeapon()
        {
        }

        public void Start()
        {
            Transform subject = base.GetSubject(0, null);
            Entity subjectEntity = subject.GetComponent<Entity>();
            string itemId = base.GetParameter(1, null);
            // The comparison is by Id, so a tool with the same id counts as already equipped. A
            // null EquippedTool always leads to an equip.
            if ((DorvinoGame.CurrentGame.Player.Inventory.EquippedTool == null) || (DorvinoGame.CurrentGame.Player.Inventory.EquippedTool.Id != itemId))
            {
                Weapon tool = DorvinoGame.CurrentGame.Player.Inventory.GetTool(itemId);
                DorvinoGame.CurrentGame.Player.Inventory.EquipWeapon(subjectEntity, tool);
            }
            base.Stop();
        }
    }

    /// <summary>
    /// Starts the quest fade to black with a null target. OnStart contains no end call.
    /// </summary>
    public class SequencerCommandFadeToBlack : SequencerCommandDorvinoBase
    {
        public SequencerCommandFadeToBlack()
        {
        }

        protected override void OnStart()
        {
            base.SetContinueBehaviour(true, true, false);
            if (Globals.Instance)
            {
                Globals.Instance.CameraTransitions.QuestFadeToBlack(null);
            }
        }
    }

    /// <summary>
    /// Fades to black, waits until the screen is pitch black, then moves an actor onto a tagged
    /// entity in its own room and ends.
    /// </summary>
    public class SequencerCommandFadeToBlackAndMove : SequencerCommandDorvinoBase
    {
        private const string FadeToBlackAndMove = "FadeToBlackAndMove";

        public SequencerCommandFadeToBlackAndMove()
        {
        }

        /// <summary>
        /// Runs once the fade has reached full black (event FadeToBlackPitchBlack arrives with this command's key),
        /// so the move happens off screen. Parameters: subject 0 is the actor to move, parameter 1
        /// is the destination tag, and parameter 2 (default false) moves the subject's parent
        /// instead of the subject.
        /// </summary>
        private void MoveOnPitchBlack(DorvinoEventArgs args)
        {
            Transform subject = base.GetSubject(0, null);
            if (subject == null)
            {
                Debug.LogError("MoveActorParentToItemWithTag: missing subject");
            }
            else
            {
                string tag = base.GetParameter(1, null);
                if ((tag == null) || tag.Equals(string.Empty))
                {
                    Debug.LogError("MoveActorParentToItemWithTag: missing destination tag");
                }
                else
                {
                    // Only the room above the subject in the hierarchy is searched. An actor
                    // outside any DorvinoRoom is reported as an error.
                    DorvinoRoom room = subject.GetComponentInParent<DorvinoRoom>();
                    if (room == null)
                    {
                        Debug.LogError("MoveActorParentToItemWithTag: missing room");
                    }
                    else
                    {
                        Entity[] roomEntities = room.GetComponentsInChildren<Entity>();
                        Transform destination = null;
                        // Each tagged entity overwrites destination, so when several match, the
                        // last one returned by GetComponentsInChildren wins.
                        foreach (Entity entity in roomEntities)
                        {
                            if (entity.HasTag(tag))
                            {
                                destination = entity.transform;
                            }
                        }
                        if (destination == null)
                        {
                            Debug.LogError("MoveActorParentToItemWithTag: missing destination");
                        }
                        else
                        {
                            bool moveParent = base.GetParameterAsBool(2, false);
                            // With parameter 2 true, the subject's parent is moved, which carries
                            // the subject and all its siblings along.
                            Transform parent = moveParent ? subject.parent : subject;
                            if (parent == null)
                            {
                                Debug.LogError("MoveActorParentToItemWithTag: missing subject parent");
                            }
                            else
                            {
                                Transform encounterParent = null;
                                // The room's DialogueEncounter is parented directly under the room
                                // during the move. Unity keeps world position when a parent is
                                // reassigned, so an encounter nested under the moved transform
                                // stays where it was.
                                DialogueEncounter encounter = room.GetComponentInChildren<DialogueEncounter>();
                                if (encounter != null)
                                {
                                    encounterParent = encounter.transform.parent;
                                    encounter.transform.parent = room.transform;
                                }
                                parent.position = destination.position;
                                // The encounter goes back under its former parent, again keeping
                                // its world position.
                                if (encounterParent != null)
                                {
                                    encounter.transform.parent = encounterParent;
                                }
                                // Only a successful move ends the command. Each error branch above
                                // just logs and returns.
                                base.EndCommand();
                            }
                        }
                    }
                }
            }
        }

        protected override void OnStart()
        {
            // The fade starts once here. The move itself waits for the pitch-black event in
            // OnUpdate.
            if (Globals.Instance)
            {
                Globals.Instance.CameraTransitions.QuestFadeToBlack(null);
            }
        }

        protected override void OnUpdate()
        {
            if (Globals.Instance)
            {
                // This is polled every frame with a key equal to the FadeToBlackAndMove constant's
                // text, and MoveOnPitchBlack runs for each matching event processed.
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.FadeToBlackPitchBlack, "FadeToBlackAndMove", new DorvinoBusSystem.FrameEventCallback(MoveOnPitchBlack));
            }
        }
    }

    /// <summary>
    /// Gifts copies of an item from the Entity on subject 0 to the Entity on subject 1 through the
    /// trade animation stack. It can optionally force a save after each gift.
    /// </summary>
    public class SequencerCommandGiftItem : SequencerCommand
    {
        private Entity sourceActorEntity;
        private Entity destinationActorEntity;
        private string itemId;
        private bool forceSaveAfterGifting;
        /// <summary>
        /// The initial value of 1 is always replaced in Start.
        /// </summary>
        private int amount = 1;

        public SequencerCommandGiftItem()
        {
        }

        public void Start()
        {
            this.sourceActorEntity = base.GetSubject(0, null).GetComponent<Entity>();
            this.destinationActorEntity = base.GetSubject(1, null).GetComponent<Entity>();
            this.itemId = base.GetParameter(2, null);
            this.forceSaveAfterGifting = base.GetParameterAsBool(3, false);
            // A missing parameter 4 yields 0 here, which the clamp below raises to 1.
            this.amount = base.GetParameterAsInt(4, 0);
            // The value -1 means gift every copy the current game's player holds, counted from the
            // player's inventory rather than from subject 0. For example, 5 in inventory queues 5
            // gifts, and 0 in inventory queues none.
            if (this.amount == -1)
            {
                this.amount = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(this.itemId);
            }
            else
            {
                // Any other value is kept between 1 and 9999: 0 becomes 1, 3 stays 3, and 20000
                // becomes 9999.
                this.amount = Mathf.Clamp(this.amount, 1, 0x270f);
            }
            // Each pass queues one gift animation starting at the source's current position. The
            // queued animations only start with the event posted after the loop.
            for (int i = 0; i < this.amount; i++)
            {
                Globals.Instance.TradeAnimationsStackController.GiftItem(this.itemId, this.sourceActorEntity.transform.position, this.sourceActorEntity.Id, this.destinationActorEntity.Id, this.forceSaveAfterGifting);
            }
            // This event is posted even when the loop queued nothing.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartTradeStackAnimation, null);
            base.Stop();
        }
    }

    /// <summary>
    /// Gifts one item chosen at random from those matching the tags in parameter 2.
    /// </summary>
    public class SequencerCommandGiftItemWithTags : SequencerCommand
    {
        private Entity sourceActorEntity;
        private Entity destinationActorEntity;
        private string[] tags;

        public SequencerCommandGiftItemWithTags()
        {
        }

        public void Start()
        {
            this.sourceActorEntity = base.GetSubject(0, null).GetComponent<Entity>();
            this.destinationActorEntity = base.GetSubject(1, null).GetComponent<Entity>();
            // Tags are separated by '+', so "ore+rare" becomes the two tags "ore" and "rare".
            this.tags = base.GetParameter(2, null).Split(new char[] { '+' });
            List<Item> items = Globals.Content.Items.GetItemsWithTags(new TagList(this.tags), null).ToList<Item>();
            // When no item matches the tags, the command ends without a gift.
            if (items.Count<Item>() == 0)
            {
                base.Stop();
            }
            else
            {
                // The chance of each item is weighted by its SpawnProbability, drawn with Unity's
                // Random.Range. A null pick also ends without a gift.
                Item item = items.RandomWeightedElement(x => x.SpawnProbability, UnityEngine.Random.Range);
                if (item == null)
                {
                    base.Stop();
                }
                else
                {
                    // Exactly one gift is queued and then started, without forcing a save.
                    Globals.Instance.TradeAnimationsStackController.GiftItem(item.Id, this.sourceActorEntity.transform.position, this.sourceActorEntity.Id, this.destinationActorEntity.Id, false);
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartTradeStackAnimation, null);
                    base.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Sends the Entity on subject 0 to a named spawn point through a room transition.
    /// </summary>
    public class SequencerCommandGoToSpawnPoint : SequencerCommand
    {
        public SequencerCommandGoToSpawnPoint()
        {
        }

        public void Start()
        {
            Transform subject = base.GetSubject(0, null);
            Entity subjectEntity = subject.GetComponent<Entity>();
            string spawnPointName = base.GetParameter(1, null);
            // A missing subject or an empty spawn point name only stops the command.
            if ((subject == null) || string.IsNullOrEmpty(spawnPointName))
            {
                base.Stop();
            }
            else
            {
                // The command stops first, then the conversation ends, and only then is the
                // transition event posted with the subject's Entity and the spawn point name.
                base.Stop();
                DialogueManager.StopConversation();
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.TransitionToAnotherRoom, new TransitionToAnotherRoomEventArgs { 
                    Entity = subjectEntity,
                    SpawnPointName = spawnPointName
                });
            }
        }
    }

    /// <summary>
    /// Ends the current chapter, either into a named chapter sequence or back to the village.
    /// </summary>
    public class SequencerCommandGoToVillage : SequencerCommand
    {
        public SequencerCommandGoToVillage()
        {
        }

        public void Start()
        {
            // Both parameters default to "village" when absent.
            string chapterName = base.GetParameter(0, "village");
            string chapterSequenceName = base.GetParameter(1, "village");
            // The conversation is stopped before the chapter end is handled.
            DialogueManager.StopConversation();
            // Any chapter name other than "village" uses the overload that takes both parameters.
            // For example, GoToVillage(forest, intro) calls HandleChapterEnd("forest", "intro").
            // The name "village", or no parameter at all, uses ChapterEndOptions.GoToVillage and
            // ignores parameter 1.
            if (chapterName != "village")
            {
                DorvinoGame.Stories.HandleChapterEnd(chapterName, chapterSequenceName);
            }
            else
            {
                DorvinoGame.Stories.HandleChapterEnd(ChapterEndOptions.GoToVillage);
            }
            base.Stop();
        }
    }

    public class SequencerCommandHelpedOthers : SequencerCommand
    {
        public SequencerCommandHelpedOthers()
        {
        }

        /// <summary>
        /// This posts the event and then calls Stop().
        /// </summary>
        public void Start()
        {
            Globals.Instance.Events.PostPersistentEvent(0x58c, null);
            base.Stop();
        }
    }

    /// <summary>
    /// Hides the actor on subject 0 by turning off its interaction prompt and disabling its Entity,
    /// then ends at once.
    /// </summary>
    public class SequencerCommandHideActor : SequencerCommandDorvinoBase
    {
        public SequencerCommandHideActor()
        {
        }

        protected override void OnStart()
        {
            Transform subject = base.GetSubject(0, null);
            // The prompt is searched among all children of the subject's parent, including
            // inactive ones, and the first one found is disabled.
            InteractionPrompt prompt = subject.parent.GetComponentInChildren<InteractionPrompt>(true);
            prompt.enabled = false;
            subject.GetComponent<Entity>().DisableEntity();
            base.Stop();
        }
    }

    /// <summary>
    /// Starts the quest fade on subject 0, or on its parent when parameter 1 is true.
    /// </summary>
    public class SequencerCommandHideAndFade : SequencerCommandDorvinoBase
    {
        public SequencerCommandHideAndFade()
        {
        }

        protected override void OnStart()
        {
            Transform subject = base.GetSubject(0, null);
            bool fadeParent = base.GetParameterAsBool(1, false);
            subject = fadeParent ? subject.parent : subject;
            if (Globals.Instance)
            {
                Globals.Instance.CameraTransitions.QuestFadeToBlack(subject);
            }
            // Stop runs right after the fade call, without waiting for any fade event.
            base.Stop();
        }
    }

    public class SequencerCommandHint : SequencerCommand
    {
        public SequencerCommandHint()
        {
        }

        public void Start()
        {
            // Parameter 0 is shown as text of the GenericHint type.
            DorvinoEventsHelper.ShowGameplayHintText(base.GetParameter(0, null), UITipDisplayManager.HintType.GenericHint, 0);
            base.Stop();
        }
    }

    /// <summary>
    /// Calls Init on the component of subject 0 that implements IInitializedActor, looked up by
    /// interface type, then ends.
    /// </summary>
    public class SequencerCommandInitializeActor : SequencerCommand
    {
        public SequencerCommandInitializeActor()
        {
        }

        public void Start()
        {
            (base.GetSubject(0, null).GetComponent(typeof(IInitializedActor)) as IInitializedActor).Init();
            base.Stop();
        }
    }

    /// <summary>
    /// Opens the anvil upgrades menu for the PlayerController on subject 0's Entity.
    /// </summary>
    public class SequencerCommandOpenAnvilUpgrades : SequencerCommandDorvinoBase
    {
        private Entity source;
        private string uniqueId;

        public SequencerCommandOpenAnvilUpgrades()
        {
        }

        /// <summary>
        /// The command stays open until the upgrades screen reports it has closed (event HideAnvilUpgradesUI
        /// carrying uniqueId).
        /// </summary>
        protected override void OnStart()
        {
            base.SetContinueBehaviour(true, true, false);
            this.source = base.GetSubject(0, null).GetComponent<Entity>();
            if (this.source == null)
            {
                DorvinoDebug.LogWarning("SequencerCommandOpenAnvilUpgrades: Invalid source. Hint: use Zaldezo");
                base.EndCommand();
            }
            else
            {
                // The key comes from this GameObject's instance id, for example
                // "SequencerCommandOpenAnvilUpgrades_12345", so separate instances poll with
                // separate keys.
                this.uniqueId = $"SequencerCommandOpenAnvilUpgrades_{base.gameObject.GetInstanceID()}";
                // The menu request carries only the menu name and the player controller, with no
                // forge type.
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.AddMenu, new CraftingUIRequestedArgs { 
                    MenuName = "anvil_upgrades_menu",
                    PlayerController = this.source.GetComponent<PlayerController>()
                });
            }
        }

        protected override void OnUpdate()
        {
            if (Globals.Instance)
            {
                // This is polled every frame until OnHideAnvilUpgradesUI ends the command, and
                // base.OnUpdate runs after the poll.
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideAnvilUpgradesUI, this.uniqueId, new DorvinoBusSystem.FrameEventCallback(this.OnHideAnvilUpgradesUI));
            }
            base.OnUpdate();
        }

        private void OnHideAnvilUpgradesUI(DorvinoEventArgs eventArgs)
        {
            base.EndCommand();
        }
    }

    /// <summary>
    /// Opens the crafting menu for the forge type of the AnvilBehaviour on subject 1, on behalf of
    /// the Entity on subject 0, and waits until crafting is done or cancelled.
    /// </summary>
    public class SequencerCommandOpenCrafting : SequencerCommandDorvinoBase
    {
        private Entity source;
        private AnvilBehaviour anvil;
        private string uniqueId;

        public SequencerCommandOpenCrafting()
        {
        }

        protected override void OnStart()
        {
            base.SetContinueBehaviour(true, true, false);
            this.source = base.GetSubject(0, null).GetComponent<Entity>();
            this.anvil = base.GetSubject(1, null).GetComponent<AnvilBehaviour>();
            // If either component is missing, the command logs a warning and ends at once.
            if ((this.source == null) || (this.anvil == null))
            {
                DorvinoDebug.LogWarning("SequencerCommandOpenMultipleGiftUI: Invalid source and anvil");
                base.EndCommand();
            }
            else
            {
                // The per-instance key follows the same scheme as the other menu commands, for
                // example "SequencerCommandOpenCrafting_12345".
                this.uniqueId = $"SequencerCommandOpenCrafting_{base.gameObject.GetInstanceID()}";
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.AddMenu, new CraftingUIRequestedArgs { 
                    MenuName = "crafting_menu",
                    ForgeType = this.anvil.ForgeType,
                    PlayerController = this.source.GetComponent<PlayerController>()
                });
            }
        }

        /// <summary>
        /// Either CraftingDone or CraftingCancelled ends the command, since both lead to
        /// HandleForgingDone. Unlike the other screens, there is no Globals.Instance check here.
        /// </summary>
        protected override void OnUpdate()
        {
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CraftingDone, this.uniqueId, new DorvinoBusSystem.FrameEventCallback(this.HandleForgingDone));
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CraftingCancelled, this.uniqueId, new DorvinoBusSystem.FrameEventCallback(this.HandleForgingDone));
            base.OnUpdate();
        }

        private void HandleForgingDone(DorvinoEventArgs args)
        {
            base.EndCommand();
        }
    }

    /// <summary>
    /// Opens a single-gift screen from the source on subject 0 to the receiver on subject 1, and
    /// reports the gifted item id to Lua.
    /// </summary>
    public class SequencerCommandOpenGiftUi : SequencerCommandDorvinoBase
    {
        private Entity source;
        private Entity receiver;
        private string tab;
        private string currentInventoryModeID;

        public SequencerCommandOpenGiftUi()
        {
        }

        /// <summary>
        /// Maps parameter 2 to an inventory mode by substring, testing in the order written so the
        /// first match wins. "InventoryModeTools_x" gives Tools, and text containing both
        /// "InventoryModeTools" and "InventoryModeOre" also gives Tools. Null, empty or unmatched
        /// text gives AllGiftItems.
        /// </summary>
        private InventoryMode GetInventoryType(string inventoryID)
        {
            if (((inventoryID == null) || (inventoryID == string.Empty)) || inventoryID.Contains("InventoryModeAllGiftItems"))
            {
                return InventoryMode.InventoryModeAllGiftItems;
            }
            if (inventoryID.Contains("InventoryModeAllItems"))
            {
                return InventoryMode.InventoryModeAllItems;
            }
            if (inventoryID.Contains("InventoryModeHammers"))
            {
                return InventoryMode.InventoryModeHammers;
            }
            if (inventoryID.Contains("InventoryModeTools"))
            {
                return InventoryMode.InventoryModeTools;
            }
            if (inventoryID.Contains("InventoryModeMagicItems"))
            {
                return InventoryMode.InventoryModeMagicItems;
            }
            if (inventoryID.Contains("InventoryModeTalismans"))
            {
                return InventoryMode.InventoryModeTalismans;
            }
            if (inventoryID.Contains("InventoryModeCrafting"))
            {
                return InventoryMode.InventoryModeCrafting;
            }
            if (inventoryID.Contains("InventoryModeEnhancement"))
            {
                return InventoryMode.InventoryModeEnhancement;
            }
            if (inventoryID.Contains("InventoryModeOre"))
            {
                return InventoryMode.InventoryModeOre;
            }
            return InventoryMode.InventoryModeAllGiftItems;
        }

        protected override void OnStart()
        {
            base.SetContinueBehaviour(true, true, false);
            this.source = base.GetSubject(0, null).GetComponent<Entity>();
            this.receiver = base.GetSubject(1, null).GetComponent<Entity>();
            this.currentInventoryModeID = base.GetParameter(2, null);
            if ((this.source == null) || (this.receiver == null))
            {
                DorvinoDebug.LogWarning("SequencerCommandOpenInventory: Invalid source and receiver");
                base.EndCommand();
            }
            else
            {
                // The receiver's own events are watched for ItemReceived until OnEnded removes the
                // handler.
                this.receiver.RegisterForEvents(new Entity.EntityEvent(this.OnReceiverEvent));
                // CloseOnGift is true here, unlike in the multiple-gift command, and the inventory
                // mode comes from parameter 2.
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.GiftProcessStarted, new GiftProcessStartedEventArgs { 
                    Player = this.source.GetComponent<PlayerReference>(),
                    RecipientId = this.receiver.Id,
                    CloseOnGift = true,
                    ScreenType = TradeScreenType.InventoryScreenTypeSingleGift,
                    InventoryMode = this.GetInventoryType(this.currentInventoryModeID)
                });
            }
        }

        private void OnGiftProcessCanceled(DorvinoEventArgs eventArgs)
        {
            GiftProcessClosedEventArgs args = eventArgs as GiftProcessClosedEventArgs;
            // Only a cancel by the user ends the command. received_item is set to null so the
            // dialogue sees no item.
            if (args.CanceledByUser)
            {
                DialogueLua.SetVariable("received_item", null);
                base.EndCommand();
            }
        }

        protected override void OnEnded()
        {
            // The null check and the reset let OnEnded run after a failed start, or run twice,
            // without error. It unregisters the same method that OnStart registered.
            if (this.receiver != null)
            {
                this.receiver.UnregisterFromEvents(new Entity.EntityEvent(this.OnReceiverEvent));
                this.receiver = null;
            }
        }

        /// <summary>
        /// Event ItemReceived carries the received item id. It is written to the Lua variable
        /// received_item before the command ends, so the following dialogue can branch on it.
        /// </summary>
        private void OnReceiverEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.ItemReceived)
            {
                string itemId = (eventArgs as ItemReceivedEventArgs).ItemId;
                DialogueLua.SetVariable("received_item", itemId);
                base.EndCommand();
            }
        }

        protected override void OnUpdate()
        {
            if (Globals.Instance)
            {
                // Cancellations are polled under the fixed key "SequencerCommandOpenGiftUi" rather
                // than a per-instance key.
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GiftProcessCanceled, "SequencerCommandOpenGiftUi", new DorvinoBusSystem.FrameEventCallback(this.OnGiftProcessCanceled));
            }
        }
    }

    /// <summary>
    /// Opens a multiple-gift screen that stays open after each gift. It ends when a receipt leaves
    /// the gift stack empty, or when the user cancels.
    /// </summary>
    public class SequencerCommandOpenMultipleGiftUI : SequencerCommandDorvinoBase
    {
        private Entity source;
        private Entity receiver;

        public SequencerCommandOpenMultipleGiftUI()
        {
        }

        private void OnGiftProcessClosed(DorvinoEventArgs eventArgs)
        {
            GiftProcessClosedEventArgs args = eventArgs as GiftProcessClosedEventArgs;
            // On a user cancel, no_of_gifts receives the number of items still in the trade
            // animation stack at that moment; for example, 2 pending gifts give 2.
            if (args.CanceledByUser)
            {
                int itemsInStack = Globals.Instance.TradeAnimationsStackController.ItemsInStack();
                DialogueLua.SetVariable("no_of_gifts", itemsInStack);
                base.EndCommand();
            }
        }

        /// <summary>
        /// Removes the receiver handler once and clears the field, as the single-gift command does.
        /// </summary>
        protected override void OnEnded()
        {
            if (this.receiver != null)
            {
                this.receiver.UnregisterFromEvents(new Entity.EntityEvent(this.OnReceiverEvent));
                this.receiver = null;
            }
        }

        /// <summary>
        /// Each ItemReceived checks the stack, and the command ends only when that receipt leaves
        /// it empty. For example, with three gifts queued and none added later, it ends on the
        /// third receipt.
        /// </summary>
        private void OnReceiverEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.ItemReceived)
            {
                int itemsInStack = Globals.Instance.TradeAnimationsStackController.ItemsInStack();
                if (Globals.Instance && (itemsInStack == 0))
                {
                    base.EndCommand();
                }
            }
        }

        protected override void OnStart()
        {
            base.SetContinueBehaviour(true, true, false);
            this.source = base.GetSubject(0, null).GetComponent<Entity>();
            this.receiver = base.GetSubject(1, null).GetComponent<Entity>();
            if ((this.source == null) || (this.receiver == null))
            {
                DorvinoDebug.LogWarning("SequencerCommandOpenMultipleGiftUI: Invalid source and receiver");
                base.EndCommand();
            }
            else
            {
                this.receiver.RegisterForEvents(new Entity.EntityEvent(this.OnReceiverEvent));
                // CloseOnGift is false, the screen uses the multiple-gift type, and the inventory
                // mode is fixed to all gift items.
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.GiftProcessStarted, new GiftProcessStartedEventArgs { 
                    Player = this.source.GetComponent<PlayerReference>(),
                    RecipientId = this.receiver.Id,
                    CloseOnGift = false,
                    ScreenType = TradeScreenType.InventoryScreenTypeMultipleGift,
                    InventoryMode = InventoryMode.InventoryModeAllGiftItems
                });
            }
        }

        protected override void OnUpdate()
        {
            if (Globals.Instance)
            {
                // Cancellations are polled under the fixed key
                // "SequencerCommandOpenMultipleGiftUI".
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GiftProcessCanceled, "SequencerCommandOpenMultipleGiftUI", new DorvinoBusSystem.FrameEventCallback(this.OnGiftProcessClosed));
            }
        }
    }

    /// <summary>
    /// Opens the salvage menu for the PlayerController on subject 0's Entity and waits for that
    /// menu to be hidden.
    /// </summary>
    public class SequencerCommandOpenSalvageUI : SequencerCommandDorvinoBase
    {
        private Entity source;
        private string uniqueId;

        public SequencerCommandOpenSalvageUI()
        {
        }

        /// <summary>
        /// The command stays open until the salvage screen reports it has closed (event HideSalvageUI
        /// carrying uniqueId).
        /// </summary>
        protected override void OnStart()
        {
            base.SetContinueBehaviour(true, true, false);
            this.source = base.GetSubject(0, null).GetComponent<Entity>();
            if (this.source == null)
            {
                DorvinoDebug.LogWarning("SequencerCommandOpenSalvageUI: Invalid source. Hint: use Zaldezo");
                base.EndCommand();
            }
            else
            {
                // The key follows the same per-instance scheme, for example
                // "SequencerCommandOpenSalvageUI_12345".
                this.uniqueId = $"SequencerCommandOpenSalvageUI_{base.gameObject.GetInstanceID()}";
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.AddMenu, new CraftingUIRequestedArgs { 
                    MenuName = "salvage_menu",
                    PlayerController = this.source.GetComponent<PlayerController>()
                });
            }
        }

        protected override void OnUpdate()
        {
            if (Globals.Instance)
            {
                // This is polled every frame until OnHideSalvageUI ends the command, and
                // base.OnUpdate runs after the poll.
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideSalvageUI, this.uniqueId, new DorvinoBusSystem.FrameEventCallback(this.OnHideSalvageUI));
            }
            base.OnUpdate();
        }

        private void OnHideSalvageUI(DorvinoEventArgs eventArgs)
        {
            base.EndCommand();
        }
    }
}
