/*
 * Puts the player into conversation position and hands control and the camera back afterwards.
 * GetReferences must run first, since it finds "scene_center" and the "zaldezo_positions" markers
 * and resets the cached camera size. TransitionToDialogueMode stores the player entity and
 * disables its controller. It then starts coroutines that walk the player and retarget or zoom the
 * ProCamera2D. Each coroutine sets its own finished flag and calls UpdateIntroStatus, and the last
 * one to finish raises the event. TransitionToWorldMode does nothing unless a player was stored.
 * It stops the walk, restores the saved camera targets, forward focus and size, re-enables the
 * controller and clears the stored player.
 */
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using Camera = UnityEngine.Camera;
using Vector2 = UnityEngine.Vector2;

namespace dorvino.code.game.behaviours.dialogue
{
    /// <summary>
    /// Locks the player for a conversation: moves them to the nearest of the "zaldezo_positions"
    /// children, frames the camera on "scene_center", and undoes all of it in
    /// TransitionToWorldMode. OnFinishedSetupEvent fires once both the camera and the player have
    /// finished their intro.
    /// </summary>
    public class PlayerMoveAndLock : DorvinoBehaviour
    {
        /// <summary>
        /// Orthographic size handed to UpdateScreenSize when ShouldScaleCamera is set.
        /// </summary>
        public float CameraTargetSize;
        
        public delegate void FinishedSetupEventHandler(Entity playerEntity);

        private FinishedSetupEventHandler _OnFinishedSetupEvent = null;
        /// <summary>
        /// Add and remove use a compare-exchange loop: they combine the handler with the current
        /// delegate and retry if another thread replaced the field in between, so concurrent
        /// subscriptions are not lost.
        /// </summary>
        public event FinishedSetupEventHandler OnFinishedSetupEvent
        {
            add
            {
                FinishedSetupEventHandler expected;
                FinishedSetupEventHandler current = _OnFinishedSetupEvent;
                do
                {
                    expected = current;
                    FinishedSetupEventHandler updated = (FinishedSetupEventHandler)System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<FinishedSetupEventHandler>(
                        ref _OnFinishedSetupEvent, updated, expected);
                } while (current != (object)expected);
            }
            remove
            {
                FinishedSetupEventHandler expected;
                FinishedSetupEventHandler current = _OnFinishedSetupEvent;
                do
                {
                    expected = current;
                    FinishedSetupEventHandler updated = (FinishedSetupEventHandler)System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<FinishedSetupEventHandler>(
                        ref _OnFinishedSetupEvent, updated, expected);
                } while (current != (object)expected);
            }
        }

        [Header("Camera Settings")]public bool ShouldMoveCamera = true;
        public bool ShouldScaleCamera = true;
        public float TransitionDuration;
        
        public bool ShouldMoveZaldezo = true;
        
        protected Entity playerEntity;
        protected float cachedCameraSize;
        /// <summary>
        /// Filled from GetNonDirtyTargets when the camera is moved, and re-added as targets in
        /// TransitionToWorldMode.
        /// </summary>
        public List<CameraTarget> cachedCameraTargets;

        protected Transform sceneCenter;
        protected List<Transform> zaldezoPositions;

        protected Coroutine zaldezoTranslation;
        private Coroutine cameraScaling;
        protected bool cameraFinshedIntro;
        protected bool zaldezoFinishedIntro;

        /// <summary>
        /// Records the god mode state from before the conversation, so leaving it never turns off
        /// god mode that was already on.
        /// </summary>
        bool godModePreviousToConversationStart = false;


        public override void GetReferences()
        {
            base.GetReferences();
            sceneCenter = transform.Find("scene_center");
            
            zaldezoPositions = new List<Transform>();
            foreach (Transform tr in transform.Find("zaldezo_positions"))
            {
                zaldezoPositions.Add(tr);
            }

            // -1 means no size is cached; TransitionToWorldMode restores the size only when the
            // value is 0 or more.
            cachedCameraSize = -1;
        }

