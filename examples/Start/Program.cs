// Starts the game from its first scene and says where it got to (see StartScenes).
using System;
using System.IO;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        public static int Main()
        {
            StartScenes.Register();
            bool reached = StartScenes.Run(Console.WriteLine);
            string saves = Path.Combine(Application.persistentDataPath, "save_data");
            foreach (string file in Directory.Exists(saves) ? Directory.GetFiles(saves) : new string[0])
            {
                Console.WriteLine("[start] save file: " + file + " (" + new FileInfo(file).Length + " bytes)");
            }
            return reached ? 0 : 1;
        }
    }
}
