using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.behaviours;

namespace NodeCanvas.Tasks.Conditions
{
	[Category("GameObject")]
	[Name("Stuhac Windcaller Tornado Count")]
	public class StuhacWindcallerTornadoCountCheck : ConditionTask<Transform>
	{
		public BBParameter<int> MinMinionCount;
		private StuhacWindcallerBehaviour winterWolfBehaviour;
		protected override string OnInit()
		{
			winterWolfBehaviour = agent.GetComponent<StuhacWindcallerBehaviour>();
			if (winterWolfBehaviour == null)
			{
				return "Missing StuhacWindcallerBehaviour";
			}
			return null;
		}

		//called once per frame while the condition is active
		//Return whether the condition is success or failure.
		protected override bool OnCheck()
		{
			// Strict less-than: with MinMinionCount 3, counts 0 to 2 pass and 3 fails, and a
			// minimum of 0 or below never passes.
			return winterWolfBehaviour.GetMinionsCount() < MinMinionCount.value;
		}
	}
}
