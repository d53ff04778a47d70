/// <summary>
/// Slot kinds: locked or unlocked component, anvil upgrade, and two skill-level kinds.
/// </summary>
public enum RepresentedSlotType
{
    RepresentedSlotTypeComponentLocked = 0,
    RepresentedSlotTypeComponentUnlocked = 1,
    RepresentedSlotTypeAnvilUpgrade = 2,
    RepresentedSlotTypeSkillLevel_1 = 3,
    RepresentedSlotTypeDefaultSkillLevel = 4
}
