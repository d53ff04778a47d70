/*
 * Handles an entity's death: on destruction it awards XP, drops loot scaled by the killer's
 * multipliers, shows corpse colliders and can remove the object at once. During the death
 * animation a coroutine polls whether the body's center sits over an environment gap and removes
 * the object if so. Removal waits an optional delay and gives up if the entity is still alive with
 * a CharacterState. It then plays a death effect at the vfx_burning bone when the object is
 * visible, and destroys the game object.
 */
using System;
using System.Collections;
using UnityEngine;
using dorvino.code.game;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.gameplay;
using dorvino.code.game.utils;
using dorvino.code.engine;
using Spine;
using Spine.Unity;

namespace dorvino.code.game.behaviours
{
	public class EntityDeath : DorvinoBehaviour
    {

        [Header("Delayed Death")]
        public bool AllowDestroyAfterDeath = false;
        public bool SkipDestroyVFX = false;
        [Header("Immediate Death")]
        public bool DestroyGO = false;
        [Header("Visual Effects")]
        public GameObject DeathVFX;
        public GameObject CorpseColliders;

        public bool CheckGroundWhenDying = true;


        string centerBoneName = "vfx_burning";
        public LootDropConfig DropLoot;
        public TagList DropTagOptions;
        Bone centerBone;
        SkeletonAnimation skeleton;

        // Reward Properties
        [Header("Rewards")]
        public bool AwardXP = true;
        public Vector2 DropOffset = Vector2.zero;

        bool doneCheckingGround;

        public override void Initialize()
        {
            base.Initialize();
            this.skeleton = entity.GetComponent<SkeletonAnimation>();
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
			{
				case DorvinoEvents.Destroyed:
                // Sets the entity's base time scale back to 1 on destruction.
                entity.TimeScaleBase = 1f;

                // Loot and XP spawn at the entity's own position plus DropOffset, so a position of
                // (4, 2) with an offset of (0, 1) gives (4, 3).
                Vector3 killerPosition = this.transform.position + (Vector3)this.DropOffset;

				// award the player XP
				CharacterStats myStats = this.GetComponent<CharacterStats>();
				if(AwardXP && myStats != null) {
					GameActions.AwardXP(killerPosition, myStats[Stat.XPValue]);
				}

				// Drop stuff as needed
				if(DropLoot)
                {
					EntityKilledEventArgs entityKilledEventArgs = eventArgs as EntityKilledEventArgs;
					// Multipliers stay at 1 unless the kill event names a killer that has
					// CharacterStats.
					float multiplierKopeks = 1f;
					float multiplierParts = 1f;

                    if(entityKilledEventArgs != null && entityKilledEventArgs.Killer != null) { 
						CharacterStats charstats = entityKilledEventArgs.Killer.GetComponent<CharacterStats>();
						if (charstats)
                        {
							multiplierKopeks = charstats[Stat.KopeksDropMultiplier];
							multiplierParts = charstats[Stat.BodyPartsDropMultiplier];
						}
					}
					DropLoot.DropItems(killerPosition, DropTagOptions, multiplierKopeks, multiplierParts);
				}

				CharacterState state = this.GetComponent<CharacterState>();
                if (state && !state.HasDeathDialogueOption && CorpseColliders)
                {
                    // Mathf.Sign turns facing into plus or minus 1 to mirror the colliders; a
                    // facing x of 0 counts as positive and gives 1.
                    CorpseColliders.transform.localScale = new Vector3(
                        Mathf.Sign(GetComponent<MovementData>().Facing.x), 
                        1.0f, 1.0f);
                    CorpseColliders.SetActive(true);
                }

				if(DestroyGO) {
					TryRemoveAfterDeath(0f);
				}

				break;

				case DorvinoEvents.AnimationEvent:
                    if(CheckGroundWhenDying) { 
						AnimationEventArgs aeArgs = eventArgs as AnimationEventArgs;

						if(aeArgs.AnimationName == "death")
						{
							if (aeArgs.AnimationEvent == "Start")
							{
								// Polling starts at the death animation's Start and stops at its
								// Complete, or earlier when a gap is found.
								doneCheckingGround = false;
								StartCoroutine(CheckGroundLoop(0.2f));
							}
							else if (aeArgs.AnimationEvent == "Complete")
							{
								doneCheckingGround = true;
							}
						}
					}
				break;

			}
		}

