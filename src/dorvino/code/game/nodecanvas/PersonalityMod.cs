/*
 * Graph action that changes the reputation value named by PersonalityName by ModValue on the
 * entity found through TargetEntityId, using the global GameActions. It fails when no entity has
 * that id.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas
{
    [Name("Reputation Mod")]
    [Category("Dorvino/Gameplay")]
    public class PersonalityMod : ActionTask
    {
        public BBParameter<int> TargetEntityId;
        public BBParameter<string> PersonalityName;
        public int ModValue;

        protected override string info => $"Personality {PersonalityName}: " + ModValue;

        protected override void OnExecute()
        {
            Entity target = Globals.Instance.EntityStore.GetEntityFromId(TargetEntityId.value);
            if (target == null)
            {
                EndAction(false);
                return;
            }

            Globals.Instance.GameActions.ChangeReputation(target, PersonalityName.value, ModValue);
            EndAction(true);
            base.OnExecute();
        }
    }
}
