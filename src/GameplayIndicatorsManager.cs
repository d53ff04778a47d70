/*
 * Toggles a list of scene objects assigned in the inspector on or off in response to two bus
 * events. Each frame it polls the ShowGameplayUI and HideGameplayUI persistent events under its
 * own UniqueName, and the matching handler sets every listed object active or inactive.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

public class GameplayIndicatorsManager : MonoBehaviour
{
    public List<GameObject> GameplayElements;

    private const string UniqueName = "gameplay_indicators_manager";

    private DorvinoBusSystem.FrameEventCallback OnShowGameplayUI_cb;
    private DorvinoBusSystem.FrameEventCallback OnHideGameplayUI_cb;

    /// <summary>
    /// The delegates are built once here, and Unity runs Start before the first Update, so Update
    /// always passes the same non-null callback instances.
    /// </summary>
    void Start()
    {
        OnShowGameplayUI_cb = new DorvinoBusSystem.FrameEventCallback(OnShowGameplayUI);
        OnHideGameplayUI_cb = new DorvinoBusSystem.FrameEventCallback(OnHideGameplayUI);
    }

    void Update()
    {
        Globals.Instance.Events.ProcessPersistentEvents(
            DorvinoEvents.ShowGameplayUI,
            UniqueName,
            OnShowGameplayUI_cb);

        Globals.Instance.Events.ProcessPersistentEvents(
            DorvinoEvents.HideGameplayUI,
            UniqueName,
            OnHideGameplayUI_cb);
    }

    private void OnShowGameplayUI(DorvinoEventArgs eventArgs)
    {
        foreach (var item in GameplayElements)
        {
            item.SetActive(true);
        }
    }

    private void OnHideGameplayUI(DorvinoEventArgs eventArgs)
    {
        foreach (var item in GameplayElements)
        {
            item.SetActive(false);
        }
    }
}
