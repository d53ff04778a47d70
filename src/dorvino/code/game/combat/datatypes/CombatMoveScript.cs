/*
 * Base behaviour for the script attached to a combat move. Setup stores the owning entity, the
 * move state, the settings, the movement data, the instance data, the target mask and the attack
 * speed. Virtual hooks for start, end, cancel, entity events, animation events and damager
 * configuration let subclasses react at each stage. While active, the script also polls a
 * persistent event under its own key, and when a weapon is destroyed it force-cancels the owner's
 * active move.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.components;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.enums;
using dorvino.code.game.utils;
using dorvino.code.game;
using dorvino.code.game.scriptableobjects.crafting;


namespace dorvino.code.game.combat.datatypes
{
    public class CombatMoveScript : DorvinoBehaviour
    {
        protected Entity sourceEntity;
        protected CombatMoveState state;
        protected CombatMoveData settings;
        protected MovementData movementData;
        protected CombatMoveInstanceData instanceData;
        protected LayerMask targetMask;
        protected float attackSpeed;
        private string UniqueID = "CombatMoveScript";

        public override void GetReferences()
        {
            base.GetReferences();
            // Appending the instance ID gives each script its own key for persistent event
            // processing, so separate scripts do not share one entry.
            UniqueID = "CombatMoveScript_" + gameObject.GetInstanceID();
        }

        /// <summary>
        /// Must run before ChangeEntityAnimation or OnWeaponDestroyed can do useful work, because
        /// both read the fields stored here.
        /// </summary>
        public virtual void Setup(Entity sourceEntity, CombatMoveState state, CombatMoveData settings, 
            MovementData movementData, CombatMoveInstanceData instanceData, LayerMask targetMask, float attackSpeed)
        {
            this.sourceEntity = sourceEntity;
            this.state = state;
            this.settings = settings;
            this.movementData = movementData;
            this.instanceData = instanceData;
            this.targetMask = targetMask;
            this.attackSpeed = attackSpeed;
        }

        public virtual void OnCanceled()
        {
        }

        public virtual void OnCombatMoveStart()
        {
        }

        /// <summary>
        /// Subclasses that override this should call the base method, so the Reset call at the end
        /// of the move still happens.
        /// </summary>
        public virtual void OnCombatMoveEnd()
        {
            Reset();
        }

        public virtual void OnSourceEntityEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
        }

        public virtual void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
        }

        public virtual void OnDamagerPreConfig(GameObject damager)
        {
        }

        public virtual void OnDamagerPostConfig(DamagerAttackScript damager)
        {
        }

        /// <summary>
        /// Records the animation name on the move state and asks the source entity to switch to it.
        /// The playback rate is the move's animationTimeScale scaled by attackSpeed, so 0.8 × 1.5
        /// gives 1.2.
        /// </summary>
        public void ChangeEntityAnimation(string animationName, bool loop = false)
        {
            state.CurrentAnimationName = animationName;
            sourceEntity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs
            {
                AnimationName = animationName,
                Loop = loop,
                TimeScale = settings.animationTimeScale * attackSpeed
            });
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Polled every update under this script's key; when event WeaponDestroyedByLikho arrives, the active move
            // of the source entity is force-cancelled.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.WeaponDestroyedByLikho, UniqueID, OnWeaponDestroyed);
        }

        /// <summary>
        /// Does nothing when Setup supplied no entity or when the entity has no ZaldezoCombatMoves
        /// component.
        /// </summary>
        private void OnWeaponDestroyed(DorvinoEventArgs args)
        {
            if (sourceEntity == null)
                return;

            ZaldezoCombatMoves combatMoves = sourceEntity.GetComponent<ZaldezoCombatMoves>();

            if (combatMoves != null)
            {
                combatMoves.ForceCancelActiveMove();
            }
        }
    }
}
