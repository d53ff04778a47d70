/*
 * Teleports the boss to one of its dancing weapons and takes up that weapon. At the Start event of
 * either teleport start animation, it picks a weapon nearest to or furthest from Players[0],
 * depending on CurrentTeleportType, and spawns VFX at both ends. At Complete it checks that the
 * weapon is still alive. If it is, the boss drops the weapon it was holding as a new dancing
 * weapon at its old spot, posts a position change to the target, takes the target's skin and
 * weapon type, kills the target and plays the matching end animation. If not, the boss is killed
 * when its own willpower is gone, or else just plays the end animation in place.
 */
using Rewired;
using Spine.Unity;
using static dorvino.code.game.Strings;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using static dorvino.code.game.behaviours.KoscheiBehaviour;

namespace dorvino.code.game.combat.moves
{
    public class CM_KoscheiTeleportToWeapon : CombatMoveScript
    {
        /// <summary>
        /// TeleportTypeFurthestWeapon picks the weapon furthest from the player; any other value
        /// picks the nearest.
        /// </summary>
        public TeleportType CurrentTeleportType = TeleportType.TeleportTypeFurthestWeapon;
        public GameObject TeleportationVFX;
        /// <summary>
        /// Chosen at Start and checked again at Complete, since the weapon can be destroyed or
        /// beaten in between.
        /// </summary>
        private GameObject targetWeapon;

        /// <summary>
        /// Prefabs for the weapon the boss drops when it swaps, one for each KoscheiWeaponType case
        /// in SpawnEquipedWeapon.
        /// </summary>
        public GameObject AxeEntity;
        public GameObject ShortswordEntity;
        public GameObject LongswordEntity;
        public GameObject MaceEntity;

        private KoscheiBehaviour koscheiBehaviour;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            // Cached because SpawnEquipedWeapon reads CurrentWeapon from it and ChangeKsocheiSkin
            // writes it.
            koscheiBehaviour = sourceEntity.GetComponent<KoscheiBehaviour>();
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (animationName == "teleport_start" || animationName == "near_death_teleport_start")
            {
                if (eventName == "Start")
                {
                    targetWeapon = GetAvailableWeapon();
                    // No VFX is spawned when there is no live weapon; the Complete branch then
                    // takes the destroyed-weapon path.
                    if (targetWeapon)
                    {
                        SpawnTeleportVFX();
                    }
                }
            }

            if (animationName == "teleport_start" || animationName == "near_death_teleport_start")
            {
                if (eventName == "Complete")
                {
                    // Unity's overloaded null check also treats a destroyed weapon object as null.
                    if (targetWeapon != null)
                    {
                        var weaponStats = targetWeapon.GetComponent<CharacterStats>();
                        // Willpower at or below zero means the weapon was beaten during the
                        // teleport, and it is handled like a missing weapon.
                        if(weaponStats.CurrentWillpower > 0)
                        {
                            // Order matters. SpawnEquipedWeapon reads CurrentWeapon and the
                            // caster's position before ChangeKsocheiSkin overwrites the weapon
                            // type and before the PositionChanged event is posted, so the old
                            // weapon is dropped where the boss stood.
                            SpawnEquipedWeapon();
                            sourceEntity.PostSelfEvent(DorvinoEvents.PositionChanged, new MovementChangedEventArgs { Position = targetWeapon.transform.position });
                            ChangeKsocheiSkin();
                            // The target weapon is killed only after the boss has taken its
                            // position and type.
                            targetWeapon.GetComponent<CharacterStats>().ForceKillEnemy();
                            // The end animation mirrors the start: teleport_start leads to
                            // teleport_end, and near_death_teleport_start leads to
                            // near_death_teleport_end.
                            var animToChange = animationName == "teleport_start" ? "teleport_end" : "near_death_teleport_end";
                            ChangeEntityAnimation(animToChange, false);
                        }
                        else
                        {
                            WeaponWasDestroyedWhileTeleporting(animationName);
                        }
                    }
                    else
                    {
                        WeaponWasDestroyedWhileTeleporting(animationName);
                    }
                }
            }
        }

        private void SpawnTeleportVFX()
        {
            // The first effect is parented to the target weapon so it follows the weapon while the
            // start animation plays; the second stays at the boss's departure point.
            var vfx = ObjectPoolExtensions.Spawn(TeleportationVFX);
            vfx.transform.position = targetWeapon.transform.position;
            vfx.transform.parent = targetWeapon.transform;

            var vfx2 = ObjectPoolExtensions.Spawn(TeleportationVFX);
            vfx2.transform.position = sourceEntity.transform.position;
        }

