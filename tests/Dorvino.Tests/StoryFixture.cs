// Builds what the story, dialogue, menu, crafting, localization and audio code looks up, as the
// game's scenes hold it: the start scene and the crossroads camp of the start example (Globals and
// its systems, the dorvino_game session with the Raltenex choice actor, the Dialogue Manager with
// the game's dialogue UI, the camp whose LevelRuntime spawns the player), with menus, the forge
// screen and the options' language row. Plays Unity's part only: serialized fields are set as the
// inspector would set them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DorvinoScreenManagement;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.engine.systems;
using dorvino.code.engine.UI.menus;
using dorvino.code.engine.ui.menus;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.entitysystems;
using dorvino.code.game.gameplay;
using dorvino.code.game.items;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.ui;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using PixelCrushers.DialogueSystem;
using Start;
using static Dorvino.Tests.CombatFixture;
using static Start.StartScenes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvino.Tests
{
    internal static class StoryFixture
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // A fresh engine, a fresh save folder (or the given one, as when the game starts again), and
        // the static state the game keeps across scenes.
        public static void CleanStart(string dir = null)
        {
            // Unity's runtime keeps BinaryFormatter, which the game saves with.
            AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
            EngineLoop.Reset();
            dir = dir ?? Path.Combine(Path.GetTempPath(), "dorvino-story-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("DORVINO_DATA", dir);
            // The engine stand-in keeps the first DORVINO_DATA it read: saves left there by an
            // earlier test are cleared so each test starts without any.
            string kept = Path.Combine(Application.persistentDataPath, "save_data");
            if (Application.persistentDataPath != dir && Directory.Exists(kept))
            {
                Directory.Delete(kept, true);
            }
            ScreenManagementGlobals.ScreenStack = new ScreenStack();
            DorvinoAudioManager.MusicVolumeOverrides = null;
            DorvinoAudioManager.IsDialogueOpen = false;
            DorvinoAudioManager.IsThoughtOpen = false;
        }

        // start, without the title pages: user data is loaded as DorvinoGame.InitGame loads it.
        public static void BuildStart(params StoryData[] stories)
        {
            StartScenes.BuildStart();
            GameObject.Find("title_screen").SetActive(false);
            GameObject game = GameObject.Find("dorvino_game");
            if (stories.Length > 0)
            {
                game.GetComponent<StoryManager>().AvailableStories = stories;
            }
            CoroutineHolder loader = new GameObject("loader").AddComponent<CoroutineHolder>();
            loader.StartCoroutine(DorvinoGame.LoadUserDataCoroutine());
            EngineLoop.RunUntil(() => DorvinoGame.Loaded && Globals.Content.IsContentLoaded(), 30);
            EngineLoop.RunFrames(2);
        }

        // The crossroads camp: its LevelRuntime spawns the player prefab (an entity tagged
        // "zaldezo") at the spawn point and GameState registers it; the director takes it as its player.
        public static PlayerController SpawnPlayer()
        {
            StartScenes.BuildCrossroadsCamp();
            EngineLoop.RunUntil(() => Globals.Instance.CurentGameState != null && Globals.Instance.CurentGameState.Players.Count > 0, 30);
            EngineLoop.RunFrames(2);
            return Globals.Instance.CurentGameState.Players[0].GetComponent<PlayerController>();
        }

        // A menu as its prefab holds it: the manager, and the screen it shows and hides (inactive
        // until shown) on a canvas.
        public static DorvinoShowHideScreenManager Menu(string menuName, string managerType = "dorvino.code.engine.ui.menus.DorvinoShowHideScreenManager")
        {
            DorvinoShowHideScreenManager manager = StartScenes.Menu(menuName, typeof(Globals).Assembly.GetType(managerType, true));
            manager.gameObject.SetActive(true);
            return manager;
        }

        // The Dialogue Manager of the start scene, given the conversations of the test.
        public static DorvinoDialogueUIDSU BuildDialogue(DialogueDatabase database)
        {
            DialogueManager.instance.initialDatabase = database;
            return (DorvinoDialogueUIDSU)DialogueManager.instance.dialogueUI;
        }

        // A database with the player (actor 1) and one NPC (actor 2).
        public static DialogueDatabase Database(string npcName)
        {
            DialogueDatabase database = ScriptableObject.CreateInstance<DialogueDatabase>();
            var player = new Actor { id = 1, Name = "Zaldezo", IsPlayer = true };
            var npc = new Actor { id = 2, Name = npcName };
            database.actors.Add(player);
            database.actors.Add(npc);
            return database;
        }

        public static Conversation Conversation(DialogueDatabase database, int id, string title, int conversant = 2)
        {
            var conversation = new Conversation { id = id, Title = title, ActorID = 1, ConversantID = conversant };
            database.conversations.Add(conversation);
            return conversation;
        }

        // An entry spoken by actor (1 the player, 2 the NPC), linked on to the given entries.
        public static DialogueEntry Entry(Conversation conversation, int id, int actor, string text, string sequence = "", params int[] next)
        {
            var entry = new DialogueEntry { id = id, conversationID = conversation.id, isRoot = id == 0, DialogueText = text, Sequence = sequence, ActorID = actor, ConversantID = actor == 1 ? conversation.ConversantID : 1 };
            foreach (int n in next)
            {
                entry.outgoingLinks.Add(new Link(conversation.id, id, conversation.id, n));
            }
            conversation.dialogueEntries.Add(entry);
            return entry;
        }

        // The player holds a button for a frame and lets it go, after waiting the given frames.
        public static void Press(PlayerController pc, string action, int framesBefore = 0)
        {
            EngineLoop.RunFrames(framesBefore);
            Rewired.ReInput.SetButton(pc.PlayerIndex, action, true);
            EngineLoop.RunFrame();
            Rewired.ReInput.SetButton(pc.PlayerIndex, action, false);
            EngineLoop.RunFrames(3);
        }

        // The same with a key of the keyboard.
        public static void PressKey(KeyCode key)
        {
            Input.SetKey(key, true);
            EngineLoop.RunFrame();
            Input.SetKey(key, false);
            EngineLoop.RunFrames(3);
        }

        // The controls screen and the key remapping screen it opens for the keyboard, as their
        // prefabs hold them: the remapping screen's close and reset prompts, warning, press-any-key
        // panel, reset confirmation, and a cell for each action it lists. Opened from a menu (the
        // UI map), as the player opens them; returns the remapping screen once it takes input.
        public static UIControllsMapperPC OpenRemapping(PlayerController pc)
        {
            var buttons = (ControllerButtonsManager)Menu(Strings.ScreenIds.ControllerButtonsMenu, typeof(ControllerButtonsManager).FullName);
            GameObject screen = buttons.Menu.gameObject;
            buttons.EditControlsPrompt = Prompt(screen, "edit_controls", "YButton");
            buttons.actionClose = Prompt(screen, "close", "BButton").gameObject;
            foreach (string layout in new[] { "DefaultLayout", "KeyboardLayout", "PS4Layout", "XboxLayout", "SwitchLayout", "AppleLayout", "XboxAppleLayout", "PS4AppleLayout" })
            {
                Set(buttons, layout, Child(screen, layout));
            }

            var remap = (UIControllsMapperPC)Menu(Strings.ScreenIds.PCLayoutRemapMenu, nameof(UIControllsMapperPC));
            remap.ScreenCanBeClosedByUser = false;
            screen = remap.Menu.gameObject;
            remap.ClosePrompt = Prompt(screen, "close", "BButton");
            remap.ResetDefaults = Prompt(screen, "reset", "XButton");
            remap.WarningTextLoc = Child(screen, "warning").AddComponent<I2.Loc.Localize>();
            remap.PressAnyKey = Child(screen, "press_any_key");
            GameObject reset = Child(screen, "reset_confirmation");
            remap.KeysResetToDefaultsManager = reset.AddComponent<KeysResetToDefaultsManager>();
            remap.KeysResetToDefaultsManager.ConfirmActionPrompt = Prompt(reset, "confirm", "AButton");
            remap.KeysResetToDefaultsManager.CancelActionPrompt = Prompt(reset, "cancel", "BButton");
            reset.SetActive(false);
            remap.ActionsNavigationsController = Add<UINavigationController>(Child(screen, "actions"));
            Rewired.Pole plus = Rewired.Pole.Positive, minus = Rewired.Pole.Negative;
            foreach (var (field, action, pole) in new[] { ("NavigationElementUp", "Move Vertically", plus), ("NavigationElementDown", "Move Vertically", minus),
                ("NavigationElementLeft", "Move Horizontally", minus), ("NavigationElementRight", "Move Horizontally", plus), ("NavigationElementAttack", "Melee", plus),
                ("NavigationElementThrow", "Ranged", plus), ("NavigationElementMagic", "Item", plus), ("NavigationElementDodge", "Dodge", plus),
                ("NavigationElementMiniMap", "Minimap", plus), ("NavigationElementQuickMenuMap", "QuickMenu", plus), ("NavigationElementTool", "SecondaryAttack", plus),
                ("NavigationElementUse", "Take", plus) })
            {
                var cell = Add<UINavigationElementLayoutMap>(Child(remap.ActionsNavigationsController.gameObject, field));
                cell.ActionName = action;
                cell.AxisContribution = pole;
                Set(remap, field, cell);
                remap.ActionsNavigationsController.UIElements.Add(cell);
            }

            EngineLoop.RunFrames(2);
            pc.PushRewiredMap(Strings.RewiredMaps.UIMap);
            DorvinoEventsHelper.PostAddMenuEvent(pc, Strings.ScreenIds.ControllerButtonsMenu);
            EngineLoop.RunFrame();
            buttons.OnEditControllsClicked();
            EngineLoop.RunFrames(12);
            return remap;
        }

        // An item asset (a prefab with an Item component) in the game's item library.
        public static Item Item(string id, Item.ItemType type = dorvino.code.game.items.Item.ItemType.Talisman)
        {
            GameObject go = EngineLoop.Prefab(new GameObject(id));
            Item item = Add<Item>(go);
            item.Type = type;
            Globals.Content.Items.Items.Add(item);
            return item;
        }

        // The crafting screen as its prefab holds it: the slot cells and buttons with their
        // navigation, the details, results, slot cost, confirmation and component panels.
        public static CraftingManager BuildCrafting()
        {
            GameObject root = Root("crafting_menu");
            CraftingManager crafting = Add<CraftingManager>(root);
            crafting.MenuName = "crafting_menu";
            GameObject screen = Child(root, "screen");
            screen.AddComponent<Canvas>();
            crafting.Menu = Add<ShowHideScreen>(screen);
            crafting.CraftingScreen = Child(screen, "crafting");
            crafting.BlueprintsScreen = Child(screen, "blueprints");
            crafting.ComponentsScreen = Child(screen, "components");
            crafting.ConfirmationScreen = Child(screen, "confirmation");
            crafting.ResultsScreen = Child(screen, "results");
            crafting.SlotCostScreen = Child(screen, "slot_cost");

            crafting.BlueprintsSelectionManager = Add<BlueprintsMenuManager>(crafting.BlueprintsScreen);
            CraftingComponentsSelectionManager components = Add<CraftingComponentsSelectionManager>(crafting.ComponentsScreen);
            components.CraftingManager = crafting;
            components.OreNavigationController = Add<UINavigationController>(Child(crafting.ComponentsScreen, "ore_navigation"));
            components.EnhancementsNavigationController = Add<UINavigationController>(Child(crafting.ComponentsScreen, "enhancements_navigation"));
            components.RunesNavigationController = Add<UINavigationController>(Child(crafting.ComponentsScreen, "runes_navigation"));
            components.SelectComponent = Prompt(crafting.ComponentsScreen, "select_component", "AButton");
            components.ClearComponent = Prompt(crafting.ComponentsScreen, "clear_component", "XButton");
            components.BackComponent = Prompt(crafting.ComponentsScreen, "back_component", "BButton");
            crafting.ComponentsSelectionManager = components;

            crafting.CraftingConfirmationManager = Add<CraftingConfirmationManager>(crafting.ConfirmationScreen);
            crafting.CraftingConfirmationManager.ConfirmActionPrompt = Prompt(crafting.ConfirmationScreen, "confirm", "AButton");
            crafting.CraftingConfirmationManager.CancelActionPrompt = Prompt(crafting.ConfirmationScreen, "cancel", "BButton");
            GameObject cancelScreen = Child(screen, "cancel_confirmation");
            crafting.CancelConfirmationManager = Add<ConfirmationScreenManager>(cancelScreen);
            crafting.CancelConfirmationManager.ConfirmActionPrompt = Prompt(cancelScreen, "confirm", "AButton");
            crafting.CancelConfirmationManager.CancelActionPrompt = Prompt(cancelScreen, "cancel", "BButton");

            CraftingResultsManager results = Add<CraftingResultsManager>(crafting.ResultsScreen);
            results.ResultThumbnail = Child(crafting.ResultsScreen, "thumbnail").AddComponent<Image>();
            results.BlueprintName = Add<TextMeshProUGUI>(Child(crafting.ResultsScreen, "name"));
            results.BlueprintType = Add<TextMeshProUGUI>(Child(crafting.ResultsScreen, "type"));
            results.BlueprintDescription = Add<TextMeshProUGUI>(Child(crafting.ResultsScreen, "description"));
            results.EnhancementSlotsContainer = Child(crafting.ResultsScreen, "enhancement_slots");
            results.SelectBlueprintWarning = Child(crafting.ResultsScreen, "select_blueprint");
            GameObject cell = EngineLoop.Prefab(new GameObject("enhancement_cell"));
            EhancementProperty property = cell.AddComponent<EhancementProperty>();
            property.EnhancementThumbnail = Child(cell, "thumbnail").AddComponent<Image>();
            property.EnhancementDescription = Add<TextMeshProUGUI>(Child(cell, "description"));
            results.ItemEnhancementDefinitionCell = cell;
            crafting.CraftingResultsManager = results;

            crafting.SlotCostManager = Add<SlotCostManager>(crafting.SlotCostScreen);
            crafting.SlotCostManager.SlotThumbnail = Child(crafting.SlotCostScreen, "thumbnail").AddComponent<Image>();
            crafting.SlotCostManager.SlotNameText = Add<TextMeshProUGUI>(Child(crafting.SlotCostScreen, "name"));
            crafting.SlotCostManager.SlotTypeText = Add<TextMeshProUGUI>(Child(crafting.SlotCostScreen, "type"));
            crafting.SlotCostManager.SlotDescriptionText = Add<TextMeshProUGUI>(Child(crafting.SlotCostScreen, "description"));
            crafting.SlotCostManager.AnvilUpgradesAction = Prompt(crafting.SlotCostScreen, "anvil_upgrades", "YButton");

            GameObject slots = Child(crafting.CraftingScreen, "slots");
            crafting.BlueprintCell = Slot(slots, ComponentType.ComponentTypeBlueprint);
            crafting.OreCell_1 = Slot(slots, ComponentType.ComponentTypeOre_1);
            crafting.EnhancementCell_1 = Slot(slots, ComponentType.ComponentTypeEnhancement_1);
            crafting.EnhancementCell_2 = Slot(slots, ComponentType.ComponentTypeEnhancement_2);
            crafting.EnhancementCell_3 = Slot(slots, ComponentType.ComponentTypeEnhancement_3);
            crafting.RuneCell_1 = Slot(slots, ComponentType.ComponentTypeRune_1);
            crafting.RuneCell_2 = Slot(slots, ComponentType.ComponentTypeRune_2);
            crafting.RuneCell_3 = Slot(slots, ComponentType.ComponentTypeRune_3);
            crafting.CraftButton = Add<UINavigationElementCraftingButton>(Child(slots, "craft"));
            crafting.CancelButton = Add<UINavigationElementCraftingButton>(Child(slots, "cancel"));
            crafting.ComnponentTypeNavigationController = Add<UINavigationControllerCrafting>(slots);
            crafting.ComnponentTypeNavigationController.UIElements = new List<UINavigationElement>(slots.GetComponentsInChildren<UINavigationElement>(true));
            crafting.ComponentsSelection = Add<UINavigationController>(Child(crafting.ComponentsScreen, "components_selection"));

            crafting.DetailsThumbnail = Child(crafting.CraftingScreen, "details_thumbnail").AddComponent<Image>();
            crafting.ComponentNameText = Add<TextMeshProUGUI>(Child(crafting.CraftingScreen, "details_name"));
            crafting.ComponentTypeText = Add<TextMeshProUGUI>(Child(crafting.CraftingScreen, "details_type"));
            crafting.ComponentDescriptionText = Add<TextMeshProUGUI>(Child(crafting.CraftingScreen, "details_description"));
            crafting.SelectAction = Prompt(crafting.CraftingScreen, "select", "AButton");
            crafting.ChooseComponent = Prompt(crafting.CraftingScreen, "choose", "AButton");
            crafting.CancelAction = Prompt(crafting.CraftingScreen, "cancel", "BButton");

            crafting.BlueprintsScreen.SetActive(false);
            crafting.ComponentsScreen.SetActive(false);
            crafting.ConfirmationScreen.SetActive(false);
            cancelScreen.SetActive(false);
            screen.SetActive(false);
            root.SetActive(true);
            return crafting;
        }

        private static UINavigationElementCraftingComponentsType Slot(GameObject parent, ComponentType type)
        {
            GameObject go = Child(parent, type.ToString());
            UINavigationElementCraftingComponentsType slot = Add<UINavigationElementCraftingComponentsType>(go);
            slot.ComponentType = type;
            slot.BackgroundImage = go.AddComponent<Image>();
            slot.ComponentThumbnail = Child(go, "thumbnail").AddComponent<Image>();
            slot.LockedIndicator = Child(go, "locked");
            slot.UnlockedIndicator = Child(go, "unlocked");
            slot.HoverIndicator = Child(go, "hover");
            slot.FilledIndicator = Child(go, "filled");
            return slot;
        }

        // The save-slot screen as its prefab holds it: the cards' root with its navigation, the
        // save slot and story card prefabs, the indicators, the dimmer and the action prompts.
        public static SaveSlotsMenuManager BuildSaveSlots()
        {
            SaveSlotsMenuManager menu = (SaveSlotsMenuManager)StartScenes.Menu(Strings.ScreenIds.SaveSlotsMenu, typeof(SaveSlotsMenuManager));
            GameObject screen = menu.Menu.gameObject;
            menu.CardRoot = Child(screen, "cards");
            menu.NavController = Add<UINavigationController>(menu.CardRoot);
            menu.MakeAChoiceIndicator = Child(screen, "make_a_choice").AddComponent<CanvasGroup>();
            menu.ChooseStoryIndicator = Child(screen, "choose_story").AddComponent<CanvasGroup>();
            menu.ScreenDimmer = Child(screen, "dimmer").AddComponent<Image>();
            menu.NavigationPrompt = Child(screen, "navigation_prompt");
            menu.operationsRoot = Child(screen, "operations").AddComponent<RectTransform>();
            GameObject operations = menu.operationsRoot.gameObject;
            menu.ResetActionPrompt = Prompt(operations, "reset", "YButton");
            menu.DeleteActionPrompt = Prompt(operations, "delete", "XButton");
            menu.NewGameActionPrompt = Prompt(operations, "new_game", "AButton");
            menu.SelectActionPrompt = Prompt(operations, "select", "AButton");
            menu.BackActionPrompt = Prompt(screen, "back", "BButton");
            menu.DeleteConfirmationScreen = Child(screen, "delete_confirmation");
            menu.DeleteConfirmationActionPrompt = Prompt(menu.DeleteConfirmationScreen, "confirm", "AButton");
            menu.DeleteBackActionPrompt = Prompt(menu.DeleteConfirmationScreen, "back", "BButton");
            menu.ResetConfirmationScreen = Child(screen, "reset_confirmation");
            menu.ResetConfirmationActionPrompt = Prompt(menu.ResetConfirmationScreen, "confirm", "AButton");
            menu.ResetBackActionPrompt = Prompt(menu.ResetConfirmationScreen, "back", "BButton");

            GameObject slot = EngineLoop.Prefab(new GameObject("save_slot_card"));
            slot.AddComponent<RectTransform>();
            UINavigationElementSaveSlotCard slotCard = Add<UINavigationElementSaveSlotCard>(slot);
            slotCard.ForegroundSelected = Child(slot, "foreground_selected");
            slotCard.ForegroundBasic = Child(slot, "foreground_basic");
            slotCard.StoryThumbnail = Child(slot, "story_thumbnail").AddComponent<Image>();
            slotCard.AvatarThumbnail = Child(slot, "avatar_thumbnail").AddComponent<Image>();
            slotCard.SaveGameSlotText = Add<TextMeshProUGUI>(Child(slot, "slot"));
            slotCard.StoryText = Add<TextMeshProUGUI>(Child(slot, "story"));
            slotCard.TimePlayedText = Add<TextMeshProUGUI>(Child(slot, "time_played"));
            slotCard.LastPlayedText = Add<TextMeshProUGUI>(Child(slot, "last_played"));
            menu.SaveSlotCard = slot;

            GameObject story = EngineLoop.Prefab(new GameObject("story_card"));
            story.AddComponent<RectTransform>();
            UINavigationElementStorySelectionCard storyCard = Add<UINavigationElementStorySelectionCard>(story);
            storyCard.ForegroundGlow = Child(story, "foreground_glow");
            storyCard.ForegroundBasic = Child(story, "foreground_basic");
            storyCard.ComingSoonIndicator = Child(story, "coming_soon");
            storyCard.StoryThumbnail = Child(story, "thumbnail").AddComponent<Image>();
            storyCard.StoryTitle = Child(story, "title").AddComponent<Text>();
            storyCard.StoryDescription = Child(story, "description").AddComponent<Text>();
            menu.StoryCard = story;

            menu.gameObject.SetActive(true);
            return menu;
        }

        // The language row of the options screen; its prefab lists one placeholder option.
        public static LanguageSelectionWidget LanguageWidget()
        {
            GameObject go = Root("language_selection");
            LanguageSelectionWidget widget = Add<LanguageSelectionWidget>(go);
            widget.OptionsStrings.Add("English");
            widget.CurrentSelectionText = Add<TextMeshProUGUI>(Child(go, "selection"));
            go.SetActive(true);
            return widget;
        }

        // A chapter of a quest, with its own map and the texts its choice card shows.
        public static ChapterDefinition Chapter(QuestDefinition quest, string id)
        {
            ChapterDefinition chapter = Asset<ChapterDefinition>(id);
            chapter.ParentQuest = quest;
            chapter.LocalizationKeyBase = "quests." + id;
            chapter.MapData = Asset<MapData>(id + "_map");
            quest.Chapters.Add(chapter);
            if (quest.StartingChapter == null)
            {
                quest.StartingChapter = chapter;
            }
            return chapter;
        }

        // A story whose active chapter "forest" leads on to the given chapters (each showing its
        // id on its choice card), with the player spawned and the dialogue system in place.
        public static DorvinoDialogueUIDSU ChapterScene(out PlayerController player, params string[] nextChapters)
        {
            StoryData story = Story("main_story", "main_quest");
            ChapterDefinition forest = Chapter(story.MainQuest, "forest");
            foreach (string id in nextChapters)
            {
                forest.NextChapters.Add(Chapter(story.MainQuest, id));
            }
            BuildStart(story);
            I2.Loc.LanguageSourceData texts = Localization("en");
            foreach (string id in nextChapters)
            {
                Term(texts, "quests." + id + ".state", id);
            }
            player = SpawnPlayer();
            DialogueDatabase database = Database("Raltenex");
            RaltenexChoiceConversation(database);
            DorvinoDialogueUIDSU ui = BuildDialogue(database);
            DorvinoGame.Stories.LoadFromSaveSlot();
            EngineLoop.RunFrames(2);
            return ui;
        }

        // The shared conversation Raltenex choices run in: the question line reads the choices
        // from the Raltenex actor, and each of its three slots is a player line that selects it.
        public static void RaltenexChoiceConversation(DialogueDatabase database)
        {
            Conversation choice = Conversation(database, 100, "Raltenex/Choice");
            Entry(choice, 0, 2, "[var=raltenex_choice_question]", "RaltenexGetChoices(Raltenex)", 1, 2, 3);
            for (int i = 0; i < 3; i++)
            {
                DialogueEntry slot = Entry(choice, i + 1, 1, "[var=raltenex_choice_" + i + "_text]", "RaltenexSelect(Raltenex, " + i + ")");
                slot.conditionsString = "Variable[\"raltenex_choice_" + i + "_enabled\"] == true";
                PixelCrushers.DialogueSystem.Field.SetValue(slot.fields, "HideIfDisabled", "True");
            }
        }

        // An I2 source with the given languages ("en", "fr", ...) in that order; Term adds texts.
        public static I2.Loc.LanguageSourceData Localization(params string[] codes)
        {
            var source = new I2.Loc.LanguageSourceData();
            foreach (string code in codes)
            {
                source.AddLanguage(System.Globalization.CultureInfo.GetCultureInfo(code).EnglishName, code);
            }
            I2.Loc.LocalizationManager.AddSource(source);
            return source;
        }

        public static void Term(I2.Loc.LanguageSourceData source, string term, params string[] texts)
        {
            source.AddTerm(term).Languages = texts;
        }

        public static StoryData Story(string id, string mainQuestId)
        {
            QuestDefinition quest = Asset<QuestDefinition>(mainQuestId);
            StoryData story = Asset<StoryData>(id);
            story.MainQuest = quest;
            return story;
        }

        // Objects are built inactive and woken together, as a scene load does.
        public static GameObject Root(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        public static GameObject Child(GameObject parent, string name, Vector2 position = default)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = position;
            return go;
        }
    }
}
