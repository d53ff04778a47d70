using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data.data;

namespace dorvino.code.game.user_data.states
{
    /// <summary>
    /// Contains data informations way tu transit between scenes or maps in game
    /// </summary>
    public class MapTransition
    {
        /// <summary>
        /// All properties read through this one data object. The setup methods overwrite its fields
        /// in place and never replace the object.
        /// </summary>
        private MapTransitionData data;

        /// <summary>
        /// Default constructor
        /// </summary>
        public MapTransition()
        {
            data = new MapTransitionData();
        }

        /// <summary>
        /// Spawn point for the player in the next travel
        /// </summary>
        public string CurrentSpawnPoint { get { return data.SpawnPoint; } }

        /// <summary>
        /// Current map data for map logic
        /// </summary>
        public MapData CurrentMapData { get { return data.MapData; } }

        /// <summary>
        /// Seed for randomized RNG worlds
        /// </summary>
        public int SelectedSeed
        {
            get { return data.SelectedSeed; }
            set { data.SelectedSeed = value; }
        }

        /// <summary>
        /// LUT texture for post-processing
        /// </summary>
        public UnityEngine.Texture CurrentCameraLUT { get { return data.CameraLUT; } }

        /// <summary>
        ///  Sene of clear weather and weather type settings for next travels.
        /// </summary>
        public WeatherConditions CurrentWeather { get { return data.Weather; } }

        /// <summary>
        ///  Current or next scene to be loaded
        /// </summary>
        public string CurrentScene { get { return data.SceneName; } }

        public List<WorldCharmDefinition> CharmsQueue { get { return data.WorldCharms; } }

        /// <summary>
        /// Setup as transition trough the same scene. Most common case is when intra-map map transitions are required.
        /// </summary>
        /// <param name="sceneName">Current Scene to load</param>
        /// <param name="spawnPoint">Spawn point for players trough the transition, mostly for spatial decision the place players\
        /// will be positioned when the scene loads.</param>
        /// <param name="cameraLUT">LUT texture for post-processing in the loaded scene.</param>
        public void SetupAsNewScene(string sceneName, string spawnPoint, UnityEngine.Texture cameraLUT = null)
        {
            // Clearing MapData marks this as a plain scene load, so map logic sees no map for it.
            data.MapData = null;
            data.SceneName = sceneName;
            data.SpawnPoint = spawnPoint;
            data.CameraLUT = cameraLUT;
            data.Weather = WeatherConditions.None;
            // Charms queued for a previous level must not carry over into the new scene.
            data.WorldCharms.Clear();
        }

        /// <summary>
        /// Used by level start quests to load maps reset state, weather change, lut changes and world charms to cast.
        /// </summary>
        /// <param name="chapter">Bare bones quest parameters and main map</param>
        /// <param name="mod">Aditional changes from main map</param>
        /// <param name="isGameLoad">Are we in game load mode</param>
        public void SetupAsNewLevel(ChapterDefinition chapter, ChapterMod mod = null, bool isGameLoad = false)
        {
            data.MapData = chapter.MapData;
            data.SceneName = "world";
            data.SpawnPoint = chapter.SpawnPoint;
            // On game load a chapter may name its own spawn point. If that name is empty, the
            // regular spawn point is kept.
            if (isGameLoad && !string.IsNullOrEmpty(chapter.SpawnPointOnLoadGame))
            {
                data.SpawnPoint = chapter.SpawnPointOnLoadGame;
            }
            data.CameraLUT = chapter.CameraLUT;
            data.Weather = chapter.Weather;
            // The queue is cleared before adding, so chapter charms replace the old queue instead
            // of appending to it.
            data.WorldCharms.Clear();

            if (chapter.WorldCharms != null)
            {
                data.WorldCharms.AddRange(chapter.WorldCharms);
            }

            // A mod always replaces the LUT and weather, even with null or None. Map data is
            // replaced only when the mod gives one. Mod charms are appended after the chapter's
            // charms.
            if (mod != null)
            {
                if (mod.OverrideMapData != null)
                    data.MapData = mod.OverrideMapData;
                data.CameraLUT = mod.CameraLUT;
                data.Weather = mod.Weather;
                data.WorldCharms.AddRange(mod.WorldCharms);
            }
        }

        /// <summary>
        /// Recovery of failed siturations, mostly will derive as a staring scene for the game when the scene has trouble loading previous state. 
        /// </summary>
        /// <param name="mapData">Initial Map to be loaded</param>
        /// <param name="spawnPoint">Initial spawnpoint</param>
        public void SetupAsFallback(MapData mapData, string spawnPoint)
        {
            // Only the map and spawn point change here. Scene name, LUT, weather and queued charms
            // keep their earlier values.
            data.MapData = mapData;
            data.SpawnPoint = spawnPoint;
        }
    }
}
