/*
 * Image effect that copies Strength into the material's _Strength value and blits each rendered
 * frame through that material, also in edit mode.
 */
using UnityEngine;

namespace dorvino.code.game.shaders
{
    using UnityStandardAssets.ImageEffects;
    [ExecuteInEditMode]
    class GrayscaleSmooth : ImageEffectBase
    {
        public float Strength = 1;

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            material.SetFloat("_Strength", Strength);
            Graphics.Blit(source, destination, material);
        }
    }
}