        public void TransitionToDialogueMode(Entity playerEntity, System.Action callback = null)
        {
            this.playerEntity = playerEntity;
            // Skipped parts count as already finished; for example, with both camera flags false
            // the camera is done at once and only the walk is awaited.
            cameraFinshedIntro = !ShouldMoveCamera && !ShouldScaleCamera;
            zaldezoFinishedIntro = !ShouldMoveZaldezo;
            
            var moves = playerEntity.GetComponent<ZaldezoCombatMoves>();
            if (moves)
            {
                moves.FlushBufferedMoves();
                moves.ForceCancelActiveMove(true);
            }
            
            EnablePlayerController(false);

            if (ShouldMoveZaldezo)
            {
                MoveZaldezo();
            }

            //manage camera
            Camera cam = Globals.Instance.InGameCamera;
            ProCamera2D proCam = cam.GetComponent<ProCamera2D>();


            if (ShouldMoveCamera)
            {
                // The current targets are saved, removed over TransitionDuration, and replaced by
                // scene_center alone; forward focus is switched off while the camera is held
                // there.
                cachedCameraTargets = proCam.GetNonDirtyTargets();
                proCam.RemoveAllCameraTargets(TransitionDuration);
                proCam.AddCameraTarget(sceneCenter, 1, 1, TransitionDuration);
                
                ProCamera2DForwardFocus follower = cam.GetComponent<ProCamera2DForwardFocus>();
                follower.enabled = false;
            }

            if (ShouldScaleCamera)
            {
                cameraScaling = StartCoroutine(CamScalingProcess(cam, CameraTargetSize, TransitionDuration, EaseType.EaseInOut, proCam));
            }
            
            // When the camera has nothing to do, UpdateIntroStatus is called directly, and the
            // event still waits for the walk unless ShouldMoveZaldezo is off.
            if(!cameraFinshedIntro)
                StartCoroutine(UpdateCameraIntroStatus(TransitionDuration));
            else
            {
                UpdateIntroStatus();
            }
        }
        
        private void MoveZaldezo()
        {
            Vector2 closestPosition = GetClosestPositionToZaldezo();
            zaldezoTranslation = StartCoroutine(ZaldezoTranslation(closestPosition));
        }

        /// <summary>
        /// Returns Vector2.zero when there are no "zaldezo_positions" children, which sends the player
        /// toward the world origin.
        /// </summary>
        private Vector2 GetClosestPositionToZaldezo()
        {
            // Distance uses DorvinoMath.IsometricDistanceHack. The strict less-than keeps the
            // first marker in child order when two distances tie.
            float minDist = float.MaxValue;
            Transform closest = null;

            foreach (Transform pos in zaldezoPositions)
            {
                float dist = DorvinoMath.IsometricDistanceHack(playerEntity.transform.position, pos.transform.position);
                if (dist < minDist)
                {
                    minDist = dist;
                    closest = pos;
                }
            }

            if (closest != null)
                return closest.position;

            return Vector2.zero;
        }

        protected IEnumerator ZaldezoTranslation(Vector2 targetPos)
        {
            // During the walk the collider is a trigger and AutoAvoid is off; both are restored at
            // the end of the walk or in TransitionToWorldMode.
            Collider2D collider = playerEntity.GetComponent<Collider2D>();
            collider.isTrigger = true;
            MovementData movementData = playerEntity.GetComponent<MovementData>();
            InputData inputData = playerEntity.GetComponent<InputData>();
            MoveBehaviour moveBehaviour = playerEntity.GetComponent<MoveBehaviour>();
            Vector2 diff = targetPos - (Vector2) playerEntity.transform.position;
            moveBehaviour.AutoAvoid = false;
            float timeLimit = 3f;
            // Each frame the normalized direction is fed again until the player is within 0.2
            // units or 3 seconds have passed. The position is then forced to the target anyway, so
            // a blocked walk still ends on the spot.
            while (diff.magnitude > 0.2f)
            {
                inputData.UserInputDetected = true;
                movementData.AnimationTranslationFlag = 1;
                movementData.ForceFacing(diff.normalized);
                movementData.InputDirection = diff.normalized;
                diff = targetPos - (Vector2) playerEntity.transform.position;
                timeLimit -= Time.deltaTime;
                if (timeLimit < 0) break;
                yield return null;
            }
            movementData.InputDirection = Vector2.zero;
            movementData.ForceSetPosition(targetPos);
            // The player faces right when scene_center lies to the right of the target and left
            // otherwise; Mathf.Sign returns 1 for 0, so equal x faces right. For example, center x
            // 5 and target x 2 give (1, 0).
            Vector2 newFacing = new Vector2(1, 0)*Mathf.Sign(sceneCenter.transform.position.x - targetPos.x);
            movementData.ForceFacing(newFacing, true);

            collider.isTrigger = false;
            zaldezoFinishedIntro = true;
            moveBehaviour.AutoAvoid = true;
            UpdateIntroStatus();
        }

