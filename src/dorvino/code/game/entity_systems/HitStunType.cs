/*
 * Chooses whether hit stun length is counted in time or in frames.
 */
using FMODUnity;
using UnityEngine;
using dorvino.code.game.ui;

namespace dorvino.code.game.entity_systems {
    internal enum HitStunType
    {
        Time,
        Frames,
    }
}
