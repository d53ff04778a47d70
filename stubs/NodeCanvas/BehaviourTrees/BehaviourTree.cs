// Stand-in for NodeCanvas (NodeCanvas.BehaviourTrees): a behaviour tree of action, condition,
// sequencer and selector nodes, ticked once a frame by its owner.
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
    public class BehaviourTree : Graph
    {
        public BTNode primeNode;
        public bool repeat = true;

        public Status rootStatus { get; private set; } = Status.Resting;

        protected override void OnCloned()
        {
            primeNode = primeNode != null ? primeNode.Clone() : null;
            rootStatus = Status.Resting;
        }

        protected override void OnGraphStarted()
        {
            rootStatus = Status.Resting;
        }

        protected override void OnGraphUpdate()
        {
            if (primeNode == null)
            {
                Stop(false);
                return;
            }
            if (rootStatus != Status.Running)
            {
                primeNode.Reset();
            }
            rootStatus = primeNode.Execute(agent, blackboard);
            if (rootStatus != Status.Running && !repeat)
            {
                Stop(rootStatus == Status.Success);
            }
        }

        protected override void OnGraphStoped()
        {
            if (primeNode != null)
            {
                primeNode.Reset();
            }
        }
    }

    public class BehaviourTreeOwner : GraphOwner<BehaviourTree>
    {
    }

    public abstract class BTNode
    {
        public Status status { get; private set; } = Status.Resting;

        public Status Execute(Component agent, IBlackboard blackboard)
        {
            status = OnExecute(agent, blackboard);
            return status;
        }

        protected abstract Status OnExecute(Component agent, IBlackboard blackboard);

        public virtual void Reset()
        {
            status = Status.Resting;
        }

        public virtual BTNode Clone()
        {
            var copy = (BTNode)MemberwiseClone();
            copy.status = Status.Resting;
            return copy;
        }
    }

    public class ActionNode : BTNode
    {
        public ActionTask action;

        public ActionNode(ActionTask action = null)
        {
            this.action = action;
        }

        protected override Status OnExecute(Component agent, IBlackboard blackboard)
        {
            return action == null ? Status.Optional : action.Execute(agent, blackboard);
        }

        public override BTNode Clone()
        {
            var copy = (ActionNode)base.Clone();
            copy.action = action != null ? (ActionTask)action.Clone() : null;
            return copy;
        }

        public override void Reset()
        {
            if (action != null)
            {
                action.Interrupt();
            }
            base.Reset();
        }
    }

    public class ConditionNode : BTNode
    {
        public ConditionTask condition;

        public ConditionNode(ConditionTask condition = null)
        {
            this.condition = condition;
        }

        protected override Status OnExecute(Component agent, IBlackboard blackboard)
        {
            if (condition == null)
            {
                return Status.Optional;
            }
            return condition.CheckCondition(agent, blackboard) ? Status.Success : Status.Failure;
        }

        public override BTNode Clone()
        {
            var copy = (ConditionNode)base.Clone();
            copy.condition = condition != null ? (ConditionTask)condition.Clone() : null;
            return copy;
        }
    }

    // Runs its children in order, resuming at the running one. `stopOn` ends it (Failure for a
    // sequencer, Success for a selector); reaching the end gives the other result.
    public abstract class BTComposite : BTNode
    {
        public List<BTNode> children = new List<BTNode>();
        private int _current;

        protected abstract Status stopOn { get; }

        protected override Status OnExecute(Component agent, IBlackboard blackboard)
        {
            for (; _current < children.Count; _current++)
            {
                var result = children[_current].Execute(agent, blackboard);
                if (result == Status.Running)
                {
                    return Status.Running;
                }
                if (result == stopOn)
                {
                    _current = 0;
                    ResetChildren();
                    return stopOn;
                }
            }
            _current = 0;
            ResetChildren();
            return stopOn == Status.Failure ? Status.Success : Status.Failure;
        }

        public override BTNode Clone()
        {
            var copy = (BTComposite)base.Clone();
            copy._current = 0;
            copy.children = children.ConvertAll(child => child.Clone());
            return copy;
        }

        public override void Reset()
        {
            _current = 0;
            ResetChildren();
            base.Reset();
        }

        private void ResetChildren()
        {
            foreach (var child in children)
            {
                child.Reset();
            }
        }
    }

    public class Sequencer : BTComposite
    {
        protected override Status stopOn => Status.Failure;
    }

    public class Selector : BTComposite
    {
        protected override Status stopOn => Status.Success;
    }
}
