/*
 * Graph action that starts fading the alpha of the agent's Spine skeleton toward TargetAlpha over
 * FadeDuration and reports success at once. The fade runs in a coroutine over later frames. It
 * advances by the entity's elapsed game time and keeps the RGB the color had at the moment of
 * execution.
 */
using System.Collections;
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using Spine.Unity;

namespace dorvino.code.game.nodecanvas
{
    [Category("Dorvino")]
    [Name("Fade Entity")]
    [Icon("dorvino")]
    public class FadeEntityToValue : ActionTask
    {
        public float TargetAlpha = 0.5f;
        public float FadeDuration = 0.3f;

        private float timelapse = 0.0f;
        private bool duringFade = false;
        private MeshRenderer renderer;
        private SkeletonAnimation skeletonAnimation;
        private Color initialColor;
        private Entity entity;

        protected override void OnExecute()
        {
            skeletonAnimation = agent.gameObject.GetComponent<SkeletonAnimation>();
            initialColor = skeletonAnimation.Skeleton.GetColor();
            entity = agent.gameObject.GetComponent<Entity>();

            // Nothing starts when the alpha already equals the target or a fade is still running,
            // but the action still succeeds.
            if (initialColor.a != TargetAlpha)
            { 
                if (!duringFade)
                {
                    StartCoroutine(Fade());
                }
            }
            EndAction(true);
        }

        IEnumerator Fade()
        {
            timelapse = 0.0f;
            duringFade = true;
            while (timelapse < FadeDuration)
            {
                // Linear blend by elapsed fraction: fading from alpha 1 to 0.5 over 0.3, at 0.15
                // elapsed the alpha is 0.75.
                float finalAlpha = Mathf.Lerp(initialColor.a, TargetAlpha, (timelapse / FadeDuration));
                skeletonAnimation.Skeleton.SetColor(new Color(initialColor.r, initialColor.g, initialColor.b, finalAlpha));

                timelapse += DorvinoTime.GetElapsedGameTime(entity);
                yield return null;
            }
            duringFade = false;
        }
    }
}
