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
                // Any combat move end adds the tag; the HasTag check avoids adding it twice.
                case DorvinoEvents.CombatMoveEnded:
                    if (!entity.HasTag(Strings.EntityTags.DodgeRanged))
                    {
                        entity.AddTag(Strings.EntityTags.DodgeRanged);
                    }
                    break;
                case DorvinoEvents.CombatMoveStarted:
                    CombatMoveEventArgs caArgs = eventArgs as CombatMoveEventArgs;
                    // Dodge and MinionTaunt moves leave the tag in place when they start; every
                    // other move removes it.
                    if (caArgs.Settings.Name != "Dodge" && caArgs.Settings.Name != "MinionTaunt" && entity.HasTag(Strings.EntityTags.DodgeRanged))
                    {
                        entity.RemoveTag(Strings.EntityTags.DodgeRanged);
                    }
                    break;
            }
        }
    }
}
