using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.combat
{
    /// <summary>
    /// A wave made of StuhacWaveBehaviour segments. Setting Source hands it to every segment, which
    /// credits its damage to it; setting Target turns the wave toward the target.
    /// </summary>
    public class DMG_StuhacWave : MonoBehaviour
    {
        private Entity source;
        private Transform target;

        public Entity Source
        {
            get { return source; }
            set
            {
                source = value;
                foreach (var segment in GetComponentsInChildren<StuhacWaveBehaviour>(true))
                {
                    segment.DMGStuhaWave = this;
                    segment.SourceEntity = value;
                }
            }
        }

        public Transform Target
        {
            get { return target; }
            set
            {
                target = value;
                if (target == null)
                {
                    return;
                }

                Vector2 direction = target.position - transform.position;
                if (direction != Vector2.zero)
                {
                    transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
                }
            }
        }
    }
}
