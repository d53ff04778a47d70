/*
 * Keeps a VFX's movement data aligned with the player's so its animation faces the same way.
 * SetPlayerMovementData takes a snapshot of the player's facing and input direction and applies it
 * at once. Each update then reapplies either that snapshot or, when ContinuouslyUpdateFacing is
 * set, the player's live values.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using Object = UnityEngine.Object;

namespace dorvino.code.game.behaviours
{
    [RequireComponent(typeof(MovementData))]
    class VFXBehaviour : DorvinoBehaviour
    {
        public bool ContinuouslyUpdateFacing = false;

        MovementData movementData;
        AnimationPlayback animationPlayback;
        MovementData  playerMovementData;

        Vector2 inputDir;
        Vector2 facing;

        /// <summary>
        /// Needs GetReferences to have run first, since it uses the animation playback reference.
        /// </summary>
        public void SetPlayerMovementData(MovementData playerMD)
        {
            this.playerMovementData = playerMD;
            this.inputDir = playerMovementData.InputDirection;
            this.facing = playerMovementData.Facing;
            UpdateVFXFacing();
            // Forces the animation to pick up the new facing right away rather than waiting for
            // its own update.
            this.animationPlayback.UpdateFacing(true);
        }

        public override void GetReferences()
        {
            base.GetReferences();
            this.movementData = GetComponent<MovementData>();
            this.animationPlayback = GetComponent<AnimationPlayback>();
        }

        public override  void OnUpdate()
        {
            base.OnUpdate();
            UpdateVFXFacing();
        }
        private void UpdateVFXFacing()
        {
            if (ContinuouslyUpdateFacing)
            {
                this.movementData.Facing = this.playerMovementData.Facing;
                this.movementData.InputDirection = this.playerMovementData.InputDirection;
                this.movementData.ComputeDesiredSpeed();
            }
            else
            {
                this.movementData.Facing = this.facing;
                this.movementData.InputDirection = this.inputDir;
                this.movementData.ComputeDesiredSpeed();
            }
        }
    }
}
