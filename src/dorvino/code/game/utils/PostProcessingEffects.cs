using UnityEngine;

namespace dorvino.code.game.utils
{
    /// <summary>
    /// Keeps which post-processing profile the in-game camera uses. TransitionTo returns the
    /// profile that was active before, so a menu can restore it when it closes.
    /// </summary>
    public class PostProcessingEffects : MonoBehaviour
    {
        public PostProcType CurrentType { get; private set; } = PostProcType.None;
        public Camera TargetCamera { get; private set; }

        public void SetCamera(Camera camera)
        {
            TargetCamera = camera;
        }

        public PostProcType TransitionTo(PostProcType type)
        {
            PostProcType previous = CurrentType;
            CurrentType = type;
            return previous;
        }
    }
}
