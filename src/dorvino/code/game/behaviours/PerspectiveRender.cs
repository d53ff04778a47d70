using UnityEngine;

namespace dorvino.code.game.behaviours {
    //Place on a planes 3D or 2D with the texture
    //set to clamp to border color.
    //Projection is only valid if initialized within its intended range.
    //Rotation and other transformations are only valid at spawn, and serve visual purposes only.

    [ExecuteInEditMode]
    public class PerspectiveRender : MonoBehaviour
    {
        Quaternion savedRotation;
        bool rotationSaved;

        /// <summary>
        /// Before each render, a z rotation θ is mapped to atan2(2·sin θ, cos θ) with a fixed 60°
        /// tilt. For θ = 45° this gives about 63.4°, stretching the rotation vertically to match
        /// the isometric view.
        /// </summary>
        void OnWillRenderObject()
        {
            // The real rotation is stored so OnPostRender can put it back, keeping the rendering
            // tilt out of gameplay.
            savedRotation = transform.rotation;
            rotationSaved = true;
            Vector3 eulerAngles = transform.rotation.eulerAngles;
            float phase = - eulerAngles.z * Mathf.Deg2Rad + Mathf.PI / 2;
            float x = Mathf.Sin(phase);
            float y = Mathf.Cos(phase);
            y *= 2.0f;
            phase = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(60.0f, 0.0f, phase);
        }

        /// <summary>
        /// OnPostRender is called only on components attached to a camera; on a renderer object the
        /// saved rotation is not restored by this method.
        /// </summary>
        void OnPostRender()
        {
            transform.rotation = savedRotation;
        }

        /// <summary>
        /// Called on any object after a camera renders, so the saved rotation is put back here.
        /// </summary>
        void OnRenderObject()
        {
            if (rotationSaved)
            {
                transform.rotation = savedRotation;
                rotationSaved = false;
            }
        }
    }
}
