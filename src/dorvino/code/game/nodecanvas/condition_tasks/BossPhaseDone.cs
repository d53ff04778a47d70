/*
 * Condition that tells a boss when to advance its phase. It compares the current BossPhase of the
 * LikhoBehaviour against how much health the boss has lost. Components are looked up once in
 * OnInit.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;

namespace dorvino.code.game.nodecanvas.condition_tasks
{
    [Name("Boss Phase Done")]
    [Category("Dorvino")]
    [Icon("Dorvino")]
    public class BossPhaseDone : ConditionTask<Entity>
    {
        public BBParameter<int> MaxBossPhase = 3;
        CombatMoves combatMoves;
        LikhoBehaviour likhoBehaviour;
        CharacterStats stats;

        protected override string OnInit()
        {
            combatMoves = agent.gameObject.GetComponent<CombatMoves>();
            likhoBehaviour = agent.gameObject.GetComponent<LikhoBehaviour>();
            stats = agent.gameObject.GetComponent<CharacterStats>();

            return base.OnInit();
        }

        protected override bool OnCheck()
        {

            // Example with MaxBossPhase 3 and BossPhase 1: 1/3 ≈ 0.33 must be below lost health,
            // so HealthRatio 0.6 (0.4 lost) passes. Once BossPhase reaches 3, the check never
            // passes.
            return likhoBehaviour.BossPhase / (float)MaxBossPhase.value < 1f - stats.HealthRatio && likhoBehaviour.BossPhase < MaxBossPhase.value;
        }
    }
}
