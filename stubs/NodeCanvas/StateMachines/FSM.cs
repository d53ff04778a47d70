// Stand-in for NodeCanvas (NodeCanvas.StateMachines): a state machine whose states run an action and
// leave through the first transition whose condition holds (no condition: once the action has ended).
using System.Collections.Generic;
using NodeCanvas.Framework;

namespace NodeCanvas.StateMachines
{
    public class FSM : Graph
    {
        public List<FSMState> states = new List<FSMState>();

        public FSMState currentState { get; private set; }

        protected override void OnCloned()
        {
            var map = new Dictionary<FSMState, FSMState>();
            foreach (var state in states)
            {
                map[state] = new FSMState { name = state.name, action = state.action != null ? (ActionTask)state.action.Clone() : null };
            }
            foreach (var state in states)
            {
                foreach (var transition in state.transitions)
                {
                    map[state].transitions.Add(new FSMTransition
                    {
                        condition = transition.condition != null ? (ConditionTask)transition.condition.Clone() : null,
                        target = transition.target != null && map.TryGetValue(transition.target, out var target) ? target : transition.target
                    });
                }
            }
            states = states.ConvertAll(state => map[state]);
            currentState = null;
        }

        protected override void OnGraphStarted()
        {
            // Here the first state in the list is the start state. In NodeCanvas an FSM enters the
            // node marked as its start.
            EnterState(states.Count > 0 ? states[0] : null);
        }

        protected override void OnGraphUpdate()
        {
            if (currentState == null)
            {
                return;
            }
            foreach (var transition in currentState.transitions)
            {
                bool pass = transition.condition == null
                    ? currentState.status != Status.Running
                    : transition.condition.CheckCondition(agent, blackboard);
                if (pass)
                {
                    EnterState(transition.target);
                    return;
                }
            }
            if (currentState.action != null && currentState.status == Status.Running)
            {
                currentState.status = currentState.action.Execute(agent, blackboard);
            }
        }

        protected override void OnGraphStoped()
        {
            EnterState(null);
        }

        public void EnterState(FSMState state)
        {
            if (currentState != null && currentState.action != null)
            {
                currentState.action.Interrupt();
            }
            currentState = state;
            if (state != null)
            {
                state.status = state.action != null ? state.action.Execute(agent, blackboard) : Status.Success;
            }
        }
    }

    public class FSMState
    {
        public string name;
        public ActionTask action;
        public List<FSMTransition> transitions = new List<FSMTransition>();
        public Status status { get; internal set; } = Status.Resting;
    }

    public class FSMTransition
    {
        public ConditionTask condition;
        public FSMState target;
    }

    public class FSMOwner : GraphOwner<FSM>
    {
    }
}
