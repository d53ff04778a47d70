/*
 * Runs the credits screen. On opening it resets the scroll to the top, fades the content in with
 * DOTween and sets two 4-second timers. While the screen is visible, OnUpdate waits out the start
 * delay and then scrolls the ScrollRect down at scrollSpeed, three times faster while the player
 * gives scroll input. Once the bottom is reached it waits out the fade-out delay, fades the
 * content out, and closes the menu when that tween completes. Closing early stops scrolling and
 * restores the post effects.
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine.ui;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using DG.Tweening;
using Rewired;

namespace dorvino.code.engine.ui.menus
{
    class CreditsMenuManager : DorvinoShowHideScreenManager
    {
      public ScrollRect scrollrect;
      public CanvasGroup content;

      public float scrollSpeed;
      private float scrollDelay;
      private float fadeoutDelay;

      private GameObject closeAction;
      private bool isScrolling;

      protected override void OnStart()
      {
        base.OnStart();
        // Transform.Find returns null if this child path is missing, and reading gameObject from
        // null then throws.
        closeAction = transform.Find("credits_menu_canvas/tooltips/prompt_back").gameObject;
      }

      protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
            {
        base.OnMenuAdded(eventArgs);

        ChangePostEffects(PostProcType.Regular);
        
        scrollrect.verticalNormalizedPosition = 1.0f;
        content.alpha = 0.0f;

        content.DOFade(1.0f, 1.0f).SetEase(Ease.InOutSine);
        scrollDelay = 4.0f;
        fadeoutDelay = 4.0f;
        isScrolling = true;

        UpdatePrompts(new GameObject[]
        {
          closeAction,
        });
            }

            protected override void OnMenuClosing()
            {
        RestorePostEffects();
        isScrolling = false;
        base.OnMenuClosing();
        }
        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (!isVisible)
            {
            return;
            }

      bool hasUserInput = DorvinoInput.HasInputForCreditsScroll();

      // check if the player is trying to accelerate scrolling
      if (playerController != null && playerController.PlayerInput != null)
      {
        float vertScroll = playerController.PlayerInput.GetAxis("AxisVertical");
        // A vertical axis value beyond 0.1 in either direction also counts as scroll input, so
        // tiny stick values are ignored.
        if (Mathf.Abs(vertScroll) > 0.1f)
        {
          hasUserInput = true;
        }
      }

      if (isScrolling)
      {
        // process start delay
        if (scrollDelay > 0.0f)
        {
          scrollDelay -= Time.deltaTime;
        }

        if (scrollDelay <= 0.0f)
        {
          // check if scroll finished
          Vector2 pos = scrollrect.normalizedPosition;
          if (pos.y > 0.0f)
          {
            float speedMultiplier = hasUserInput ? 3.0f : 1.0f;
            // normalizedPosition runs from 1 at the top to 0 at the bottom. With scrollSpeed at
            // 0.05, the full scroll takes 20 seconds at normal speed, or about 6.7 with input.
            scrollrect.normalizedPosition -= Vector2.up * speedMultiplier * scrollSpeed * Time.deltaTime;
            Vector2 finalPos = scrollrect.normalizedPosition;
            if (finalPos.y <= 0.0f)
            {
              fadeoutDelay = 4.0f;
            }
          }
        }

        // process ending fade effect
        if (scrollrect.normalizedPosition.y <= 0.0f)
        {
          if (fadeoutDelay > 0.0f)
          {
            fadeoutDelay -= Time.deltaTime;
            // The fade-out tween starts only on the frame the delay crosses zero, because after
            // that fadeoutDelay stays at or below zero and the outer check fails.
            if (fadeoutDelay <= 0.0f)
            {
              content.DOFade(0.0f, 1.0f).SetEase(Ease.InOutSine).OnComplete(() =>
              {
                CloseMenu();
              });
            }
          }
        }
      }
        }
    }
}
