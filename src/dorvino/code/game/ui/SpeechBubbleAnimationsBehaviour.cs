/*
 * Links Animator states to SpeechBubbleAnimations: entering a state named Show or Hide calls the
 * matching method on the animator's object, and other states do nothing.
 */
using UnityEngine;

namespace dorvino.code.game.ui {

    public class SpeechBubbleAnimationsBehaviour : StateMachineBehaviour {

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

            SpeechBubbleAnimations ba = animator.GetComponent<SpeechBubbleAnimations>();

            if (ba == null) {
                return;
            }

            if (stateInfo.IsName("Show")) {
                ba.ShowBubble();
            }
            if (stateInfo.IsName("Hide")) {
                ba.HideBubble();
            }
        }
    }
}
