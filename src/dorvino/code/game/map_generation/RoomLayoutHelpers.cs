/*
 * Declares an empty public helper class with no members.
 */
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.map_generation
{
    public class RoomLayoutHelpers
    {
    }
}
