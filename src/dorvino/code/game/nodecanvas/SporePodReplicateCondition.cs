/*
 * Condition that limits spore pod spreading. It gathers entities on EnemyLayer within
 * RadiusToCheck of the agent and counts those tagged spore_pod. It passes while that count stays
 * below MaxCloseSpores. OnInit creates the result list once, and every check clears and reuses it.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;


namespace dorvino.code.game.nodecanvas
{

    [Name("Spore Can Replicate")]
    [Category("Dorvino")]
    [Icon("dorvino")]
    public class SporePodReplicateCondition : ConditionTask
    {
        /// <summary>
        /// Scratch buffer that DorvinoPhysics fills on each check.
        /// </summary>
        List<Entity> checkCloseSpore;

        [RequiredField]
        public float RadiusToCheck = 3f;
        [RequiredField]
        public int MaxCloseSpores = 3;
        public LayerMask EnemyLayer;

        protected override string OnInit()
        {
            // The list is created only if it is missing, so an existing one is kept and reused.
            if(checkCloseSpore == null)
            {
                checkCloseSpore = new List<Entity>();
            }

            return base.OnInit();
        }

        protected override bool OnCheck()
        {
            // Emptied first so that entities from the previous check are not counted.
            checkCloseSpore.Clear();
            DorvinoPhysics.GetEntitiesInRange(agent.transform.position, RadiusToCheck, EnemyLayer, checkCloseSpore);

            int sporeCount = 0;
            foreach(Entity entity in checkCloseSpore)
            {
                if (entity.HasTag("spore_pod"))
                {
                    sporeCount++;
                }
            }
            // With MaxCloseSpores set to 3, two nearby pods pass and a third pod makes the check
            // fail.
            return sporeCount < MaxCloseSpores;
        }
    }
} 
