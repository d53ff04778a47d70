/*
 * The camp manager can be called as a dialogue trigger. A call with no parameters returns at once;
 * otherwise the first parameter is read.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.triggers;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
	public class MariaMorevnaCampManager : DorvinoBehaviour, ITrigger
	{
		public void Trigger(params string[] parameters)
		{
			if (parameters.Length == 0)
			{
				return;
			}
			string text = parameters[0];
		}
	}
}
