/*
 * On Start, switches the Canvas on this object to screen-space-camera mode rendered by
 * Globals.Instance.UICamera.
 */
using UnityEngine;
using dorvino.code.game.enums;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui
{
    internal class InGameUIHelper : MonoBehaviour
    {
        private void Start()
        {
            var canvas = GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = Globals.Instance.UICamera;
        }
    }
}
