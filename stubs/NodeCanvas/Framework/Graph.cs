// Stand-in for NodeCanvas (NodeCanvas.Framework): graphs and the MonoBehaviours that own and tick them.
using System;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class Graph : ScriptableObject
    {
        private Action<bool> _onFinish;

        // The owner this graph was instantiated for (owners run their own copy of the asset they are given).
        internal GraphOwner instanceOwner;

        public Component agent { get; private set; }
        public IBlackboard blackboard { get; set; }
        public bool isRunning { get; private set; }
        public bool isPaused { get; private set; }
        public float elapsedTime { get; private set; }

        public void StartGraph(Component newAgent, IBlackboard newBlackboard, Action<bool> callback = null)
        {
            if (isRunning)
            {
                if (isPaused)
                {
                    isPaused = false;
                }
                return;
            }
            agent = newAgent;
            blackboard = newBlackboard;
            isRunning = true;
            isPaused = false;
            elapsedTime = 0f;
            _onFinish = callback;
            OnGraphStarted();
        }

        // One tick; the owner calls it from Update.
        public void UpdateGraph()
        {
            if (!isRunning || isPaused)
            {
                return;
            }
            elapsedTime += Time.deltaTime;
            OnGraphUpdate();
        }

        public void Stop(bool success = true)
        {
            if (!isRunning)
            {
                return;
            }
            isRunning = false;
            isPaused = false;
            OnGraphStoped();
            var callback = _onFinish;
            _onFinish = null;
            callback?.Invoke(success);
        }

        // A copy with its own nodes and tasks, not running.
        public Graph Clone()
        {
            var copy = Instantiate(this);
            copy.agent = null;
            copy.blackboard = null;
            copy.isRunning = false;
            copy.isPaused = false;
            copy.elapsedTime = 0f;
            copy._onFinish = null;
            copy.instanceOwner = null;
            copy.OnCloned();
            return copy;
        }

        // Replaces the copied references to nodes and tasks with copies of them.
        protected virtual void OnCloned()
        {
        }

        protected virtual void OnGraphStarted()
        {
        }

        protected virtual void OnGraphUpdate()
        {
        }

        protected virtual void OnGraphStoped()
        {
        }

        protected virtual void OnGraphPaused()
        {
        }
    }

    // Starts its graph when enabled, stops it when disabled, ticks it every Update. On its first start
    // with a graph it runs a copy of it, so owners cloned from one prefab share no task state.
    public abstract class GraphOwner : MonoBehaviour
    {
        private IBlackboard _blackboard;

        public abstract Graph graph { get; set; }

        public IBlackboard blackboard
        {
            get
            {
                if (_blackboard == null)
                {
                    var component = GetComponent<Blackboard>();
                    if (component != null)
                    {
                        _blackboard = component;
                    }
                }
                return _blackboard;
            }
            set { _blackboard = value; }
        }

        public void StartBehaviour()
        {
            if (graph == null)
            {
                return;
            }
            if (graph.instanceOwner != this)
            {
                var instance = graph.Clone();
                instance.instanceOwner = this;
                graph = instance;
            }
            graph.StartGraph(this, blackboard ?? new BlackboardSource());
        }

        public void StopBehaviour(bool success = true)
        {
            if (graph != null)
            {
                graph.Stop(success);
            }
        }

        protected virtual void OnEnable()
        {
            StartBehaviour();
        }

        protected virtual void OnDisable()
        {
            StopBehaviour();
        }

        protected virtual void Update()
        {
            if (graph != null)
            {
                graph.UpdateGraph();
            }
        }
    }

    public abstract class GraphOwner<T> : GraphOwner where T : Graph
    {
        [SerializeField] private T _graph;

        public override Graph graph
        {
            get { return _graph; }
            set { _graph = (T)value; }
        }

        public T behaviour
        {
            get { return _graph; }
            set { _graph = value; }
        }
    }
}
