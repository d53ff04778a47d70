// Parts of the game that only run once something starts them: the touch controls under menus, the
// story choice of a new tale and the bad luck that blessings cost (selling from the inventory is
// with the trade tests), each played from the game's start.
using System.Linq;
using dorvino.code.engine;
using dorvino.code.engine.ui.menus;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;
using UnityEngine;
using Xunit;

namespace Dorvino.Tests
{
    public class JoinedPartsTests
    {
        public JoinedPartsTests()
        {
            StoryFixture.CleanStart();
        }

        // With the touch controls on (a touch switched them on), a menu opened over gameplay hides
        // the gameplay buttons and closing it brings them back.
        [Fact]
        public void Touch_gameplay_buttons_hide_while_a_menu_is_open()
        {
            StoryFixture.BuildStart();
            GameObject touch = StoryFixture.Root("touch_controls");
            GameObject attack = StoryFixture.Child(touch, "attack_button");
            CombatFixture.Add<TouchControllerManager>(touch).gameplayControls = new[] { attack };
            touch.SetActive(true);
            PlayerController pc = StoryFixture.SpawnPlayer();
            Input.SetKey(KeyCode.Mouse0, true);
            DorvinoEventsHelper.PostEventS(DorvinoEvents.ShowGameplayUI);
            EngineLoop.RunFrame();
            Assert.True(attack.activeSelf);

            DorvinoEventsHelper.PostAddMenuEvent(pc, "options_menu");
            EngineLoop.RunFrame();
            Assert.False(attack.activeSelf);

            DorvinoEventsHelper.PostEventS(DorvinoEvents.RemoveMenu, new UIRequestedEventArgs { MenuName = "options_menu" });
            EngineLoop.RunFrame();
            Assert.True(attack.activeSelf);
        }

        // A new tale on the empty save slot first offers the stories available, one card each with
        // its name, and the slot is created with the story picked.
        [Fact]
        public void New_tale_offers_the_available_stories_and_starts_the_picked_one()
        {
            StoryFixture.BuildStart(StoryFixture.Story("story_zaldezo", "zaldezo_quest"), StoryFixture.Story("story_marta", "marta_quest"));
            I2.Loc.LanguageSourceData texts = StoryFixture.Localization("en");
            StoryFixture.Term(texts, "story_zaldezo.name", "Zaldezo");
            StoryFixture.Term(texts, "story_marta.name", "Marta");
            PlayerController pc = StoryFixture.SpawnPlayer();
            SaveSlotsMenuManager menu = StoryFixture.BuildSaveSlots();
            EngineLoop.RunFrames(2);
            int used = DorvinoGame.MetaData.GameSaves.GetSaveSlotsSummaries().Count;
            DorvinoEventsHelper.PostAddMenuEvent(pc, Strings.ScreenIds.SaveSlotsMenu);
            EngineLoop.RunFrame();

            menu.NavController.UIElements[used].Selected();
            menu.OnNewTaleButton();
            Assert.True(EngineLoop.RunUntil(() => menu.NavController.UIElements.All(e => e is UINavigationElementStorySelectionCard), 120));
            var stories = menu.NavController.UIElements.Cast<UINavigationElementStorySelectionCard>().ToList();
            Assert.Equal(new[] { "Zaldezo", "Marta" }, stories.Select(c => c.StoryTitle.text));

            stories[1].Trigger();
            Assert.True(EngineLoop.RunUntil(() => DorvinoGame.MetaData.GameSaves.GetSaveSlotsSummaries().Count == used + 1, 120));
            Assert.Equal("story_marta", DorvinoGame.MetaData.GameSaves.GetSaveSlotsSummaries()[used].StoryId);
        }

        // Where the spawn point counts blessings (as it does by default), bad luck rises over game
        // time: 0.1 a second, and 0.5 a blessing held every 5 s (the first charge 5 s after spawning).
        [Fact]
        public void Blessings_cost_bad_luck_over_time_in_a_bad_luck_area()
        {
            StoryFixture.BuildStart();
            PlayerController pc = StoryFixture.SpawnPlayer();
            DorvinoGame.CurrentGame.Player.Charms.AddBlessing(pc.GetComponent<Entity>(), "blessing_of_the_sun");
            float before = DorvinoGame.CurrentGame.Player.BadLuck;

            EngineLoop.RunFrames(360);

            Assert.Equal(before + 0.5f + 0.1f * 6f, DorvinoGame.CurrentGame.Player.BadLuck, 2);
        }
    }
}
