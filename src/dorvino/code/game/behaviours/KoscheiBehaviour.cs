/*
 * Controls the Koschei boss from dialogue trigger to death. Dialogue triggers start the fight,
 * weaken him, skip loot, kill him, swap his skin or teleport him away. Hit events flash the
 * shield, animation events toggle the shield and refill his stats after a near-death teleport, and
 * death picks the follow-up dialogue or quest summary before teleporting out. It also keeps the
 * dancing-weapon list that KoscheiStats consults to decide between teleport and death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using PixelCrushers.DialogueSystem;
using Spine;
using UnityEngine;
using Spine.Unity;

using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class KoscheiBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public KoscheiWeaponType CurrentWeapon;
        //For aura and spawning
        public KoscheiShieldBehaviour KoscheiShieldBehaviour;

        [Header("Post Death Teleport Values")]
        public GameObject teleportVFX;
        public GameObject vanishPuffVFX;
        public string QuestId;
        public string SummaryId;

        /// <summary>
        /// Registered dancing weapons; destroyed ones stay as null entries until
        /// GetDancingWeaponsCount prunes them.
        /// </summary>
        private List<GameObject> DancingWeaponRoot;

        public float waitForTeleportRing = 2.0f;
        public float waitForVanish = 2.0f;
        //For death
        private CharacterStats characterStats;
        public EntityDeath entityDeath;
        //To disable
        public MonoBehaviour[] attackComponents;
        public GameObject DialogueSysRoot;
        
        /// <summary>
        /// Set by the handicap trigger and never cleared here. It stops shield toggling, the
        /// post-teleport refill and new weapon registration, and it routes death to the box
        /// dialogue.
        /// </summary>
        private bool isHandicapped = false;

        private void Start()
        {
            DancingWeaponRoot = new List<GameObject>();
            
            characterStats = GetComponent<CharacterStats>();
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
              case DorvinoEvents.Hit:
                    OnHitHandler(eventArgs);
                    break;

              case DorvinoEvents.AnimationEvent:
                    OnAnimationHandler(eventArgs);
                    break;

              case DorvinoEvents.Destroyed:
                    OnKilledHandler(eventArgs);
                    break;
            }
        }

        /// <summary>
        /// Only parameters[0] is read, so at least one parameter is required. Each key is a
        /// substring test in its own if, so a string containing several keys runs each matching
        /// action in the order written.
        /// </summary>
        public void Trigger(params string[] parameters)
        {
            if (parameters[0].Contains("fight"))
            {
                Fight();
            }
            if (parameters[0].Contains("teleport"))
            {
                StartCoroutine(PlayTeleportAnimation());
            }
            if (parameters[0].Contains("disableLootDrop"))
            {
                entityDeath.DropLoot = null;
            }
            if (parameters[0].Contains("handicapKoschei"))
            {
                isHandicapped = true;
                characterStats.CurrentWillpower = 5;
                characterStats.CurrentStamina = 5;
            }
            if (parameters[0].Contains("killKoschei"))
            {
                this.GetComponent<KoscheiStats>().ForceKillEnemy();
            }
            if (parameters[0].Contains("change_skin"))
            {
                var skele = this.GetComponent<AnimationPlayback>().CurrentSkeleton.Skeleton;
                skele.SetSkin("no_crown");
                skele.SetSlotsToSetupPose();
            }
        }

        /// <summary>
        /// With the default 2 and 2 seconds, the teleport ring appears after 2 seconds and the
        /// parent object is hidden 2 seconds later.
        /// </summary>
        private IEnumerator PlayTeleportAnimation()
        {
            yield return new WaitForSeconds(waitForTeleportRing);
            Teleport();

            yield return new WaitForSeconds(waitForVanish);
            Vanish();
        }

        private void Teleport()
        {
            // The VFX is parented to Koschei and then moved onto his position.
            GameObject vfx = Instantiate(teleportVFX, transform, true);
            vfx.transform.position = transform.position;
        }

        private void Fight()
        {
            DialogueSysRoot.SetActive(false);
            entity.MovementEnable(true);
            // Each attack component's enabled flag is flipped rather than set, so the result
            // depends on its starting state and a second call would undo it.
            for (int i = 0; i < attackComponents.Length; i++)
            {
                attackComponents[i].enabled = !attackComponents[i].enabled;
            }

            gameObject.layer = LayerMask.NameToLayer("Enemy");

            // Koschei must sit under a DorvinoRoom; a combat encounter starts only if the room has
            // one among its children.
            DorvinoRoom dorvinoRoom = GetComponentInParent<DorvinoRoom>();
            CombatEncounter _combatEncounter = dorvinoRoom.GetComponentInChildren<CombatEncounter>();

            if (_combatEncounter != null)
            {
                _combatEncounter.StartNPCCombat(transform);
            }
        }

        private void Vanish()
        {
            transform.parent.gameObject.SetActive(false);
            vanishPuffVFX.Spawn();
        }

        private void SetStoryFlag()
        {
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("koschei", "destroyed", "true");
        }

        

        private void EnableBoxDialogue()
        {
            // Finds the actor registered as KoscheiBox with the Dialogue System and makes it glow.
            // It then activates that actor's sibling named dialogue_encounter.
            Transform KoscheiBox = PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform("KoscheiBox");
            KoscheiBox.GetComponent<KoscheiBoxBehaviour>().SetGlow();

            Transform encounter = KoscheiBox.parent.Find("dialogue_encounter");
            encounter.gameObject.SetActive(true);
        }

        #region Events
        /// <summary>
        /// A handicapped Koschei hands over to the box dialogue instead of setting the quest
        /// summary. In both cases the shield drops, the teleport-out sequence starts and the
        /// destroyed flag is set.
        /// </summary>
        private void OnKilledHandler(DorvinoEventArgs eventArgs)
        {
            if (isHandicapped)
            {
                EnableBoxDialogue();
            }
            else
            {
                DorvinoGame.CurrentGame.Narrative.SetQuestSummary(QuestId, SummaryId);
            }
            
            KoscheiShieldBehaviour.EnableShield(false);
            StartCoroutine(PlayTeleportAnimation());
            SetStoryFlag();
        }

        private void OnHitHandler(DorvinoEventArgs eventArgs)
        {
            KoscheiShieldBehaviour.ShieldHit();
        }

        private void OnAnimationHandler(DorvinoEventArgs eventArgs)
        {
            AnimationEventArgs animationEventArgs = eventArgs as AnimationEventArgs;

            // A Hurtbox event with a nonzero IntParam drops the shield and a zero IntParam raises
            // it, except during death or while handicapped.
            if (animationEventArgs.AnimationName != "death" && animationEventArgs.AnimationEvent == "Hurtbox")
            {
                if (!isHandicapped)
                {
                    KoscheiShieldBehaviour.EnableShield(!Convert.ToBoolean(animationEventArgs.IntParam));
                }
            }
            else if (animationEventArgs.AnimationName == "near_death_teleport_end" && animationEventArgs.AnimationEvent == "Start")
            {
                if (!isHandicapped)
                {
                    // When the near-death teleport ends, willpower and stamina refill to their
                    // maximums and the boss health bar is posted again.
                    characterStats.CurrentWillpower = characterStats[Stat.MaxWillpower];
                    characterStats.CurrentStamina = characterStats[Stat.MaxStamina];

                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowBossHealthBar, new ShowBossHealthBarEventArgs() { Entity = entity, CharStats = characterStats });
                }
            }
        }
        #endregion

        #region Dancing weapons
        public ReadOnlyCollection<GameObject> DancingWeapons
        {
            get { return DancingWeaponRoot.AsReadOnly(); }
        }

        /// <summary>
        /// Weapons offered while handicapped are ignored; the list is created here if this runs
        /// before Start.
        /// </summary>
        public void AddDancingWeapon(GameObject DancingWeapon)
        {
            if (isHandicapped)
            {
                return;
            }
            
            if (DancingWeaponRoot == null)
            {
                DancingWeaponRoot = new List<GameObject>();
            }

            DancingWeaponRoot.Add(DancingWeapon);
        }

        public int GetDancingWeaponsCount()
        {
            if (DancingWeaponRoot == null)
            {
                return 0;
            }

            // Walks backwards so RemoveAt does not shift entries not yet visited, and Unity's null
            // check also catches destroyed objects. Example: [a, destroyed, b] becomes [a, b] and
            // returns 2.
            for (int i = DancingWeaponRoot.Count - 1; i >= 0; i--)
            {
                if (DancingWeaponRoot[i] == null)
                {
                    DancingWeaponRoot.RemoveAt(i);
                }
            }

            return DancingWeaponRoot.Count;
        }
        #endregion
    }
}
