// Progress: saving and loading, the inventory, trade and prices, reputation, flags and achievements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using dorvino.code.engine;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.data;
using dorvino.code.game.enums;
using dorvino.code.game.items;
using dorvino.code.game.nodecanvas;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using NodeCanvas.Framework;
using PixelCrushers.DialogueSystem;
using Start;
using UnityEngine;
using Xunit;
using F = Dorvino.Tests.ProgressFixture;

namespace Dorvino.Tests
{
    /// <summary>
    /// Each test gets a new instance from xUnit, so the constructor runs before every test. Every
    /// test therefore starts from a reset engine and a save folder with no save_data in it, and
    /// nothing one test saves can be read back by another.
    /// </summary>
    public class ProgressTests
    {
        /// <summary>
        /// The persistentDataPath returned by CleanStart. SlotFile joins it with "save_data" and a
        /// slot's relative SavePath, which gives the files the damage and delete tests rewrite or
        /// check.
        /// </summary>
        private readonly string dataDir;

        public ProgressTests()
        {
            dataDir = F.CleanStart();
        }

        // Items for sale at the "market" (a talisman of the given value).
        private static Func<Item[]> Mirror(int value) => () => new[] { F.Item("mirror", value, Item.ItemType.Talisman, "market") };

        /// <summary>
        /// Returns a factory, not items. Play calls it inside the "start" scene's build, so the
        /// prefabs are made while the content library is filled, and made again on each Restart.
        /// Each tuple becomes one untagged item; for example ("amulet", 10, Talisman) is a talisman
        /// worth 10.
        /// </summary>
        private static Func<Item[]> Items(params (string id, int value, Item.ItemType type)[] items) =>
            () => items.Select(i => F.Item(i.id, i.value, i.type)).ToArray();

        /// <summary>
        /// Reads CurrentGame on every use, so after a Restart it gives the reloaded game's
        /// inventory rather than the one from before the restart.
        /// </summary>
        private static Inventory Inventory => DorvinoGame.CurrentGame.Player.Inventory;

        /// <summary>
        /// Looks the slot up in the current summaries on each call, so the result depends on the
        /// slots that exist at that moment.
        /// </summary>
        private string SlotFile(int index) =>
            Path.Combine(dataDir, "save_data", DorvinoGame.MetaData.GameSaves.GetSaveSlotsSummaries()[index].SavePath);

        // ---- (1) saving and loading -----------------------------------------------------------

        [Fact]
        public void ProgressSaveSlotSettingsAndGlobalDataAreReadBackEqual()
        {
            // The amulet must exist in the content library before AddItem can hold it, and it must
            // be passed again to Restart, because the content is rebuilt with the scene.
            F.Play(Items(("amulet", 10, Item.ItemType.Talisman)));
            var game = DorvinoGame.CurrentGame;
            game.Player.NrOfCoins = 42;
            game.Player.Inventory.AddItem("amulet", 3);
            game.WorldFlags.UpdateOrCreateNewFlag("bridge", "burnt");
            game.Narrative.SetQuestFlag("q_wolf", "met", "yes");
            DorvinoGame.MetaData.Settings.AudioMusicVolume = 0.25f;
            DorvinoGame.MetaData.GlobalFlags.SetFlag("ending_seen", "good");
            // Game data and settings are written by separate calls. The global flag gets no save
            // call of its own here, yet the test expects it back after the restart.
            DorvinoGame.SaveCurrentGameData();
            DorvinoGame.MetaData.SaveSettingsData();

            // Restart resets the engine but keeps the DORVINO_DATA variable and the folder. Play
            // therefore loads the save written just above instead of making a new one.
            F.Restart(Items(("amulet", 10, Item.ItemType.Talisman)));

            game = DorvinoGame.CurrentGame;
            Assert.True(DorvinoGame.Loaded);
            Assert.False(game.WasMissingOrCorrupt);
            Assert.Equal(42, game.Player.NrOfCoins);
            Assert.Equal(3, game.Player.Inventory.GetItemCount("amulet"));
            // 30 is three amulets at 10 each. The remaining 3 + 4 equal the values the fixture
            // gives ore_iron and ore_bronze.
            Assert.Equal(30 + 3 + 4, game.Player.Inventory.Worth);
            Assert.Equal("burnt", game.WorldFlags.GetFlagState("bridge"));
            Assert.Equal("yes", game.Narrative.GetQuestFlag("q_wolf", "met"));
            Assert.Equal(0.25f, DorvinoGame.MetaData.Settings.AudioMusicVolume);
            Assert.Equal("good", DorvinoGame.MetaData.GlobalFlags.GetFlagValue("ending_seen"));
            // One summary at index 0 shows that saving and reloading reused the first slot and did
            // not add a new one.
            Assert.Single(DorvinoGame.MetaData.GameSaves.GetSaveSlotsSummaries());
            Assert.Equal(0, DorvinoGame.MetaData.GameSaves.ActiveSaveSlotIndex);
        }

