/*
 * Controls an enemy that hops between puddle child objects. Until puddles are found, each update
 * detaches children whose names contain mama_puddle so they stay put when the enemy moves. On a
 * sensor detection every puddle plays the spawn animation with puff and splash effects, the enemy
 * moves to a different random puddle, and an unhide combat move runs against the blackboard's
 * target layer. On destruction every puddle plays its death animation.
 */
using NodeCanvas.Framework;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.combat;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.behaviours
{
    class VodyanoyMama : DorvinoBehaviour
    {
        [DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string SpawnCombatMove;

        public GameObject VFXPuddlePuff;
        public GameObject VFXPuddleSplash;

        /// <summary>
        /// Filled once by TryToGetPuddles; currentPuddle and CurrentPuddle are indices into it.
        /// </summary>
        private List<Transform> puddles;
        private CombatMoves combatMoves;
        private int currentPuddle;
        private bool puddlesSpawned;
        public int CurrentPuddle => currentPuddle;

        public override void GetReferences()
        {
            base.GetReferences();
            puddles = new List<Transform>();
            combatMoves = GetComponent<CombatMoves>();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (!puddlesSpawned)
            {
                TryToGetPuddles();
            }
        }

        private void TryToGetPuddles()
        {
            // Only direct children are checked.
            foreach (Transform t in transform)
            {
                if (t.name.Contains("mama_puddle"))
                {
                    puddles.Add(t);
                }
            }

            if (puddles.Count > 0)
            {
                foreach (Transform p in puddles)
                {
                    // Reads the enemy's scale before detaching and applies it as the puddle's own
                    // scale.
                    Vector3 scale = p.transform.parent.localScale;
                    p.transform.SetParent(null);
                    p.transform.localScale = scale;
                }
                puddlesSpawned = true;
            }
        }

        private void ChooseRandomPuddle()
        {
            // With fewer than two puddles no different choice exists, so the index stays as it is.
            if (puddles.Count < 2)
            {
                return;
            }
            int previousPuddle = currentPuddle;
            // Rerolls until the index changes; with three puddles and current index 1, only 0 or 2
            // ends the loop.
            while (previousPuddle == currentPuddle)
            {
                currentPuddle = Random.Range(0, puddles.Count);
            }
        }

        public void MoveToNewPuddle()
        {
            ChooseRandomPuddle();
            // Requires at least one found puddle; the enemy's position is set through a
            // PositionChanged self event.
            entity.PostSelfEvent(DorvinoEvents.PositionChanged, new MovementChangedEventArgs { Position = puddles[currentPuddle].position });
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId)
            {
                case DorvinoEvents.SensorEnter:
                    OnEnemyDetected(eventArgs);
                    break;
                case DorvinoEvents.Destroyed:
                    this.DestroyPuddles();
                    break;
            }
        }

        private void DestroyPuddles()
        {
            foreach(var p in puddles)
            {
                // Each puddle must carry an Entity component, here and in OnEnemyDetected.
                p.GetComponent<Entity>().PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "death", Loop = false });
            }
        }

        private void OnEnemyDetected(DorvinoEventArgs eventArgs)
        {
            // Detections before the puddles are found are ignored.
            if (!puddlesSpawned) return;

            foreach (Transform puddle in puddles)
            {
                puddle.SetParent(null, true);
                var pEntity = puddle.GetComponent<Entity>();
                pEntity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = SpawnCombatMove, Loop = false });
                // Effects are spawned as puddle children at local zero, so they sit centred on and
                // follow each puddle.
                GameObject vfxPuddlePuff = VFXPuddlePuff.Spawn();
                vfxPuddlePuff.transform.SetParent(puddle);
                vfxPuddlePuff.transform.localPosition = Vector2.zero;


                GameObject vfxPuddleSplash = VFXPuddleSplash.Spawn();
                vfxPuddleSplash.transform.SetParent(puddle);
                vfxPuddleSplash.transform.localPosition = Vector2.zero;
            }

            MoveToNewPuddle();
            {
                Blackboard bb = this.GetComponent<Blackboard>();
                {
                    var playerLayerMask = bb.GetValue<LayerMask>("target_layer");
                    combatMoves.ExecuteCombatMove("Vodyanoy Mama Spawn", "unhide", playerLayerMask);
                }
            }
        }
    }
}
