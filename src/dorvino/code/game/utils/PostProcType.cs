/*
 * Post-processing presets: none, regular, throne room, or pause screen.
 */
using DG.Tweening;
using UnityEngine;

namespace dorvino.code.game.utils {
    public enum PostProcType {
        None,
        Regular,
        ThroneRoom,
        PauseScreen
    }
}
