using dorvino.code.engine;

namespace dorvino.code.game.behaviours {
    /// <summary>
    /// Keeps the DodgeRanged tag on the entity while a combat move runs.
    /// </summary>
    public class DodgeBehaviour : DorvinoBehaviour {
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (!enabled)
            {
                return;
            }

            switch (eventId)
            {
                // Any combat move start adds the tag; the HasTag check avoids adding it twice.
                case EventIDs.CombatMoveAttackStart:
                    if (!entity.HasTag(TagIDs.DodgeRanged))
                    {
                        entity.AddTag(TagIDs.DodgeRanged);
                    }
                    break;
                case EventIDs.CombatMoveAttackEnd:
                    CombatMoveEventArgs caArgs = eventArgs as CombatMoveEventArgs;
                    // Dodge and MinionTaunt moves leave the tag in place when they end; every
                    // other move removes it.
                    if (caArgs.Settings.Name != "Dodge" && caArgs.Settings.Name != "MinionTaunt" && entity.HasTag(TagIDs.DodgeRanged))
                    {
                        entity.RemoveTag(TagIDs.DodgeRanged);
                    }
                    break;
            }
        }
    }
}
