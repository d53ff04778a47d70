using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.behaviours;

namespace NodeCanvas.Tasks.Conditions
{
	[Name("Psoglav Minions Count")]
	[Category("GameObject")]
	public class PsoglavMinionCountCheck : ConditionTask<Transform>
	{
		public BBParameter<int> MinMinionCount;
		private PsoglavWifeBehaviour psoglavWiveBehaviour;
		protected override string OnInit()
		{
			psoglavWiveBehaviour = agent.GetComponent<PsoglavWifeBehaviour>();
			if (psoglavWiveBehaviour == null)
			{
				return "Missing PsoglavWifeBehaviour";
			}
			return null;
		}

		//called once per frame while the condition is active
		//Return whether the condition is success or failure.
		protected override bool OnCheck()
		{
			// Both must hold: fewer minions than the minimum and the agent on the Enemy layer, so
			// an agent off that layer never passes, even with no minions.
			return psoglavWiveBehaviour.GetMinionsCount() < MinMinionCount.value && agent.gameObject.layer == LayerMask.NameToLayer("Enemy");
		}
	}
}