        /// <summary>
        /// Each case damages the slot written with 42 coins, then restarts. Only the case with a
        /// readable ".json" copy beside the slot is expected to bring the coins back. Every other
        /// case loads default data flagged as missing or corrupt.
        /// </summary>
        [Theory]
        [InlineData("missing", false)]
        [InlineData("garbage", false)]
        [InlineData("foreign type", false)]
        [InlineData("garbage with a json copy", true)]
        public void ProgressDamagedSaveSlotLoadsAsFlaggedDefaults(string damage, bool restored)
        {
            F.Play();
            DorvinoGame.CurrentGame.Player.NrOfCoins = 42;
            // The save must be written first, so that SlotFile finds a slot and the later JSON
            // copy holds 42 coins.
            DorvinoGame.SaveCurrentGameData();
            string slot = SlotFile(0);
            switch (damage)
            {
                case "missing":
                    File.Delete(slot);
                    break;
                case "foreign type":
                    using (var file = File.Create(slot))
                    {
#pragma warning disable SYSLIB0011
                        new BinaryFormatter().Serialize(file, new StringBuilder("not a save"));
#pragma warning restore SYSLIB0011
                    }
                    break;
                default:
                    // Bytes that form no save, written for both the "garbage" case and the
                    // JSON-copy case.
                    File.WriteAllBytes(slot, Encoding.ASCII.GetBytes("\u0001\u0002 not a save file"));
                    if (restored)
                    {
                        // The copy is taken from the live game before the restart, so it carries
                        // the 42 coins the restored case expects.
                        File.WriteAllText(slot + ".json", JsonUtility.ToJson(DorvinoGame.CurrentGame.GetSaveData()));
                    }
                    break;
            }

            F.Restart();

            Assert.True(DorvinoGame.Loaded);
            // Restored: not flagged, with 42 coins. Missing, garbage or foreign: flagged, with the
            // default 0 coins.
            Assert.Equal(!restored, DorvinoGame.CurrentGame.WasMissingOrCorrupt);
            Assert.Equal(restored ? 42 : 0, DorvinoGame.CurrentGame.Player.NrOfCoins);
            Assert.Single(DorvinoGame.MetaData.GameSaves.GetSaveSlotsSummaries());
            // Even when the file was deleted, loading leaves a slot file in place and keeps the
            // slot count at one.
            Assert.True(File.Exists(slot));
        }

        /// <summary>
        /// The slot path is turned into a directory, so the first save fails. The test expects that
        /// failure not to stop the second save from writing the 42 coins.
        /// </summary>
        [Fact]
        public void ProgressASaveThatCannotBeWrittenDoesNotRefuseTheNextOne()
        {
            F.Play();
            string slot = SlotFile(0);
            File.Delete(slot);
            Directory.CreateDirectory(slot); // the slot file cannot be opened for writing
            DorvinoGame.CurrentGame.Player.NrOfCoins = 42;
            DorvinoGame.SaveCurrentGameData();

            Directory.Delete(slot);
            // The directory is gone by now, so this save can create the file; the restart then
            // reads 42 from it.
            DorvinoGame.SaveCurrentGameData();
            F.Restart();

            Assert.Equal(42, DorvinoGame.CurrentGame.Player.NrOfCoins);
        }

