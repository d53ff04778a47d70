/*
 * Kinds of player notification, mostly paired as received/lost or gained/lost events.
 */
namespace dorvino.code.game.enums
{
    // add/remove values carefully, you can break save files!
    public enum NotificationType
    {
        /// <summary>
        /// Numbered implicitly from 0 here to 19 at MoneyLost, so inserting a value renumbers every
        /// value after it.
        /// </summary>
        CharmReceived,
        CharmLost,
        WeaponReceived,
        WeaponLost,
        ItemActiveReceived,
        ItemActiveLost,
        ItemPasiveReceived,
        ItemPasiveLost,
        ForgeRelatedItemReceived,
        ForgeRelatedItemLost,
        QuestLogReceived,
        QuestLogLost,
        ReputationModified,
        BabaDorvinoInfluence,
        NewWorldFlag,
        BadLuckGained,
        MoneyChanged,
        BodyPartsChanged,
        MoneyGained,
        MoneyLost
    }
}
