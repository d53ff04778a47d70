/*
 * A floating notification. On Start it waits Delay seconds, moves up over 3 seconds with an
 * exponential ease-out, and recycles the object when the sequence completes. The frame scales from
 * zero to one with an elastic ease after the same delay. UpdateForNotifType only stores the type.
 */
using DG.Tweening;
using UnityEngine;
using dorvino.code.game.enums;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui
{
    public class FloatingNotification : MonoBehaviour
    {
        public float MoveOnYDistance = 1.5f;
        public float Delay;
        public RectTransform frame;

        private NotificationType notifType;

        public void Start()
        {
            var seq = DOTween.Sequence();
            seq.AppendInterval(Delay);
            // SetRelative makes MoveOnYDistance an offset, so with the default 1.5 a Y of 2 ends
            // at 3.5.
            var moveTween = transform.DOMoveY(MoveOnYDistance, 3f)
                         .SetEase(Ease.OutExpo)
                         .SetRelative();
            seq.Append(moveTween)
            .Append(moveTween)
            .OnComplete(TweenCompleted);

            if (frame)
            {
                frame.localScale = Vector2.zero;
            }

            moveTween = frame.DOScale(1, 1).SetEase(Ease.OutElastic, 0.001f).SetDelay(Delay);
        }

        public void UpdateForNotifType(NotificationType type, string values)
        {
            notifType = type;
        }

        public void TweenCompleted()
        {
            gameObject.Recycle();
        }
    }
}
