/*
 * Decides whether Likho uses its self-buff, based on boss phase and health. The task always ends
 * with success, whether or not the buff move was started. Components are taken from the agent in
 * OnInit, not from Combatant.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;

namespace dorvino.code.game.nodecanvas
{
    [Name("Likho buff")]
    [Category("Dorvino")]
    [Icon("dorvino")]
    public class LikhoPolishKnives : ActionTask
    {
        protected override string info => "Likho Buff: <b></b> against " + Target;

        public BBParameter<int> MaxDamageLevel = 3;

        public BBParameter<GameObject> Combatant;
        public BBParameter<GameObject> Target;
        public BBParameter<LayerMask> TargetLayer;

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

        protected override void OnExecute()
        {
           

           // Buffs only while the health ratio is above BossPhase divided by MaxDamageLevel and
           // the phase is below MaxDamageLevel. With MaxDamageLevel 3, a phase of 3 or more never
           // buffs.
           if((likhoBehaviour.BossPhase/ MaxDamageLevel.value)< stats.HealthRatio && likhoBehaviour.BossPhase< MaxDamageLevel.value)
            {

                // Reads Target.value.transform, so Target must be set whenever the condition
                // holds.
                combatMoves.ExecuteCombatMove("LikhoBuffSelf", "polish_knives", TargetLayer.value, Target.value.transform);
                
            }
            EndAction(true);
            

        }

    }
}
