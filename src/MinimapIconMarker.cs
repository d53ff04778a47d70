/*
 * Tags a GameObject with the MinimapIconType that represents it.
 */
using UnityEngine;
using dorvino.code.game.enums;

public class MinimapIconMarker : MonoBehaviour
{
    public MinimapIconType MinimapIcon;
}
