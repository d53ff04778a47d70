/*
 * Shakes a camera each frame by moving and rotating a parent object created above it in Awake, and
 * by adjusting the camera's orthographic size, using the SineShaker values in the current
 * ShakeParams. Shakes start through PlayShake, which Update also calls for each persistent
 * ShakeCamera event it polls. While running, Update counts down Duration, fades the strength in
 * and out, and clamps the offset and size change; EndShake clears the state and restores rotation
 * and size. While idle, the parent drifts back toward the world origin.
 */
using System;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using UnityEngine;

namespace dorvino.code.game.utils
{
    class DorvinoCameraShaker : MonoBehaviour
    {
        /// <summary>
        /// Fraction of the remaining offset removed per second while idle: speed 1 at 0.1 s per
        /// frame moves the parent a tenth of the way to the origin.
        /// </summary>
        public float CameraRecenterSpeed = 1.0f;
        /// <summary>
        /// Maximum length of the parent's local offset; the check squares it to compare with
        /// sqrMagnitude.
        /// </summary>
        public float MaxSquareMagnitude = 0.2f;
        /// <summary>
        /// Largest allowed difference between the camera size and initialOrtographicsSize during a
        /// shake.
        /// </summary>
        public float MaxOrtoSizeDiff = 0.5f;
        
        ShakeParams currentParams;
        bool smoothingIn, smoothingOut;
        float currentSmoothInTime, currentSmoothOutTime;
        float remainingTime;

        private Camera targetCamera;
        private const string UniqueName = "DorvinoCameraShaker";

        Transform parent;
        private float initialOrtographicsSize;

        bool isRunning;

        DorvinoBusSystem.FrameEventCallback OnShakeCamera_cb;

        
        void Awake()
        {
            targetCamera = GetComponent<Camera>();
            
            // To protect the camera from runtime change, need to set the shaker
            // parent outside of the current camera' hierarchy parent.
            parent = new GameObject(gameObject.name+"_shaker").transform;
            // The new parent takes the camera's old place at local zero, and SetParent keeps the
            // camera's world pose.
            parent.parent = targetCamera.transform.parent;
            parent.localPosition = Vector3.zero;
            targetCamera.transform.SetParent(parent, true);
            
            isRunning = false;
            
            OnShakeCamera_cb = OnShakeCamera;
        }
        
        public void PlayShake(ShakeParams shakeParams)
        {
            // The new params replace the current ones even when a zero Duration then returns
            // without starting anything.
            currentParams = shakeParams;
            if (currentParams.Duration == 0.0f)
                return;
            isRunning = true;
            
            if (isRunning)
            {
                // Undoes the previous shake's rotation and size before the new countdown starts.
                RestoreCameraRotationAndSize();
                    
                remainingTime = currentParams.Duration;

                // A shake that was fading out is switched back to full strength; smoothingIn is
                // set only when SmoothInDuration is positive.
                if (smoothingOut)
                {
                    smoothingOut = false;
                    currentSmoothOutTime = 0.0f;

                    if (currentParams.SmoothInDuration > 0.0f)
                    {
                        smoothingIn = true;
                        currentSmoothInTime = currentParams.SmoothInDuration;
                    }
                    else
                    {
                        smoothingIn = false;
                        currentSmoothInTime = 0.0f;
                    }
                }
            }
            else
            {
                initialOrtographicsSize = targetCamera.orthographicSize;
                currentParams.Init();
                
                remainingTime = currentParams.Duration;

                if (currentParams.SmoothInDuration > 0.0f)
                {
                    smoothingIn = true;
                    currentSmoothInTime = 0.0f;
                }
            }
        }

        void Update()
        {
            if (Globals.Instance)
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShakeCamera, UniqueName, OnShakeCamera_cb);
            
            if (!isRunning)
            {
                TryRecenterCamera();
                return;
            }
            float elapsed = DorvinoTime.GetElapsedTime();

            // Counts down and ends the shake on the frame the time reaches zero.
            if (remainingTime >= 0.0f)
            {
                remainingTime -= elapsed;
                remainingTime = Mathf.Max(0.0f, remainingTime);

                if (remainingTime == 0.0f)
                {
                    EndShake();
                    return;
                }
            }

            if (smoothingIn)
            {
                currentSmoothInTime += elapsed;
            }

            if (smoothingOut)
            {
                currentSmoothOutTime += elapsed; 
            }
            
            // In the last SmoothOutDuration seconds, the fade-out progress follows the remaining
            // time: a duration of 0.5 with 0.2 left gives currentSmoothOutTime 0.3.
            if (remainingTime >= 0.0f && remainingTime < currentParams.SmoothOutDuration)
            {
                smoothingOut = true;
                currentSmoothOutTime = currentParams.SmoothOutDuration - remainingTime;
            }

