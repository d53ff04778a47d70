/*
 * Shows the Zaldezo HUD canvas with willpower, stamina, XP and bad-luck indicators. Each frame it
 * keeps the canvas active only while the UI is requested and not hidden in settings, then polls
 * the hide and show events. A show binds all four indicators to the CharacterStats on the
 * PlayerController carried by the event. It also posts events that clear the willpower bar
 * animation and refresh the item display.
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.engine.ui.menus {
  class ZaldezoUIManager : MonoBehaviour
  {
      public Canvas Canvas;

      public UIWillpowerController WillpowerController;
      public UIStaminaController StaminaController;
      public UIXPIndicator UIXPIndicator;
      public UIBadLuckIndicator UIBadLuckIndicator;

      private const string UniqueName = "zaldezo_ui_manager";
      private PlayerController playerController;
      private bool isZaldezoUIVisible;
      private DorvinoBusSystem.FrameEventCallback OnHideUI_cb;
      private DorvinoBusSystem.FrameEventCallback OnShowUI_cb;

      void Start()
      {
          this.Canvas.renderMode = RenderMode.ScreenSpaceCamera;
          this.Canvas.worldCamera = Globals.Instance.UICamera;
          this.Canvas.sortingLayerName = "UI";

          this.OnHideUI_cb = OnHideUI;
          this.OnShowUI_cb = OnShowUI;
      }

      void Update()
      {
        bool displayCanvas = this.isZaldezoUIVisible && !DorvinoGame.MetaData.Settings.IsUIHidden;

        this.Canvas.gameObject.SetActive(displayCanvas);

        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideZaldezoUI,
        UniqueName,
        this.OnHideUI_cb);

        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShowZaldezoUI,
          UniqueName,
          this.OnShowUI_cb);
      }

      private void OnShowUI(DorvinoEventArgs eventArgs)
      {
        // A show event that arrives while the HUD is already visible is ignored, so the stats
        // binding and the posted events happen once per show after a hide.
        if (isZaldezoUIVisible)
        {
          return;
        }

        this.isZaldezoUIVisible = true;

        // Show events need UIRequestedEventArgs carrying a PlayerController that has a
        // CharacterStats component, because UpdateUI reads that component at once.
        var uiArgs = eventArgs as UIRequestedEventArgs;
        this.playerController = uiArgs.PlayerController;

        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ClearWillpowerBarAnimation);
        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateItemsUIDisplay);

        UpdateUI();
      }

      private void OnHideUI(DorvinoEventArgs eventArgs)
      {
        // This only clears the flag; the next Update deactivates the canvas, and the indicators
        // keep their stats binding.
        this.isZaldezoUIVisible = false;
    }

      private void UpdateUI()
      {
        var playerStats = this.playerController.GetComponent<CharacterStats>();

        this.WillpowerController.SetStats(playerStats);
        this.UIBadLuckIndicator.SetStats(playerStats);
        this.UIXPIndicator.SetStats(playerStats);
        this.StaminaController.SetStats(playerStats);
      }
  }
}
