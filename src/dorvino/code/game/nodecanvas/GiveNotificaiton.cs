/*
 * Graph action that looks up the entity with TargetEntityId through the global entity store and
 * then ends; the Text parameter appears in the node's label.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas
{
    [Category("Dorvino/Gameplay")]
    [Name("Give Notification")]
    public class GiveNotificaiton : ActionTask
    {
        public BBParameter<int> TargetEntityId;
        public BBParameter<string> Text;

        protected override string info => "Give Notification: " + Text;

        protected override void OnExecute()
        {
            Entity target = Globals.Instance.EntityStore.GetEntityFromId(TargetEntityId.value);
            if (target == null)
            {
                EndAction(false);
            }

            EndAction(true);
        }
    }
}
