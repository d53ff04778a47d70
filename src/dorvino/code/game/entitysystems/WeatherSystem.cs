/*
 * Keeps a snow or rain particle system following the in-game camera, offset upward, and switches
 * between them when the weather changes. Start and stop weather events from the global bus only
 * set CurrentWeather. OnUpdate compares it with PreviousWeather and, on a difference, calls
 * ChangeWeatherType, which stops both systems, sizes the snow emitter to the camera width and
 * plays the chosen one.
 */
using DG.Tweening;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

namespace dorvino.code.game.entitysystems {
public class WeatherSystem : DorvinoSystem {
    [Header("Systems")]
    public ParticleSystem Rain;

    public ParticleSystem Snow;
    public float YCameraOffset = 6.0f;

    public WeatherConditions CurrentWeather;
    private WeatherConditions PreviousWeather;

    public float BufferAreaSize = 2.0f;
    ParticleSystem CurrentSystem;

    DorvinoBusSystem.FrameEventCallback StopWeatherEffects_cb;
    DorvinoBusSystem.FrameEventCallback StartWeatherEffects_cb;
    
    const string uniqueName = "WeatherSystem";

    void ChangeWeatherType () {
        if ( Rain )
            Rain.Stop();
        if ( Snow )
            Snow.Stop();

        UpdateEmitterSize();

        // None leaves both systems stopped; a missing Snow or Rain is skipped when stopping but
        // not when playing.
        switch ( this.CurrentWeather ) {
            case WeatherConditions.None:
                break;
            case WeatherConditions.Snow:
                Snow.Play();
                break;
            case WeatherConditions.Rain:
                Rain.Play();
                break;
        }
    }

    /// <summary>
    /// PreviousWeather starts as None, so any other CurrentWeather set in the inspector triggers
    /// ChangeWeatherType on the first update.
    /// </summary>
    private void Start() {
        this.PreviousWeather = WeatherConditions.None;
        StopWeatherEffects_cb = this.StopWeatherEffects;
        StartWeatherEffects_cb = this.StartWeatherEffects;
    }

    protected override void OnUpdate() {
        base.OnUpdate();
        
        // follows position from main camera
        if ( Globals.Instance ) {
            Vector2 targetTrackingPos = Globals.Instance.InGameCamera.transform.position;
            transform.position = new Vector2(targetTrackingPos.x, targetTrackingPos.y + YCameraOffset);
        }

        
        if ( PreviousWeather != CurrentWeather ) {
            ChangeWeatherType();
            PreviousWeather = CurrentWeather;
        }
        
        // These handlers change CurrentWeather after this frame's comparison, so the particle
        // switch happens on the following update.
        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.StopWeatherEffect,uniqueName,StopWeatherEffects_cb);
        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.StartWeatherEffect,uniqueName,StartWeatherEffects_cb);
        
    }
    void StopWeatherEffects (DorvinoEventArgs args) {
        this.CurrentWeather = WeatherConditions.None;
    }

    void StartWeatherEffects (DorvinoEventArgs args) {
        WeatherEffectsEventArgs weatherArgs = args as WeatherEffectsEventArgs;
        this.CurrentWeather = weatherArgs.NewWeatherConditions;
    }

    void UpdateEmitterSize () {
        var topLeft = Camera.main.ViewportToWorldPoint(new Vector2(0, 0));
        var topRight = Camera.main.ViewportToWorldPoint(new Vector2(1, 0));
        // World-space distance between viewport points (0,0) and (1,0) on the main camera, i.e.
        // the visible width along that edge.
        var diameter = Vector2.Distance(topLeft, topRight);

        if ( !Snow )
            return;

        var ps = Snow.shape;
        // The snow shape's radius is that width plus BufferAreaSize, so flakes also spawn beyond
        // the screen sides.
        ps.radius = diameter + BufferAreaSize;
    }
}
}
