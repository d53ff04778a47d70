using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.behaviours;

namespace NodeCanvas.Tasks.Conditions
{
	[Name("Stuhac Boss Spikes Count")]
	[Category("GameObject")]
	public class StuhacBossSpikesCountCheck : ConditionTask<Transform>
	{
		private StuhacBossBehaviour stuhacBossBehaviour;
		protected override string OnInit()
		{
			stuhacBossBehaviour = agent.GetComponent<StuhacBossBehaviour>();
			if (stuhacBossBehaviour == null)
			{
				return "Missing StuhacBossBehaviour";
			}
			return null;
		}

		//called once per frame while the condition is active
		//Return whether the condition is success or failure.
		protected override bool OnCheck()
		{
			// True while the boss has any spike out; no count or minimum is compared here.
			return stuhacBossBehaviour.GetSpike() != null;
		}
	}
}
