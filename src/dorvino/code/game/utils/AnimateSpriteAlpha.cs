/*
 * Makes a sprite's alpha pulse over time. Each instance gets its own random speed and phase in
 * Awake, so neighbouring sprites do not pulse in step.
 */
using UnityEngine;
using dorvino.code.game.utils;

namespace dorvino.code.game.utils
{
    public class AnimateSpriteAlpha : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private float seed;
        private float speed;
        private Color color;
        private bool isVisible;

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
			seed = UnityEngine.Random.Range(0f, 7f);
			speed = UnityEngine.Random.Range(0.5f, 3f);
			
			if(spriteRenderer)
			{
				color = spriteRenderer.color;
			}

			gameObject.AddComponent<OffScreenDisabler>();
        }

        private void Update()
        {
            // Calculate the alpha value of the sprite renderer
            if(spriteRenderer)
			{
				float alpha = Mathf.Sin(speed * Time.timeSinceLevelLoad + seed);
				// The sine in [-1, 1] maps to an alpha of 0.6 to 1.0; for example, -1 gives 0.6.
				// The RGB stays the colour read in Awake.
				float alphaEhanced = 0.8f + 0.2f * alpha;
				spriteRenderer.color = new Color(color.r, color.g, color.b, alphaEhanced);
			}
        }

		
	}
}