        /// <summary>
        /// Play makes one slot and InitSaveSlot adds two more, so there are three. The cases with
        /// no deletion expect index 2 to stay active, so the last InitSaveSlot (story_c) is the
        /// active one. Deleting slot 0 leaves 2 slots and moves the active index from 2 down to 1.
        /// </summary>
        [Theory]
        [InlineData(2, false, 3, 2)] // the slot being played is refused
        [InlineData(0, true, 2, 1)] // an earlier slot goes and the active index follows it down
        [InlineData(5, false, 3, 2)] // no such slot
        public void ProgressDeleteSaveSlot(int index, bool deleted, int slotsLeft, int activeAfter)
        {
            F.Play();
            var saves = DorvinoGame.MetaData.GameSaves;
            saves.InitSaveSlot("story_b");
            saves.InitSaveSlot("story_c");
            // The paths are taken before the delete, because SlotFile reads the summaries and the
            // deletion changes them.
            var files = Enumerable.Range(0, 3).Select(SlotFile).ToList();

            // Starts as null, so the assert fails if the callback never runs: null equals neither
            // true nor false.
            bool? result = null;
            saves.DeleteSaveFromSlot(index, ok => result = ok);

            Assert.Equal(deleted, result);
            for (int i = 0; i < files.Count; i++)
            {
                // Only the file of a slot that was really deleted is gone; every other file stays.
                // An out-of-range index removes nothing.
                Assert.Equal(!(deleted && i == index), File.Exists(files[i]));
            }
            // After the restart the active slot must still be story_c, whether it stayed at index
            // 2 or moved down to 1.
            F.Restart();
            saves = DorvinoGame.MetaData.GameSaves;
            Assert.Equal(slotsLeft, saves.GetSaveSlotsSummaries().Count);
            Assert.Equal(activeAfter, saves.ActiveSaveSlotIndex);
            Assert.Equal("story_c", DorvinoGame.CurrentGame.Narrative.CurrentStoryId);
        }

        // ---- (2) the inventory ----------------------------------------------------------------

        [Fact]
        public void ProgressPickedUpItemsStackAndAreTakenAway()
        {
            var scene = F.Play(Items(("amulet", 10, Item.ItemType.Talisman)));
            var player = scene.Player;
            var selfEvents = new List<uint>();
            // Collects only the event ids addressed to the player entity. scene.Posted records
            // every event posted after the start.
            player.RegisterForEvents((id, args) => selfEvents.Add(id));
            // Worth before the pickups, since the new game already holds things that count toward
            // it.
            int worth = Inventory.Worth;

            for (int i = 0; i < 2; i++)
            {
                // What a world item posts when the player walks over it.
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ItemReceived,
                    new ItemReceivedEventArgs { EntityId = player.Id, ItemId = "amulet" });
                // The test lets two frames pass after each post before the next one and before the
                // counts below are checked.
                EngineLoop.RunFrames(2);
            }

            Assert.Equal(2, Inventory.GetItemCount("amulet"));
            // Two amulets at 10 each add 20.
            Assert.Equal(worth + 20, Inventory.Worth);
            Assert.Equal(2, selfEvents.Count(id => id == DorvinoEvents.ItemReceived));
            // Each pickup is expected to post exactly one InventoryRefreshed and one
            // InventoryChanged, and to queue one passive-received notice.
            Assert.Equal(2, scene.CountPosted(DorvinoEvents.InventoryRefreshed));
            Assert.Equal(2, scene.CountPosted(DorvinoEvents.InventoryChanged));
            Assert.Equal(2, F.Notifications().Count(n => n.type == NotificationType.ItemPasiveReceived));

            // Called with no count, so it removes a single amulet; the 10 drop in worth below
            // confirms it.
            Globals.Instance.GameActions.RemoveItem(player, "amulet");

            Assert.Equal(1, Inventory.GetItemCount("amulet"));
            Assert.Equal(worth + 10, Inventory.Worth);
            // Only checks that the removal posted at least one more InventoryChanged on top of the
            // two from the pickups.
            Assert.True(scene.CountPosted(DorvinoEvents.InventoryChanged) > 2);
            Assert.Single(F.Notifications(), n => n.type == NotificationType.ItemPasiveLost);
        }

        /// <summary>
        /// One wand item, made a pickup or a magic item by the case. Its EffectCoin is expected to
        /// pay coins only when the wand is a pickup: 7, the same as its value. A magic wand is kept
        /// instead and pays nothing.
        /// </summary>
        [Theory]
        [InlineData(Item.ItemType.Pickup, null, 0, null, 7)] // a pickup applies its effect (coins) and is not kept
        [InlineData(Item.ItemType.Magic, null, 1, "wand", 0)] // the first magic item is equipped
        [InlineData(Item.ItemType.Magic, "staff", 1, "staff", 0)] // an equipped one stays equipped
        public void ProgressItemsReceivedByType(Item.ItemType type, string equippedBefore, int kept, string equippedAfter, int coins)
        {
            var player = F.Play(() =>
            {
                var wand = F.Item("wand", 7, type);
                // Every case gets the coin effect. The magic cases therefore show that it does not
                // pay when the item is kept, because their expected coins are 0.
                F.Add(wand.gameObject, F.Game("dorvino.code.game.items.EffectCoin"));
                return new[] { wand };
            }).Player;
            if (equippedBefore != null)
            {
                // Equips "staff" by id before the wand arrives. The case then expects the new
                // magic item not to replace it.
                Inventory.EquipMagicItem(player, equippedBefore);
            }

            Globals.Instance.GameActions.AddItem(player, "wand");
            EngineLoop.RunFrames(2);

            Assert.Equal(kept, Inventory.GetItemCount("wand"));
            Assert.Equal(equippedAfter, Inventory.EquippedMagicItem);
            Assert.Equal(coins, DorvinoGame.CurrentGame.Player.NrOfCoins);
        }

