/*
 * Graph action that asks the global PositionSelectionSystem for a position relative to a target
 * entity and stores it in a blackboard Vector2, finishing in the same frame. The caller's Entity
 * is cached in OnInit and passed along with the combined filters.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using PositionFilters = dorvino.code.game.entitysystems.PositionFilters;

namespace NodeCanvas.Tasks.Actions
{
	[Category("✫ Blackboard")]
	[Description("Get the value from the Positioning System and set it to a blackboard Vector2 variable")]
	public class GetTargetFromPositioningSystem : ActionTask {
		
		[BlackboardOnly]
		public BBParameter<Vector2> posVariable;
        [BlackboardOnly]
        public BBParameter<GameObject> targetGO;
		public List<dorvino.code.game.entitysystems.PositionFilters> Filters;

		private Entity callerEntity;
        PositionFilters filters;

		protected override string OnInit() {
			callerEntity = agent.gameObject.GetComponent<Entity>();
            return base.OnInit();
		}

		protected override void OnExecute() {

			// Folds every entry of Filters into one flags value by OR, starting from Undefined; an
			// empty list passes Undefined unchanged, and duplicate entries add nothing.
			dorvino.code.game.entitysystems.PositionFilters filters = dorvino.code.game.entitysystems.PositionFilters.Undefined;
            foreach (var filter in Filters)
            {
                filters |= filter;
            }
            if (targetGO.value != null)
            {
                Entity target = targetGO.value.GetComponent<Entity>();
                posVariable.value = Globals.Instance.PositionSelectionSystem.GetPositionUsingFilter(filters, callerEntity, target);
            }
            else
            {
                // With no target the agent's own position is stored, and its z is dropped in the
                // conversion to Vector2.
                posVariable.value = agent.gameObject.transform.position;
            }
            
			EndAction();
		}
	}
}
