/*
 * Scales the target up by SizeIncrease on apply and puts back the scale it had before on removal.
 */
namespace dorvino.code.game.buffs
{
    using DG.Tweening;
    using UnityEngine;
    using dorvino.code.engine;

    class IncreaseSizeOnApply : BuffEffect
    {
        public float SizeIncrease = 1.1f;
        public float SizeIncreaseDuration = 0.1f;
        Vector3 originalScale = Vector3.one;


        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            // Saved so removal can restore it; with (1, 1, 1) and 1.1 the target becomes (1.1,
            // 1.1, 1.1).
            originalScale = buffTarget.transform.localScale;
            buffTarget.transform.DOScale(originalScale * SizeIncrease, SizeIncreaseDuration);

            // The final scale is also assigned directly, right after the DOTween scale tween is
            // started.
            buffTarget.transform.localScale = new Vector3(originalScale.x * SizeIncrease, originalScale.y * SizeIncrease, originalScale.z * SizeIncrease);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);

            buffTarget.transform.localScale = originalScale;
        }
    }
}
