/*
 * Handles target mode for a player's aiming move. On each update in target mode, it gathers
 * targets within SearchTargetRange. For non-keyboard controllers with auto-aim on, it snaps the
 * input direction to the target closest in angle. It then raycasts along the facing and posts
 * Targeted to the first enemy or hittable environment hit, skipping breakables whose
 * WeaponVulnerability is Unspecified. Component references are fetched at move start, so OnUpdate
 * relies on OnCombatMoveStart having run first.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.combat.moves
{
    internal class CM_MultipleTargetsSelection : CombatMoveScript
    {
        private Vector2 aimingDirection;
        private InputData inputData;
        private Transform[] allTargets;
        private PlayerController playerController;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();

            inputData = sourceEntity.GetComponent<InputData>();
            playerController = sourceEntity.GetComponent<PlayerController>();
        }

        public override void OnUpdate()
        {
            // Snapping runs before highlighting, so the raycast uses the facing just recomputed
            // from the snapped direction.
            TryToSnapToEnemies();
            TryToHiglightEnemies();
        }

        private void TryToHiglightEnemies()
        {
            if (!state.IsInTargetMode) return;
            
            RaycastHit2D hit = Physics2D.Raycast(sourceEntity.transform.position, movementData.Facing, settings.SearchTargetRange, GetEnemyLayer());
            if (hit.transform != null)
            {
                var targetEntity = hit.transform.GetComponent<Entity>();
                if (targetEntity != null) {
                    var targetIsBreakable = targetEntity.GetComponent<ObstacleBreakable>();
                    // A breakable obstacle is highlighted only when it has a specific weapon
                    // vulnerability; any other hit entity is highlighted.
                    if (targetIsBreakable == null || targetIsBreakable.WeaponVulnerability != WeaponUsed.Unspecified) {
                        targetEntity.PostSelfEvent(DorvinoEvents.Targeted, null);
                    }
                }
            }
        }

        private int GetEnemyLayer()
        {
            // Mask combining the Enemy and HitableEnvironment layers, shared by the raycast and
            // the target search.
            var enemyLayer = 1 << LayerMask.NameToLayer(Strings.LayerMasks.Enemy);
            var hitableEnvird = 1 << LayerMask.NameToLayer(Strings.LayerMasks.HitableEnvironment);

            return enemyLayer | hitableEnvird;
        }

        private void TryToSnapToEnemies()
        {
            if (!state.IsInTargetMode) return;

            // The target list is refreshed on every frame in target mode, even when snapping is
            // skipped below.
            allTargets = Globals.Instance.TargetSelection.GetAllTargetsTransforms(sourceEntity.transform.position, settings.SearchTargetRange, GetEnemyLayer());

            var controller = DorvinoInput.GetCurrentDorvinoController(playerController);
            // No snapping for keyboard or when the auto-aim setting is 0; the value 2 widens the
            // snap cone below.
            if (controller == SupportedController.Keyboard || DorvinoGame.MetaData.Settings.AutoAim == 0) return;
            
            if(inputData.UserInputDetected)
            {
                aimingDirection = movementData.InputDirection;

                Transform targetToLookAt = null;
                // Starts at the maximum so that the first eligible target inside the cone wins the
                // first comparison.
                var angleBetweenDirs = float.MaxValue;

                foreach (var target in allTargets)
                {
                    if (target == null) continue;

                    var targetIsBreakable = target.GetComponent<ObstacleBreakable>();
                    if (targetIsBreakable != null && targetIsBreakable.WeaponVulnerability == WeaponUsed.Unspecified) continue;
                    
                    var currentFacingDir = movementData.InputDirection.normalized;
                    var targetDir = (target.transform.position - sourceEntity.transform.position).normalized;
                    var tmpAngle = Vector2.Angle(currentFacingDir, targetDir);

                    var globals = Globals.Instance.GameFeelTweakables;
                    // The snap cone in degrees is ZaldezoRangedPolarSnap, multiplied by
                    // AutoAimHighMultiplier when the setting is 2. Example: a 20 degree snap with
                    // multiplier 1.5 accepts targets up to 30 degrees off the input direction.
                    var highMultiplier = DorvinoGame.MetaData.Settings.AutoAim == 2 ? globals.AutoAimHighMultiplier : 1; 
                    var targetEnemyPolarSnap = globals.ZaldezoRangedPolarSnap  * highMultiplier;

                    // Keeps the smallest angle; when no target qualifies, aimingDirection stays
                    // the raw input direction and targetToLookAt stays null.
                    if (tmpAngle < angleBetweenDirs && tmpAngle < targetEnemyPolarSnap)
                    {
                        targetToLookAt = target;
                        angleBetweenDirs = tmpAngle;
                        aimingDirection = targetDir;
                    }
                }

                // A null result clears the current target, since SetNewTarget runs whenever the
                // choice differs.
                if (targetToLookAt != state.CurrentTarget)
                {
                    state.SetNewTarget(targetToLookAt);
                }

                movementData.InputDirection = aimingDirection;
                // Writes the chosen direction back as input and recomputes facing, so the later
                // raycast aims along it.
                movementData.ComputeFacing(true);
            }
        }
    }

}
