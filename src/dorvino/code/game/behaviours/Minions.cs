/*
 * Turns a dormant minion hostile. SetHostile enables its behaviour tree, state, movement and
 * colliders, and puts it on the Enemy layer.
 */
using NodeCanvas.BehaviourTrees;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
	public class Minions : DorvinoBehaviour
	{
		public void SetHostile()
		{
			base.GetComponent<BehaviourTreeOwner>().enabled = true;
			base.GetComponent<CharacterState>().enabled = true;
			this.Entity.MovementEnable(true);
			this.Entity.CollidersEnable(true);
			this.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Enemy");
		}
	}
}
