#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required


using UnityEngine;
using dorvino.code.game.utils;

namespace dorvino.code.engine
{
    /// <summary>
    /// Asks for setup/behaviour.
    /// </summary>
    [RequireComponent(typeof(Entity))]
    public class DorvinoBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the Entity accessors below throw if used before then.
        /// </summary>
        protected Entity entity;
        
        public int EntityId => entity.Id;
        
        public Entity Entity => entity;
        
        /// <summary>
        /// For genericisation in debug messages only.
        /// </summary>
        protected string EntityName => entity.EntityName;

        /// <summary>
        /// Stays false until the first Update that finds Globals.Instance.
        /// </summary>
        private bool isGlobalsLoaded;
        
        ///<summary>
        ///A one-time setup function for setting up the instance of this class.
        ///</summary>
        public virtual void GetReferences()
        {
        }

        /// <summary>
        /// Called Every time a DorvinoBehaviour is activated.
        /// Setup all values and register for events here: when re-activated, they will be Reset.
        /// </summary>
        public virtual void Initialize() {}
        
        /// <summary>
        /// Called when a DorvinoBehaviour is deactivated. Executes in OnDisable.
        /// </summary>
        public virtual void Reset()
        {
        }

        public virtual void OnUpdate() {}
        public virtual void OnLateUpdate() {}

        /// <summary>
        /// Unity calls this directly as its OnDestroy message.
        /// Overrides should call base.OnDestroy() so the event handler is unregistered.
        /// </summary>
        public virtual void OnDestroy()
        {
            //unregister for events
            entity.UnregisterFromEvents(OnSelfEvent);
        }

        /// <summary>
        /// Handles events about this Entity
        /// </summary>
        /// <param name="eventId">ID of the notification</param>
        /// <param name="eventArgs">DorvinoEventArgs. Instance of a notification with the event information.</param>
        protected virtual void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            
        }

        protected virtual void OnGlobalsLoaded() {
            
        }

        public void AddEntityTag(string tag) {
            entity.AddTag(tag);
        }

        /// <summary>
        /// Unity runs Awake before the first OnEnable, so entity and GetReferences are ready before
        /// Initialize.
        /// </summary>
        void Awake() {
            entity = GetComponent<Entity>();
            
            // Setup game event handler 
            entity.RegisterForEvents(OnSelfEvent);
            // Runs once per instance, after event registration.
            GetReferences();

            isGlobalsLoaded = false;
        }

        void OnEnable()
        {
            // Runs on every activation, including the first.
            Initialize();
        }
        
        void OnDisable()
        {
            // Runs on every deactivation, also when the object is destroyed while active.
            Reset();
        }

        /// <summary>
        /// Forwarded to OnDestroy.
        /// </summary>
        void Destroy()
        {
            //unregister for events
            entity.UnregisterFromEvents(OnSelfEvent);
            OnDestroy();
        }

        void Update()
        {
            if (!isGlobalsLoaded) {
                // Until Globals exists, OnUpdate is skipped entirely; OnLateUpdate below is not
                // gated this way.
                if (!Globals.Instance) return;
                OnGlobalsLoaded();
                isGlobalsLoaded = true;
            }
            
            OnUpdate();
        }
        
        void LateUpdate()
        {
            OnLateUpdate();
        }
    }
}
