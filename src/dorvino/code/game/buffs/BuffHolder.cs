/*
 * Holds the buffs on one entity and routes its events to them. AddBuff spawns a copy of a buff
 * under a child "buffs" object and queues it. The next OnUpdate moves queued records to the active
 * list, applies them, sends every active buff an Update event, and destroys those marked for
 * removal or no longer alive. Self-events such as collisions, hits, kills, dodges and bad-luck
 * changes become BuffEvent values sent to each active buff. Removal methods only set a flag;
 * teardown itself happens only inside OnUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    public class BuffHolder : DorvinoBehaviour {
        /// <summary>
        /// Used only by the AddTestBuff context-menu action.
        /// </summary>
        public Buff BuffToAdd;
        private List<BuffRecord> activeBuffs;
        private List<BuffRecord> queuedBuffs;
        /// <summary>
        /// A scratch copy of a list, reused each frame so activeBuffs and queuedBuffs can change
        /// while a pass walks the copy.
        /// </summary>
        private List<BuffRecord> worklist;
        /// <summary>
        /// Starts at Vector3.zero, so the first update sends Moved unless the entity sits at the
        /// origin.
        /// </summary>
        private Vector3 lastFramePosition;
        private Transform buffsRoot;

        [ContextMenu("Add Test Buff")]
        public void AddTestBuff() {
            AddBuff(BuffToAdd);
        }

        public override void GetReferences() {
            base.GetReferences();
            // Spawned buffs are parented under this child object.
            var root = new GameObject("buffs");
            root.transform.SetParent(transform);
            buffsRoot = root.transform;

            activeBuffs = new List<BuffRecord>();
            queuedBuffs = new List<BuffRecord>();
            worklist = new List<BuffRecord>();
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            // An enemy collision sends HasTouchedOther first, then HasTouchedAnything. Any other
            // collision sends only HasTouchedAnything.
            if (eventId == DorvinoEvents.CollisionEvent) {
                var collisionArgs = eventArgs as CollisionEventArgs;
                var other = collisionArgs.CollidedWith;
                if (other.HasTag("enemy")) {
                    foreach (var buffRecord in activeBuffs) {
                        buffRecord.buffObject.OnEvent(BuffEvent.HasTouchedOther, entity, other);
                    }
                }
                foreach (var buffRecord in activeBuffs) {
                    buffRecord.buffObject.OnEvent(BuffEvent.HasTouchedAnything, entity, other);
                }
            }
            else if (eventId == DorvinoEvents.Hit) {
                // A hit received passes the attacker as the other entity, while HasHitOther below
                // passes the defender.
                var hitArgs = eventArgs as HitResultsEventArgs;
                var attacker = hitArgs.Attacker;
                foreach (var buffRecord in activeBuffs) {
                    buffRecord.buffObject.OnEvent(BuffEvent.WasHit, entity, attacker, hitArgs);
                }
            }
            else if (eventId == DorvinoEvents.HasHitOther) {
                var hitArgs = eventArgs as HitResultsEventArgs;
                var other = hitArgs.Defender;
                
                foreach (var buffRecord in activeBuffs) {
                    buffRecord.buffObject.OnEvent(BuffEvent.HasHitOther, entity, other, hitArgs);
                }
            }
            else if (eventId == DorvinoEvents.BadLuckChanged) {
                var badLuckArgs = eventArgs as QuantityEventArgs;
                // A change of zero or less is sent as BadLuckDecreased.
                if (badLuckArgs.Amount > 0) {
                    foreach (var buffRecord in activeBuffs) {
                        buffRecord.buffObject.OnEvent(BuffEvent.BadLuckIncreased, entity);
                    }
                }
                else {
                    foreach (var buffRecord in activeBuffs) {
                        buffRecord.buffObject.OnEvent(BuffEvent.BadLuckDecreased, entity);
                    }
                }
            }
            else if (eventId == DorvinoEvents.HasKilledOther) {
                var hitArgs = eventArgs as HitResultsEventArgs;
                // Kill events without hit results are dropped before any buff sees them.
                if (hitArgs == null) {
                    return;
                }
                var other = hitArgs.Defender;
                foreach (var buffRecord in activeBuffs) {
                    buffRecord.buffObject.OnEvent(BuffEvent.HasKilledOther, entity, other, hitArgs);
                }

                // Critical hits reach buffs here only as part of a kill, after HasKilledOther.
                if (hitArgs.IsCritical) {
                    foreach (var buffRecord in activeBuffs) {
                        buffRecord.buffObject.OnEvent(BuffEvent.HasDealtCritical, entity, other, hitArgs);
                    }
                }
            }
            else if (eventId == DorvinoEvents.HasKilledEnemy) {
                var hitArgs = eventArgs as HitResultsEventArgs;
                var other = hitArgs.Defender;
                foreach (var buffRecord in activeBuffs) {
                    buffRecord.buffObject.OnEvent(BuffEvent.HasKilledEnemy, entity, other, hitArgs);
                }
            }
            else if (eventId == DorvinoEvents.StartDodge) {
                foreach (var buffRecord in activeBuffs) {
                    buffRecord.buffObject.OnEvent(BuffEvent.UsedDodge, entity);
                }
            }
        }
        
        public override void OnUpdate() {
            
            // Check for movement
            var currentPosition = transform.position;
            // Moved fires at most once per frame, and only when the position actually changed
            // since the last recorded one.
            if ( currentPosition != lastFramePosition) {
                foreach (var buffRecord in activeBuffs) {
                    buffRecord.buffObject.OnEvent(BuffEvent.Moved, entity);
                }
                lastFramePosition = currentPosition;
            }


            
            // Apply all the new buffs
            worklist.Clear();
            // Queued records are taken out first, so buffs queued during OnApply wait for the next
            // frame.
            worklist.AddRange(queuedBuffs);
            queuedBuffs.Clear();
            foreach (var buffRecord in worklist) {
                // A queued record already marked for removal is skipped. It is never applied and
                // never reaches the active list.
                if (!buffRecord.KillOnNextUpdate) {
                    activeBuffs.Add(buffRecord);
                    buffRecord.buffObject.OnApply(entity);
                }
            }
            
            worklist.Clear();
            // Removal happens inside this pass, so it walks a copy of the active list.
            worklist.AddRange(activeBuffs);
            // Check and update all existing buffs
            foreach (var buffRecord in worklist) {
                if (buffRecord.KillOnNextUpdate) {
                    ExecuteKillBuff(buffRecord.buffObject);
                    activeBuffs.Remove(buffRecord);
                    continue;
                }
                
                // This Update is the only place timers tick. A buff first becomes active in this
                // same update, so it ticks right away.
                buffRecord.buffObject.OnEvent(BuffEvent.Update, entity);

                // The buff object may have been destroyed while handling its event. Its record is
                // then dropped without OnRemoved.
                if (buffRecord.buffObject == null) {
                    activeBuffs.Remove(buffRecord);
                    continue;
                }
                // Dead buffs get OnRemoved before destruction, so their effects can undo changes
                // on the target.
                if (!buffRecord.buffObject.IsAlive) {
                    ExecuteKillBuff(buffRecord.buffObject);
                    activeBuffs.Remove(buffRecord);
                }
            }

            worklist.Clear();
        }

        private void ExecuteKillBuff(Buff buff) {
            buff.OnRemoved(entity);
            GameObject.Destroy(buff.gameObject);
        }

        /// <summary>
        /// Pairs a spawned buff with the id of whatever added it, plus a deferred-removal flag that
        /// OnUpdate acts on.
        /// </summary>
        public class BuffRecord {
            public string sourceId;
            public Buff buffObject;
            public bool KillOnNextUpdate;

            public BuffRecord(Buff buff, string id) {
                buffObject = buff;
                sourceId = id;
                KillOnNextUpdate = false;
            }
        }

        /// <summary>
        /// Buffs are matched by Id. A single-instance buff already queued is refused. A
        /// ResetOnReapply buff that is already active is reset in place. A single-instance buff
        /// that is already active gets OnApply again, which rolls Probability again and restarts
        /// its effects. Only otherwise is a new copy spawned and queued. The method returns null
        /// whenever no new instance was created.
        /// </summary>
        public Buff AddBuff(Buff buffToAdd, string sourceId = null, float lifeTime = 0.0f) {
            // Make sure we don't apply all instances at the same time, its a bit useless.
            var queuedRecord = queuedBuffs.Find(x => x.buffObject.Id == buffToAdd.Id);
            // A queued non-single-instance buff still falls through, so stacking buffs can queuedRecord
            // several copies in one frame.
            if (queuedRecord != null && buffToAdd.SingleInstanceBuff) {
                // Already added, don't spam it.
                return null;
            }
            
        
            // Clearing the flag here cancels a removal requested earlier in the same frame.
            if (buffToAdd.ResetOnReapply) {
                var currentActive = activeBuffs.Find(x => x.buffObject.Id == buffToAdd.Id);
                if (currentActive != null) {
                    currentActive.KillOnNextUpdate = false;
                    currentActive.buffObject.ResetBuff();
                    return null;
                }
            }

            if (buffToAdd.SingleInstanceBuff) {
                var currentActive = activeBuffs.Find(x => x.buffObject.Id == buffToAdd.Id);
                if (currentActive != null) {
                    currentActive.KillOnNextUpdate = false;
                    // If the fresh roll fails, the existing buff is marked expired and removed on
                    // the next update.
                    currentActive.buffObject.OnApply(entity);
                    return null;
                }
            }
            
        
            // The prefab is spawned with buffsRoot passed as the parent.
            var go = buffToAdd.Spawn(buffsRoot);
            // A lifeTime of 0 keeps the prefab's own Lifetime.
            if (lifeTime != 0f) {
                go.Lifetime = lifeTime;
                
            }

            queuedBuffs.Add(new BuffRecord(go, sourceId));
            return go;
        }

        public delegate void CustomizeBuff(Buff buff);
        
        /// <summary>
        /// Customization runs only when AddBuff created a new instance. It runs before that
        /// instance is applied, because application waits for the next update.
        /// </summary>
        public void AddAndCustomizeBuff(Buff buffToAdd, CustomizeBuff customize, float lifeTime = 0.0f) {
            var buff = AddBuff(buffToAdd, null, lifeTime);
            if (buff) {
                customize(buff);
            }
        }

        /// <summary>
        /// Every matching record in both lists is marked. A null sourceId matches all buffs added
        /// without a source.
        /// </summary>
        public void RemoveBuffsFromSource(string sourceId) {
            foreach (var buffRecord in activeBuffs) {
                if (buffRecord.sourceId == sourceId) {
                    buffRecord.KillOnNextUpdate = true;
                }
            }
            foreach (var buffRecord in queuedBuffs) {
                if (buffRecord.sourceId == sourceId) {
                    buffRecord.KillOnNextUpdate = true;
                }
            }
        }

        /// <summary>
        /// Only the first unmarked match in each list is marked, so one call removes at most one
        /// active and one queued copy.
        /// </summary>
        public void RemoveBuff(string buffId) {
            foreach (var buffRecord in activeBuffs) {
                if (buffRecord.buffObject.Id == buffId && !buffRecord.KillOnNextUpdate) {
                    buffRecord.KillOnNextUpdate = true;
                    break;
                }
            }
            foreach (var buffRecord in queuedBuffs) {
                if (buffRecord.buffObject.Id == buffId && !buffRecord.KillOnNextUpdate) {
                    buffRecord.KillOnNextUpdate = true;
                    break;
                }
            }
        }


        /// <summary>
        /// Queued buffs count only after the next update moves them to the active list.
        /// </summary>
        public bool HasBuff(string buffId) {
            return activeBuffs.Find(x => x.buffObject != null && x.buffObject.Id == buffId) != null;
        }

        /// <summary>
        /// Permanent buffs survive, and queued buffs are left untouched.
        /// </summary>
        public void RemoveAllActiveBuffs() {
            foreach (var buffRecord in activeBuffs) {
                if (buffRecord.buffObject.EffectType != EffectType.EffectTypePermanent) {
                    buffRecord.KillOnNextUpdate = true;
                }
            }
        }

        /// <summary>
        /// The read-only wrapper still reflects later changes to the active list.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<BuffRecord> GetActiveBuffs() {
            return activeBuffs.AsReadOnly();
        }
    }
}
