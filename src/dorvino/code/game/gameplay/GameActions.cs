/*
 * Turns gameplay outcomes into changes on the current player's data, posted events, on-screen
 * notifications and effects. Item drops run through a coroutine that spaces out spawns. Each spawn
 * creates a generic world item and posts ItemSpawned so the new entity can set itself up. Weapon
 * breaking runs in a fixed order: save rolls, feedback, removal, ore and enhancement drops,
 * on-break effects, and for unlucky entities the bad-luck event. That event is guarded by a single
 * in-progress flag and finishes in a VFX callback, which applies a penalty chosen by the player's
 * top reputation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.entitysystems;
using dorvino.code.game.enums;
using dorvino.code.game.items;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using dorvino.code.game.user_data.states;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.gameplay
{
    /// <summary>
    /// Central scene helper that applies gameplay effects: spawning dropped items, changing
    /// inventory, coins, buffs, charms and reputation, breaking weapons and running the bad-luck
    /// event. Most methods act on the single current player's state in DorvinoGame.CurrentGame.
    /// </summary>
    public class GameActions : MonoBehaviour
    {
        /// <summary>
        /// Every Show* method ends in a call on this reference, so it must be assigned for any
        /// notification to appear.
        /// </summary>
        public NotificationsSystem NotificationsSystem;
        /// <summary>
        /// Spawned once per bad-luck event on the target's transform; its callback drives
        /// BadLuckEventCallback.
        /// </summary>
        public VFXBadLuckLikho VFXBadLuck;
        /// <summary>
        /// Optional: TryBreakWeapon skips the break effect when this is unassigned.
        /// </summary>
        public GameObject VFXDestroyWeapon;

        //=== Local variables ==========================================
        private string uniqueName = "GameActions";

        /// <summary>
        /// Allows one bad-luck event at a time. It is set in TriggerBadLuckEvent and cleared only
        /// when BadLuckEventCallback handles BadLuckVFXPeak.
        /// </summary>
        private bool badLuckEventInProgress = false;

        /// <summary>
        /// Sound ids given to DorvinoAudioHelper in AddItem; the coin variant is chosen by a
        /// substring test on the item id.
        /// </summary>
        private const string DefaultPickupSoundID = "event:/SFX/PickUp";
        private const string CoinPickupSoundID = "event:/SFX/PickUpCoin";

        private Entity luckEventTarget;

        private List<Buff> currentLuckEffects = new List<Buff>();

        private void Update()
        {

        }

        //=== Generic item spawn =================================================
        public void SpawnItemList(List<string> itemIds, Vector3 position, string animation = "drop")
        {
            // Returns at once and the items appear over time. Because the coroutine runs on this
            // MonoBehaviour, disabling or destroying its GameObject stops any remaining drops.
            StartCoroutine(SpawnItemListRoutine(itemIds, position, animation));
        }

        private IEnumerator SpawnItemListRoutine(List<string> itemIds, Vector3 position, string animation = "drop")
        {
            // A null or empty list ends the routine before any wait.
            if (itemIds == null || itemIds.Count == 0) yield break;

            int itemCount = itemIds.Count;
            // Drops are 0.2 s apart, but the total is capped at 3 s. For example, 10 entries take
            // 2 s and keep 0.2 s, while 20 entries would take 4 s and so get 3/20 = 0.15 s each.
            // The count includes null or empty entries even though they are skipped.
            float timeBetweenDrops = 0.2f;
            if (itemCount * timeBetweenDrops > 3f)
                timeBetweenDrops = 3f / itemCount;

            foreach (var item in itemIds)
            {
                // Skipped entries cause no wait, so the real total can be shorter than the
                // computed spacing suggests.
                if (string.IsNullOrEmpty(item)) continue;
                SpawnItem(item, position, animation);
                // The wait also follows the last item, so the coroutine ends one interval after
                // the final spawn.
                yield return new WaitForSeconds(timeBetweenDrops);
            }
        }

        public void SpawnItem(string item_id, Vector3 position, string animation = "drop")
        {
            // x is in [-0.5, 0.5] and y in [-1, -0.3], so the drop always heads downward with a
            // small random sideways drift.
            Vector2 direction = new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(-1f, -0.3f));

            // The Vector2 converts implicitly to a Vector3 with z = 0.
            SpawnItem(item_id, position, direction, animation);
        }

        public void SpawnItem(string item_id, Vector3 position, Vector3 direction, string animation = "drop")
        {
            // Every item uses the same world template; which item it becomes is decided only by
            // the event posted next.
            GameObject go = Globals.Content.Items.WorldItemTemplate.Spawn(position);
            Entity item = go.GetComponent<Entity>();

            // The item id, start position, direction and animation travel in ItemSpawned, so the
            // spawned entity's own handlers configure it.
            item.PostSelfEvent(DorvinoEvents.ItemSpawned, new ItemSpawnedEventArgs { ItemId = item_id, Position = position, Direction = direction, Animation = animation });
        }


        /// <summary>
        /// Removes one unit of the item from the player inventory, attributed to the gifter, and
        /// posts InventoryChanged. It then hands the flight animation to the trade animation stack.
        /// The gifter id must resolve to an entity, because its transform supplies the start
        /// position.
        /// </summary>
        public void AddGiftItemToQueue(int gifterEntityId, string itemId, int targetEntityId)
        {
            var gifterEntity = Globals.Instance.EntityStore.GetEntityFromId(gifterEntityId);
            var inventory = DorvinoGame.CurrentGame.Player.Inventory;
            inventory.RemoveItem(itemId, gifterEntity, 1);
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryChanged);
            Globals.Instance.TradeAnimationsStackController.GiftItem(itemId, gifterEntity.transform.position, gifterEntityId, targetEntityId);
        }

        /// <summary>
        /// Shorthand for a passive-item notification with no delay.
        /// </summary>
        public void ShowNotification(Vector3 position, string values = null)
        { 
            ShowNotification(position, NotificationType.ItemPasiveReceived, 0f, values);
        }

        /// <summary>
        /// Does nothing when no story is loaded or the quest id is unknown. The quest is only
        /// checked for existence; the text shown is the localized string for notificationKey, at
        /// the first player's position after 0.5 s.
        /// </summary>
        public void ShowQuestNotification(string questId, string notificationKey)
        {
            if (DorvinoGame.Stories.CurrentStory == null)
                return;

            QuestDefinition quest = DorvinoGame.Stories.CurrentStory.GetQuest(questId);

            if (quest == null)
                return;

            Transform player = Globals.Instance.CurentGameState.Players[0].transform;

            ShowNotification(player.position, NotificationType.QuestLogReceived, 0.5f, LocalizedStrings.GetString(notificationKey));
        }

        public void ShowItemNotification(Vector3 position, Item.ItemType type, float delay, string values)
        {
            // Talisman and Objective map to passive, Magic to active, and Ore and Enhancement to
            // forge notifications. Pickup, and any type not listed, shows nothing.
            switch (type)
            {
                case Item.ItemType.Pickup: return;
                case Item.ItemType.Talisman:
                    ShowNotification(position, NotificationType.ItemPasiveReceived, delay, values);
                    break;
                case Item.ItemType.Magic:
                    ShowNotification(position, NotificationType.ItemActiveReceived, delay, values);
                    break;
                case Item.ItemType.Objective:
                    ShowNotification(position, NotificationType.ItemPasiveReceived, delay, values);
                    break;
                case Item.ItemType.Ore:
                    ShowNotification(position, NotificationType.ForgeRelatedItemReceived, delay, values);
                    break;
                case Item.ItemType.Enhancement:
                    ShowNotification(position, NotificationType.ForgeRelatedItemReceived, delay, values);
                    break;
            }
        }

        public void ShowItemLostNotification(Vector3 position, Item.ItemType type, float delay, string values)
        {
            // Mirrors ShowItemNotification, using the "lost" variant of each notification type.
            switch (type)
            {
                case Item.ItemType.Pickup: return;
                case Item.ItemType.Talisman:
                    ShowNotification(position, NotificationType.ItemPasiveLost, delay, values);
                    break;
                case Item.ItemType.Magic:
                    ShowNotification(position, NotificationType.ItemActiveLost, delay, values);
                    break;
                case Item.ItemType.Objective:
                    ShowNotification(position, NotificationType.ItemPasiveLost, delay, values);
                    break;
                case Item.ItemType.Ore:
                    ShowNotification(position, NotificationType.ForgeRelatedItemLost, delay, values);
                    break;
                case Item.ItemType.Enhancement:
                    ShowNotification(position, NotificationType.ForgeRelatedItemLost, delay, values);
                    break;
            }
        }

        public void ShowBodyPartsNotification(Vector3 position, int count)
        {
            NotificationsSystem.ShowBodyPartsNotification(position, count);
        }

        public void ShowKopekNotification(Vector3 position, int count)
        {
            NotificationsSystem.ShowKopekNotification(position, count);
        }

        public void ShowNotification(Vector3 position, NotificationType type, float delay, string values)
        {
            NotificationsSystem.ShowNotification(position, type, delay, values);
        }

        public void AddBuff(Entity target, string buff_name)
        {
            // If the lookup yields null, the overload below does nothing.
            Buff buff = Globals.Content.Buffs.GetById(buff_name);

            AddBuff(target, buff);
        }

        public void AddBuff(Entity target, Buff buff)
        {
            if (buff != null)
            {
                // No check is made that the target carries a BuffHolder.
                BuffHolder bh = target.GetComponent<BuffHolder>();
                bh.AddBuff(buff);
            }
        }

        public void RemoveItem(Entity target, string item_id, int amount = 1)
        {
            // The item is used only for the lost notification inside the tag branch.
            Item item = Globals.Content.Items.GetById(item_id);


            // Only an entity tagged "zaldezo" loses the item from the player inventory. Event InventoryChanged is
            // still posted for any target.
            if (target.HasTag("zaldezo"))
            {
                var inventory = DorvinoGame.CurrentGame.Player.Inventory;
                inventory.RemoveItem(item_id, target, amount);
                ShowItemLostNotification(target.transform.position, item.Type, 0f, "-" + item.DisplayName);
            }
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryChanged);
        }

        public void ChangeGold(Entity target, int delta)
        {
            // Does not touch coin data directly. It posts CoinsChanged to the target's own
            // handlers, and a negative delta spends coins.
            target.PostSelfEvent(DorvinoEvents.CoinsChanged, new CoinsChangedEventArgs { CoinsDelta = delta });
        }

        public void ChangeBodyParts(Entity target, int delta)
        {
            // Like ChangeGold, the change is applied by whatever handles BodyPartsChanged on the
            // target.
            target.PostSelfEvent(DorvinoEvents.BodyPartsChanged, new BodyPartsChangedEventArgs { BodyPartsDelta = delta });
        }

        public void AddItem(Entity target, string item_id, int source_id = 0)
        {
            Item item = Globals.Content.Items.GetById(item_id);

            // An unknown id logs an error and stops, so no sound or ItemReceived event follows.
            if (item == null)
            {
                Debug.LogError("item not found: " + item_id);
                return;
            }

            PlayerReference player = target.GetComponent<PlayerReference>();

            // Only an entity with a PlayerReference changes the inventory or gets a notification.
            if (player)
            {
                var inventory = DorvinoGame.CurrentGame.Player.Inventory;

                switch (item.Type)
                {
                    // Pickup items apply their effect through PickUp and never enter the
                    // inventory.
                    case Item.ItemType.Pickup:
                        item.PickUp(target);
                        break;
                    case Item.ItemType.Magic:
                        inventory.AddItem(item_id);
                        ShowItemNotification(target.transform.position, item.Type, 0f, item.DisplayName);
                        // The first magic item received is equipped automatically when the magic
                        // slot is empty or null; later ones are only stored.
                        if ((inventory.EquippedMagicItem == string.Empty) || (inventory.EquippedMagicItem == null))
                        {
                            inventory.EquipMagicItem(target, item_id);
                        }
                        break;
                    default:
                        inventory.AddItem(item_id);
                        ShowItemNotification(target.transform.position, item.Type, 0f, item.DisplayName);
                        break;
                }

            }

            // The sound is chosen by substring of the id. Any id containing "coin", "gold" or
            // "ore" (for example "iron_ore") gets the coin sound. The sound and the ItemReceived event
            // happen even when the target has no PlayerReference.
            string soundID = DefaultPickupSoundID;
            if (item.Id.Contains("coin") || item.Id.Contains("gold") || item.Id.Contains("ore"))
            {
                soundID = CoinPickupSoundID;
            }
            DorvinoAudioHelper.TryPlaySoundWithID(soundID, target.gameObject, true);

            // SourceEntityId defaults to 0 when the caller gives no source.
            target.PostSelfEvent(DorvinoEvents.ItemReceived, new ItemReceivedEventArgs { EntityId = target.Id, ItemId = item_id, SourceEntityId = source_id });
        }

        public void RemoveBuff(Entity target, string buff_name)
        {
            // Removal is by buff name on the target's BuffHolder, which must be present.
            BuffHolder bh = target.GetComponent<BuffHolder>();
            bh.RemoveBuff(buff_name);
        }

        public void AddPerk(Entity target, string perkId)
        {
            // Null or empty ids are ignored. Only players gain perks, and the notification appears
            // only when AddPerk returns a definition.
            if (string.IsNullOrEmpty(perkId)) return;
            PlayerReference player = target.GetComponent<PlayerReference>();
            if (player)
            {
                var personalCharms = DorvinoGame.CurrentGame.Player.Charms;
                PersonalCharmDefinition perk = personalCharms.AddPerk(target, perkId);
                if (perk)
                {
                    Globals.Instance.GameActions.ShowNotification(target.transform.position, NotificationType.CharmReceived, 0f,
                        perk.GetDisplayName());
                }
            }
        }

        public void RemovePerk(Entity target, string perkId)
        {
            if (string.IsNullOrEmpty(perkId)) return;
            PlayerReference player = target.GetComponent<PlayerReference>();
            if (player)
            {
                var personalCharms = DorvinoGame.CurrentGame.Player.Charms;

                // The HasPerk check makes removing an absent perk a no-op.
                if (personalCharms.HasPerk(perkId))
                    personalCharms.RemovePerk(perkId);
            }
        }

        public void AddBlessing(Entity target, string charmId)
        {
            // Same flow as AddPerk: the notification appears only when AddBlessing returns a
            // definition.
            if (string.IsNullOrEmpty(charmId)) return;
            PlayerReference player = target.GetComponent<PlayerReference>();
            if (player)
            {
                var personalCharms = DorvinoGame.CurrentGame.Player.Charms;
                PersonalCharmDefinition blessing = personalCharms.AddBlessing(target, charmId);
                if (blessing)
                {
                    Globals.Instance.GameActions.ShowNotification(target.transform.position, NotificationType.CharmReceived, 0f,
                        blessing.GetDisplayName());
                }
            }
        }
        /// <summary>
        /// Takes the definition rather than an id. OnRemove runs on the target before the id is
        /// dropped from the player's blessings, and no notification is shown.
        /// </summary>
        public void RemoveBlessing(Entity target, PersonalCharmDefinition charm)
        {
            PlayerReference player = target.GetComponent<PlayerReference>();
            if (player)
            {
                var personalCharms = DorvinoGame.CurrentGame.Player.Charms;
                charm.OnRemove(target);
                personalCharms.RemoveBlessing(charm.Id);
            }
        }

        public void AddWorldCharm(WorldCharmDefinition worldCharm)
        {
            // The charm is applied by whoever handles the persistent AddWorldCharm event; the
            // notification appears at the first player's position.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.AddWorldCharm, new WorldCharmArgs { worldCharm = worldCharm, });
            Transform player = Globals.Instance.CurentGameState.Players[0].transform;
            Globals.Instance.GameActions.ShowNotification(player.position, NotificationType.CharmReceived, 0f,
                worldCharm.GetDisplayName());
        }

        public void ChangeReputation(Entity target, string personalityId, int delta)
        {
            var reputation = DorvinoGame.CurrentGame.Player.Reputation;
            // Reputation changes even when the personality id is not in the library; only the
            // notification depends on finding it.
            reputation.ChangeReputation(target, personalityId, delta);

            PersonalityData personality = Globals.Content.PersonalityLibrary.GetById(personalityId);
            if (personality)
            {
                // Shown after 0.3 s, passing the personality id rather than a display name.
                ShowNotification(target.transform.position, NotificationType.ReputationModified, 0.3f, personalityId);
            }
        }

        /// <summary>
        /// Returns true only when the weapon was actually removed. forceBreak skips all save rolls,
        /// and hitResults may be null and is passed on to on-break effects.
        /// </summary>
        public bool TryBreakWeapon(Entity entity, WeaponData weapon, HitResultsEventArgs hitResults = null, bool forceBreak = false)
        {
            CharacterStats cs = entity.GetComponent<CharacterStats>();
            PlayerState player = DorvinoGame.CurrentGame.Player;

            // Without CharacterStats on the entity, or without a current player, nothing can
            // break.
            if (cs == null || player == null) return false;

            if (weapon == null) return false;
            // Weapons with ore "ore_none" are unbreakable here, and BreakRandomWeapon also
            // excludes them.
            if (weapon.OreId == "ore_none") return false;


            // Saves are tried in order: enhancement chances, the Svarog blessing, then a luck
            // roll. The first two also reset durability to 1 when they succeed.
            if (!forceBreak)
            {
                if (CanEnhancementsSaveWeapon(weapon)) return false;

                if (BlessingsSaveWeapon(player, weapon)) return false;

                // Lucky entities get one more roll, at 0.9 on Chance01's scale, to keep the
                // weapon.
                if (cs.IsLucky && MathHelpers.Chance01(0.9f)) return false;
            }

            // For hammers, the effect is skipped only when the breaking hammer is the equipped one
            // and is not in hand. Other weapons always play it.
            bool playFX = true;
            if (weapon.WeaponId == "hammer")
                playFX = (player.Inventory.EquippedHammer.Data != weapon) || player.Inventory.IsHammerInHand;

            if (VFXDestroyWeapon)
            {
                if (playFX)
                    VFXDestroyWeapon.Spawn(entity.transform.position);
            }

            // Every break gets a medium shake and a 1.5 s frame freeze at quarter time scale.
            DorvinoEventsHelper.ShakeCamera(ShakeType.Medium);
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.FrameFreeze, new FrameFreezeEventArgs { Duration = 1.5f, TimeScale = 0.25f });

            //remove the items and the tools
            string toolName = string.Empty;
            // Hammers and tools live in separate inventory lists, both removed by the weapon's
            // UniqueId.
            if (weapon.WeaponId == "hammer")
            {
                player.Inventory.RemoveHammer(weapon.UniqueId, entity);
                toolName = LocalizedStrings.GetString("Inventory.LostHammer");
            }
            else
            {
                player.Inventory.RemoveTool(weapon.UniqueId, entity);

                // The key becomes "Inventory.LostTool.<WeaponId>", for example
                // "Inventory.LostTool.axe". If that key has no localized string, the generic
                // "Inventory.LostTool" is used.
                string lostToolKey = "Inventory.LostTool";
                string potentialToolName = weapon.WeaponId;
                if (!string.IsNullOrEmpty(potentialToolName))
                    lostToolKey += "." + potentialToolName;
                if (!LocalizedStrings.TryGetString(lostToolKey, out toolName))
                    toolName = LocalizedStrings.GetString("Inventory.LostTool");
            }

            ShowNotification(entity.transform.position, NotificationType.WeaponLost, 0f, toolName);

            // Posted for every break, forced ones included.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.WeaponDestroyedByLikho);

            // The weapon's ore always drops back into the world.
            SpawnItem(weapon.OreId, entity.transform.position, "drop");

            if (weapon.ForgedEnhancements != null)
            {
                foreach (var id in weapon.ForgedEnhancements)
                {
                    Item enhancementItem = Globals.Content.Items.GetById(id);
                    if (enhancementItem != null)
                    {
                        // The non-short-circuit | gives the same result as ||. Forged enhancements
                        // drop unless the game is in hardcore mode and the item can be lost, so
                        // hardcore loses every losable one.
                        if (enhancementItem.CannotBeLost | (DorvinoGame.CurrentDifficulty != DifficultyMode.HardcoreMode))
                        {
                            SpawnItem(id, entity.transform.position, "drop");
                        }
                    }
                }
            }

            // On-break effects come from EnumAllEnhancements, not just ForgedEnhancements. They
            // run after the weapon has been removed and its drops spawned.
            foreach (var id in weapon.EnumAllEnhancements())
            {
                EnhancementDefinition enhancementDef = Globals.Content.Enhancements.GetById(id);
                if (enhancementDef != null)
                {
                    foreach (var effect in enhancementDef.OnBreakEffects)
                    {
                        effect.Apply(entity, weapon, hitResults);
                    }
                }
            }


            // An unlucky entity triggers the bad-luck event after a break. It is ignored if one is
            // already running.
            if (cs.IsUnlucky)
            {
                Globals.Instance.GameActions.TriggerBadLuckEvent(new BadLuckEventArgs { Target = entity });
            }

            return true;
        }

        public void TriggerBadLuckEvent(BadLuckEventArgs args)
        {
            // A second trigger while one is pending is dropped, not queued.
            if (badLuckEventInProgress) return;

            badLuckEventInProgress = true;

            // Parenting the VFX to the target's transform keeps it on the target. The penalty
            // waits for the VFX to reach its peak and call back.
            var vfxBadLuckLikho = VFXBadLuck.Spawn<VFXBadLuckLikho>(args.Target.transform);

            DorvinoEventsHelper.ShakeCamera(ShakeType.Tiny);
            vfxBadLuckLikho.SetCallback(args, BadLuckEventCallback);
        }

        public void BadLuckEventCallback(uint eventId, DorvinoEventArgs eventArgs)
        {
            // Only event BadLuckVFXPeak applies the outcome. Other ids return early and leave
            // badLuckEventInProgress set.
            if (eventId != DorvinoEvents.BadLuckVFXPeak) return;

            // Expects the BadLuckEventArgs object that was handed to SetCallback.
            BadLuckEventArgs args = eventArgs as BadLuckEventArgs;
            Entity target = args.Target;

            PlayerState player = DorvinoGame.CurrentGame.Player;
            // The penalty depends on the reputation id GetTopReputationId returns.
            string topReputation = player.Reputation.GetTopReputationId();

            switch (topReputation)
            {
                // Brutal breakage
                case "aggressive":
                    // Aggressive: DoRandomFragileWeapons with count 4. The durability hint shows
                    // only when it returns true.
                    if (player.Inventory.DoRandomFragileWeapons(target, 4))
                    {
                        DorvinoEventsHelper.ShowGameplayHintText("tutorial.bad_luck.got_fragile_weapons", UITipDisplayManager.HintType.DurabilityHint);
                    }
                    break;

                //Lost coin
                case "selfish":
                    // Selfish: loses a third of the coins with integer division, so 100 coins lose
                    // 33 and 2 coins lose none.
                    ChangeGold(target, -(player.NrOfCoins / 3));
                    break;

                //Lost talisman
                case "righteous":
                    // Righteous: loses up to 3 talismans, drawn only from unequipped ones that can
                    // be lost.
                    LoseSomeTalismans(target, 3);
                    break;

                //Drama queen
                case "foolish":
                    // Foolish: combines smaller versions of the others. It loses a fifth of the
                    // coins (100 → 20), up to 2 talismans, and calls DoRandomFragileWeapons with
                    // count 2.
                    ChangeGold(target, -(player.NrOfCoins / 5));
                    LoseSomeTalismans(target, 2);
                    if (player.Inventory.DoRandomFragileWeapons(target, 2))
                    {
                        DorvinoEventsHelper.ShowGameplayHintText("tutorial.bad_luck.got_fragile_weapons", UITipDisplayManager.HintType.DurabilityHint);
                    }
                    break;

                default:
                    // Just spend coins
                    ChangeGold(target, -UnityEngine.Random.Range(13, 28));
                    ChangeBodyParts(target, -13);
                    break;
            }

            // Clear bad Luck
            CharacterStats cs = target.GetComponent<CharacterStats>();
            // Bad luck is reset only after the penalty, so the next strike needs bad luck to build
            // up again.
            cs.ClearBadLuck();

            // Clear blessings
            player.Charms.ClearBlessings(target);

            // Cleared only here, which re-enables TriggerBadLuckEvent.
            badLuckEventInProgress = false;

            DorvinoEventsHelper.ShakeCamera(ShakeType.Medium);
            DorvinoEventsHelper.ShowBadLuckHint("tutorial.bad_luck.strike");
        }

        /// <summary>
        /// Posts a persistent event; the handler of AwardXP applies the amount to the player.
        /// </summary>
        public static void AwardXP(Vector3 sourcePos, float amount)
        {
            // Event to add XP to the player:
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.AwardXP, new QuantityEventArgs { Amount = amount });
        }

        /// <summary>
        /// Same pattern as AwardXP, through the AwardBadLuck event.
        /// </summary>
        public static void AwardBadLuck(Vector3 sourcePos, float amount)
        {
            // Event to add bad luck to the player:
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.AwardBadLuck, new QuantityEventArgs { Amount = amount });
        }

        public void SetQuestFlag(Transform zaldezo, string questId, string questState)
        {
            // Writes the quest state straight into the current game's narrative data.
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag(questId, questState);
        }

        public void AddWorldFlag(string id, string state, Transform zaldezo)
        {
            // Creates the world flag if it is missing, otherwise overwrites its state.
            DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag(id, state);
        }

        #region Internal helpers

        bool BlessingsSaveWeapon(PlayerState playerData, WeaponData weapon)
        {
            // Holding "blessing_svarog" gives a 75 roll on Chance100's scale. A successful save
            // also resets durability to 1.
            if (playerData.Charms.HasBlessing("blessing_svarog"))
            {
                if (MathHelpers.Chance100(75f))
                {
                    weapon.Durability = 1f;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each enhancement rolls its own ChanceToSaveWeaponOnBadLuck in turn, and the first
        /// success saves the weapon. With independent rolls, two enhancements at 0.2 each save
        /// about 1 − 0.8 × 0.8 = 0.36 of the time. A null weapon counts as saved.
        /// </summary>
        bool CanEnhancementsSaveWeapon(WeaponData weapon)
        {
            if (weapon == null)
                return true;

            foreach (var enhId in weapon.EnumAllEnhancements())
            {
                var enhDef = Globals.Content.Enhancements.GetById(enhId);
                if (enhDef != null)
                {
                    var save = enhDef.ChanceToSaveWeaponOnBadLuck;
                    if (MathHelpers.Chance01(save))
                    {
                        weapon.Durability = 1f;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gathers every hammer and tool whose ore is not "ore_none", picks one at random and tries
        /// to break it without forcing, so the save rolls still apply. Returns false when there is
        /// nothing breakable.
        /// </summary>
        public bool BreakRandomWeapon(Entity owner)
        {
            List<WeaponData> weapons = new List<WeaponData>();
            var inventory = DorvinoGame.CurrentGame.Player.Inventory;
            foreach (var h in inventory.Hammers)
            {
                if (h != null && h.Data != null)
                {
                    if (h.Data.OreId != "ore_none")
                        weapons.Add(h.Data);
                }
            }
            foreach (var w in inventory.Tools)
            {
                if (w != null && w.Data != null)
                {
                    if (w.Data.OreId != "ore_none")
                        weapons.Add(w.Data);
                }
            }

            if (weapons.Count == 0)
                return false;

            WeaponData target = weapons.RandomElement();

            if (target == null)
                return false;

            return TryBreakWeapon(owner, target);
        }

        /// <summary>
        /// Removes one random enhancement item that can be lost. No notification or
        /// InventoryChanged event is posted here.
        /// </summary>
        public bool LostAnEnhancement(Entity target)
        {
            List<Item> enhacements = new List<Item>();

            ReadOnlyCollection<Inventory.InventoryItemInfo> inventoryItems = DorvinoGame.CurrentGame.Player.Inventory.GetInventoryItems(Globals.Content, Item.ItemType.Enhancement);
            foreach(var item in inventoryItems)
            {
                if(item.ItemData != null && !item.ItemData.CannotBeLost)
                {
                    enhacements.Add(item.ItemData);
                }
            }

            if (enhacements == null || enhacements.Count == 0)
                return false;

            Item loseItem = enhacements.RandomElement();
            if (loseItem != null)
            {
                DorvinoGame.CurrentGame.Player.Inventory.RemoveItem(loseItem.Id, target);
                return true;
            }
            return false;
        }

        public void LoseSomeTalismans(Entity target, int lossCount = 1)
        {
            // A count of zero or below does nothing, which also keeps the loop below from removing
            // every candidate.
            if (lossCount <= 0) return;
            Inventory inventory = DorvinoGame.CurrentGame.Player.Inventory;
            ReadOnlyCollection<Inventory.InventoryItemInfo> inventoryItems = inventory.GetInventoryItems(Globals.Content, Item.ItemType.Talisman);
            List<Inventory.InventoryItemInfo> validCandidates = new List<Inventory.InventoryItemInfo>();

            foreach (var item in inventoryItems)
            {
                // Equipped talismans and those marked CannotBeLost are never candidates.
                if (inventory.EquippedTalismans.Contains(item.ItemId)) continue;
                if (item.ItemData == null || item.ItemData.CannotBeLost) continue; //hard protections

                validCandidates.Add(item);
            }
            // Fisher–Yates shuffle
            for (int i = 0; i < validCandidates.Count; i++)
            {
                var temp = validCandidates[i];
                // The integer Random.Range excludes its upper bound, so the pick comes from i to
                // Count − 1. This keeps every ordering equally likely.
                int randomIndex = Random.Range(i, validCandidates.Count);
                validCandidates[i] = validCandidates[randomIndex];
                validCandidates[randomIndex] = temp;
            }

            int lostSoFar = 0;

            foreach (var item in validCandidates)
            {
                DorvinoGame.CurrentGame.Player.Inventory.RemoveItem(item.ItemId, target);
                ShowItemLostNotification(target.transform.position, item.ItemData.Type, 0f, "-" + item.ItemData.DisplayName);
                lostSoFar++;

                // Stops once lossCount items are gone; with fewer candidates, all of them are
                // removed.
                if (lostSoFar == lossCount) break;
            }
        }
        #endregion
    }
}
