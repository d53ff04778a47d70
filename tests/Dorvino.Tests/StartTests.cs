using System.IO;
using dorvino.code.engine.ui.menus;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.enums;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using Start;
using UnityEngine;
using Xunit;

namespace Dorvino.Tests
{
    // Runs the start example's scenes: from the title pages to the main menu, saving on the way, then
    // Play, the difficulty menu, and the hero moved by the stick in gameplay.
    public class StartTests
    {
        [Fact]
        public void StartWritesTheSaveFilesAndPlaysFromTheMainMenuIntoGameplay()
        {
            // A fresh engine, data folder and screen stack, as when the game is first started.
            StoryFixture.CleanStart();
            string reachedMenu = null;

            StartScenes.Register();
            bool played = StartScenes.Run(line => reachedMenu = reachedMenu ?? (line.Contains("reached the main menu") ? line : null));

            Assert.NotNull(reachedMenu);
            Assert.True(played, StartScenes.WhereItGot());
            Assert.Equal(GameDirectorState.Gameplay, DorvinoGame.Director.State);
            Assert.Equal(DifficultyMode.Default, DorvinoGame.CurrentGame.GetSaveData().Difficulty);
            Assert.True(Globals.Instance.CurentGameState.GetPlayer(0).transform.position.x > 1f);
            string saves = Path.Combine(Application.persistentDataPath, "save_data");
            Assert.True(File.Exists(Path.Combine(saves, "global_data.dat")));
            Assert.True(File.Exists(Path.Combine(saves, "settings.dat")));
            Assert.Single(Directory.GetFiles(saves, "saveslot_*.dat"));

            // Back to the main menu from play, as the end of a game takes the player there: Play is
            // offered again.
            PlayerController hero = Globals.Instance.CurentGameState.GetPlayer(0).GetComponent<PlayerController>();
            DorvinoGame.Director.DoMenuFromGameplay(hero, Strings.ScreenIds.MainMenu);
            Assert.True(EngineLoop.RunUntil(StartScenes.ReachedMainMenu, 300), StartScenes.WhereItGot());
            Assert.True(Object.FindObjectOfType<MainMenuScreenManager>().PlayGameButton.interactable);
        }
    }
}
