/*
 * Keeps a static list of controller map names that every instance shares. The list can be cleared
 * or extended.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.utils;
using Rewired;

public class UIControllerDisconnect : MonoBehaviour
{
    [SerializeField]
    private GameObject disconnectCanvas = null;

    private static List<string> enabledControllerMaps = new List<string>();

    public static bool disconnectInProgress { get; private set; }

    public static void ClearEnabledControllerMaps()
    {
        UIControllerDisconnect.enabledControllerMaps.Clear();
    }

    public static void AddEnabledControllerMap(string controllerMap)
    {
        // Adding a name that is already present does nothing, so repeated registration keeps a
        // single entry.
        if (!UIControllerDisconnect.enabledControllerMaps.Contains(controllerMap))
            UIControllerDisconnect.enabledControllerMaps.Add(controllerMap);
     }


}
