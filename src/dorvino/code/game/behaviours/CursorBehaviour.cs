/*
 * Places a cursor object in the UI camera's world space from the mouse position. It converts that
 * position into in-game world coordinates for callers such as CursorTrail. Every update, its
 * renderer follows the hidden-UI setting. A HideZaldezoUI persistent event deactivates the whole
 * object.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class CursorBehaviour : DorvinoBehaviour
    {
        private PlayerController playerController;

        private const string UniqueIdentifier = "cursor";

        private Renderer myRenderer;
        private DorvinoBusSystem.FrameEventCallback OnHideZaldezoUI_cb;

        public override void GetReferences()
        {
            base.GetReferences();

            this.myRenderer = this.GetComponent<Renderer>();
            OnHideZaldezoUI_cb = OnHideZaldezoUI;
        }

        public override void OnUpdate()
        {
            myRenderer.enabled = !DorvinoGame.MetaData.Settings.IsUIHidden;

            base.OnUpdate();

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideZaldezoUI, UniqueIdentifier, OnHideZaldezoUI_cb);
        }

        public void SetPlayerController(PlayerController playerController)
        {
            this.playerController = playerController;
        }

        public Vector2 GetCursorPosition()
        {
            // Converts from UI-camera world space to screen pixels, then from those pixels into
            // the in-game camera's world space. This lets the two cameras differ in placement and
            // size.
            var screen_point = Globals.Instance.UICamera.WorldToScreenPoint(transform.position);
            var screen_pos_world = Globals.Instance.InGameCamera.ScreenToWorldPoint(screen_point);

            return screen_pos_world;
        }

        public void TryUpdateCursorPosition()
        {
            // Without an assigned, enabled player controller, the cursor stays where it was.
            if (playerController == null || !playerController.enabled)
            {
                return;
            }
            UpdateCursorPosition();
        }

        private void UpdateCursorPosition()
        {
            var uiCamera = Globals.Instance.UICamera;

            var screenPos = Input.mousePosition;
            var point = uiCamera.ScreenToWorldPoint(screenPos);
            // Sets depth to zero so the cursor sits on the 2D plane, whatever the camera's
            // distance.
            point.z = 0;

            transform.position = point;
        }

        private void OnHideZaldezoUI(DorvinoEventArgs eventArgs){
            gameObject.SetActive(false);
        }
    }
}
