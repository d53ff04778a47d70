/*
 * Looks up cutscenes and substitutes a no-blood version when blood is turned off in the settings.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class VideoLibrary : ContentTypeLibrary<CutsceneData>
    {
        /// <summary>
        /// For "intro" with hasNoBloodVersion set and blood disabled, returns "intro_no_blood" if
        /// it exists, and otherwise keeps "intro".
        /// </summary>
        public CutsceneData GetCutsceneData(string id)
        {
            CutsceneData cutsceneData = GetById(id);
            // When there is no metadata, the requested cutscene is returned unchanged.
            if (cutsceneData != null && DorvinoGame.MetaData != null)
            {
                if (cutsceneData.hasNoBloodVersion && DorvinoGame.MetaData.Settings.IsBloodEnabled == false)
                {
                    CutsceneData noBloodCutsceneData = GetById(id + "_no_blood");
                    if (noBloodCutsceneData != null)
                    {
                        cutsceneData = noBloodCutsceneData;
                    }
                }
            }
            return cutsceneData;
        }
    }
}
