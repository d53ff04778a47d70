/*
 * Hides the entity, keeps it hidden for a random time, then moves it to a new puddle and plays
 * unhide. The camera target is removed on the hide animation's Start event and added back in
 * Unhide, so ProCamera2D leaves the entity out only while it is hidden.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    class CM_HideAndSpawnElsewhere : CombatMoveScript
    {
        public float MinTimeHidden = 1f;
        public float MaxTimeHidden = 3f;
        float timeHidden;

        /// <summary>
        /// Also advances before hiding, but the hide Complete event resets it, so only hidden time
        /// counts against timeHidden.
        /// </summary>
        float elapsedTime;
        bool hidden;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (animationName == "hide" && eventName == "Complete")
            {
                elapsedTime = 0;
                timeHidden = UnityEngine.Random.Range(MinTimeHidden, MaxTimeHidden);
                hidden = true;
            }

            // do this now (instead of Update) because during update one frame that the entity will still be in view 
            // which messes up the weapon view offset hack for dynamic cameras
            if (animationName == "hide" && eventName == "Start")
            {
                var proCamera = GetProCamera();
                proCamera.RemoveCameraTarget(sourceEntity.transform);
            }
        }
                
        public override void OnUpdate()
        {
            base.OnUpdate();

            elapsedTime += DorvinoTime.GetElapsedGameTime(sourceEntity);
            // The hidden flag keeps this from firing before the hide completes, and from firing
            // again after Unhide clears it.
            if( elapsedTime > timeHidden && hidden)
            {
                Unhide();
            }
        }
        void Unhide()
        {
            var proCamera = GetProCamera();
            proCamera.AddCameraTarget(sourceEntity.transform);

            hidden = false;

            string animation = "unhide";

            VodyanoyMama mama = sourceEntity.GetComponent<VodyanoyMama>();
            // The entity is moved before the unhide animation starts, so it reappears at the new
            // puddle.
            mama.MoveToNewPuddle();

            ChangeEntityAnimation(animation, false);
        }
        ProCamera2D GetProCamera()
        {
            var inGameCamera = Globals.Instance.InGameCamera;
            return inGameCamera.GetComponent<ProCamera2D>();
        }
    }
}
