/*
 * Grid layouts: orthogonal quad, orthogonal hexagonal, or isometric hexagonal.
 */
namespace dorvino.code.game.pathfinding
{
    internal enum DorvinoGridOptions
    {
        OrthogonalQuad,
        OrthogonalHexa,
        IsometricHexa
    }
}
