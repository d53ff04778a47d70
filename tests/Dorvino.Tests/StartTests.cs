using System;
using System.IO;
using Start;
using UnityEngine;
using Xunit;

namespace Dorvino.Tests
{
    // Runs the start example's scenes: from the title pages to the main menu, saving on the way.
    public class StartTests
    {
        [Fact]
        public void StartWritesTheSaveFilesAndReachesTheMainMenu()
        {
            EngineLoop.Reset();
            string data = Path.Combine(Path.GetTempPath(), "dorvino-start-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("DORVINO_DATA", data);

            StartScenes.Register();
            bool reached = StartScenes.Play(line => { });

            Assert.True(reached, StartScenes.WhereItGot());
            string saves = Path.Combine(Application.persistentDataPath, "save_data");
            Assert.True(File.Exists(Path.Combine(saves, "global_data.dat")));
            Assert.True(File.Exists(Path.Combine(saves, "settings.dat")));
            Assert.Single(Directory.GetFiles(saves, "saveslot_*.dat"));
        }
    }
}
