// Plays the start example (examples/Start) up to the main menu for the progress tests (saves,
// inventory, trade, reputation), with the parts of the real scenes and assets that those tests use
// and the example leaves out: the items, weapons and personalities of the content library, the world
// item prefab, the notifications system, and the player prefab's PlayerCharacter, BuffHolder and tag.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using dorvino.code.engine;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.entitysystems;
using dorvino.code.game.enums;
using dorvino.code.game.gameplay;
using dorvino.code.game.items;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.UI;
using dorvino.code.game.utils;
using Start;
using static Start.StartScenes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace Dorvino.Tests
{
    internal sealed class ProgressScene
    {
        public Entity Player;
        public readonly List<(uint id, DorvinoEventArgs args)> Posted = new List<(uint, DorvinoEventArgs)>();

        public int CountPosted(uint id) => Posted.FindAll(p => p.id == id).Count;
    }

    internal static class ProgressFixture
    {
        // A fresh engine and an empty save folder. The engine stand-in keeps the first
        // persistentDataPath it was asked for, so the folder in use is emptied as well.
        public static string CleanStart()
        {
            EngineLoop.Reset();
            Environment.SetEnvironmentVariable("DORVINO_DATA", Path.Combine(Path.GetTempPath(), "dorvino-progress-" + Guid.NewGuid().ToString("N")));
            string saves = Path.Combine(Application.persistentDataPath, "save_data");
            if (Directory.Exists(saves))
            {
                Directory.Delete(saves, true);
            }
            return Application.persistentDataPath;
        }

        // Runs the start: title pages, user data loaded (or made) in the save folder, the camp with
        // the player spawned and restored from the save, the main menu shown. Events are recorded
        // from then on.
        public static ProgressScene Play(Func<Item[]> items = null)
        {
            StartScenes.Register();
            SceneManager.Register("start", () =>
            {
                StartScenes.BuildStart();
                AddContent(items == null ? new Item[0] : items());
            });
            if (!StartScenes.Play(line => { }))
            {
                throw new InvalidOperationException(StartScenes.WhereItGot());
            }
            var scene = new ProgressScene { Player = Globals.Instance.CurentGameState.GetPlayer(0).Entity };
            Globals.Instance.Events.OnPreprocessEvent += (id, args) => scene.Posted.Add((id, args));
            return scene;
        }

        // The game quits and starts again over the same save folder.
        public static ProgressScene Restart(Func<Item[]> items = null)
        {
            EngineLoop.Reset();
            return Play(items);
        }

        private static void AddContent(Item[] items)
        {
            ContentLibrary content = Globals.Content;
            content.Items.Items.AddRange(new[] { Item("ore_iron", 3, dorvino.code.game.items.Item.ItemType.Ore), Item("ore_bronze", 4, dorvino.code.game.items.Item.ItemType.Ore) });
            content.Items.Items.AddRange(items);
            content.Items.WorldItemTemplate = WorldItemTemplate();
            content.Weapons.Items.AddRange(new[] { Weapon("hammer", WeaponType.Primary), Weapon("axe", WeaponType.Secondary) });
            foreach (var id in new[] { "aggressive", "selfish", "foolish", "righteous" })
            {
                var personality = ScriptableObject.CreateInstance<PersonalityData>();
                personality.name = personality.id = id;
                content.PersonalityLibrary.Items.Add(personality);
            }
            // The notices panel: not drawn here, its system only queues what it is asked to show.
            var panel = new GameObject("notifications");
            panel.SetActive(false);
            Globals.Instance.GameActions.NotificationsSystem = (NotificationsSystem)Add(panel, typeof(NotificationsSystem));
        }

        // An item asset: a prefab with an Item component, named by its id.
        public static Item Item(string id, int value, Item.ItemType type = dorvino.code.game.items.Item.ItemType.Talisman, params string[] tags)
        {
            var go = EngineLoop.Prefab(new GameObject(id));
            var item = (Item)Add(go, typeof(Item));
            item.MonetaryValue = value;
            item.Type = type;
            item.Tags = new TagList(tags);
            return item;
        }

        private static WeaponDefinition Weapon(string id, WeaponType type)
        {
            var def = ScriptableObject.CreateInstance<WeaponDefinition>();
            Serialized.Defaults(def);
            def.name = id;
            def.WeaponType = type;
            return def;
        }

        // The prefab that drops and gifts are spawned from: an entity whose skeleton has "give".
        private static GameObject WorldItemTemplate()
        {
            var go = EngineLoop.Prefab(new GameObject("world_item"));
            Add(go, typeof(Entity));
            Add(go, typeof(BoxCollider2D));
            var data = new Spine.SkeletonData { name = "world_item" };
            data.AddAnimation(Strings.Animations.WorldItemGive, 0.25f);
            ((Spine.Unity.SkeletonAnimation)Add(go, typeof(Spine.Unity.SkeletonAnimation))).skeletonDataAsset = Spine.Unity.SkeletonDataAsset.CreateRuntimeInstance(data);
            Add(go, typeof(WorldItem));
            return go;
        }

        // A merchant (ItemsVendor) named name that offers the items tagged tag.
        public static Entity Vendor(string name, string tag)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            Add(go, typeof(Entity));
            var vendorData = Add(go, Game("dorvino.code.game.components.VendorData"));
            Set(vendorData, "ItemTags", new TagList(tag));
            Set(vendorData, "NrItems", 1);
            var vendor = Add(go, Game("dorvino.code.game.behaviours.dialogue.actors.ItemsVendor"));
            Set(vendor, "categories", new[] { new TagList() });
            Set(vendor, "hasItemPreviews", false);
            go.SetActive(true);
            EngineLoop.RunFrames(2);
            return go.GetComponent<Entity>();
        }

        // Plays a Dialogue System sequence (such as a vendor's commands) to its end, or for 10
        // frames while it waits on the player, as a conversation between speaker and listener does.
        public static PixelCrushers.DialogueSystem.Sequencer PlaySequence(string sequence, Component speaker, Component listener)
        {
            var sequencer = new GameObject("sequencer").AddComponent<PixelCrushers.DialogueSystem.Sequencer>();
            sequencer.PlaySequence(sequence, speaker.transform, listener.transform);
            EngineLoop.RunUntil(() => !sequencer.isPlaying, 10);
            return sequencer;
        }

        // The give and sell screen as its prefab holds it: the four item tables (a scroll view with
        // its content, slider and cell grid navigation, filled from the cell prefab), the tabs, the
        // prompts and the texts of the selected item, on a canvas hidden until a gift or sale opens it.
        public static UIInventoryGiftController GiftScreen()
        {
            var root = StoryFixture.Root("inventory_gift");
            var screen = CombatFixture.Add<UIInventoryGiftController>(root);
            var canvas = StoryFixture.Child(root, "canvas");
            screen.Canvas = canvas.AddComponent<Canvas>();
            var cell = EngineLoop.Prefab(new GameObject("inventory_cell"));
            cell.AddComponent<RectTransform>();
            var item = CombatFixture.Add<UINavigationElementInventoryItem>(cell);
            item.Foreground = StoryFixture.Child(cell, "foreground").AddComponent<Image>();
            item.ItemCountText = CombatFixture.Add<TextMeshProUGUI>(StoryFixture.Child(cell, "count"));
            item.SelectionIndicator = StoryFixture.Child(cell, "selection");
            item.SelectionIndicator.AddComponent<Image>();
            item.HoverIndicator = StoryFixture.Child(cell, "hover");
            item.IsQuestItemIndicator = StoryFixture.Child(cell, "quest_item").AddComponent<Image>();
            item.ItemIsNotAvailableIndicator = StoryFixture.Child(cell, "not_available").AddComponent<Image>();
            screen.AllItemsTableManager = Table(canvas, InventoryMode.InventoryModeAllGiftItems, cell);
            screen.MagicItemsTableManager = Table(canvas, InventoryMode.InventoryModeMagicItems, cell);
            screen.TalismanTableManager = Table(canvas, InventoryMode.InventoryModeTalismans, cell);
            screen.CraftingTableManager = Table(canvas, InventoryMode.InventoryModeCrafting, cell);
            screen.AllItemsTab = StoryFixture.Child(canvas, "all_items_tab").AddComponent<Image>();
            screen.MagicItemsTab = StoryFixture.Child(canvas, "magic_items_tab").AddComponent<Image>();
            screen.TalismansTab = StoryFixture.Child(canvas, "talismans_tab").AddComponent<Image>();
            screen.CraftingTab = StoryFixture.Child(canvas, "crafting_tab").AddComponent<Image>();
            screen.InventoryClosePrompt = Prompt(canvas, "close", "BButton");
            screen.GiftPrompt = Prompt(canvas, "gift", "AButton");
            screen.BuyBackPrompt = Prompt(canvas, "buy_back", "YButton");
            screen.SellPrompt = Prompt(canvas, "sell", "AButton");
            screen.InventoryLeftTabPrompt = Prompt(canvas, "left_tab", "MenuLeft");
            screen.InventoryRightTabPrompt = Prompt(canvas, "right_tab", "MenuRight");
            screen.SmallItemThumbnail = StoryFixture.Child(canvas, "thumbnail").AddComponent<Image>();
            screen.CoinDisplay = StoryFixture.Child(canvas, "coin_display");
            screen.SelectedItemNameText = CombatFixture.Add<TextMeshProUGUI>(StoryFixture.Child(canvas, "name"));
            screen.SelectedItemValueText = CombatFixture.Add<TextMeshProUGUI>(StoryFixture.Child(canvas, "value"));
            screen.SelectedItemTypeText = CombatFixture.Add<TextMeshProUGUI>(StoryFixture.Child(canvas, "type"));
            screen.SelectedItemDescriptionText = CombatFixture.Add<TextMeshProUGUI>(StoryFixture.Child(canvas, "description"));
            screen.ScreenTitle = CombatFixture.Add<TextMeshProUGUI>(StoryFixture.Child(canvas, "title"));
            screen.CoinCount = CombatFixture.Add<TextMeshProUGUI>(StoryFixture.Child(canvas, "coin_count"));
            canvas.SetActive(false);
            root.SetActive(true);
            return screen;
        }

        private static InventoryTableViewManager Table(GameObject canvas, InventoryMode mode, GameObject cell)
        {
            var view = StoryFixture.Child(canvas, mode.ToString());
            view.AddComponent<RectTransform>();
            var table = CombatFixture.Add<InventoryTableViewManager>(view);
            table.InventoryType = mode;
            table.InventoryCell = cell;
            table.TableScrollRect = view.AddComponent<ScrollRect>();
            table.TableRectTransform = StoryFixture.Child(view, "content").AddComponent<RectTransform>();
            table.TableSlider = StoryFixture.Child(view, "slider").AddComponent<Slider>();
            table.ItemsNavigationController = CombatFixture.Add<UIInventoryNavigationController>(view);
            return table;
        }

        // What the notifications system was asked to show: (type, text, amount).
        public static List<(NotificationType type, string values, int amount)> Notifications()
        {
            var list = new List<(NotificationType, string, int)>();
            foreach (var c in Get<System.Collections.IList>(Globals.Instance.GameActions.NotificationsSystem, "notificationCommands"))
            {
                list.Add((Get<NotificationType>(c, "Type"), Get<string>(c, "Values"), Get<int>(c, "Kopeks")));
            }
            return list;
        }

        // Scripts the game keeps internal are named by type, as a scene file does.
        public static Type Game(string typeName) => typeof(Globals).Assembly.GetType(typeName, true);

        public static Component Add(GameObject go, Type type)
        {
            Component c = go.AddComponent(type);
            Serialized.Defaults(c);
            return c;
        }

    }
}
