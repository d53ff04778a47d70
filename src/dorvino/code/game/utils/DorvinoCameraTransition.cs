using System.Collections;
using UnityEngine;
using DG.Tweening;
using dorvino.code.engine;

namespace dorvino.code.game.utils
{
    /// <summary>
    /// Dorvino's own fader/transition mechanism class, using Unity's old IMGUI (OnGui)
    /// It uses an overlayed black texture over the camera, so it's technically in UIOverlay camera pass (they have their own cameras per canvases)
    /// It is used when moving between areas (fade to black & come back)
    /// </summary>
    public class DorvinoCameraTransition : MonoBehaviour
    {
        public float TransitionTime;
        public Ease TransitionIntoSceneEase;
        public Ease TransitionOutOfSceneEase;

        #region private members

        /// <summary>
        /// Current overlay opacity, 0 transparent to 1 black. It starts at 0, so nothing is drawn
        /// until a fade to black runs.
        /// </summary>
        private float alpha = 0;
        private Texture2D _blackTexture;

        #endregion

        #region properties

        private Texture2D blackTexture
        {
            get
            {
                if (_blackTexture == null)
                {
                    _blackTexture = new Texture2D(1, 1);
                    _blackTexture.SetPixel(1, 1, Color.black);
                    _blackTexture.Apply();
                }

                return _blackTexture;
            }
        }

        #endregion

        #region coroutines

        /// <summary>
        /// ToBlack is the same as TransitionOutOfScene, and FromBlack is the same as
        /// TransitionIntoScene.
        /// </summary>
        public IEnumerator ToBlack()
        {
            return TransitionOutOfScene();
        }

        public IEnumerator FromBlack()
        {
            return TransitionIntoScene();
        }

        // from black to transparent
        public IEnumerator TransitionIntoScene()
        {
            // The tween starts from the current alpha, not from 1. Starting it mid-fade continues
            // from the partial darkness and still takes the full TransitionTime.
            var tween = DOTween.To(() => alpha, x => alpha = x, 0f, TransitionTime);
            tween.SetEase(TransitionIntoSceneEase);

            yield return tween.WaitForCompletion();
        }

        // from transparent to black
        public IEnumerator TransitionOutOfScene()
        {
            var tween = DOTween.To(() => alpha, x => alpha = x, 1f, TransitionTime);
            tween.SetEase(TransitionOutOfSceneEase);

            yield return tween.WaitForCompletion();
        }

        /// <summary>
        /// Does an double old-school fade with a disable in the middle, used at the end of certain quests, as a blend between gameplay bits
        /// </summary>
        /// <param name="disableGOAtFullBlack">The GOs that we disable in the middle of the fade</param>
        public void QuestFadeToBlack(Transform disableGOAtFullBlack = null)
        {
            StartCoroutine(FadeInOut(disableGOAtFullBlack));
        }

        /// <summary>
        /// The order matters. The object is disabled only while the screen is fully black, between
        /// events FadeToBlackStart and FadeToBlackBackToNormal, so the change is never seen.
        /// </summary>
        private IEnumerator FadeInOut(Transform goToDisable = null)
        {
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.FadeToBlackStart, null);

            yield return TransitionOutOfScene();

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.FadeToBlackPitchBlack, null);

            if (goToDisable)
            {
                goToDisable.gameObject.SetActive(false);
            }

            yield return TransitionIntoScene();

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.FadeToBlackBackToNormal, null);
        }

        #endregion

        #region Old Unity UI

        private void OnGUI()
        {
            // Nothing is drawn while fully transparent, so the overlay costs nothing between
            // fades.
            if (alpha <= 0)
            {
                return;
            }

            GUI.color = new Color(1, 1, 1, alpha);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackTexture);
            // GUI.color is shared state, so it is reset to keep later OnGUI drawing from
            // inheriting the alpha tint.
            GUI.color = Color.white;
        }

        #endregion
    }
}
