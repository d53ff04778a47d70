/*
 * Graph action that looks for a lighter character that still has willpower within SearchRange and,
 * if it finds one, starts the ChortHeal combat move with the hook_pull_start animation against it.
 * A single physics circle query fills a preallocated buffer. The first collider in that buffer
 * that passes every check is taken, and the action fails if none does.
 */
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas
{
    [Icon("dorvino")]
    [Name("Chort Hook Attack")]
    [Category("Dorvino")]
    public class ChortHookAttack : ActionTask
    {
        public BBParameter<float> SearchRange = 6f;
        public BBParameter<LayerMask> TargetLayer;
        
        CombatMoves combatMoves;
        Collider2D[] hits;
        CharacterStats chortStats;
        
        protected override string OnInit()
        {
            combatMoves = agent.gameObject.GetComponent<CombatMoves>();
            chortStats = agent.gameObject.GetComponent<CharacterStats>();
            // Ten slots cap how many colliders one query can report, so overlaps beyond the tenth
            // are never examined.
            hits = new Collider2D[10];
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            int hitCount = Physics2D.OverlapCircleNonAlloc(agent.transform.position, SearchRange.value, hits,
                TargetLayer.value);
            if (hitCount == 0)
            {
                EndAction(false);
                return;
            }

            for (int i = 0; i < hitCount; i++)
            {
                Collider2D hit = hits[i];
                if (hit != null)
                {
                    if (hit.transform != agent.transform)
                    {
                        CharacterStats hitStats = hit.GetComponent<CharacterStats>();
                        // A candidate needs CharacterStats and Willpower above zero; colliders
                        // without stats are passed over.
                        if (hitStats && hitStats.CurrentWillpower > 0.0f)
                        {
                            // Only strictly lighter targets qualify: with the chort at Weight 5, a
                            // target at 3 is pulled but one at 5 is not.
                            if (hitStats[Stat.Weight] < chortStats[Stat.Weight])
                            {
                                CombatMoves combatMoves = agent.gameObject.GetComponent<CombatMoves>();
                                combatMoves.ExecuteCombatMove("ChortHeal", "hook_pull_start", TargetLayer.value,
                                    hitStats.transform);
                                EndAction(true);
                                return;
                            }
                        }
                    }
                }
            }

            EndAction(false);
        }
    }
}