        /// <summary>
        /// Case one removes -1, and its expected count of 0 shows the whole stack of two goes. Case
        /// two removes one of two, so the charm stays equipped. Case three removes the only
        /// talisman, which frees its slot.
        /// </summary>
        [Theory]
        [InlineData(Item.ItemType.Magic, 2, -1, 0, false)] // the whole stack goes and the magic slot empties
        [InlineData(Item.ItemType.Magic, 2, 1, 1, true)] // one copy left: still equipped
        [InlineData(Item.ItemType.Talisman, 1, 1, 0, false)] // the last talisman leaves its slot
        public void ProgressRemovingTheLastCopyUnequipsIt(Item.ItemType type, int held, int removed, int left, bool stillEquipped)
        {
            var player = F.Play(Items(("charm", 5, type))).Player;
            Inventory.AddItem("charm", held);
            // Magic items and talismans are equipped through different calls; only the talisman
            // call returns a success flag.
            if (type == Item.ItemType.Magic) Inventory.EquipMagicItem(player, "charm");
            else Assert.True(Inventory.EquipTalisman("charm", player));
            int worth = Inventory.Worth;

            Inventory.RemoveItem("charm", player, removed);

            Assert.Equal(left, Inventory.GetItemCount("charm"));
            // Worth falls by 5 per copy removed; for example, held 2 and left 0 gives 10 less.
            Assert.Equal(worth - 5 * (held - left), Inventory.Worth);
            // A magic item counts as equipped when its id is in the single magic slot; a talisman
            // counts when it is in one of its slots.
            bool equipped = type == Item.ItemType.Magic ? Inventory.EquippedMagicItem == "charm" : Inventory.TalismanIsEquiped("charm");
            Assert.Equal(stillEquipped, equipped);
        }

        [Fact]
        public void ProgressTalismansTakeTheFirstFreeOfThreeSlots()
        {
            var t = Item.ItemType.Talisman;
            var player = F.Play(Items(("t1", 1, t), ("t2", 1, t), ("t3", 1, t), ("t4", 1, t))).Player;

            Assert.True(Inventory.EquipTalisman("t1", player));
            Assert.True(Inventory.EquipTalisman("t2", player));
            Assert.True(Inventory.EquipTalisman("t3", player));
            // All three slots are taken, so a fourth talisman is refused.
            Assert.False(Inventory.EquipTalisman("t4", player));
            Assert.True(Inventory.UnequipTalisman("t1", player));
            // t4 takes the slot t1 freed, the first one, rather than being appended. That is why
            // the order below starts with t4.
            Assert.True(Inventory.EquipTalisman("t4", player));

            Assert.Equal(new[] { "t4", "t2", "t3" }, Inventory.EquippedTalismans);
        }

        [Fact]
        public void ProgressWeaponsAreEquippedReplacedAndRemoved()
        {
            var scene = F.Play();
            var player = scene.Player;
            var changed = new List<WeaponChangedEventArgs>();
            // Keeps the HammerChanged arguments sent to the player, in order, so the last one can
            // be checked after each step.
            player.RegisterForEvents((id, args) => { if (id == DorvinoEvents.HammerChanged) changed.Add((WeaponChangedEventArgs)args); });
            var plain = Inventory.EquippedHammer; // the ore-less hammer of a new game, restored on spawn

            // The first argument names a weapon definition from the fixture: "hammer" is Primary
            // and "axe" is Secondary, which makes the axe the tool.
            var iron = new WeaponData("hammer", "ore_iron");
            Inventory.AddWeapon(player, iron, equip: true);
            var axe = new WeaponData("axe", "ore_bronze");
            Inventory.AddWeapon(player, axe, equip: true);

            Assert.Equal("ore_none", plain.Data.OreId);
            Assert.Same(iron, Inventory.EquippedHammer.Data);
            Assert.Same(axe, Inventory.EquippedTool.Data);
            // The plain hammer and the iron one; the axe is not counted among the hammers.
            Assert.Equal(2, Inventory.Hammers.Count);
            // Even after the axe was equipped, the last HammerChanged still carries the iron
            // hammer.
            Assert.Same(iron, changed.Last().NewWeapon.Data);

            // Removing the equipped iron hammer leaves no hammer equipped, and the plain one is
            // not equipped in its place.
            Inventory.RemoveHammer(iron.UniqueId, player);
            Inventory.RemoveHammer(plain.Data.UniqueId, player); // ore-less weapons are never taken

            Assert.Null(Inventory.EquippedHammer);
            Assert.False(Inventory.IsHammerInHand);
            // Only the plain hammer is left, since the second removal does nothing to an ore-less
            // weapon.
            Assert.Single(Inventory.Hammers);
            Assert.Null(changed.Last().NewWeapon);
            // The HammerChanged with no weapon also reaches the game-wide event stream, not only
            // the player.
            Assert.Contains(scene.Posted, p => p.id == DorvinoEvents.HammerChanged && ((WeaponChangedEventArgs)p.args).NewWeapon == null);
        }

