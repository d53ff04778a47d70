/*
 * Base component for objects tracked by the EntityStore: it carries an id, tags, status flags,
 * time-scale values and a per-entity list of event handlers. Awake takes the Unity instance id and
 * tries to register with Globals.Instance.EntityStore. If Globals is not yet available, Update
 * retries every frame until registration succeeds, and the component then disables itself. Tag
 * changes are mirrored into the store's tag index, and PostSelfEvent calls the registered handlers
 * directly. The physics helpers toggle the Collider2D, MovementData and MoveBehaviour found on the
 * same object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NodeCanvas.BehaviourTrees;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;

namespace dorvino.code.engine
{
    [Serializable]
    public class Entity : MonoBehaviour
    {
        [Header("Physics")]
        public EntitySizeData EntitySize;
        [DorvinoProperty("dorvino.code.game.Strings+EntityMaterial.Values")] public string Material;
        [Header("Time")]
        public float TimeScaleBase;
        public float TimeScaleMultiplier;

        [Header("Metadata")]
        [DorvinoProperty("dorvino.code.game.Strings+CharacterNames.Values")] public string EntityName;
        public TagList Tags;

        [Serializable]
        public class EntitySizeData
        {
            public float OffsetFromOrigin;
        }

        [SerializeField]
        protected int id;
        public int Id
        {
            get
            {
                return id;
            }
        }

        public bool IsDead {get; set;}
        public bool IsStunned {get; set;}
        public bool IsStunnedOrStaggered {get; set;}
        public bool IsBlinded { get; set; }

        public bool HasTag(string tag)
        {
            // Every tag method creates Tags lazily, so the TagList calls below never run on null.
            if (Tags == null)
            {
                Tags = new TagList();
            }
            return Tags.HasTag(tag);
        }

        public bool HasAllTags(params string[] tags)
        {
            if (Tags == null)
            {
                Tags = new TagList();
            }

            // An empty tags array yields true.
            var result = true;
            foreach (var tag in tags)
            {
                result &= Tags.HasTag(tag);
            }
            return result;
        }

        public bool HasAllTags(TagList tags)
        {
            if (Tags == null)
            {
                Tags = new TagList();
            }
            return Tags.HasAll(tags);
        }

        public void AddTag(string tag)
        {
            if (Tags == null)
            {
                Tags = new TagList();
            }

            Tags.AddTag(tag);

            // The store indexes only tags listed in its TagsToIndex, and any other tag lives only
            // in this entity's TagList.
            Globals.Instance.EntityStore.RegisterToTagList(this, tag);
        }

        public void RemoveTag(string tag)
        {
            if (Tags == null)
            {
                Tags = new TagList();
            }

            Tags.RemoveTag(tag);
            Globals.Instance.EntityStore.UnregisterFromTagList(this, tag);
        }
        //     __  __ _____ _____ _   _  ___  ____   ____  
        //    |  \/  | ____|_   _| | | |/ _ \|  _ \ / ___| 
        //    | |\/| |  _|   | | | |_| | | | | | | | \___ \ 
        //    | |  | | |___  | | |  _  | |_| | |_| |  ___) |
        //    |_|  |_|_____| |_| |_| |_|\___/|____/  |____/

        public void Awake()
        {
            this.isStarted = false;
            // GetInstanceID differs for each loaded object, so it serves as the store's key for
            // this entity.
            this.id = base.GetInstanceID();

            if (Tags == null)
            {
                Tags = new TagList();
            }

            TryRegisterWithEntityStore();
            // This runs after the registration attempt and caches movementData, which IsBehind
            // reads on the target entity.
            PhysicsCheck();
        }

        private bool isStarted = false;
        private MovementData movementData;
        private MoveBehaviour moveBehaviour;
        private Collider2D myCollider;

        private void TryRegisterWithEntityStore()
        {
            if (this.isStarted == true)
            {
                return;
            }

            if (Globals.Instance != null)
            {
                // The flag, together with disabling the component, stops Update from trying again
                // once the store holds this entity.
                this.isStarted = true;
                this.enabled = false; // Only run once
                Globals.Instance.EntityStore.Register(this);
                // Event EntitySpawned is posted as persistent after the store holds the entity.
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.EntitySpawned, new EntityRefEventArgs() { entity = this });

                // Time scale and status flags are reset only when registration succeeds, which can
                // be several frames after Awake.
                TimeScaleMultiplier = 1.0f;
                TimeScaleBase = 1.0f;
                IsDead = false;
                IsStunned = false;
                IsStunnedOrStaggered = false;
            }
        }

        void Update()
        {
            TryRegisterWithEntityStore();
        }

        void OnDestroy()
        {
            // Handlers are dropped first so no callback is kept for a destroyed entity, and the
            // store is skipped when Globals no longer exists.
            this.registeredHandlers.Clear();
            if (Globals.Instance)
            {
                Globals.Instance.EntityStore.Unregister(this);
            }
        }

        public void PostSelfEvent(uint eventId, DorvinoEventArgs eventArgs = null)
        {
            // Handlers run synchronously in registration order and receive eventArgs unchanged,
            // which may be null.
            foreach (var c in this.registeredHandlers)
            {
                c(eventId, eventArgs);
            }
        }

        public delegate void EntityEvent(uint eventId, DorvinoEventArgs eventArgs);

        private List<EntityEvent> registeredHandlers = new List<EntityEvent>();

        public void RegisterForEvents(EntityEvent callback)
        {
            // Delegate equality compares target and method, so registering the same instance
            // method twice keeps a single entry.
            if (this.registeredHandlers.Contains(callback) == false)
            {
                this.registeredHandlers.Add(callback);
            }
        }

        public void UnregisterFromEvents(EntityEvent callback)
        {
            this.registeredHandlers.Remove(callback);
        }

        //    ____  _   ___   _______ ___ ____ ____  
        //   |  _ \| | | \ \ / / ____|_ _/ ___/ ___| 
        //   | |_) | |_| |\ V /|  _|  | | |   \___ \ 
        //   |  __/|  _  | | | | |___ | | |___ ___) |
        //   |_|   |_| |_| |_| |_____|___\____|____/ 
        //    

        void PhysicsCheck()
        {
            movementData = this.GetComponent<MovementData>();
            moveBehaviour = this.GetComponent<MoveBehaviour>();
            myCollider = this.GetComponent<Collider2D>();

            if (movementData != null && myCollider != null)
            {
                // At Awake the collider is switched on or off to match whether MovementData is
                // enabled.
                myCollider.enabled = movementData.enabled;
            }
        }

        public void MovementEnable(bool enabled)
        {
            // These components are looked up fresh here rather than taken from the fields cached
            // in PhysicsCheck.
            MovementData m = this.GetComponent<MovementData>();
            if (m)
            {
                m.MovementEnable(enabled);
            }

            MoveBehaviour mb = this.GetComponent<MoveBehaviour>();

            if (mb)
            {
                mb.enabled = enabled;
            }
        }

        public void CollidersEnable(bool enabled)
        {
            Collider2D c = this.GetComponent<Collider2D>();
            if (c)
            {
                c.enabled = enabled;
            }
        }

        public void CollidersSetTrigger(bool isTrigger)
        {
            Collider2D c = this.GetComponent<Collider2D>();
            if (c)
            {
                c.isTrigger = isTrigger;
            }

        }

        public void DisableEntity()
        {
            this.gameObject.SetActive(false);
        }

        public bool IsBehind(Entity target)
        {
            if (target.movementData == null)
            {
                return false;
            }

            var otherPosition = target.transform.position;

            // Returns true when the target faces away from this entity. Example: this entity at x
            // 0 and a target at x 5 facing +x give Sign(5) and Sign(1), both 1, so this entity is
            // behind it. Mathf.Sign returns 1 for 0, so an equal x counts as the positive side.
            return Mathf.Sign(otherPosition.x - transform.position.x) == Mathf.Sign(target.movementData.Facing.x);
        }
    }
}
