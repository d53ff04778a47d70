// Stand-in for Unity Standard Assets image effects (UnityStandardAssets.ImageEffects): the effect
// components keep their settings and material; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
    }

    public class ImageEffectBase : MonoBehaviour
    {
        private Material m_Material;

        public Shader shader;

        // Made from the shader on first use, as the real component does.
        protected Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material(shader);
                    m_Material.hideFlags = HideFlags.HideAndDontSave;
                }
                return m_Material;
            }
        }
    }

    public class VignetteAndChromaticAberration : PostEffectsBase
    {
        public float intensity = 0.036f;
    }
}