        /// <summary>
        /// Coins 10 with -15 ends at 0. The notice reports the -10 actually lost, while the spend
        /// record keeps the asked -15. A gain records no spend. Zero body parts losing 2 shows no
        /// notice but still records -2.
        /// </summary>
        [Theory]
        [InlineData(DorvinoEvents.CoinsChanged, 10, 5, 15, 5, 0)]
        [InlineData(DorvinoEvents.CoinsChanged, 10, -15, 0, -10, -15)] // clamped at zero; the spend keeps the asked delta
        [InlineData(DorvinoEvents.BodyPartsChanged, 3, -5, 0, -3, -5)]
        [InlineData(DorvinoEvents.BodyPartsChanged, 0, -2, 0, 0, -2)] // nothing to lose: no notice
        public void ProgressCoinsAndBodyPartsNeverGoBelowZero(uint currency, int start, int delta, int total, int notified, int spent)
        {
            var player = F.Play().Player;
            var p = DorvinoGame.CurrentGame.Player;
            bool coins = currency == DorvinoEvents.CoinsChanged;
            // Set directly, so that setting the start value posts no notice and records no spend
            // before the change under test.
            if (coins) p.NrOfCoins = start; else p.NrOfBodyParts = start;

            if (coins) Globals.Instance.GameActions.ChangeGold(player, delta);
            else Globals.Instance.GameActions.ChangeBodyParts(player, delta);

            Assert.Equal(total, coins ? p.NrOfCoins : p.NrOfBodyParts);
            var type = coins ? NotificationType.MoneyChanged : NotificationType.BodyPartsChanged;
            // Expects exactly one notice of the currency's type, carrying the amount, or none when
            // that amount is 0.
            Assert.Equal(notified == 0 ? new int[0] : new[] { notified }, F.Notifications().Where(n => n.type == type).Select(n => n.amount));
            var achievements = DorvinoGame.CurrentGame.GetSaveData().AchievementsData;
            // Coins and body parts are kept in differently named achievement fields.
            Assert.Equal(spent, coins ? achievements.spentGold : achievements.spendBodyParts);
        }

        // ---- (3) trade and prices -------------------------------------------------------------

        [Fact]
        public void ProgressBuyingFromAVendorChargesTheStatPriceAndDeliversTheItem()
        {
            // The mirror carries the "market" tag and the vendor asks for one item with that tag,
            // so offer slot 0 is the mirror.
            var player = F.Play(Mirror(100)).Player;
            var vendor = F.Vendor("vendor", "market");
            DorvinoGame.CurrentGame.Player.NrOfCoins = 200;
            player.GetComponent<CharacterStats>().AddStatMod("haggler", Stat.BuyPriceMultiplier, 1.15f);
            // Frames run so the stat mod is in effect before the vendor prices its offer.
            EngineLoop.RunFrames(2);

            F.PlaySequence("VendorGetOffer(speaker, listener)", vendor, player);
            // The offer writes each slot's price and availability into Dialogue System Lua
            // variables: 100 × 1.15 = 115, which 200 coins can afford.
            Assert.Equal("115", DialogueLua.GetVariable("vendor_item_0_cost").asString);
            Assert.True(DialogueLua.GetVariable("vendor_item_0_enabled").asBool);

            F.PlaySequence("VendorBuyItem(speaker, listener, 0)", vendor, player);
            // 200 - 115 = 85. The coins are taken at once, before the item arrives.
            Assert.Equal(85, DorvinoGame.CurrentGame.Player.NrOfCoins);

            // The item comes through the trade animation stack, so the test waits up to 120 frames
            // and then expects the stack to be empty.
            Assert.True(EngineLoop.RunUntil(() => Inventory.GetItemCount("mirror") == 1, 120));
            EngineLoop.RunFrames(2);
            Assert.Equal(0, Globals.Instance.TradeAnimationsStackController.ItemsInStack());
        }

