/*
 * Not marked serializable. Carries the target map, scene, spawn point, camera LUT, weather, world
 * charms and seed for a map change.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.scriptableobjects;

namespace dorvino.code.game.user_data.data
{
    public class MapTransitionData
    {
        public MapData MapData;
        public string SceneName;
        public string SpawnPoint;
        public Texture CameraLUT;
        public WeatherConditions Weather;
        public List<WorldCharmDefinition> WorldCharms;
        public int SelectedSeed;

        public MapTransitionData()
        {
            MapData = null;
            CameraLUT = null;
            Weather = WeatherConditions.None;
            WorldCharms = new List<WorldCharmDefinition>();
            // Seed starts at -1 and weather at None; scene and spawn point stay null.
            SelectedSeed = -1;
        }
    }
}
