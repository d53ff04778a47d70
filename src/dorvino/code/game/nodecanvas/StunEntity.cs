/*
 * Action task on a Transform agent that sends its Entity a StunnedEvent for StunDuration seconds.
 * It keeps running until the entity's CharacterState is no longer Stunned. If the agent has no
 * Entity, the task fails at once in OnExecute.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;

namespace dorvino.code.game.nodecanvas {
	[Name("Stun Entity")]
	[Category("Dorvino")]
	[Icon("dorvino")]
	public class StunEntity : ActionTask<Transform> {

		public BBParameter<float> StunDuration;

		Entity targetEntity;

		protected override string info {
			get {
				return "Stun for " + StunDuration + " s";
			}
		}

		protected override void OnExecute()
		{
			// The Entity is fetched on every execute and kept for OnUpdate, which also reads
			// CharacterState from it.
			this.targetEntity = this.agent.GetComponent<Entity>();

			if (this.targetEntity == null) {
				this.EndAction(false);
				return;
			}

			// Event StunnedEvent carries the stun; the action then stays running until the state leaves
			// Stunned.
			this.targetEntity.PostSelfEvent(DorvinoEvents.StunnedEvent, new StunnedEventArgs {
				Duration = this.StunDuration.value
			});
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();

			var state = this.targetEntity.GetComponent<CharacterState>();

			// Success is reported for any state other than Stunned, whatever ended the stun.
			if (state.State != LifecycleState.Stunned) {
				this.EndAction(true);
			}
		}
	}
}
