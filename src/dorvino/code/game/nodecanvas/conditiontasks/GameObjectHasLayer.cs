/*
 * Condition that passes when the given GameObject's layer is included in the chosen LayerMask.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas.conditiontasks
{

    [Name("GameObject Has Layer")]
    [Category("Dorvino")]
    [Icon("Dorvino")]
    public class GameObjectHasLayer : ConditionTask
    {
        public BBParameter<UnityEngine.GameObject> game_object;

        public BBParameter<UnityEngine.LayerMask> layer;

        protected override string info
        {
            get
            {
                return game_object + " has layer: " + layer;
            }
        }

        protected override bool OnCheck()
        {

            // Fails when the parameter is null or set to none, before the layer is read.
            if (game_object.isNull || game_object.isNone)
            {
                return false;
            }

            // Uses the IsInLayerMask extension from the utils namespace.
            return game_object.value.IsInLayerMask(layer.value);
        }
    }
}
