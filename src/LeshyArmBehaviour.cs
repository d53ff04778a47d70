/*
 * Holds a hand object reference for a Leshy arm; its update only passes through to the base
 * behaviour.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;
using dorvino.code.game.effects;
using dorvino.code.game.utils;

public class LeshyArmBehaviour : DorvinoBehaviour
{
    public GameObject HandGO;

    public override void OnUpdate()
    {
        base.OnUpdate();
    }
}
