/*
 * Component on player objects whose Name and ToString return the entity's name, as used in
 * GameState's log messages.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.gameplay
{
    public class PlayerReference : DorvinoBehaviour
    {
        public string Name {
            get {return entity.EntityName;}
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
