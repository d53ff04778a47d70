/*
 * Makes this object a ProCamera2D follow target for as long as it lives, and swaps in its own
 * follow smoothness. GetReferences adds the target, stores the camera's current horizontal and
 * vertical smoothness, then applies FollowX and FollowY. The Destroyed self event removes the
 * target and restores the stored values.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class RegisterToProCamera : DorvinoBehaviour
    {
        public override void GetReferences()
        {
            base.GetReferences();
            var proCamera = GetProCamera();
            proCamera.AddCameraTarget(transform, 1, 1);
            // These values are cached before the overwrite below. In the reverse order, this
            // object's own values would be cached and then restored on destroy.
            cachedFollowX = proCamera.HorizontalFollowSmoothness;
            cachedFollowY = proCamera.VerticalFollowSmoothness;

            proCamera.HorizontalFollowSmoothness = FollowX;
            proCamera.VerticalFollowSmoothness = FollowY;
        }

        private ProCamera2D GetProCamera()
        {
            Camera renderCamera = Globals.Instance.InGameCamera;

            return renderCamera.GetComponent<ProCamera2D>();

        }

        float cachedFollowX;
        float cachedFollowY;


        public float FollowX = 0.02f;
        public float FollowY = 0.02f;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.Destroyed)
            {
                // The camera is looked up again through Globals rather than kept from
                // GetReferences.
                var proCamera = GetProCamera();

                proCamera.RemoveCameraTarget(transform);
                proCamera.HorizontalFollowSmoothness = cachedFollowX;
                proCamera.VerticalFollowSmoothness = cachedFollowY;
            }
        }
    }
}
