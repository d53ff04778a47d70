/*
 * Makes the object drop into view: it starts flattened to zero height and, on its first frame,
 * tweens its height back to full with a bounce after a delay.
 */
using DG.Tweening;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
    class DroppingFlag : MonoBehaviour
    {
        private bool falling;
        public float delay;

        public float randomRange = 1f;

        private void Awake()
        {
            falling = false;
            gameObject.transform.localScale = new Vector3(1, 0, 1);
        }

        private void Update()
        {
            if (!falling)
            {
                falling = true;
                StartFall();
            }
        }

        private void StartFall()
        {
            gameObject.transform.DOKill();
            var tweener = gameObject.transform.DOScaleY(1, 1);
            tweener.SetEase(Ease.OutBounce);
            tweener.easeOvershootOrAmplitude = 0.1f;
            // The start waits delay plus a random 0 to 1 seconds, so a delay of 2 gives 2 to 3
            // seconds.
            tweener.SetDelay(delay + Random.Range(0f, 1f));
        }
    }
}
