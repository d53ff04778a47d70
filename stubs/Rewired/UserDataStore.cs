// Stand-in for Rewired: the user data store. Save writes every player's controller maps to a file under
// Application.persistentDataPath (maps, actions and layouts by name); Load puts them back.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Rewired.Interfaces
{
    public interface IUserDataStore
    {
        void Save();
        void Load();
    }
}

namespace Rewired
{
    internal sealed class FileUserDataStore : Interfaces.IUserDataStore
    {
        private static string FilePath => Path.Combine(Application.persistentDataPath, "rewired_user_data.txt");

        // A line a map (player, controller, category, layout), then a line an element (action, pole, key, name).
        public void Save()
        {
            var lines = new List<string>();
            foreach (Player p in ReInput.PlayerList)
            {
                foreach (ControllerMap m in p.controllers.maps.GetAllMaps())
                {
                    lines.Add(string.Join("\t", "map", p.id, m.controllerType, m.controllerId,
                        ReInput.mapping.CategoryName(m.categoryId), ReInput.mapping.LayoutName(m.controllerType, m.layoutId)));
                    foreach (ActionElementMap e in m.AllMaps)
                    {
                        lines.Add(string.Join("\t", "element", ReInput.mapping.GetAction(e.actionId).name, e.axisContribution, e.keyCode, e.elementIdentifierName));
                    }
                }
            }
            File.WriteAllLines(FilePath, lines);
        }

        public void Load()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }
            Player player = null;
            string[] map = null;
            var elements = new List<ActionElementMap>();
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] f = line.Split('\t');
                if (f[0] == "element")
                {
                    elements.Add(new ActionElementMap(ReInput.mapping.ActionId(f[1]), Enum.Parse<Pole>(f[2]), Enum.Parse<KeyCode>(f[3]), f[4]));
                    continue;
                }
                Restore(player, map, elements);
                player = ReInput.PlayerList.Find(x => x.id == int.Parse(f[1]));
                map = f;
                elements.Clear();
            }
            Restore(player, map, elements);
        }

        private static void Restore(Player player, string[] map, List<ActionElementMap> elements)
        {
            if (player != null)
            {
                var type = Enum.Parse<ControllerType>(map[2]);
                player.controllers.maps.Restore(type, int.Parse(map[3]), ReInput.mapping.CategoryId(map[4]), ReInput.mapping.LayoutId(type, map[5]), elements);
            }
        }
    }
}
