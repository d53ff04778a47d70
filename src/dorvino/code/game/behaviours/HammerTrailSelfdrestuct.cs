using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class HammerTrailSelfdrestuct : DorvinoBehaviour
    {
        public bool StartCountdown;
        public float Countdown = 3.0f;

        private float timelapse;

        private void Update()
        {
            if (StartCountdown)
            {
                timelapse += DorvinoTime.GetElapsedGameTime(entity);
                // The counter is reset on recycle, so a reused object that still has StartCountdown
                // set counts down again from zero.
                if (timelapse >= Countdown)
                {
                    timelapse = 0f;
            
                    // When there is a parent, the whole parent is recycled, because the trail is
                    // expected to sit under the hammer object it belongs to.
                    if (transform.parent) { transform.parent.gameObject.Recycle(); }
                    else { gameObject.Recycle(); }
                }
            }
        }
    }
}
