/*
 * Gives the bandit a second life. The first Destroyed event on its own entity cancels the death,
 * opens a dialogue encounter and resets the parent combat encounter's triggers. It also restores
 * stamina, clears combat moves and returns the bandit to where it stood at Start. A dialogue
 * trigger containing "spawn_doll" spawns the doll prefab at its spawn point.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.components;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    // This behaviour needs the Entity component (Triggered Actor), PixelCrushers WhoAmI
    public class CrowBanditBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        private CharacterStats characterStats;
        private MovementData move;
        private CombatMoves combat;
        private float maxStamina;
        private float thresholdStamina;
        private Vector3 initialSpot;

        private bool firstDeath = true;

        public GameObject doll;
        public Transform dollSpawnPoint;
        public GameObject dialEnc;

        private void Start()
        {
            this.characterStats = this.GetComponent<CharacterStats>();
            this.move = this.GetComponent<MovementData>();
            this.combat = this.GetComponent<CombatMoves>();
            // The stamina at Start is taken as the maximum that the revival restores, and
            // thresholdStamina is 30% of it, so 100 gives 30.
            this.maxStamina = characterStats.CurrentStamina;
            this.thresholdStamina = 0.3f * maxStamina;
            // The spawn position is remembered here and used as the teleport target after the
            // first death.
            this.initialSpot = transform.position;
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            // Always call the super method first
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId == DorvinoEvents.Destroyed)
            {
                if (firstDeath)
                {
                    dialEnc.SetActive(true);

                    CombatEncounter ce = this.GetComponentInParent<CombatEncounter>();
                    ce.ResetTriggers();

                    //Reset stamina
                    characterStats.CurrentStamina = maxStamina;

                    //Flush buffered moves
                    this.combat.FlushBufferedMoves();
                    this.combat.ForceCancelActiveMove(true);

                    // Then teleport back to initialSpot
                    this.move.ForceSetPosition(this.initialSpot);

                    //Make character not dead anymore
                    this.Entity.IsDead = false;

                    // Clearing this flag makes a second Destroyed event skip the whole revival
                    // block.
                    firstDeath = false;

                    this.GetComponent<EntityDeath>().AllowDestroyAfterDeath = true;
                }
            }
        }

        public void Trigger(params string[] parameters)
        {
            // This is a substring match on the first parameter, so the array must hold at least
            // one element.
            if (parameters[0].Contains("spawn_doll"))
            {
                doll.Spawn(dollSpawnPoint);
            }
        }
    }
}
