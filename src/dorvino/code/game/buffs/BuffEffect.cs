/*
 * Base class for effect components placed on a Buff's object. Buff collects them on apply and
 * forwards apply, event, removal and reset calls to them. CheckExpired lets an effect end its buff
 * early. Every default here does nothing.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;

namespace dorvino.code.game.buffs {
    abstract class BuffEffect : MonoBehaviour {
        protected Entity buffTargetEntity;
        protected float buffDuration;

        public string Id => gameObject.name;
        /// <summary>
        /// The instance id is appended, so two copies under the same object name get different
        /// values.
        /// </summary>
        public string RuntimeUniqueId => Id + GetInstanceID();

        public override string ToString() {
            return gameObject.name;
        }

        public virtual void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null,
            HitResultsEventArgs hitResults = null) {
        }

        public virtual void OnApply(Entity buffTarget, float buffDuration) {
            buffTargetEntity = buffTarget;
            this.buffDuration = buffDuration;
        }

        public virtual void OnRemoved(Entity buffTarget) {
        }
        
        public virtual bool CheckExpired() { return false; }
        public virtual void ResetEffect() { }
        
    }
}
