/*
 * Sets the facing of the given object's MovementData to Facing at unit length; objects without
 * MovementData are left unchanged.
 */
using UnityEngine;
using dorvino.code.game.components;

namespace dorvino.code.game.entityconfig
{
    public class CustomizeFacing : CustomizeEntity
    {
        public Vector2 Facing;

        public override void Customize(GameObject obj)
        {
            base.Customize(obj);
            var md = obj.GetComponent<MovementData>();
            if(md)
                md.Facing = Facing.normalized;
        }
    }
}
