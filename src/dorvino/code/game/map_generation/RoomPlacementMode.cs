namespace dorvino.code.game.map_generation {
    /// <summary>
    /// Decides whether a placed room extends the critical path, adds a candidate leaf, or stays
    /// detached.
    /// </summary>
    public enum RoomPlacementMode {
        BuildChain, // (add previously spawned room to the critical segment)
        AddLeaf, // capture new critical segment exit, and add it as a candidate
        Isolated // (just add it to the layout as a free-floating child, do not connect as a leaf because we don't want exits to TO be potential spawns)
    }
}
