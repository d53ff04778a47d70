/*
 * Defines a system holding an EnableRadius setting, whose per-frame update does no work.
 */
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.game.utils;
using static dorvino.code.engine.systems.DorvinoBusSystem;

public class SpineExtensionsSystem : DorvinoSystem
{
    public float EnableRadius = 15f;

    protected override void OnUpdate()
    {
        
    }
}
