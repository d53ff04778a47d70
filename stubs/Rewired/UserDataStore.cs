// Stand-in for Rewired: the user data store. Save keeps a copy of every player's controller maps in
// memory; Load puts that copy back.
using System.Collections.Generic;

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
    internal sealed class MemoryUserDataStore : Interfaces.IUserDataStore
    {
        private readonly List<Saved> saved = new List<Saved>();

        public void Save()
        {
            saved.Clear();
            foreach (Player p in ReInput.PlayerList)
            {
                foreach (ControllerMap m in p.controllers.maps.GetAllMaps())
                {
                    var elements = new List<ActionElementMap>();
                    foreach (ActionElementMap e in m.AllMaps)
                    {
                        elements.Add(e.Copy());
                    }
                    saved.Add(new Saved { playerId = p.id, map = m, elements = elements });
                }
            }
        }

        public void Load()
        {
            foreach (Saved s in saved)
            {
                Player p = ReInput.PlayerList.Find(x => x.id == s.playerId);
                if (p != null)
                {
                    p.controllers.maps.Restore(s.map.controllerType, s.map.controllerId, s.map.categoryId, s.map.layoutId, s.elements);
                }
            }
        }

        private sealed class Saved
        {
            public int playerId;
            public ControllerMap map;
            public List<ActionElementMap> elements;
        }
    }
}
