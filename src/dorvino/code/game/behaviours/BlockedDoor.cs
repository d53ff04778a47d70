/*
 * Links a blocker to a switch: when the switch is toggled on, the blocker hides its mesh and
 * disables its collider, and it restores both when toggled off.
 */
using dorvino.code.engine;
using UnityEngine;

namespace dorvino.code.game.behaviours {
	class BlockedDoor : DorvinoBehaviour {
		public SwitchBehaviour Switch;

		public override void GetReferences() {
			base.GetReferences();

			// Switch must be assigned and carry an Entity before references are gathered.
			Entity eswitch = Switch.GetComponent<Entity>();
			eswitch.RegisterForEvents(this.OnSwitchEvents);
		}

		private void OnSwitchEvents(uint eventId, DorvinoEventArgs eventArgs) {
			if (eventId == DorvinoEvents.SwitchToggled) {
				this.OnSwitchToggled(eventArgs);
			}
		}

		private void OnSwitchToggled(DorvinoEventArgs eventArgs) {
			var args = eventArgs as SwitchEventArgs;

			// The mesh and collider are looked up on each toggle and must exist on this object.
			MeshRenderer mesh = GetComponent<MeshRenderer>();
			Collider2D coll = GetComponent<Collider2D>();

			if (args.On) {
				mesh.enabled = false;
				coll.enabled = false;
			}
			else {
				mesh.enabled = true;
				coll.enabled = true;
			}
		}
	}
}
