/*
 * Shake strengths, ordered from Tiny (0) to Large (3).
 */
namespace dorvino.code.game.utils {
    public enum ShakeType {
        Tiny,
        Small,
        Medium,
        Large
    }
}
