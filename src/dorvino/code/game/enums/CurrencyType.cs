/*
 * Which currency an amount is counted in: Kopeks or BodyParts.
 */
namespace dorvino.code.game.enums {
    public enum CurrencyType {
        Kopeks,
        BodyParts
    }
}
