/*
 * Outcome of one attack, either Hit (0) or Miss (1).
 */
namespace dorvino.code.game.enums {
    public enum AttackResult {
        Hit,
        Miss
    }
}
