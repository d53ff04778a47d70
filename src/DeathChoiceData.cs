/*
 * Pairs the chosen death option data with the player entity it concerns.
 */
using dorvino.code.engine;
using dorvino.code.game.scriptable_objects.narrative;

public class DeathChoiceData
{
    public DeathOptionSubtypeData Choice;
    public Entity PlayerEntity;
}
