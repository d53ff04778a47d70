/*
 * Changelog screen on the shared show/hide menu base. When added, it switches to regular post
 * effects, scrolls to the top, fades its content in over one second and shows the close prompt.
 * Closing restores the previous post effects before the base closing logic runs.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;

using DG.Tweening;

using dorvino.code.game.utils;

namespace dorvino.code.engine.ui.menus {
    class ChangelogMenuManager : DorvinoShowHideScreenManager {
        public ScrollRect scrollrect;
        public CanvasGroup content;
        public GameObject closeAction;

        protected override void OnStart() {
            base.OnStart();
        }

        protected override void OnMenuAdded(DorvinoEventArgs eventArgs) {
            base.OnMenuAdded(eventArgs);
            
            ChangePostEffects(PostProcType.Regular);
            scrollrect.verticalNormalizedPosition = 1f;
            content.alpha = 0f;
            content.DOFade(1f, 1f).SetEase(Ease.InOutSine);

            UpdatePrompts(closeAction);
        }

        protected override void OnMenuClosing() {
            RestorePostEffects();
            base.OnMenuClosing();
        }

        protected override void OnUpdate() {
            base.OnUpdate();
            if (!isVisible) return;
        }
    }
}