            if (smoothingIn && currentSmoothInTime >= currentParams.SmoothInDuration)
            {
                smoothingIn = false;
            }
            if (smoothingOut && currentSmoothOutTime >= currentParams.SmoothOutDuration)
            {
                currentSmoothOutTime = currentParams.SmoothOutDuration;
                EndShake();
                return;
            }

            // Strength is the lower of the fade-in and fade-out ramps: a fade-out at 0.3 of 0.5
            // gives 0.4, so scale becomes 0.4 times ShakeScale.
            float currentIn = smoothingIn ? currentSmoothInTime / currentParams.SmoothInDuration : 1.0f;
            float currentOut = smoothingOut ? 1.0f - currentSmoothOutTime / currentParams.SmoothOutDuration : 1.0f;
            float smoothScale = Mathf.Min(currentIn, currentOut);

            float scale = currentParams.ShakeScale * smoothScale;

            // With no strength, the shakers are not advanced this frame.
            if (scale <= 0.0f)
                return;
            
            currentParams.Update(elapsed);

            Vector2 PosXY = new Vector2()
            {
                x = currentParams.PosX.CurrentValue,
                y = currentParams.PosY.CurrentValue,
            } * scale;
            float RotZ = currentParams.RotZ.CurrentValue * scale;
            float ScreenSize = currentParams.ScreenSize.CurrentValue * scale;

            // Offsets add up over frames in world space, and the length limit keeps the parent
            // near its anchor: a local offset of (0.3, 0.4) with limit 0.2 becomes (0.12, 0.16).
            parent.position += (Vector3)PosXY;
            if (parent.localPosition.sqrMagnitude > MaxSquareMagnitude * MaxSquareMagnitude)
            {
                parent.localPosition = parent.localPosition.normalized * MaxSquareMagnitude;
            }
            
            // Rotation also accumulates each frame until RestoreCameraRotationAndSize.
            parent.Rotate(Vector3.forward, RotZ);
            
            targetCamera.orthographicSize += ScreenSize;

            var diff = targetCamera.orthographicSize - initialOrtographicsSize;

            // E.g. with initial size 6 and limit 0.5, a size of 6.7 is set back to 6.5.
            if (Math.Abs(diff) > MaxOrtoSizeDiff)
            {
                targetCamera.orthographicSize = initialOrtographicsSize + Math.Sign(diff) * MaxOrtoSizeDiff;
            }
        }

        void EndShake()
        {
            isRunning = false;
            smoothingIn = false;
            smoothingOut = false;
            currentSmoothInTime = 0.0f;
            currentSmoothOutTime = 0.0f;
            RestoreCameraRotationAndSize();
        }
        
        void RestoreCameraRotationAndSize()
        {
            // Zeroes only the z component of the parent's rotation quaternion.
            var arbRotation = parent.transform.rotation;
            arbRotation.z = 0.0f;
            parent.transform.rotation = arbRotation;
            
            targetCamera.orthographicSize = initialOrtographicsSize;
        }

        /// <summary>
        /// Uses the world position, so the parent heads toward the world origin, and an exact zero
        /// check is the only stop.
        /// </summary>
        void TryRecenterCamera()
        {
            var currentPos = parent.transform.position;

            if (currentPos == Vector3.zero)
                return;

            var offset = -currentPos;

            offset *= DorvinoTime.GetElapsedTime() * CameraRecenterSpeed;

            parent.transform.position += offset;
        }

        void OnShakeCamera(DorvinoEventArgs eventArgs)
        {
            var shakeArgs = eventArgs as ShakeCameraEventArgs;
            
            PlayShake(shakeArgs.ShakeParams);
        }
    }

    [Serializable]
    public struct ShakeParams
    {
        public float Duration;

        public float SmoothInDuration;
        public float SmoothOutDuration;

        public SineShaker PosX;
        public SineShaker PosY;
        public SineShaker RotZ;
        public SineShaker ScreenSize;
                
        /// <summary>
        /// Per-shaker offsets set by Init and passed by ref to each SineShaker on Update.
        /// </summary>
        float posXSineOffset;
        float posYSineOffset;
        float rotZSineOffset;
        float screenSizeSineOffset;

        /// <summary>
        /// Multiplies every shaker value after the fade ramps.
        /// </summary>
        public float ShakeScale;

        public void Init()
        {
            posXSineOffset = PosX.GetInitialOffset();
            posYSineOffset = PosY.GetInitialOffset();
            rotZSineOffset = RotZ.GetInitialOffset();
            screenSizeSineOffset = ScreenSize.GetInitialOffset();
        }

        public void Update(float elapsed)
        {
            PosX.Update(elapsed, ref posXSineOffset);
            PosY.Update(elapsed, ref posYSineOffset);
            RotZ.Update(elapsed, ref rotZSineOffset);
            ScreenSize.Update(elapsed, ref screenSizeSineOffset);
        }
    }

    [Serializable]
    public class CameraShakeParams
    {
        public ShakeType ShakeType;
        public ShakeParams ShakeParams;
    }

}
