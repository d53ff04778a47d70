/*
 * Applies a spawn point's inspector settings to the spawned entity and the game around it when the
 * SpawnPointActivated self event arrives. OnSelfEvent routes that event to OnSpawnPointActivated.
 * That method sets the entity's visuals and magic and tool permissions. If Globals.Instance
 * exists, it also posts persistent minimap, gameplay-UI and weather events and adjusts stats, bad
 * luck and the in-game camera's color LUT and shake. Two coroutines finish the work later:
 * DelayFacing turns the entity and starts its wake-up or default animation at the end of the
 * frame, and WillRestoreWillpower refills willpower and stamina after half a second.
 */
using System.Collections;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.ui;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;
using UnityEngine;

namespace dorvino.code.game.components
{
    class SpawnPoint : DorvinoBehaviour
    {
        [DorvinoProperty("dorvino.code.game.Strings+SpawnPoints.Values")] public string Name;
        public Vector2 EntityFacing;

        public bool StartZaldezoSleeping;
        public bool ShowZaldezoOldHand;
        public bool RestoreWillpower;
        public bool SetGodMode;

        public bool ShowMinimap = true;
        public bool ShowZaldezoUIGameplayElements = true;

        public bool DisableCameraShake;
        public Texture cameraLUTOverride;

        public bool OverrideWeather;
        public WeatherConditions weatherConditionOVerride;

        public bool UpdateBadLuckFromBlessings = true;
        public string OverridePresenceId;

        public DorvinoCameraRegion cameraBoundsOnSpawn;

        [Header("Restrictions")]
        public bool BlockMagicUsage;
        public bool BlockToolsUsage;

        /// <summary>
        /// Only SpawnPointActivated is handled; every other self event is ignored.
        /// </summary>
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            switch (eventId)
            {
                case DorvinoEvents.SpawnPointActivated:
                    OnSpawnPointActivated(eventArgs);
                    break;
            }
        }

        private void OnSpawnPointActivated(DorvinoEventArgs eventArgs)
        {
            // The cast is unchecked, so event SpawnPointActivated must always carry an EntityRefEventArgs naming
            // the spawned entity.
            var otherEntityArgs = eventArgs as EntityRefEventArgs;
            var otherEntity = otherEntityArgs.entity;
            // DelayFacing yields before doing anything, so the rest of this method runs first and
            // the facing change lands at the end of the same frame.
            StartCoroutine(DelayFacing(otherEntity, EntityFacing));
            var zaldezoVisuals = otherEntity.GetComponent<ZaldezoVisuals>();
            if (zaldezoVisuals)
            {
                if (ShowZaldezoOldHand)
                    zaldezoVisuals.ShowOldHand();
                else
                    zaldezoVisuals.RefreshToolGraphics();
            }
        
            var pc = otherEntity.GetComponent<PlayerController>();
            if (pc != null)
            {
                // The Block flags are inverted into permissions, so leaving both unset lets the
                // spawned player use magic and tools.
                pc.CanZaldezoUseMagic = !BlockMagicUsage;
                pc.CanZaldezoUseTools = !BlockToolsUsage;
            }
            
            
            // Everything in this block is skipped when Globals.Instance is absent, while facing,
            // visuals, permissions, camera bounds and the presence step still run.
            if (Globals.Instance)
            {
                // Both events are posted on every activation, so each spawn point sets minimap and
                // gameplay UI visibility explicitly instead of inheriting it.
                Globals.Instance.Events.PostPersistentEvent(ShowMinimap ? DorvinoEvents.ShowMinimap : DorvinoEvents.HideMinimap, null);
                Globals.Instance.Events.PostPersistentEvent(ShowZaldezoUIGameplayElements ? DorvinoEvents.ShowGameplayUI : DorvinoEvents.HideGameplayUI, null);

                var charStats = otherEntity.GetComponent<CharacterStats>();
                if (charStats != null && RestoreWillpower)
                    StartCoroutine(WillRestoreWillpower(charStats));
                if (SetGodMode && charStats != null)
                    charStats.GodMode = true;
                
                // Bad luck is looked up only through the player controller, so entities without
                // one leave it untouched.
                var badLuck = pc != null ? pc.GetComponent<PlayerBadLuckController>() : null;
                if (badLuck)
                    badLuck.SetBadLuckEnabledArea(UpdateBadLuckFromBlessings);
                
                var camera = Globals.Instance.InGameCamera;
               
                var amplify = camera.GetComponent<AmplifyColorEffect>();
                if (amplify != null)
                {
                    // The LUT falls back in order: this point's override, then the map
                    // transition's current LUT, then the GameFeelTweakables default when both are
                    // null.
                    amplify.LutTexture = cameraLUTOverride == null ? DorvinoGame.CurrentGame.MapTransition.CurrentCameraLUT : cameraLUTOverride;
                    if (amplify.LutTexture == null && Globals.Instance)
                    {
                        amplify.LutTexture = Globals.Instance.GameFeelTweakables.DefaultCameraLUT;
                    }
                }
                camera.GetComponent<DorvinoCameraShaker>().enabled = !DisableCameraShake;

                var weatherEvent = new WeatherEffectsEventArgs();
                // weatherConditionOVerride is used only when OverrideWeather is set; otherwise the
                // map transition's current weather is sent, and the event is posted either way.
                weatherEvent.NewWeatherConditions = OverrideWeather ? weatherConditionOVerride : DorvinoGame.CurrentGame.MapTransition.CurrentWeather;
                
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartWeatherEffect, weatherEvent);
            }

