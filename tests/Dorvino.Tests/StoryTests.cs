using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.engine.UI.menus;
using dorvino.code.engine.ui.menus;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using dorvino.code.game.gameplay;
using dorvino.code.game.items;
using dorvino.code.game.map_generation;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using DorvinoScreenManagement;
using FMODUnity;
using I2.Loc;
using PixelCrushers.DialogueSystem;
using TMPro;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dorvino.Tests
{
    public class StoryTests : IDisposable
    {
        private readonly CultureInfo culture = CultureInfo.CurrentCulture;

        public StoryTests()
        {
            StoryFixture.CleanStart();
        }

        // A language switch also switches the culture, as I2 does: the next tests get it back.
        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
        }

        // Screens and menus. Two menus open over each other through the bus's add-menu event,
        // the covered one is hidden and comes back when the top one is removed, and the player's
        // Menu button closes the last one.
        [Fact]
        public void Menus_open_and_close_through_bus_events_and_the_stack()
        {
            StoryFixture.BuildStart();
            PlayerController pc = StoryFixture.SpawnPlayer();
            DorvinoShowHideScreenManager options = StoryFixture.Menu("options_menu");
            DorvinoShowHideScreenManager quit = StoryFixture.Menu("confirm_quit_menu", "dorvino.code.engine.ui.menus.QuitMenuManager");
            Button yes = StoryFixture.Child(quit.gameObject, "yes").AddComponent<Button>();
            StartScenes.Set(quit, "Yes", yes);
            EngineLoop.RunFrames(2);
            ScreenStack stack = ScreenManagementGlobals.ScreenStack;
            var seen = new List<string>();
            stack.ScreenHidden += n => seen.Add("hidden " + n);
            stack.ScreenShown += n => seen.Add("shown " + n);

            DorvinoEventsHelper.PostAddMenuEvent(pc, "options_menu");
            EngineLoop.RunFrame();
            Assert.True(options.Menu.gameObject.activeSelf);
            Assert.Equal("options_menu", stack.CurrentShownScreen().Name);

            bool quitChosen = false;
            DorvinoEventsHelper.PostAddMenuEvent(pc, "confirm_quit_menu",
                new QuitMenuRequestedArgs { MenuName = "confirm_quit_menu", PlayerController = pc, OnQuit = () => quitChosen = true });
            EngineLoop.RunFrame();
            Assert.False(options.Menu.gameObject.activeSelf);
            Assert.True(quit.Menu.gameObject.activeSelf);
            Assert.Equal(1, stack.Count);
            yes.onClick.Invoke();
            Assert.True(quitChosen);

            DorvinoEventsHelper.PostEventS(DorvinoEvents.RemoveMenu, new UIRequestedEventArgs { MenuName = "confirm_quit_menu" });
            EngineLoop.RunFrame();
            Assert.False(quit.Menu.gameObject.activeSelf);
            Assert.True(options.Menu.gameObject.activeSelf);
            Assert.Equal("options_menu", stack.CurrentShownScreen().Name);
            Assert.Equal(new[] { "hidden options_menu", "shown options_menu" }, seen);

            StoryFixture.Press(pc, "Menu", 12);
            Assert.Equal(0, stack.Count);
            Assert.False(options.Menu.gameObject.activeSelf);
        }

        // The menus' cancel input waits out the frames after opening (a press made then is gone
        // when it listens), and a menu that the user may not close ignores it.
        [Theory]
        [InlineData(3, true)]
        [InlineData(15, false)]
        public void Cancel_is_ignored_right_after_opening_and_when_the_menu_may_not_be_closed(int framesOpen, bool closable)
        {
            StoryFixture.BuildStart();
            PlayerController pc = StoryFixture.SpawnPlayer();
            DorvinoShowHideScreenManager options = StoryFixture.Menu("options_menu");
            options.ScreenCanBeClosedByUser = closable;
            EngineLoop.RunFrames(2);
            pc.PushRewiredMap(Strings.RewiredMaps.UIMap);
            DorvinoEventsHelper.PostAddMenuEvent(pc, "options_menu");
            EngineLoop.RunFrame();

            StoryFixture.Press(pc, "BButton", framesOpen);
            EngineLoop.RunFrames(10);

            Assert.True(options.Menu.gameObject.activeSelf);
            Assert.Equal("options_menu", ScreenManagementGlobals.ScreenStack.CurrentShownScreen().Name);
        }

        // Key remapping. The remapping screen opened from the controls screen shows the
        // start's default keys; Dodge clicked and Left Shift pressed binds it, closing saves it, and
        // after a restart on the same data Left Shift dodges in play before the screen is opened,
        // Space does not, and the screen shows it.
        [Fact]
        public void Remapped_key_is_saved_and_dodges_after_a_restart()
        {
            StoryFixture.BuildStart();
            UIControllsMapperPC remap = StoryFixture.OpenRemapping(StoryFixture.SpawnPlayer());
            Assert.Equal("W S A D Left Mouse Button Right Mouse Button F Space M R Q E", Keys(remap));

            Rebind(remap.NavigationElementDodge, KeyCode.LeftShift);
            StoryFixture.PressKey(KeyCode.Backspace);
            Assert.False(remap.Menu.gameObject.activeSelf);

            StoryFixture.CleanStart(Application.persistentDataPath);
            StoryFixture.BuildStart();
            PlayerController pc = StoryFixture.SpawnPlayer();
            pc.PushRewiredMap(Strings.RewiredMaps.Zaldezo);
            EngineLoop.RunFrames(3);
            StoryFixture.PressKey(KeyCode.Space);
            Assert.NotEqual(1u, pc.GetComponent<InputData>().LastButtonPressedId);
            StoryFixture.PressKey(KeyCode.LeftShift);
            Assert.Equal(1u, pc.GetComponent<InputData>().LastButtonPressedId);
            remap = StoryFixture.OpenRemapping(pc);
            Assert.Equal("W S A D Left Mouse Button Right Mouse Button F Left Shift M R Q E", Keys(remap));
        }

        // A key taken from another listed action leaves that one unbound: closing is refused with
        // a warning.
        [Fact]
        public void Remapping_that_leaves_an_action_unbound_is_not_closed()
        {
            StoryFixture.BuildStart();
            UIControllsMapperPC remap = StoryFixture.OpenRemapping(StoryFixture.SpawnPlayer());

            Rebind(remap.NavigationElementDodge, KeyCode.E);
            StoryFixture.PressKey(KeyCode.Backspace);

            Assert.Equal(Strings.LocalizedKeys.WarningAssignAllActions, remap.WarningTextLoc.Term);
            Assert.True(remap.Menu.gameObject.activeSelf);
        }

        private static void Rebind(UINavigationElementLayoutMap cell, KeyCode key)
        {
            cell.OnMouseClick();
            EngineLoop.RunFrames(10);
            StoryFixture.PressKey(key);
        }

        private static string Keys(UIControllsMapperPC remap)
        {
            return string.Join(" ", remap.ActionsNavigationsController.UIElements.Select(c => ((UINavigationElementLayoutMap)c).ActionElementMap.elementIdentifierName));
        }

        // The silent remove (posted when a Raltenex dialogue or a level load starts) closes every
        // open menu, also one that another menu covers.
        [Fact]
        public void Silent_remove_closes_every_menu_also_a_covered_one()
        {
            StoryFixture.BuildStart();
            PlayerController pc = StoryFixture.SpawnPlayer();
            DorvinoShowHideScreenManager options = StoryFixture.Menu("options_menu");
            DorvinoShowHideScreenManager controls = StoryFixture.Menu("controller_button_layout_menu");
            EngineLoop.RunFrames(2);
            DorvinoEventsHelper.PostAddMenuEvent(pc, "options_menu");
            EngineLoop.RunFrame();
            DorvinoEventsHelper.PostAddMenuEvent(pc, "controller_button_layout_menu");
            EngineLoop.RunFrame();

            DorvinoEventsHelper.PostEventS(DorvinoEvents.SilentlyCloseAllMenus);
            EngineLoop.RunFrames(2);

            Assert.False(controls.Menu.gameObject.activeSelf);
            Assert.False(options.Menu.gameObject.activeSelf);
            Assert.Equal(0, ScreenManagementGlobals.ScreenStack.Count);
        }

        // Dialogue. An NPC conversation started as a DialogueEncounter starts it: the line
        // waits for the continue button, the player's pick goes through the game's choice wheel,
        // its Lua script, personality tag and sequencer command change the game, and the game
        // returns to gameplay when the conversation ends.
        [Fact]
        public void Npc_conversation_runs_through_the_game_dialogue_ui_and_changes_the_game()
        {
            StoryFixture.BuildStart();
            PlayerController pc = StoryFixture.SpawnPlayer();
            StoryFixture.Item("bread");
            Globals.Instance.GameActions.AddItem(pc.Entity, "bread");
            DialogueDatabase db = StoryFixture.Database("Domovoi");
            Conversation talk = StoryFixture.Conversation(db, 1, "Domovoi/Talk");
            StoryFixture.Entry(talk, 0, 2, "Greetings, hero.", "", 1, 2);
            DialogueEntry share = StoryFixture.Entry(talk, 1, 1, "Share your bread.", "RemoveItem(speaker, bread, 1)", 3);
            share.userScript = "Variable[\"domovoi_fed\"] = true";
            Field.SetValue(share.fields, "PersonalityTag", "generous");
            StoryFixture.Entry(talk, 2, 1, "Goodbye.");
            StoryFixture.Entry(talk, 3, 2, "Bless you.");
            DorvinoDialogueUIDSU ui = StoryFixture.BuildDialogue(db);
            GameObject domovoi = StoryFixture.Child(StoryFixture.Root("domovoi_npc"), "Domovoi");
            EngineLoop.RunFrames(2);

            DorvinoGame.Director.DoGameplayDialogue(new StartConversastionEventArgs
            {
                PlayerController = pc,
                Settings = ConversationUISettings.GetSettings(true, true, true, false, false),
                ConversationId = "Domovoi/Talk",
                actorTransform = pc.transform,
                conversantTransform = domovoi.transform
            });
            EngineLoop.RunFrames(3);
            Assert.Equal(GameDirectorState.Dialogue, DorvinoGame.Director.State);
            Assert.True(DorvinoAudioManager.IsDialogueOpen);
            Assert.Equal("Greetings, hero.", ui.conversationUIElements.subtitlePanels[0].subtitleText.text);

            StoryFixture.Press(pc, "AButton", 60);
            DialogueChoices choices = ui.dialogueChoicesUi;
            Assert.False(choices.Hidden);
            Assert.True(choices.HasChoice(0) && choices.HasChoice(1) && !choices.HasChoice(2));
            DialogueInput input = choices.GetComponentInChildren<DialogueInput>();
            input.OnPointerEnter(0);
            input.OnPointerClick();
            EngineLoop.RunFrames(5);

            Assert.Equal("Bless you.", ui.conversationUIElements.subtitlePanels[0].subtitleText.text);
            Assert.Equal(0, DorvinoGame.CurrentGame.Player.Inventory.GetItemCount("bread"));
            Assert.Equal(1, DorvinoGame.CurrentGame.Player.Reputation.GetReputationData("generous").Value);
            Assert.True(DialogueLua.GetVariable("domovoi_fed").asBool);

            StoryFixture.Press(pc, "AButton", 60);
            Assert.False(DialogueManager.isConversationActive);
            Assert.False(DorvinoAudioManager.IsDialogueOpen);
            Assert.Equal(GameDirectorState.Gameplay, DorvinoGame.Director.State);
        }

        // A room fight turns the room's dialogues off while its waves last and turns back on, after
        // it, those of living NPCs that were on before it; one that was already off stays off.
        [Fact]
        public void Room_fight_turns_off_the_room_dialogues_until_it_ends()
        {
            StoryFixture.BuildStart();
            StoryFixture.SpawnPlayer();
            GameObject room = StoryFixture.Root("room");
            room.AddComponent<BoxCollider2D>();
            CombatFixture.Add<DorvinoRoom>(room).AddRoomToProCamera = false;
            GameObject fight = StoryFixture.Child(room, "combat_encounter");
            CombatFixture.Add<Entity>(fight);
            CombatEncounter encounter = CombatFixture.Add<CombatEncounter>(fight);
            StoryFixture.Child(fight, "enemies");
            GameObject talking = NpcDialogue(room, "domovoi");
            GameObject finished = NpcDialogue(room, "vila");
            room.SetActive(true);
            EngineLoop.RunFrames(2);
            finished.SetActive(false); // as a talk that is over switches it off

            encounter.StartCombat();
            EngineLoop.RunFrame();
            Assert.False(talking.activeSelf);
            encounter.ResetTriggers(); // a next wave starts the fight again, as the encounter's Update does
            encounter.StartCombat();
            encounter.EndCombat();

            Assert.True(talking.activeSelf);
            Assert.False(finished.activeSelf);
        }

        // An NPC of a room as its prefab holds it: the NPC entity with its dialogue actor, and its
        // dialogue encounter with the parts that place the player for the talk.
        private static GameObject NpcDialogue(GameObject room, string name)
        {
            GameObject npc = StoryFixture.Child(room, name);
            CombatFixture.Add<Entity>(npc);
            CombatFixture.Add<dorvino.code.game.behaviours.dialogue.DialogueActor>(npc).Entity = npc.GetComponent<Entity>();
            GameObject dialogue = StoryFixture.Child(npc, "dialogue_encounter");
            CombatFixture.Add<Entity>(dialogue);
            GameObject moveAndLock = StoryFixture.Child(dialogue, "player_move_and_lock");
            StoryFixture.Child(moveAndLock, "scene_center");
            StoryFixture.Child(moveAndLock, "zaldezo_positions");
            CombatFixture.Add<PlayerMoveAndLock>(moveAndLock);
            StoryFixture.Child(dialogue, "player_detection");
            CombatFixture.Add<DialogueEncounter>(dialogue);
            return dialogue;
        }

        // Story and chapters. Leaving a finished chapter through an exit that shows chapter
        // selection builds one Raltenex choice per next chapter, runs it through the game's
        // dialogue UI, and the picked chapter becomes the active one and the next level.
        [Fact]
        public void Chapter_exit_offers_next_chapters_and_the_picked_one_becomes_active()
        {
            DorvinoDialogueUIDSU ui = StoryFixture.ChapterScene(out PlayerController pc, "swamp", "farms");
            GameObject exit = StoryFixture.Root("exit");
            var gate = CombatFixture.Add<OpenCrossroadUIBehaviour>(exit);
            gate.CrossroadsAction = ChapterEndOptions.ShowChapterSelection;
            gate.EndsCurrentChapter = true;
            gate.IgnoreBadLuckAmbush = true;
            exit.SetActive(true);
            EngineLoop.RunFrames(2);

            exit.GetComponent<Entity>().PostSelfEvent(DorvinoEvents.InteractedWith, new InteractedWithEventArgs { SourceEntity = pc.Entity });
            EngineLoop.RunUntil(() => DialogueManager.isConversationActive, 300);
            StoryFixture.Press(pc, "AButton", 60);
            Assert.StartsWith("swamp", DialogueLua.GetVariable("raltenex_choice_0_text").asString);
            Assert.StartsWith("farms", DialogueLua.GetVariable("raltenex_choice_1_text").asString);
            DialogueChoices choices = ui.raltenexChoicesUi;
            Assert.True(choices.HasChoice(1) && !choices.HasChoice(2));
            DialogueInput input = choices.GetComponentInChildren<DialogueInput>();
            input.OnPointerEnter(1);
            input.OnPointerClick();
            EngineLoop.RunUntil(() => DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState.CurrentChapterId != "forest", 300);

            Assert.Equal("farms", DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState.CurrentChapterId);
            Assert.Equal("finished", DorvinoGame.CurrentGame.Narrative.GetQuestFlag("main_quest", "forest"));
            Assert.Equal("farms_map", DorvinoGame.CurrentGame.MapTransition.CurrentMapData.name);
        }

        // Leaving the chapter selection without a pick resumes play in the finished chapter.
        [Fact]
        public void Leaving_chapter_selection_resumes_play_without_a_new_chapter()
        {
            DorvinoDialogueUIDSU ui = StoryFixture.ChapterScene(out PlayerController pc, "swamp", "farms");

            DorvinoGame.Stories.DoChapterEnd(true, ChapterEndOptions.ShowChapterSelection);
            EngineLoop.RunUntil(() => DialogueManager.isConversationActive, 300);
            StoryFixture.Press(pc, "AButton", 60);
            DialogueInput input = ui.raltenexChoicesUi.GetComponentInChildren<DialogueInput>();
            input.OnPointerEnter(-1);
            input.OnPointerClick();
            EngineLoop.RunFrames(60);

            Assert.False(DialogueManager.isConversationActive);
            Assert.Equal(GameDirectorState.Gameplay, DorvinoGame.Director.State);
            Assert.Equal("forest", DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState.CurrentChapterId);
            Assert.Equal("crossroads_camp", DorvinoGame.CurrentGame.MapTransition.CurrentScene);
        }

        // The player's answers: one whose condition fails is shown greyed unless it is marked
        // HideIfDisabled, one whose hideIfFlagTrue world flag is "true" is left out, and the
        // shown answers fill the wheel's slots from the first one on.
        [Theory]
        [InlineData(false, false, false, "Ask.|Trade.*|Leave.")]
        [InlineData(false, true, false, "Ask.|Leave.")]
        [InlineData(true, true, true, "Ask.|Leave.")]
        [InlineData(true, true, false, "Ask.|Trade.|Leave.")]
        public void Answers_the_player_cannot_take_are_greyed_or_left_out(bool condition, bool hideIfDisabled, bool flagSet, string shown)
        {
            StoryFixture.BuildStart();
            PlayerController pc = StoryFixture.SpawnPlayer();
            DialogueLua.SetVariable("vendor_open", condition);
            if (flagSet)
            {
                DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("vendor_robbed", "true");
            }
            DialogueDatabase db = StoryFixture.Database("Vendor");
            Conversation talk = StoryFixture.Conversation(db, 1, "Vendor/Talk");
            StoryFixture.Entry(talk, 0, 2, "What do you want?", "", 1, 2, 3);
            StoryFixture.Entry(talk, 1, 1, "Ask.");
            DialogueEntry trade = StoryFixture.Entry(talk, 2, 1, "Trade.");
            trade.conditionsString = "Variable[\"vendor_open\"] == true";
            Field.SetValue(trade.fields, "HideIfDisabled", hideIfDisabled ? "True" : "False");
            Field.SetValue(trade.fields, "hideIfFlagTrue", "vendor_robbed");
            StoryFixture.Entry(talk, 3, 1, "Leave.");
            DorvinoDialogueUIDSU ui = StoryFixture.BuildDialogue(db);
            EngineLoop.RunFrames(2);

            DorvinoGame.Director.DoGameplayDialogue(new StartConversastionEventArgs
            {
                PlayerController = pc,
                Settings = ConversationUISettings.GetSettings(true, true, true, false, false),
                ConversationId = "Vendor/Talk",
                actorTransform = pc.transform
            });
            EngineLoop.RunFrames(3);
            StoryFixture.Press(pc, "AButton", 60);

            DialogueChoices choices = ui.dialogueChoicesUi;
            List<DialogueChoiceFrame> frames = choices.GetComponentInChildren<DialogueInput>().Choices;
            var offered = new List<string>();
            for (int i = 0; i < frames.Count && choices.HasChoice(i); i++)
            {
                offered.Add(frames[i].text.text + (choices.IsChoiceInteractable(i) ? "" : "*"));
            }
            Assert.Equal(shown, string.Join("|", offered));
        }

        // When the player dies the Raltenex death dialogue offers at most three options, in
        // priority order: the crossroads unless in hardcore mode, a magic item option when the
        // player holds the item, a world flag option when the flag has the required value; with
        // none of them in hardcore mode only the final death is left.
        [Theory]
        [InlineData(false, false, false, "CrossroadDeathOption")]
        [InlineData(false, true, true, "MagicItemOption CrossroadDeathOption WorldFlagOption")]
        [InlineData(true, false, true, "WorldFlagOption WorldFlagOption")]
        [InlineData(true, false, false, "FinalDeathOption")]
        public void Death_dialogue_offers_the_options_the_player_can_take(bool hardcore, bool hasFeather, bool flagSet, string offered)
        {
            StoryFixture.BuildStart();
            PlayerController pc = StoryFixture.SpawnPlayer();
            DialogueDatabase db = StoryFixture.Database("Raltenex");
            StoryFixture.RaltenexChoiceConversation(db);
            StoryFixture.BuildDialogue(db);
            var options = Globals.Instance.DeathOptionsData.ChoicesOnDeath;
            options.Add(new DeathOptionSubtypeData { Priority = 5, DeathOptionSubtype = DeathOptionSubtype.WorldFlagOption, FlagID = "grandma_waits", FlagRequiredValue = "yes" });
            options.Add(new DeathOptionSubtypeData { Priority = 3, DeathOptionSubtype = DeathOptionSubtype.WorldFlagOption, FlagID = "grandma_waits", FlagRequiredValue = "yes" });
            options.Add(new DeathOptionSubtypeData { Priority = 2, DeathOptionSubtype = DeathOptionSubtype.CrossroadDeathOption });
            options.Add(new DeathOptionSubtypeData { Priority = 1, DeathOptionSubtype = DeathOptionSubtype.MagicItemOption, MagicItemID = "feather" });
            if (hardcore)
            {
                DorvinoGame.CurrentGame.Difficulty = DifficultyMode.HardcoreMode;
            }
            StoryFixture.Item("feather", Item.ItemType.Magic);
            if (hasFeather)
            {
                DorvinoGame.CurrentGame.Player.Inventory.AddItem("feather");
            }
            if (flagSet)
            {
                DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("grandma_waits", "yes");
            }
            EngineLoop.RunFrames(2);

            DorvinoEventsHelper.PostEventS(DorvinoEvents.PlayerDied, new PlayerRefEventArgs { Player = pc.GetComponent<PlayerReference>() });
            EngineLoop.RunUntil(() => DialogueManager.isConversationActive, 300);

            RaltenexDialogueChoiceSet choices = UnityEngine.Object.FindObjectOfType<RaltenexDialogueManager>().ChoiceActor.GetChoiceSet();
            Assert.Equal(offered, string.Join(" ", choices.Choices.Select(c => ((DeathChoiceData)c.Data).Choice.DeathOptionSubtype)));
        }

        // Crafting. The forge screen opens through the add-menu event; a blueprint, an ore, an
        // enhancement and a rune go into their slots, the Craft button asks for confirmation, and
        // crafting takes the ore and the enhancement (the rune stays), asks for the weapon with the
        // forge's own effects and closes the screen without a cancel.
        [Theory]
        [InlineData(ForgeType.ForgeTypeSimple, "")]
        [InlineData(ForgeType.ForgeTypeGolden, "enhancement_weapon_almost_unbreakable,enhancement_hot_stone,enhancement_ice_shard")]
        [InlineData(ForgeType.ForgeTypeAncient, "enhancement_iron_nails,enhancement_rotten_meat")]
        public void Crafting_takes_ore_and_enhancements_and_asks_for_the_forged_weapon(ForgeType forge, string forgeEffects)
        {
            StoryFixture.BuildStart();
            PlayerController pc = StoryFixture.SpawnPlayer();
            Inventory inventory = DorvinoGame.CurrentGame.Player.Inventory;
            var ore = StoryFixture.Item("ore_silver", Item.ItemType.Ore);
            var stone = StoryFixture.Item("enhancement_spikes", Item.ItemType.Enhancement);
            var rune = StoryFixture.Item("rune_perun", Item.ItemType.Rune);
            inventory.AddItem("ore_silver", 2);
            inventory.AddItem("enhancement_spikes");
            inventory.AddItem("rune_perun");
            WeaponDefinition hammer = StartScenes.Asset<WeaponDefinition>("hammer_war");
            CraftingManager crafting = StoryFixture.BuildCrafting();
            var posted = new List<(uint id, DorvinoEventArgs args)>();
            Globals.Instance.Events.OnPreprocessEvent += (id, args) => posted.Add((id, args));
            EngineLoop.RunFrames(2);

            DorvinoEventsHelper.PostAddMenuEvent(pc, "crafting_menu",
                new CraftingUIRequestedArgs { MenuName = "crafting_menu", PlayerController = pc, ForgeType = forge });
            EngineLoop.RunFrame();
            Assert.True(crafting.Menu.gameObject.activeSelf);
            crafting.BlueprintSelected(hammer);
            crafting.OreCell_1.Selected();
            crafting.ComponentSelected(ore);
            crafting.EnhancementCell_1.Selected();
            crafting.ComponentSelected(stone);
            crafting.RuneCell_1.Selected();
            crafting.ComponentSelected(rune);
            crafting.CraftButton.OnMouseClick();
            Assert.True(crafting.ConfirmationScreen.activeSelf);
            crafting.CraftingConfirmationManager.OnCraftClick();
            EngineLoop.RunFrame();

            Assert.Equal(1, inventory.GetItemCount("ore_silver"));
            Assert.Equal(0, inventory.GetItemCount("enhancement_spikes"));
            Assert.Equal(1, inventory.GetItemCount("rune_perun"));
            WeaponData weapon = Assert.Single(posted.FindAll(p => p.id == DorvinoEvents.CraftWeapon)).args is CraftWeaponEventArgs craft ? craft.Weapon : null;
            Assert.Equal("hammer_war", weapon.WeaponId);
            Assert.Equal("ore_silver", weapon.OreId);
            Assert.Equal(new[] { "enhancement_spikes" }, weapon.ForgedEnhancements);
            Assert.Equal(new[] { "rune_perun" }, weapon.ForgedRunes);
            Assert.Equal(forgeEffects, string.Join(",", weapon.BuffEnhancements));
            Assert.False(crafting.Menu.gameObject.activeSelf);
            Assert.DoesNotContain(posted, p => p.id == DorvinoEvents.CraftingCancelled);
        }

        // The forge's extra slots open with the anvil upgrade flags: an enhancement slot with its
        // own flag, the second rune slot with its flag or three of the five god runes, the third
        // with its flag or all five. A locked slot shows its unlock cost instead of the results.
        [Theory]
        [InlineData("", "E2 E3 R2 R3")]
        [InlineData("anvil_upgrade_enhancements_2", "E3 R2 R3")]
        [InlineData("anvil_upgrade_rune_svarog anvil_upgrade_rune_perun anvil_upgrade_rune_veles", "E2 E3 R3")]
        [InlineData("anvil_upgrade_rune_svarog anvil_upgrade_rune_dazbog anvil_upgrade_rune_chernobog anvil_upgrade_rune_perun anvil_upgrade_rune_veles", "E2 E3")]
        [InlineData("anvil_upgrade_rune_3", "E2 E3 R2")]
        public void Extra_forge_slots_unlock_with_the_anvil_upgrade_flags(string flags, string locked)
        {
            StoryFixture.BuildStart();
            PlayerController pc = StoryFixture.SpawnPlayer();
            foreach (string flag in flags.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag(flag, "true");
            }
            CraftingManager crafting = StoryFixture.BuildCrafting();
            EngineLoop.RunFrames(2);

            DorvinoEventsHelper.PostAddMenuEvent(pc, "crafting_menu", new CraftingUIRequestedArgs { MenuName = "crafting_menu", PlayerController = pc });
            EngineLoop.RunFrame();
            crafting.RuneCell_3.Selected();

            var cells = new[] { ("B", crafting.BlueprintCell), ("O", crafting.OreCell_1), ("E1", crafting.EnhancementCell_1), ("E2", crafting.EnhancementCell_2),
                ("E3", crafting.EnhancementCell_3), ("R1", crafting.RuneCell_1), ("R2", crafting.RuneCell_2), ("R3", crafting.RuneCell_3) };
            Assert.Equal(locked, string.Join(" ", Array.FindAll(cells, c => c.Item2.IsLocked).Select(c => c.Item1)));
            Assert.Equal(crafting.RuneCell_3.IsLocked, crafting.SlotCostScreen.activeSelf);
            Assert.Equal(!crafting.RuneCell_3.IsLocked, crafting.ResultsScreen.activeSelf);
        }

        // Localization. Picking another language in the options relocalizes the texts on
        // screen, the strings the game looks up (with that language's typography) and the
        // Dialogue System, and the choice is saved with the settings.
        [Fact]
        public void Language_picked_in_the_options_relocalizes_the_game_and_is_saved()
        {
            StoryFixture.BuildStart();
            LanguageSourceData texts = StoryFixture.Localization("en", "fr");
            StoryFixture.Term(texts, "UI.Options.Title", "Options", "Réglages");
            StoryFixture.Term(texts, "UI.Quit.Question", "Quit ?", "Quitter ?");
            GameObject title = StoryFixture.Root("title");
            TextMeshProUGUI shown = CombatFixture.Add<TextMeshProUGUI>(title);
            StartScenes.Set(title.AddComponent<Localize>(), "mTerm", "UI.Options.Title");
            LanguageSelectionWidget widget = StoryFixture.LanguageWidget();
            title.SetActive(true);
            EngineLoop.RunFrames(2);
            Assert.Equal("English", widget.CurrentSelectionText.text);
            Assert.Equal("Options", shown.text);

            widget.RightArrowPressed();

            Assert.Equal("French", widget.CurrentSelectionText.text);
            Assert.Equal("Réglages", shown.text);
            Assert.Equal("Quitter\u00A0?", LocalizedStrings.GetString("UI.Quit.Question"));
            Assert.Equal("fr", DialogueManager.language);
            DorvinoData data = UnityEngine.Object.FindObjectOfType<DorvinoData>();
            data.LoadSettingsData(null);
            Assert.Equal("fr", data.Settings.LanguageName);
        }

        // A saved language that the sources do not have is replaced by English at once.
        [Theory]
        [InlineData("fr", "French", "fr")]
        [InlineData("xx", "English", "en")]
        public void Options_show_the_saved_language_or_fall_back_to_english(string saved, string shown, string applied)
        {
            StoryFixture.BuildStart();
            StoryFixture.Localization("en", "fr");
            DorvinoGame.MetaData.Settings.LanguageCode = saved;
            LanguageSelectionWidget widget = StoryFixture.LanguageWidget();
            EngineLoop.RunFrames(2);
            Assert.Equal(shown, widget.CurrentSelectionText.text);
            Assert.Equal(applied, DorvinoGame.MetaData.Settings.LanguageCode);
        }

        // The strings the game looks up get the current language's typography; text already
        // prepared for Japanese is left as it is.
        [Theory]
        [InlineData("fr", "Prêt ?", "Prêt\u00A0?")]
        [InlineData("ja", "はい", "は\u200Bい")]
        [InlineData("ja", "は\u200Bい", "は\u200Bい")]
        [InlineData("zh-CN", "好的", "好\u200B的")]
        [InlineData("en", "Ready ?", "Ready ?")]
        public void Looked_up_strings_get_the_typography_of_the_current_language(string code, string text, string expected)
        {
            LanguageSourceData texts = StoryFixture.Localization("en", code);
            StoryFixture.Term(texts, "UI.Ready", text, text);
            LocalizedStrings.ChangeLanguage(code);
            Assert.Equal(expected, LocalizedStrings.GetString("UI.Ready"));
            Assert.True(LocalizedStrings.TryGetString("UI.Ready", out string value));
            Assert.Equal(expected, value);
        }

        // With more next chapters than the wheel's three slots, the player pages on and the
        // slot picked on the second page selects the chapter shown there.
        [Fact]
        public void Chapter_selection_pages_past_three_chapters_and_picks_from_the_shown_page()
        {
            DorvinoDialogueUIDSU ui = StoryFixture.ChapterScene(out PlayerController pc, "swamp", "farms", "winter", "mines", "deadwoods");

            DorvinoGame.Stories.DoChapterEnd(true, ChapterEndOptions.ShowChapterSelection);
            EngineLoop.RunUntil(() => DialogueManager.isConversationActive, 300);
            StoryFixture.Press(pc, "AButton", 60);
            var input = (RaltenexDialogInput)ui.raltenexChoicesUi.GetComponentInChildren<DialogueInput>();
            input.PaginationNextPage();
            EngineLoop.RunFrames(2);
            Assert.StartsWith("mines", DialogueLua.GetVariable("raltenex_choice_0_text").asString);
            Assert.True(ui.raltenexChoicesUi.HasChoice(1) && !ui.raltenexChoicesUi.HasChoice(2));
            input.OnPointerEnter(1);
            input.OnPointerClick();
            EngineLoop.RunUntil(() => DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState.CurrentChapterId != "forest", 300);

            Assert.Equal("deadwoods", DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState.CurrentChapterId);
        }

        // The ways a chapter can end: advancing to its only next chapter, going to the village
        // chapter, or back to the crossroads camp (the chapter stays the active one, finished).
        [Theory]
        [InlineData(ChapterEndOptions.AutoAdvance, "swamp", "world")]
        [InlineData(ChapterEndOptions.GoToVillage, "village", "world")]
        [InlineData(ChapterEndOptions.GoToCrossroads, "forest", "crossroads_camp")]
        public void Chapter_end_options_lead_to_the_next_chapter_village_or_crossroads(ChapterEndOptions option, string chapter, string scene)
        {
            StoryData story = StoryFixture.Story("main_story", "main_quest");
            ChapterDefinition forest = StoryFixture.Chapter(story.MainQuest, "forest");
            forest.NextChapters.Add(StoryFixture.Chapter(story.MainQuest, "swamp"));
            StoryFixture.Chapter(story.MainQuest, "village");
            StoryFixture.BuildStart(story);
            StoryFixture.SpawnPlayer();
            DorvinoGame.Stories.LoadFromSaveSlot();

            DorvinoGame.Stories.DoChapterEnd(true, option);
            EngineLoop.RunFrames(2);

            Assert.Equal(chapter, DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState.CurrentChapterId);
            Assert.Equal("finished", DorvinoGame.CurrentGame.Narrative.GetQuestFlag("main_quest", "forest"));
            Assert.Equal(scene, DorvinoGame.CurrentGame.MapTransition.CurrentScene);
        }

        // Audio. The audio manager drives the music bus from the settings, ducks it while a
        // dialogue is open, and the strongest music override (a cutscene mutes) wins until it is
        // removed; the SFX bus follows its setting.
        [Fact]
        public void Music_follows_settings_ducks_under_dialogue_and_obeys_the_strongest_override()
        {
            StoryFixture.BuildStart();
            GameObject audio = StoryFixture.Root("audio");
            CombatFixture.Add<DorvinoAudioManager>(audio);
            audio.SetActive(true);
            float Volume(string bus)
            {
                RuntimeManager.GetBus(bus).getVolume(out float volume, out _);
                return volume;
            }
            void Settle() => EngineLoop.RunFrames(60, 0.1f);

            Settle();
            Assert.Equal(0.5f, Volume("bus:/Music"), 3);
            Assert.Equal(0.3f, Volume("bus:/SFX"), 3);
            Assert.Equal(0.8f, Volume("bus:/Voices"), 3);
            DorvinoAudioManager.IsDialogueOpen = true;
            Settle();
            Assert.Equal(0.08f, Volume("bus:/Music"), 3);
            DorvinoAudioManager.IsDialogueOpen = false;
            DorvinoAudioManager.MusicOverrideAdd("buff", 0.5f);
            DorvinoAudioManager.MusicOverrideAdd("cutscene");
            Settle();
            Assert.Equal(0f, Volume("bus:/Music"), 3);
            DorvinoAudioManager.MusicOverrideRemove("cutscene");
            Settle();
            Assert.Equal(0.25f, Volume("bus:/Music"), 3);
            DorvinoAudioManager.MusicOverrideRemove("buff");
            DorvinoGame.MetaData.Settings.AudioSfxVolume = 0.9f;
            Settle();
            Assert.Equal(0.5f, Volume("bus:/Music"), 3);
            Assert.Equal(0.9f, Volume("bus:/SFX"), 3);
        }

        // Each line plays its voice-over event on the speaker; a voiced line moves on by itself
        // when the voice ends, a line without one waits for the continue button.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Voiced_dialogue_line_plays_its_voice_and_moves_on_when_it_ends(bool voiced)
        {
            StoryFixture.BuildStart();
            PlayerController pc = StoryFixture.SpawnPlayer();
            DialogueDatabase db = StoryFixture.Database("Domovoi");
            Conversation hello = StoryFixture.Conversation(db, 1, "Domovoi/Hello");
            StoryFixture.Entry(hello, 0, 2, "Hello.", "", 1);
            StoryFixture.Entry(hello, 1, 2, "Goodbye.");
            if (voiced)
            {
                RuntimeManager.RegisterEvent("event:/dialogues/Domovoi_1_0", 1f, false, "bus:/Voices");
            }
            DorvinoDialogueUIDSU ui = StoryFixture.BuildDialogue(db);
            EngineLoop.RunFrames(2);

            DorvinoGame.Director.DoGameplayDialogue(new StartConversastionEventArgs
            {
                PlayerController = pc,
                Settings = ConversationUISettings.GetSettings(true, false, false, false, false),
                ConversationId = "Domovoi/Hello",
                actorTransform = pc.transform
            });
            EngineLoop.RunFrames(30);
            Assert.Equal("Hello.", ui.conversationUIElements.subtitlePanels[0].subtitleText.text);
            EngineLoop.RunFrames(60);
            Assert.Equal(voiced ? "Goodbye." : "Hello.", ui.conversationUIElements.subtitlePanels[0].subtitleText.text);
        }
    }
}
