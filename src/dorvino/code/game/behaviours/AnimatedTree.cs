/*
 * Drives a tree's shader sway by writing a fixed speed, a per-instance random speed addition and
 * an amplitude into its renderer's material on every update.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// Manages tree animation.
    /// </summary>
    internal class AnimatedTree : DorvinoBehaviour
    {
        public float Speed = 5f;
        public Vector2 RandomSpeedBounds = new Vector2(0f, 5f);
        public Vector2 Amplitude = new Vector2(0.05f, 0.01f);

        private float randomSpeed;
        private Renderer myRenderer;

        public override void GetReferences()
        {
            base.GetReferences();
            // Chosen once per instance between the bounds' x and y, so trees sharing the same
            // settings still get different values. For example, bounds (0, 5) give a value from 0
            // to 5.
            randomSpeed = Random.Range(RandomSpeedBounds.x, RandomSpeedBounds.y);
            myRenderer = GetComponent<Renderer>();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Renderer.material gives this renderer its own material instance, so these values do
            // not change other renderers that share the asset.
            myRenderer.material.SetFloat("_Speed", Speed);
            myRenderer.material.SetFloat("_RandomSpeedAddition", randomSpeed);
            myRenderer.material.SetVector("_Amplitude", Amplitude);
        }
    }
}
