/*
 * Turns an enemy into an ally for the buff's duration by rewriting its AI blackboard and,
 * optionally, its physics layer. OnApply first rejects targets tagged boss or charm_immune by
 * removing the buff from them. It then cancels the active move, points the blackboard's
 * target_layer at EnemyLayer and sets the leader variable to Leader. Unless AffectedByZaldezoCM is
 * set, it also moves the object to the Player layer. OnRemoved sets target_layer back to Player
 * and the object's layer to Enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.utils;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using NodeCanvas.Framework;
using DG.Tweening;

namespace dorvino.code.game.buffs.passives
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Friendly Buff")]
    class FriendlyBuff : BuffEffect
    {
        [HideInInspector] 
        public Entity Leader;
        public LayerMask EnemyLayer;
        public bool AffectedByZaldezoCM;
        
        [Strings.DorvinoProperty("dorvino.code.game.Strings+VFXNames.Values")]
        public string EffectName;
        
        public List<GameObject> VFX;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            // Immune targets remove this buff by its Id and return before anything else changes.
            if (buffTarget.Tags.HasAny("boss", "charm_immune"))
            {
                BuffHolder bh = buffTarget.GetComponent<BuffHolder>();
                if (bh)
                {
                    bh.RemoveBuff(Id);
                }
                return;
            }
            
            CombatMoves cm = buffTarget.GetComponent<CombatMoves>();
            if (cm)
            {
                cm.ForceCancelActiveMove(true);
            }

            Blackboard bb = buffTarget.GetComponent<Blackboard>();
            // Without a Blackboard, nothing further is changed and no status event is posted.
            if (!bb)
                return;
            
            bb.SetValue("target_layer", EnemyLayer);
            
            if (Leader)
            {
                Variable targetVar = bb.GetVariable("leader");
                if (targetVar != null)
                {
                    targetVar.value = Leader.transform;
                }
            }

            // When AffectedByZaldezoCM is true the entity keeps its layer, so the player's moves
            // still hit it.
            if (!AffectedByZaldezoCM)
            {
                buffTarget.gameObject.layer = LayerMask.NameToLayer("Player");
            }
            
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.NewStatusEffect,
                new StatusEffectEventArgs()
                {
                    Duration = buffDuration,
                    Entity = buffTarget,
                    EffectName = EffectName,
                    SourceID = GetInstanceID()
                });
            
            foreach (GameObject vfx in VFX)
            {
                vfx.Spawn(buffTarget.transform);
            }
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            Blackboard bb = buffTarget.GetComponent<Blackboard>();
            if (!bb)
                return;
            
            // NameToLayer returns a layer index, while target_layer holds a mask. If Player were
            // layer 8, the mask would be 1 << 8 = 256. EnemyLayer, in contrast, is already a mask.
            LayerMask targetLayer = 1 << LayerMask.NameToLayer("Player");
            bb.SetValue("target_layer", targetLayer);
            // The layer is set to Enemy whatever it was before, including when AffectedByZaldezoCM
            // kept it unchanged.
            buffTarget.gameObject.layer = LayerMask.NameToLayer("Enemy");
            
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RemoveStatusEffect,
                new RemoveStatusEffectEventArgs()
                {
                    Entity = buffTarget,
                    EffectName = EffectName,
                    SourceID = GetInstanceID()
                });
        }
    }
}