		public void TryRemoveAfterDeath(float delay)
        {
            // Removal happens only when AllowDestroyAfterDeath or DestroyGO is set; otherwise the
            // request is ignored.
            if (!AllowDestroyAfterDeath && !DestroyGO)
                return;

			StartCoroutine(RemoveAfterDeath(delay));
		}

        IEnumerator RemoveAfterDeath(float delay)
        {
			yield return new WaitForSeconds(delay);

            // A live entity with a CharacterState cancels removal, while an entity without a
            // CharacterState is removed even if alive.
            if (entity != null && 
                !entity.IsDead && 
                GetComponent<CharacterState>() != null)
            {
                // if the entity is not dead, and we are not in the middle of
                // respawn (which has death animations)
                // cancel this request.
                yield break;
            }


            GameObject deathVfx = DeathVFX;
			// Falls back to the global death effect when none is assigned; with neither, the
			// object is destroyed without an effect.
			if(deathVfx == null && Globals.Instance != null)
            {
				deathVfx = Globals.Instance.GameFeelTweakables.deathVfx;
			}

            bool isVisible = true;
            Renderer renderer = GetComponent<Renderer>();

            if (renderer != null) { 
                isVisible = renderer.isVisible;
            }
            if ((deathVfx != null))
            {
                // The effect plays only for a visible renderer, and an object without a Renderer
                // counts as visible.
                if (isVisible && !SkipDestroyVFX)
                {
                    if (!DestroyGO)
                    {
                        // randomize only if it is not destroying (death is part of battle)
                        float waitOffset = UnityEngine.Random.Range(0f, 1f);
                        yield return new WaitForSeconds(waitOffset);
                    }

                    GameObject vfxGO = deathVfx.Spawn();
                    Vector3 groundPoint = entity.transform.position;

                    if (skeleton != null)
                    {
                        centerBone = skeleton.skeleton.FindBone(centerBoneName);

                        if (centerBone != null)
                        {
                            // switch to skeleton root bone
                            groundPoint = centerBone.GetWorldPosition(entity.transform);
                        }

                    }
                    vfxGO.transform.position = groundPoint;
                    // Waits 0.3 seconds after spawning the effect before destroying this object.
                    yield return new WaitForSeconds(0.3f);
                }
            }

            if (this.gameObject != null)
            {
                Destroy(this.gameObject);
            }
        }

        IEnumerator CheckGroundLoop(float timeSpan)
        {
            // Builds a single-bit mask from the EnvironmentGap layer index.
            LayerMask gapLayer = 1 << LayerMask.NameToLayer("EnvironmentGap");
            Vector3 groundPoint = entity.transform.position;

            while (!doneCheckingGround)
            {
                if (skeleton != null) {
                    centerBone = skeleton.skeleton.FindBone(centerBoneName);

                    if (centerBone != null)
                    {
                        // switch to skeleton root bone
                        groundPoint = centerBone.GetWorldPosition(entity.transform);
                    }

                }

				// A 0.5-unit circle at the body's center, re-read from the bone on each pass,
				// detects a gap under the corpse.
				Collider2D overlap = Physics2D.OverlapCircle(groundPoint, 0.5f, gapLayer);
				if (overlap)
				{
					doneCheckingGround = true;
					// Setting the flag first ends the loop after this pass; removal still needs
					// one of the destroy flags.
					TryRemoveAfterDeath(0f);
				}

				yield return new WaitForSeconds(timeSpan);
            }
        }
	}
}
