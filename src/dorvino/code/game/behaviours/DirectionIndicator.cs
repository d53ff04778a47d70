using UnityEngine;
using dorvino.code.game.components;

namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// Points this object along the target's facing each frame and follows its position and scale,
    /// so a mirrored target also mirrors the marker.
    /// </summary>
    public class DirectionIndicator : MonoBehaviour
    {
        public MovementData target;

        private void Update()
        {
            // 'angle' variable represents the angle in radians we are now going to calculate.
            float angle = Mathf.Atan2(target.Facing.y, target.Facing.x);
            // Atan2 returns radians in -pi..pi; for example a facing of (0, 1) gives pi/2, which
            // becomes 90 degrees.
            angle *= Mathf.Rad2Deg; // Convert it to degrees.

            // Apply the rotation to this GameObject at every frame.
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            transform.position = target.transform.position;
            transform.localScale = target.transform.localScale;
        }
	}
}
