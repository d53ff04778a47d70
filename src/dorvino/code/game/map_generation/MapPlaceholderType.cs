/*
 * Placeholder kinds: None, Blocker, Destructible, or Hole.
 */
namespace dorvino.code.game.map_generation {
    public enum MapPlaceholderType {
        None,
        Blocker,
        Destructible,
        Hole
    }
}
