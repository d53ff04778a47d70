// Stand-in for Rewired: the user data store. Save writes every player's controller maps to a file under
// Application.persistentDataPath (maps, actions and layouts by name); Load puts them back. As the Input
// Manager loads the user data when Rewired starts, a player's map first made from the defaults takes the
// saved elements of that map instead, if the file holds any; with no file, the defaults stay.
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
            foreach (var (map, elements) in ReadMaps())
            {
                Player player = ReInput.PlayerList.Find(x => x.id == int.Parse(map[1]));
                if (player != null)
                {
                    var type = Enum.Parse<ControllerType>(map[2]);
                    player.controllers.maps.Restore(type, int.Parse(map[3]), ReInput.mapping.CategoryId(map[4]), ReInput.mapping.LayoutId(type, map[5]), Elements(elements));
                }
            }
        }

        // The saved elements of that player's map, or null when the file holds none for it.
        internal static List<ActionElementMap> SavedElements(int playerId, ControllerMap m)
        {
            foreach (var (map, elements) in ReadMaps())
            {
                if (int.Parse(map[1]) == playerId && map[2] == m.controllerType.ToString() && int.Parse(map[3]) == m.controllerId
                    && ReInput.mapping.CategoryId(map[4]) == m.categoryId && ReInput.mapping.LayoutId(m.controllerType, map[5]) == m.layoutId)
                {
                    return Elements(elements);
                }
            }
            return null;
        }

        // Each saved map: the fields of its line and of its element lines.
        private static IEnumerable<(string[] map, List<string[]> elements)> ReadMaps()
        {
            if (!File.Exists(FilePath))
            {
                yield break;
            }
            string[] map = null;
            var elements = new List<string[]>();
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] f = line.Split('\t');
                if (f[0] == "element")
                {
                    elements.Add(f);
                    continue;
                }
                if (map != null)
                {
                    yield return (map, elements);
                }
                map = f;
                elements = new List<string[]>();
            }
            if (map != null)
            {
                yield return (map, elements);
            }
        }

        private static List<ActionElementMap> Elements(List<string[]> lines)
        {
            return lines.ConvertAll(f => new ActionElementMap(ReInput.mapping.ActionId(f[1]), Enum.Parse<Pole>(f[2]), Enum.Parse<KeyCode>(f[3]), f[4]));
        }
    }
}
