/*
 * Scene component that stores an exit's Direction and ExitType and has no behaviour of its own.
 */
using UnityEngine;

namespace dorvino.code.game.map_generation
{
    public class RoomExit : MonoBehaviour
    {
        public Direction Direction;
        public ExitType Type;

        
    }
}
