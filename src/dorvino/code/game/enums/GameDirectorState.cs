/*
 * States of the game director, numbered in order from System (0) to Cutscenes (4).
 */
namespace dorvino.code.game.enums
{
    public enum GameDirectorState
    {
        System,
        Gameplay,
        Menus,
        Dialogue,
        Cutscenes
    }
}
