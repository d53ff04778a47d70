/*
 * Lets the miller be triggered as a dialogue actor. Trigger checks whether the first parameter
 * contains "fight" and takes no action either way.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;

namespace dorvino.code.game.behaviours
{
	public class MillerBehaviour : DorvinoBehaviour, ITriggeredActor
	{
		public void Trigger(params string[] parameters)
		{
			if (parameters[0].Contains("fight"))
			{
			}
		}
	}
}
