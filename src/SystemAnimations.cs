/*
 * Fades a saving indicator in and out on request. ShowSavingAnimation and HideSavingAnimation only
 * set static flags, which the Update of a live component consumes. A show tweens the alpha to 1
 * over half a second. A hide waits one second, then tweens the alpha to 0.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SystemAnimations : MonoBehaviour
{
    private bool isTrailingForHide;
    private float countDownToHide;

    public SkeletonGraphic savingAnimation;

    private Color savingColor = Color.white;
    static bool triggerShowSavingAnimation;
    static bool triggerHideSavingAnimation;

    static public void ShowSavingAnimation()
    {
        triggerShowSavingAnimation = true;
    }

    static public void HideSavingAnimation()
    {
        triggerHideSavingAnimation = true;
    }

    private void Awake()
    {
        // Starts fully transparent, so nothing shows until the first show request.
        savingColor.a = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (triggerShowSavingAnimation)
        {
            DOTween.To(() => savingColor.a, x => savingColor.a = x, 1f, 0.5f);
            triggerShowSavingAnimation = false;
            
            // A show cancels any pending hide countdown.
            isTrailingForHide = false;
        }

        if (triggerHideSavingAnimation)
        {
            triggerHideSavingAnimation = false;
            countDownToHide = 1.0f;
            
            isTrailingForHide = true;
        }

        if (isTrailingForHide)
        {
            countDownToHide -= Time.deltaTime;
            if (countDownToHide < 0f)
            {
                DOTween.To(() => savingColor.a, x => savingColor.a = x, 0f, 0.5f);
                isTrailingForHide = false;
            }
        }
        // The tweens only change the local color, so it is copied to the graphic every frame.
        savingAnimation.color = savingColor;
    }
}
