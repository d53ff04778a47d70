/*
 * Exit requirement: any exit, or a critical exit only.
 */
namespace dorvino.code.game.map_generation {
    public enum ExitType {
        Any,
        CriticalExit
    }
}
