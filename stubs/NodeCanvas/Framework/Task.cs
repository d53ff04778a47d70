// Stand-in for NodeCanvas (NodeCanvas.Framework): tasks. ActionTask.Execute / ConditionTask.CheckCondition
// run a task on an agent and a blackboard; a graph node or a host calls them once a frame.
using System;
using System.Collections;
using UnityEngine;
using ParadoxNotion.Services;

namespace NodeCanvas.Framework
{
    public enum Status
    {
        Failure = 0,
        Success = 1,
        Running = 2,
        Resting = 3,
        Error = 4,
        Optional = 5
    }

    [Serializable]
    public abstract class Task
    {
        private Component _agent;
        private bool _initialized;

        protected Task()
        {
            // Derived field initializers have run by now; the BBParameter fields left null are created.
            BBParameter.SetBBFields(this, null);
        }

        public Component agent => _agent;

        /// <summary>
        /// Every task here needs an agent, so Set logs an error and fails when the agent is null.
        /// In NodeCanvas the base agentType is null, and a task that declares no agent type runs
        /// without one.
        /// </summary>
        public virtual Type agentType => typeof(Component);

        public IBlackboard blackboard { get; private set; }

        public string name
        {
            get
            {
                foreach (var attribute in GetType().GetCustomAttributes(true))
                {
                    if (attribute.GetType().Name == "NameAttribute")
                    {
                        var nameField = attribute.GetType().GetField("name");
                        if (nameField != null && nameField.GetValue(attribute) is string n)
                        {
                            return n;
                        }
                    }
                }
                return GetType().Name;
            }
        }

        protected virtual string info => name;

        public string summaryInfo => info;

        // Binds the blackboard, resolves the agent of agentType and runs OnInit when the agent is new.
        public bool Set(Component newAgent, IBlackboard newBlackboard)
        {
            if (!ReferenceEquals(newBlackboard, blackboard))
            {
                blackboard = newBlackboard;
                BBParameter.SetBBFields(this, newBlackboard);
            }
            Component resolved = ResolveAgent(newAgent);
            if (resolved == null)
            {
                Debug.LogError(name + ": the agent has no " + agentType.Name);
                return false;
            }
            if (_initialized && ReferenceEquals(resolved, _agent))
            {
                return true;
            }
            _agent = resolved;
            _initialized = true;
            string error = OnInit();
            if (error != null)
            {
                Debug.LogError(name + ": " + error);
                _initialized = false;
                return false;
            }
            return true;
        }

        private Component ResolveAgent(Component candidate)
        {
            if (candidate == null)
            {
                return null;
            }
            if (agentType.IsInstanceOfType(candidate))
            {
                return candidate;
            }
            Component found = candidate.GetComponent(agentType);
            return found == null ? null : found;
        }

        protected virtual string OnInit()
        {
            return null;
        }

        // A copy with its own BBParameters, not yet bound to an agent or a blackboard.
        public virtual Task Clone()
        {
            var copy = (Task)MemberwiseClone();
            copy._agent = null;
            copy._initialized = false;
            copy.blackboard = null;
            BBParameter.CloneBBFields(copy);
            return copy;
        }

        public virtual void OnDrawGizmosSelected()
        {
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return MonoManager.current.StartCoroutine(routine);
        }

        public override string ToString()
        {
            return summaryInfo;
        }
    }

    [Serializable]
    public abstract class ActionTask : Task
    {
        private Status _status = Status.Resting;
        private bool _started;
        private float _startTime;

        public bool isRunning => _status == Status.Running;

        public bool isPaused { get; private set; }

        public float elapsedTime => isRunning ? Time.time - _startTime : 0f;

        // First call starts the action (OnExecute); later calls update it (OnUpdate) while it runs.
        // Returns Running until EndAction, then the result once; the call after that starts it again.
        public Status Execute(Component agent, IBlackboard blackboard)
        {
            if (!_started)
            {
                if (!Set(agent, blackboard))
                {
                    return Status.Failure;
                }
                _started = true;
                isPaused = false;
                _startTime = Time.time;
                _status = Status.Running;
                OnExecute();
            }
            else if (_status == Status.Running)
            {
                isPaused = false;
                OnUpdate();
            }
            if (_status != Status.Running)
            {
                _started = false;
            }
            return _status;
        }

        public override Task Clone()
        {
            var copy = (ActionTask)base.Clone();
            copy._status = Status.Resting;
            copy._started = false;
            copy.isPaused = false;
            return copy;
        }

        public void EndAction()
        {
            EndAction(true);
        }

        public void EndAction(bool success)
        {
            if (_status != Status.Running)
            {
                return;
            }
            _status = success ? Status.Success : Status.Failure;
            isPaused = false;
            OnStop();
        }

        // Stops a running action without a result (the owner stopped or left the branch).
        public void Interrupt()
        {
            bool wasRunning = _status == Status.Running;
            _status = Status.Resting;
            _started = false;
            isPaused = false;
            if (wasRunning)
            {
                OnStop();
            }
        }

        protected virtual void OnExecute()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnStop()
        {
        }

        /// <summary>
        /// Nothing in this stub calls OnPause or sets isPaused to true, so a running action never
        /// learns of a pause. NodeCanvas pauses a running action and calls OnPause when its graph
        /// pauses.
        /// </summary>
        protected virtual void OnPause()
        {
        }
    }

    [Serializable]
    public abstract class ActionTask<T> : ActionTask where T : class
    {
        public override Type agentType => typeof(T);

        public new T agent => base.agent as T;
    }

    [Serializable]
    public abstract class ConditionTask : Task
    {
        public bool invert;

        private int _yieldReturn = -1;
        private int _yieldFrame;

        // An OnCheck result, or the value given to YieldReturn during this or the previous frame.
        public bool CheckCondition(Component agent, IBlackboard blackboard)
        {
            if (!Set(agent, blackboard))
            {
                return false;
            }
            bool result;
            if (_yieldReturn != -1 && Time.frameCount - _yieldFrame <= 1)
            {
                result = _yieldReturn == 1;
                _yieldReturn = -1;
            }
            else
            {
                _yieldReturn = -1;
                result = OnCheck();
            }
            return invert ? !result : result;
        }

        public override Task Clone()
        {
            var copy = (ConditionTask)base.Clone();
            copy._yieldReturn = -1;
            return copy;
        }

        protected void YieldReturn(bool value)
        {
            _yieldReturn = value ? 1 : 0;
            _yieldFrame = Time.frameCount;
        }

        protected virtual bool OnCheck()
        {
            return true;
        }
    }

    [Serializable]
    public abstract class ConditionTask<T> : ConditionTask where T : class
    {
        public override Type agentType => typeof(T);

        public new T agent => base.agent as T;
    }
}
