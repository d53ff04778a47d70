/*
 * Makes Koschei start one melee combat move chosen by his current weapon, then waits until that
 * move is no longer active. OnExecute resolves the combatant's components and refuses to attack
 * while any weapon's move is cooling down. It maps the weapon to a move name and an animation,
 * starts the move, pushes stats and drops the current path. OnUpdate polls the move name stored by
 * OnExecute, so OnExecute must have run first.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.nodecanvas
{
    [Icon("dorvino")]
    [Name("Koschei Melee Attack")]
    [Category("Dorvino")]
    public class KoscheiMeleeAttack : ActionTask
    {
        protected override string info => "Koschei Melee: <b></b> against " + Target;

        public BBParameter<GameObject> Combatant;
        public BBParameter<GameObject> Target;
        public BBParameter<LayerMask> TargetLayer;

        private CharacterStats charStats;
        private CombatMoves combatMoves;
        private KoscheiBehaviour koscheiBehaviour;
        protected Entity entity;

        /// <summary>
        /// Move name set in OnExecute and read in every OnUpdate; it must stay unchanged for the
        /// whole run.
        /// </summary>
        string CombatMove;

        protected override void OnExecute()
        {

            // An unset Combatant falls back to the agent's own object.
            GameObject combatant = Combatant.value ?? agent.gameObject;
            charStats = combatant.GetComponent<CharacterStats>();
            combatMoves = combatant.GetComponent<CombatMoves>();
            entity = combatant.GetComponent<Entity>();
            koscheiBehaviour = combatant.GetComponent<KoscheiBehaviour>();

            // A cooldown on any one of the four weapon moves blocks the attack, not only a
            // cooldown on the move for the weapon now held.
            if (combatMoves.IsCombatMoveInCooldown("KoscheiMeleeAxe") ||
                combatMoves.IsCombatMoveInCooldown("KoscheiMeleeLongSword") ||
                combatMoves.IsCombatMoveInCooldown("KoscheiMeleeShortSword") ||
                combatMoves.IsCombatMoveInCooldown("KoscheiMeleeMace"))
            {
                EndAction(false);
                return;
            }

            Transform targetTransform = null;
            if (!Target.isNull)
            {
                targetTransform = Target.value.transform;
            }

            

            

            LayerMask targetLayer = TargetLayer.value;

            string animationName = null;
            // Each known weapon sets both the move name and its animation. Any other value leaves
            // animationName null, which ends the task with failure below.
            switch (koscheiBehaviour.CurrentWeapon)
            {
                case KoscheiWeaponType.KoscheiWeaponTypeAxe:
                    CombatMove = "KoscheiMeleeAxe";
                    animationName = "attack_axe";
                    break;
                case KoscheiWeaponType.KoscheiWeaponTypeMace:
                    CombatMove = "KoscheiMeleeMace";
                    animationName = "attack_mace";
                    break;
                case KoscheiWeaponType.KoscheiWeaponTypeLongsword:
                    CombatMove = "KoscheiMeleeLongSword";
                    animationName = "attack_longsword";
                    break;
                case KoscheiWeaponType.KoscheiWeaponTypeShortsword:
                    CombatMove = "KoscheiMeleeShortSword";
                    animationName = "attack_shortsword";
                    break;
            }


            // if none of the weapons is selected, then exit
            if (animationName == null)
            {
                EndAction(false);
                return;
            }

           

            // targetTransform is null when the Target parameter is unset, and the move is still
            // started.
            combatMoves.ExecuteCombatMove( CombatMove,  animationName , targetLayer, targetTransform);

             charStats.PushStats();

            // The path is looked up on the combatant, not the agent. A combatant without a
            // pathfinder skips the path reset.
            PathfinderBehaviour pathfindingBehaviour = combatant.GetComponent<PathfinderBehaviour>();
            if (pathfindingBehaviour)
            {
                pathfindingBehaviour.DestroyCurrentPath();
            }

        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Success comes once the combat system no longer reports the chosen move as active.
            if (!combatMoves.HasActiveMove(CombatMove))
            {
                EndAction(true);
                return;
            }
        }

    }
}
