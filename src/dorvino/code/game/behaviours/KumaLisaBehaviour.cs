/*
 * When enabled with hideWhenEnabled set, runs the animation at 1000 times speed for one second,
 * then restores normal speed. ResetTimescale is invoked by name, so renaming it breaks the reset.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class KumaLisaBehaviour : DorvinoBehaviour
    {
        public bool hideWhenEnabled;
        public AnimationPlayback animPlay;
        private void OnEnable()
        {
            if (hideWhenEnabled)
            {
                animPlay.baseTimeScale = 1000.0f;
                Invoke("ResetTimescale", 1.0f);
            }
        }
        private void ResetTimescale()
        {
            animPlay.baseTimeScale = 1.0f;
        }
        
    }
}
