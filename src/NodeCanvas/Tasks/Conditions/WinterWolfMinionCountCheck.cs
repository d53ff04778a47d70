using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.behaviours;

namespace NodeCanvas.Tasks.Conditions
{
	[Category("GameObject")]
	[Name("Winter Wolf Minions Count")]
	public class WinterWolfMinionCountCheck : ConditionTask<Transform>
	{
		public BBParameter<int> MinMinionCount;
		private WinterWolfBehaviour winterWolfBehaviour;
		protected override string OnInit()
		{
			// Looked up once at init, and a non-null return fails setup, so OnCheck reuses this
			// cached reference every frame.
			winterWolfBehaviour = agent.GetComponent<WinterWolfBehaviour>();
			if (winterWolfBehaviour == null)
			{
				return "Missing WinterWolfBehaviour";
			}
			return null;
		}

		//called once per frame while the condition is active
		//Return whether the condition is success or failure.
		protected override bool OnCheck()
		{
			return winterWolfBehaviour.GetMinionsCount() < MinMinionCount.value;
		}
	}
}