            // Camera bounds are applied whether or not Globals.Instance exists.
            if (cameraBoundsOnSpawn != null)
            {
                cameraBoundsOnSpawn.ApplyBoundaries();
            }
            
            SetPresenceString();
        }

        void SetPresenceString()
        {
            if (!string.IsNullOrEmpty(OverridePresenceId))
                return;
            
            if(Globals.Instance)
            {
                var currentMapData = DorvinoGame.CurrentGame.MapTransition.CurrentMapData;
                if (currentMapData != null)
                {
                    if (!string.IsNullOrEmpty(currentMapData.OverridePresenceId))
                        return;

                    var mapkey = currentMapData.EnvironmentTag.ToString();
                    if (string.IsNullOrEmpty(mapkey))
                    {
                        var locKey = "presence_region_" + mapkey;
                    } 
                }
            }
        }
        
        IEnumerator DelayFacing(Entity entity, Vector2 facing)
        {
            // Resumes at the end of the activation frame; an entity with no MovementData then gets
            // neither a facing change nor an animation event.
            yield return new WaitForEndOfFrame();
            
            MovementData movementData = entity.GetComponent<MovementData>();

            if (movementData == null)
                yield break;
            
            movementData.ForceFacing(facing, true);
            
            // A sleeping start plays the ZaldezoWakeUp combat move; otherwise the animation time
            // scale is reset to 1.
            if (StartZaldezoSleeping)
                entity.PostSelfEvent(DorvinoEvents.CombatMoveRequested, new ZaldezoCombatMoveChangingEventArgs{CombatMoveAction = "SecondaryAttack", CombatMoveName = "ZaldezoWakeUp"});
            else
                entity.PostSelfEvent(DorvinoEvents.PlayDefaultAnimation, new AnimationChangingEventArgs { TimeScale = 1f });
        }

        IEnumerator WillRestoreWillpower(CharacterStats charStats)
        {
            // After a 0.5 second wait, MaxWillpower is recomputed before healing, so the heal
            // amount read back from charStats is the freshly computed maximum.
            yield return new WaitForSeconds(0.5f);
            charStats.ComputeStat(Stat.MaxWillpower);
            charStats.HealUp(charStats[Stat.MaxWillpower], true, false);
            charStats.RecoverStamina(charStats[Stat.MaxStamina]);
        }
    }
}
