namespace dorvino.code.game
{
    /// <summary>
    /// The slots and buttons of the crafting screen.
    /// </summary>
    public enum ComponentType
    {
        ComponentTypeBlueprint,
        ComponentTypeOre_1,
        ComponentTypeOre_2,
        ComponentTypeEnhancement_1,
        ComponentTypeEnhancement_2,
        ComponentTypeEnhancement_3,
        ComponentTypeRune_1,
        ComponentTypeRune_2,
        ComponentTypeRune_3,
        ComponentTypeCancelButton,
        ComponentTypeCraftButton
    }
}
