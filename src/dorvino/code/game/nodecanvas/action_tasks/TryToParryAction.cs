/*
 * Action task that looks for hitboxes on the Damager layer within ParryDistance. When one carries
 * AttackData from a source tagged zaldezo, it starts the named combat move toward the blackboard
 * target and keeps running until that move is no longer active. Only the first qualifying hitbox
 * is handled. When the started move has a CM_MinionSmarterParry component, its start, loop and end
 * animation names and the move's ending animation list are overwritten from this task's fields. If
 * nothing qualifies, the task succeeds from OnExecute.
 */
using ParadoxNotion.Design;
using NodeCanvas;
using NodeCanvas.Framework;
using UnityEngine;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.game.combat;
using dorvino.code.game.combat.moves;

namespace dorvino.code.game.nodecanvas.action_tasks
{
    [Name("Try To Parry")]
    [Category("Dorvino")]
    [Icon("dorvino")]
    public class TryToParryAction : ActionTask
    {
        [RequiredField]
        public string CombatMoveName;

        [RequiredField]
        public string StartAnimation;

        [RequiredField]
        public string LoopAnimation;

        [RequiredField]
        public string EndAnimation;

        [RequiredField]
        public float ParryDistance;

        Collider2D[] hits;

        CombatMoves combatMoves;

        protected override string OnInit()
        {
            // Fixed buffer of 10; extra overlapping colliders are dropped, and only the slots
            // filled by the current run are read.
            hits = new Collider2D[10];
            combatMoves = agent.gameObject.GetComponent<CombatMoves>();

            return base.OnInit();
        }

        protected override void OnExecute()
        {
            base.OnExecute();
            var source = agent.gameObject;


            // The mask 1 << layer index selects only the Damager layer; count says how many
            // entries of hits this query filled.
            var count = Physics2D.OverlapCircleNonAlloc(source.transform.position, ParryDistance, hits, 1 << LayerMask.NameToLayer("Damager"));

            var hasHit = false;

            for (var i = 0; i < count; i++)
            {
                var collider = hits[i];
                if (collider == null || collider.transform == null)
                {
                    continue;
                }

                AttackData attackData = collider.GetComponent<AttackData>();
                if (attackData == null)
                {
                    continue;
                }

                // Only attacks whose source entity is tagged "zaldezo" trigger a parry.
                var isZaldezo = attackData.SourceEntity.HasTag("zaldezo");

                if(!isZaldezo)
                {
                    continue;
                }

                // Both values are read from the blackboard under fixed key names, so the graph has
                // to provide target_layer and target.
                var target_layer = blackboard.GetValue<LayerMask>("target_layer");
                var target = blackboard.GetValue<GameObject>("target");


                combatMoves.ExecuteCombatMove(CombatMoveName, StartAnimation, target_layer, target.transform);

                var move = combatMoves.ActiveCombatMove;

                var parryMove = move.GetComponent<CM_MinionSmarterParry>();
                if (parryMove)
                {
                    parryMove.AnimParryStart = StartAnimation;
                    parryMove.AnimParryLoop = LoopAnimation;
                    parryMove.AnimParryEnd = EndAnimation;
                    // Clearing before adding leaves EndAnimation as the move's only ending
                    // animation.
                    move.Settings.EndingAnimations.Clear();
                    move.Settings.EndingAnimations.Add(EndAnimation);
                }

                var pathfinder = source.GetComponent<PathfinderBehaviour>();
                if (pathfinder)
                {
                    // The agent's current path is destroyed when a parry starts.
                    pathfinder.DestroyCurrentPath();
                }
                hasHit = true;
                break;
            }

            if (!hasHit)
            {
                EndAction(true);
            }

        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // The task stays running while a move named CombatMoveName is active and succeeds on
            // the first update after it finishes.
            var isMoveActive = combatMoves.HasActiveMove(CombatMoveName);

            if (!isMoveActive)
            {
                EndAction(true);
            }

        }

    }
}