        private void ChangeKsocheiSkin()
        {
            var playback = sourceEntity.GetComponent<AnimationPlayback>();
            var skeleton = playback.CurrentSkeleton;


            // Weapon types outside these four cases leave both the skin and CurrentWeapon
            // unchanged.
            switch (targetWeapon.GetComponent<KoscheiWeaponBehaviour>().WeaponType)
            {
                case KoscheiWeaponType.KoscheiWeaponTypeAxe:
                    skeleton.skeleton.SetSkin("axe");
                    koscheiBehaviour.CurrentWeapon = KoscheiWeaponType.KoscheiWeaponTypeAxe;
                    break;
                case KoscheiWeaponType.KoscheiWeaponTypeMace:
                    skeleton.skeleton.SetSkin("mace");
                    koscheiBehaviour.CurrentWeapon = KoscheiWeaponType.KoscheiWeaponTypeMace;
                    break;
                case KoscheiWeaponType.KoscheiWeaponTypeLongsword:
                    skeleton.skeleton.SetSkin("longsword");
                    koscheiBehaviour.CurrentWeapon = KoscheiWeaponType.KoscheiWeaponTypeLongsword;
                    break;
                case KoscheiWeaponType.KoscheiWeaponTypeShortsword:
                    skeleton.skeleton.SetSkin("shortsword");
                    koscheiBehaviour.CurrentWeapon = KoscheiWeaponType.KoscheiWeaponTypeShortsword;
                    break;
            }
        }

        private void WeaponWasDestroyedWhileTeleporting(string animationName)
        {
            var stats = sourceEntity.GetComponent<KoscheiStats>();
            // When the boss has no willpower left, the teleport ends in its death and no end
            // animation is played.
            if (stats.CurrentWillpower <= 0)
            {
                //KOSCHEI DEATH      
                stats.ForceKillEnemy();
            }
            else
            {                
                var animToChange = animationName == "teleport_start" ? "teleport_end" : "near_death_teleport_end";
                ChangeEntityAnimation(animToChange, false);
            }
        }

        private void SpawnEquipedWeapon()
        {
            // This reads the type the boss held before the swap; a type outside the four cases
            // spawns nothing.
            var weaponType = koscheiBehaviour.CurrentWeapon;
            switch (weaponType)
            {
                case KoscheiWeaponType.KoscheiWeaponTypeAxe:
                    GameObject axe = ObjectPoolExtensions.Spawn(AxeEntity);
                    axe.transform.position = sourceEntity.transform.position;
                    // Handed to KoscheiBehaviour through AddDancingWeapon, the same call
                    // CM_KoscheiSpawnWeapons uses for its summoned weapons.
                    koscheiBehaviour.AddDancingWeapon(axe);
                    break;
                case KoscheiWeaponType.KoscheiWeaponTypeMace:
                    GameObject mace = ObjectPoolExtensions.Spawn(MaceEntity);
                    mace.transform.position = sourceEntity.transform.position;
                    koscheiBehaviour.AddDancingWeapon(mace);
                    break;
                case KoscheiWeaponType.KoscheiWeaponTypeLongsword:
                    GameObject longsword = ObjectPoolExtensions.Spawn(LongswordEntity);
                    longsword.transform.position = sourceEntity.transform.position;
                    koscheiBehaviour.AddDancingWeapon(longsword);
                    break;
                case KoscheiWeaponType.KoscheiWeaponTypeShortsword:
                    GameObject shortsword = ObjectPoolExtensions.Spawn(ShortswordEntity);
                    shortsword.transform.position = sourceEntity.transform.position;
                    koscheiBehaviour.AddDancingWeapon(shortsword);
                    break;
            }
        }

        private GameObject GetAvailableWeapon()
        {
            GameObject currentClosestWeapon = null;
            var distance = 0f;
            // This local lookup shadows the cached field, so the search works even before
            // OnCombatMoveStart has run.
            var koscheiBehaviour = sourceEntity.GetComponent<KoscheiBehaviour>();
            foreach (var weapon in koscheiBehaviour.DancingWeapons)
            {
                // Destroyed or null entries in the list are skipped.
                if (weapon)
                {
                    if(currentClosestWeapon == null)
                    {
                        distance = Vector2.Distance(weapon.transform.position, Globals.Instance.CurentGameState.Players[0].transform.position);
                        currentClosestWeapon = weapon;
                    }
                    else
                    {
                        var tempDist = Vector2.Distance(weapon.transform.position, Globals.Instance.CurentGameState.Players[0].transform.position);
                        // A weapon replaces the current pick only when strictly further for the
                        // furthest type, or strictly nearer otherwise, so ties keep the earlier
                        // entry. Distances 2, 5 and 3 give 5 for furthest and 2 otherwise.
                        var distanceCheck = CurrentTeleportType != TeleportType.TeleportTypeFurthestWeapon ? distance > tempDist : distance < tempDist;
                        if (distanceCheck)
                        {
                            distance = tempDist;
                            currentClosestWeapon = weapon;
                        }
                    }
                }
                
            }
            // Returns null when the list holds no live weapon.
            return currentClosestWeapon;
        }
    }
}