        protected IEnumerator UpdateCameraIntroStatus(float transitionDuration)
        {
            // Waits 0.2 seconds beyond the transition; for example a 1-second transition marks the
            // camera finished after 1.2 seconds.
            yield return new WaitForSeconds((transitionDuration + 0.2f));
            cameraFinshedIntro = true;
            UpdateIntroStatus();
        }

        protected virtual void UpdateIntroStatus()
        {
            if (cameraFinshedIntro && zaldezoFinishedIntro && _OnFinishedSetupEvent != null)
            {
                _OnFinishedSetupEvent(playerEntity);
            }
        }

        public void TransitionToWorldMode()
        {
            // playerEntity is cleared at the end of this method, so a second call does nothing.
            if (playerEntity == null)
                return;
            
            EnablePlayerController(true);

            // The walk may still be running, so it is stopped and its trigger, AutoAvoid and input
            // changes are undone here.
            if (zaldezoTranslation != null)
            {
                StopCoroutine(zaldezoTranslation);
                Collider2D collider = playerEntity.GetComponent<Collider2D>();
                collider.isTrigger = false;
                playerEntity.GetComponent<MoveBehaviour>().AutoAvoid = true;
                playerEntity.GetComponent<MovementData>().InputDirection = Vector2.zero;
            }

            // manage camera
            Camera cam = Globals.Instance.InGameCamera;
            ProCamera2D proCam = cam.GetComponent<ProCamera2D>();

            if (ShouldMoveCamera)
            {
                // scene_center is marked dirty, the saved targets are re-added instantly with
                // duration 0, and scene_center is then removed over TransitionDuration.
                proCam.SetTransformDirty(sceneCenter);
                foreach (var target in cachedCameraTargets)
                {
                    proCam.AddCameraTarget(target.TargetTransform, 1, 1, 0);
                }
                proCam.RemoveCameraTarget(sceneCenter, TransitionDuration);
                ProCamera2DForwardFocus follower = cam.GetComponent<ProCamera2DForwardFocus>();
                follower.OnReset();
                follower.enabled = true;
            }

            if (ShouldScaleCamera)
            {
                // A scaling coroutine still waiting is stopped. The old size is restored only if
                // one was recorded, and the cache is then reset to -1.
                if (cameraScaling != null)
                    StopCoroutine(cameraScaling);
                if (cachedCameraSize >= 0)
                    proCam.UpdateScreenSize(cachedCameraSize, TransitionDuration, EaseType.EaseInOut);
                cachedCameraSize = -1;
            }

            playerEntity = null;
        }

        protected void EnablePlayerController(bool enabled)
        {
            PlayerController controller = playerEntity.GetComponent<PlayerController>();
            controller.enabled = enabled;
            CharacterStats stats = playerEntity.GetComponent<CharacterStats>();
            // God mode is forced on while the controller is off. On re-enable it is turned off
            // only if it was off before the conversation.
            if (!enabled)
            {
                godModePreviousToConversationStart = stats.GodMode;
                stats.GodMode = true;
            }

            if (enabled && !godModePreviousToConversationStart)
            {
                stats.GodMode = false;
            }
        }


        private IEnumerator CamScalingProcess(Camera cam, float newSize, float changeDuratio, EaseType ease, ProCamera2D proCam)
        {
            // Scaling starts only once the orthographic size holds steady across a 0.1-second
            // wait; otherwise the coroutine restarts and cameraScaling tracks the newest one, so
            // TransitionToWorldMode stops the right coroutine. For example, a size moving from 5.0
            // to 5.3 retries; a size that stays at 5.0 is cached and then scaled to newSize.
            float oldValue = cam.orthographicSize;
            yield return new WaitForSeconds(0.1f);
            if (oldValue == cam.orthographicSize)
            {
                cachedCameraSize = cam.orthographicSize;
                proCam.UpdateScreenSize(newSize, changeDuratio, ease);
            }
            else
            {
                cameraScaling = StartCoroutine(CamScalingProcess(cam, newSize, changeDuratio, ease, proCam));
            }

        }
    }
}