        /// <summary>
        /// 100 × 1.15 = 115, affordable with 200. 99 × 1.1 = 108.9, cut to 108, affordable with
        /// exactly 108. With the charm flag on, 100 × 1.0 becomes 150, one more than the 149 held,
        /// so the item is disabled.
        /// </summary>
        [Theory]
        [InlineData(100, 1.15f, false, 200, "115", true)]
        [InlineData(99, 1.1f, false, 108, "108", true)] // 108.9 is cut to 108
        [InlineData(100, 1.0f, true, 149, "150", false)] // the Monday charm raises the price by half
        public void ProgressVendorPrices(int value, float multiplier, bool mondayCharm, int coins, string price, bool canBuy)
        {
            var player = F.Play(Mirror(value)).Player;
            var vendor = F.Vendor("vendor", "market");
            DorvinoGame.CurrentGame.Player.NrOfCoins = coins;
            // The flag is written in every case, set to "off" when the charm should not apply.
            DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("monday_charm_extra_effect", mondayCharm ? "on" : "off");
            player.GetComponent<CharacterStats>().AddStatMod("haggler", Stat.BuyPriceMultiplier, multiplier);
            EngineLoop.RunFrames(2);

            F.PlaySequence("VendorGetOffer(speaker, listener)", vendor, player);

            Assert.Equal(price, DialogueLua.GetVariable("vendor_item_0_cost").asString);
            Assert.Equal(canBuy, DialogueLua.GetVariable("vendor_item_0_enabled").asBool);
        }

        /// <summary>
        /// 10 × 1.0 pays 10. 10 × 1.25 = 12.5 and 7 × 0.5 = 3.5 both go up, to 13 and 4.
        /// </summary>
        [Theory]
        [InlineData(10, 1.0f, 10)]
        [InlineData(10, 1.25f, 13)] // 12.5 is rounded up
        [InlineData(7, 0.5f, 4)]
        public void ProgressSellingToAVendorPaysTheSellPrice(int value, float multiplier, int paid)
        {
            var player = F.Play(Mirror(value)).Player;
            var vendor = F.Vendor("vendor", "market");
            Inventory.AddItem("mirror");
            player.GetComponent<CharacterStats>().AddStatMod("haggler", Stat.SellPriceMultiplier, multiplier);
            EngineLoop.RunFrames(2);

            // Queues the mirror as a gift from the player to the vendor. The posted event then
            // runs the trade animation that pays for it.
            Globals.Instance.GameActions.AddGiftItemToQueue(player.Id, "mirror", vendor.Id);
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartTradeStackAnimation);

