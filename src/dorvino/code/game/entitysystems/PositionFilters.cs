/*
 * Position filter choices; each value is its own bit: 1, 2, 4, 8.
 */
namespace dorvino.code.game.entitysystems {
    public enum PositionFilters {
        Undefined = 1,

        DistanceToZaldezo = 2,
        InversDistanceToZaldezo = 4,

        DistanceToOtherEnemies = 8
        
    }
}
