/*
 * Menu screen that shows or hides its game object; as a menu, the stack hides it when another
 * screen opens over it. Showing squashes the optional fade-in group's Y scale to 0 and bounces it
 * back to 1 over half a second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using DorvinoScreenManagement;

public class ShowHideScreen : MonoBehaviour, IScreen
{
    public CanvasGroup fadeInGroup = null;
    
    public bool IsMenu => true;
    
    public YieldInstruction Remove()
    {
        gameObject.SetActive(false);
        return null;
    }

    public YieldInstruction Add()
    {
        gameObject.SetActive(true);
        if (fadeInGroup)
        {
            fadeInGroup.DOKill();
            fadeInGroup.transform.localScale = new Vector3(1f, 0f, 1f);
            fadeInGroup.transform.DOScaleY(1f, 0.5f).SetEase(Ease.OutBounce).easeOvershootOrAmplitude = 0.1f;
        }
        return null;
    }

    public YieldInstruction Add(LoadSceneMode sceneMode)
    { 
        return Add();
    }
}
