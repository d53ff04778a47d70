/*
 * Resets the hammer to unit scale. When the entity tagged zaldezo also carries silly_hammer, it
 * starts an endlessly looping DOTween punch scale, with Amplitude on x and y and Frequency as each
 * punch's duration. On destroy the sequence is killed and completed first.
 */
using DG.Tweening;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class HammerScaling : DorvinoBehaviour
    {
        public float Amplitude = 1.25f;
        public float Frequency = 1.0f;

        private Sequence punchSeq;
        private bool shouldScaleHammer;

        public override void GetReferences()
        {
            var zaldezo = Globals.Instance.EntityStore.GetEntityWithTag("zaldezo");
            transform.localScale = new Vector3(1, 1, 1);

            if (zaldezo.HasTag("silly_hammer"))
            {       
                punchSeq = DOTween.Sequence().Append(transform.DOPunchScale(new Vector3(Amplitude, Amplitude, 1f), Frequency, 10, 1)).SetLoops(-1).Play();
            }

            base.GetReferences();
        }

        public override void OnDestroy()
        {
            if (punchSeq != null) { punchSeq.Kill(true); }
            base.OnDestroy();
        }
    }
}
