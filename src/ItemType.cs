/// <summary>
/// Item categories from hammers and tools to ores, enhancements and runes, zero being placeholder.
/// </summary>
public enum ItemType
{
    ItemTypePlaceholder = 0,
    ItemTypeHammer = 1,
    ItemTypeTool = 2,
    ItemTypeMagicItem = 3,
    ItemTypeTalisman = 4,
    ItemTypeOres = 5,
    ItemTypeEnhancements = 6,
    ItemTypeRune = 7
}