            // The item leaves at once, while the coins only arrive once the animation is done.
            Assert.Equal(0, Inventory.GetItemCount("mirror"));
            // This compares with paid alone, so it relies on the new game starting with no coins,
            // the same default of 0 the damaged-save test expects.
            Assert.True(EngineLoop.RunUntil(() => DorvinoGame.CurrentGame.Player.NrOfCoins == paid, 120));
            Assert.Equal(0, Globals.Instance.TradeAnimationsStackController.ItemsInStack());
        }

        // Selling from the vendor's sell screen: the selected item goes to the vendor, who pays its
        // price, and the screen's command ends.
        [Fact]
        public void ProgressSellingFromTheSellScreenPaysAndEndsIt()
        {
            var player = F.Play(Mirror(10)).Player;
            var vendor = F.Vendor("vendor", "market");
            // The screen must exist before the sequence opens it; the open is seen through its
            // canvas turning active.
            var screen = F.GiftScreen();
            Inventory.AddItem("mirror");
            int coins = DorvinoGame.CurrentGame.Player.NrOfCoins;
            EngineLoop.RunFrames(2);

            var sale = F.PlaySequence("OpenSellUi(listener, speaker)", vendor, player);
            Assert.True(screen.Canvas.gameObject.activeSelf);
            // The mirror is the only item held, so the gift click sells it.
            screen.OnGiftClicked();

            Assert.Equal(0, Inventory.GetItemCount("mirror"));
            // The sequence stays playing until the sale ends it, so the test waits for that within
            // 120 frames.
            Assert.True(EngineLoop.RunUntil(() => !sale.isPlaying, 120));
            Assert.Equal(coins + 10, DorvinoGame.CurrentGame.Player.NrOfCoins);
        }

        // A dialogue's drop of an item with given tags, when no item has them, drops nothing and lets
        // the sequence end.
        [Fact]
        public void ProgressDropOfItemsWithUnknownTagsStillEndsTheSequence()
        {
            var player = F.Play(Mirror(10)).Player;
            var vendor = F.Vendor("vendor", "market");

            // No item has "no_such_tag", so nothing can be dropped.
            var drop = F.PlaySequence("DropItemWithTags(speaker, no_such_tag)", vendor, player);

            // PlaySequence gives up after 10 frames; not playing means the sequence ended by then.
            Assert.False(drop.isPlaying);
        }

        // A dialogue's gift of an item with given tags never picks one whose spawn probability is 0.
        [Fact]
        public void ProgressGiftOfItemsWithTagsLeavesOutItemsThatNeverSpawn()
        {
            var player = F.Play(() =>
            {
                var mirror = F.Item("mirror", 10, Item.ItemType.Talisman, "market");
                mirror.SpawnProbability = 1;
                // Both items carry "market". Only the mirror is given a SpawnProbability of 1,
                // while the comb keeps the value the fixture leaves it with.
                return new[] { F.Item("comb", 5, Item.ItemType.Talisman, "market"), mirror };
            }).Player;
            var vendor = F.Vendor("vendor", "market");

            F.PlaySequence("GiftItemWithTags(speaker, listener, market)", vendor, player);

            Assert.True(EngineLoop.RunUntil(() => Inventory.GetItemCount("mirror") == 1, 120));
            // After the mirror has arrived, the comb is still absent.
            Assert.Equal(0, Inventory.GetItemCount("comb"));
        }

        // ---- (4) reputation, flags, quest state and achievements ------------------------------

        [Fact]
        public void ProgressPersonalityModChangesReputation()
        {
            var scene = F.Play();
            var player = scene.Player;
            // The NodeCanvas task is run directly, with an empty blackboard, outside any graph.
            var task = new PersonalityMod { TargetEntityId = player.Id, PersonalityName = "aggressive", ModValue = 3 };

            var status = task.Execute(player, new GameObject("bb").AddComponent<Blackboard>());

            Assert.Equal(Status.Success, status);
            var reputation = DorvinoGame.CurrentGame.Player.Reputation;
            Assert.Equal(3, reputation.GetReputationData("aggressive").Value);
            Assert.Equal("aggressive", reputation.GetTopReputationId()); // the only score leads
            // Exactly one ReputationChanged is expected; Single throws on none or on more than
            // one.
            var changed = (ReputationChangedEventArgs)scene.Posted.Single(p => p.id == DorvinoEvents.ReputationChanged).args;
            Assert.Same(player, changed.Target);
            Assert.Equal("aggressive", changed.PersonalityID);
            // The notice carries the personality id as its text.
            Assert.Single(F.Notifications(), n => n.type == NotificationType.ReputationModified && n.values == "aggressive");
        }

        /// <summary>
        /// The setup makes aggressive 4 and selfish 3, a total of 7. Raising selfish to 4 costs 7
        /// bad luck. Raising aggressive to 5 costs nothing. Lowering selfish by 10 stops the score
        /// at 0 and still costs 7.
        /// </summary>
        [Theory]
        [InlineData("selfish", 1, 4, 7f)] // against the dominant personality once the total passes 5: bad luck
        [InlineData("aggressive", 1, 5, 0f)] // the dominant one costs nothing
        [InlineData("selfish", -10, 0, 7f)] // scores stop at zero; the choice costs all the same
        public void ProgressReputationChoicesCostBadLuck(string personality, int delta, int value, float badLuck)
        {
            var player = F.Play().Player;
            var actions = Globals.Instance.GameActions;
            actions.ChangeReputation(player, "aggressive", 4);
            actions.ChangeReputation(player, "selfish", 3);
            float before = DorvinoGame.CurrentGame.Player.BadLuck;

            actions.ChangeReputation(player, personality, delta);

            Assert.Equal(value, DorvinoGame.CurrentGame.Player.Reputation.GetReputationData(personality).Value);
            Assert.Equal(before + badLuck, DorvinoGame.CurrentGame.Player.BadLuck);
        }

        /// <summary>
        /// Each case sets one score, or all four to 7 for "balanced", and then restarts. After the
        /// restart the award must be read back from global data: aggressive 27 and selfish 30 are
        /// awarded, foolish 26 is not.
        /// </summary>
        [Theory]
        [InlineData("aggressive", 27, "achievement.personality_aggressive")]
        [InlineData("selfish", 30, "achievement.personality_greedy")]
        [InlineData("foolish", 26, null)]
        [InlineData("balanced", 7, "achievement.personality_balanced")] // all four at exactly 7
        public void ProgressPersonalityAchievementsAreKeptInGlobalData(string personality, int score, string awarded)
        {
            var player = F.Play().Player;
            var actions = Globals.Instance.GameActions;
            var all = new[] { "aggressive", "selfish", "foolish", "righteous" };
            foreach (var id in personality == "balanced" ? all : new[] { personality })
            {
                actions.ChangeReputation(player, id, score);
            }

            F.Restart();

            var ids = DorvinoGame.MetaData.AwardedAchievementIds;
            if (awarded == null) Assert.Empty(ids);
            else Assert.Equal(new[] { awarded }, ids);
        }

        [Fact]
        public void ProgressAchievementsAreKeptWhenTheGlobalDataHeldNoList()
        {
            F.Play();
            // The global data in the scene is given a null list of awarded ids and written out, so
            // the next start loads it without a list.
            UnityEngine.Object.FindObjectOfType<DorvinoData>().GlobalData.AwardedAchievementIds = null;
            DorvinoGame.MetaData.SaveGlobalData(true);
            var player = F.Restart().Player;

            // A score of 27 is the score that earns the aggressive award in the achievements
            // theory.
            Globals.Instance.GameActions.ChangeReputation(player, "aggressive", 27);
            F.Restart();

            Assert.Equal(new[] { "achievement.personality_aggressive" }, DorvinoGame.MetaData.AwardedAchievementIds);
        }

        [Fact]
        public void ProgressObjectiveItemSetsItsQuestFlagWhenEquipped()
        {
            Func<Item[]> letter = () =>
            {
                // An objective item whose EffectObjectiveItem names quest q_wolf.
                var item = F.Item("letter", 0, Item.ItemType.Objective);
                StartScenes.Set(F.Add(item.gameObject, F.Game("dorvino.code.game.items.EffectObjectiveItem")), "QuestId", "q_wolf");
                return new[] { item };
            };
            F.Play(letter);
            Inventory.AddItem("letter");
            // The letter has to be in the save, because the check only passes once the saved item
            // is restored on the spawned player.
            DorvinoGame.SaveCurrentGameData();

            F.Restart(letter); // the level restores the saved items onto the spawned player

            // The flag id is the quest id followed by the objective-found suffix, and the value it
            // needs is "true".
            var found = new Check { Type = CheckType.QuestFlag, QuestId = "q_wolf", FlagId = "q_wolf" + Strings.QuestState.ObjectiveFoundFlagSuffix, FlagValue = "true" };
            Assert.True(found.Evaluate());
        }

        [Theory]
        [InlineData(CheckType.WorldFlag, "bridge", "burnt", "BURNT", false, true)] // values compare without case
        [InlineData(CheckType.WorldFlag, "bridge", "burnt", "burnt", true, false)] // Not inverts
        [InlineData(CheckType.WorldFlag, "bridge", null, "burnt", false, false)] // never set
        [InlineData(CheckType.GlobalFlag, "ending", "good", "good", false, true)]
        [InlineData(CheckType.QuestFlag, "Met_Wolf", "Yes", "yes", false, true)] // ids and values match without case
        public void ProgressFlagsDriveDialogueChecks(CheckType type, string flag, string value, string checkedValue, bool not, bool expected)
        {
            var player = F.Play().Player;
            if (value != null)
            {
                // Set twice: the later value wins.
                foreach (var v in new[] { "first", value })
                {
                    // World flags are set through the game actions, with the player's transform
                    // passed; global and quest flags are set on their stores directly.
                    if (type == CheckType.WorldFlag) Globals.Instance.GameActions.AddWorldFlag(flag, v, player.transform);
                    if (type == CheckType.GlobalFlag) DorvinoGame.MetaData.GlobalFlags.SetFlag(flag, v);
                    if (type == CheckType.QuestFlag) DorvinoGame.CurrentGame.Narrative.SetQuestFlag("q_wolf", flag, v);
                }
            }

            // The same check is built for every case; QuestId only matters to quest-flag checks.
            var check = new Check { Type = type, QuestId = "q_wolf", FlagId = flag, FlagValue = checkedValue, Not = not };

            Assert.Equal(expected, check.Evaluate());
        }
    }
}
