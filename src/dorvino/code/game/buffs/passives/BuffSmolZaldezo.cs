using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
namespace dorvino.code.game.buffs.passives
{
    ///<summary>
    /// This buuf turns the target into a smol entity to exude a smaller hitbox.
    ///</summary>
    class BuffSmolZaldezo : BuffEffect
    {
        Entity buffTarget;

        Transform trans;

        float elapsedTime;

        public float smolValue = 0.1f;
        public float smolTime = 5;


        float initialScale;
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            this.buffTarget = buffTarget;

            trans = buffTarget.transform;

            // Only the x scale is saved, and it is restored to all three axes.
            initialScale = trans.localScale.x;

            // Sets a uniform scale, replacing any non-uniform scale the target had.
            trans.localScale = Vector3.one * smolValue;

            elapsedTime = smolTime;
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);
            if (eventId == BuffEvent.Update)
            {
                elapsedTime -= DorvinoTime.GetElapsedGameTime(this.buffTarget);

                if (elapsedTime < 0)
                {
                    // The scale is restored when this timer runs out, and also when the buff is
                    // removed earlier.
                    trans.localScale = Vector3.one * initialScale;
                    OnRemoved(this.buffTarget);
                }
            }


        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            trans.localScale = Vector3.one * initialScale;
        }


    }
}
