/*
 * Asset that wraps a single GameSaveData, so a save state can be stored and edited as a project
 * asset.
 */
using UnityEngine;
using UnityEngine.Video;
using dorvino.code.game.user_data.data;

namespace dorvino.code.game.scriptableobjects
{
    [CreateAssetMenu(
        menuName = "Dorvino/System/GameSaveDataPreset",
        fileName = "GameSaveDataPreset"
    )]
    public class GameSaveDataPreset : ScriptableObject
    {
        public GameSaveData Data;
    }
}
