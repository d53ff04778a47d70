/*
 * Holds two inspector-assigned GameObject references, a room reward and its VFX, with no behaviour
 * of its own.
 */
using UnityEngine;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

public class CombatRoomRewardUtility : MonoBehaviour
{
    public GameObject RoomRewardVFX;
    public GameObject RoomReward;
}
