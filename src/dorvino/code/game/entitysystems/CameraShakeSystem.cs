/*
 * Turns hits and explicit requests into camera shakes and controller vibration. Each update it
 * handles pending damage events and custom shake events. A damage event picks a shake size from
 * the hit, while a custom event carries its own size. ShakeCamera looks up that size's parameters
 * in the game-feel tweakables. It vibrates both motors for every player whose last active
 * controller is a joystick. It then posts a ShakeCamera event carrying those parameters.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

namespace dorvino.code.game.entitysystems
{
    public class CameraShakeSystem : DorvinoSystem
    {
        private DorvinoBusSystem.FrameEventCallback EntityDamaged_cb;
        private DorvinoBusSystem.FrameEventCallback CustomShake_cb;
        
        private const string ZaldezoPreset = "zaldezo";
        private const string UniqueIdentifier = "CameraShakeSystem";

        protected override void OnStart()
        {
            // Delegates are cached once, so each update passes the same objects instead of
            // building new ones from the method groups.
            EntityDamaged_cb = EntityDamaged;
            CustomShake_cb = CustomShake;
            base.OnStart();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Damage events are handled before custom ones within a single update.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityDamaged, UniqueIdentifier, EntityDamaged_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShakeCameraCustom, UniqueIdentifier, CustomShake_cb);
        }

        /// <summary>
        /// Shakes only when "zaldezo" is the attacker or the defender; hits between other entities are
        /// ignored.
        /// </summary>
        public void EntityDamaged(DorvinoEventArgs eventArgs)
        {
            HitResultsEventArgs ea = eventArgs as HitResultsEventArgs;

            ShakeType shakeType = ShakeType.Tiny;
            bool isZaldezoAttacker = false;
            if (ea.Attacker != null)
            {
                isZaldezoAttacker = ea.Attacker.HasTag(ZaldezoPreset);
            }

            bool isZaldezoDefender = false;
            if (ea.Defender != null)
            {
                isZaldezoDefender = ea.Defender.HasTag(ZaldezoPreset);
            }

            // A hit on "zaldezo" that deals no damage shakes only if it struck a shield; otherwise
            // nothing happens.
            if (isZaldezoDefender && ea.DamageTaken <= 0)
            {
                if (ea.IsShieldImpact)
                {
                    shakeType = ShakeType.Tiny;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Reached for any hit where zaldezo is not the defender or the damage is above
                // zero.
                shakeType = ShakeType.Small;
            }

            // Powershot overrides either earlier choice, so even a zero-damage shield block on
            // zaldezo becomes Medium.
            if (ea.Powershot)
            {
                shakeType = ShakeType.Medium;
            }

            // Sizes are worked out for every hit, but only hits involving zaldezo on either side
            // reach ShakeCamera.
            if (isZaldezoAttacker || isZaldezoDefender)
            {
                ShakeCamera(shakeType);
            }
        }

        private void CustomShake(DorvinoEventArgs eventArgs)
        {
            CameraShakeEventArgs ea = eventArgs as CameraShakeEventArgs;
            ShakeCamera(ea.Type);
        }

        private void ShakeCamera(ShakeType shakeType)
        {
            List<CameraShakeParams> cameraShakeParams = Globals.Instance.GameFeelTweakables.CameraShakeParams;
            // The first entry whose type matches the requested size supplies the parameters.
            ShakeParams shakeParams = cameraShakeParams.Find((x) => x.ShakeType == shakeType).ShakeParams;
            
            // Rumble strength starts at 0.5 and is scaled by the vibration setting when metadata
            // exists. Example: a setting of 0.6 gives 0.3.
            float intensity = 0.5f;
            
            if (DorvinoGame.MetaData != null)
            {
                intensity *= DorvinoGame.MetaData.Settings.Vibration;
            }
            
            foreach (Player p in ReInput.players.AllPlayers)
            {
                Controller lastController = p.controllers.GetLastActiveController();
                if (lastController != null && lastController.type == ControllerType.Joystick)
                {
                    
                    // Both motors run for half of the shake's duration.
                    p.SetVibration(0, intensity, shakeParams.Duration * 0.5f);
                    p.SetVibration(1, intensity, shakeParams.Duration * 0.5f);
                }
            }
            
            // The camera movement itself is not done here, only announced through the persistent
            // event.
            Globals.Instance.Events.PostPersistentEvent(
                 DorvinoEvents.ShakeCamera,
                new ShakeCameraEventArgs { ShakeParams = shakeParams }
            );
        }
    }
}
