/*
 * Cutscene asset that pairs a video clip with subtitle timing data, a flag for a no-blood variant
 * and a SwitchVideo string.
 */
using UnityEngine;
using UnityEngine.Video;

namespace dorvino.code.game.scriptableobjects
{
    [CreateAssetMenu(
        menuName = "Dorvino/Cutscenes/CutsceneData"
    )]
    public class CutsceneData : ScriptableObject
    {
        public VideoClip Video;
        public SubtitleData Subtitle;
        public bool hasNoBloodVersion;
        public string SwitchVideo;
    }
}
