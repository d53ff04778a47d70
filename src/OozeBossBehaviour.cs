/*
 * Runs a six-part boss that is drawn by stacking one Spine skin per living part, and that splits
 * apart and reunites. Hits taken while united add to currentDamage; at DamageLimit, with fewer
 * than MaxNoOfSplits splits, Split makes it ignore damage and play "split", and when that
 * animation completes its collider, movement, behaviour tree and renderer are hidden. A reunite
 * timer, or an EntityKilled event for a living part's TargetEntity, calls ReuniteBoss, which posts
 * OozeBossReunite, shows the boss after 0.4 seconds and plays "rise"; when "rise" completes, the
 * buffs for the current split level are applied. A primary ranged hit from a DMG_FlyingHammer is
 * swallowed and held until another hit, a split or the boss's death releases it.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;
using dorvino.libs.yagaspineextensions;

/// <summary>
/// Pairs a part type with the entity that currently stands for it; once isAlive is false, the part
/// is no longer drawn or counted for attacks.
/// </summary>
public class BossPart
{
    /// <summary>
    /// Stays null until assigned outside this class. GetAvailableBossPart only returns parts where
    /// it is still null, and EntityKilledEvent matches killed entities against it.
    /// </summary>
    public Entity TargetEntity;
    public BossPartType BossPartType;
    public bool isAlive = true;
}

public class OozeBossBehaviour : DorvinoBehaviour
{
    [Header("Hammer Swallowing")]

    public GameObject PuffVFX;

    [Header("Trail")]

    public GameObject GooTrail;
    /// <summary>
    /// SpawnTrail drops a trail object once either of these thresholds is passed: more than
    /// GooTimer of game time, or more than GooDistance of movement, since the last drop.
    /// </summary>
    public float GooTimer = 2;
    public float GooDistance = 2;

    /// <summary>
    /// Split is only triggered while currentSplit is below this value, so with 3 the boss can split
    /// at most three times.
    /// </summary>
    [Header("Splits")]

    public int MaxNoOfSplits = 3;

    /// <summary>
    /// This is the damage that must build up since the start of the fight or the last split before
    /// Split fires; Split resets the running total to zero.
    /// </summary>
    [Header("Split Damage Limit")]

    public float DamageLimit = 200.0f;

    /// <summary>
    /// This is the game time the boss may stay split before CheckReuniteConditions reunites it on
    /// its own.
    /// </summary>
    [Header("Reunite Time Limit")]

    public float ReuniteTimeLimit = 200.0f;

    /// <summary>
    /// ApplyReunitedBuffs uses the Boss lists, where currentSplit 1, 2 and 3 pick LVL_1, LVL_2 and
    /// LVL_3. GetBodyPartsCurrentBuffs returns the Part lists, where split 2 gives LVL_1 and split
    /// 3 gives LVL_2.
    /// </summary>
    [Header("Splits Buffs")]

    public List<Buff> Part_Buffs_LVL_1;
    public List<Buff> Part_Buffs_LVL_2;

    public List<Buff> Boss_Buffs_LVL_1;
    public List<Buff> Boss_Buffs_LVL_2;
    public List<Buff> Boss_Buffs_LVL_3;

    [Header("Components")]

    public Collider2D OozeBossCollider;
    public MoveBehaviour MoveBehaviour;
    public NodeCanvas.BehaviourTrees.BehaviourTreeOwner BehaviourTree;
    public MeshRenderer MeshRenderer;
    public Spine.Unity.SkeletonAnimation SkeletonComponent;
    public BuffHolder BuffHolder;
    public CharacterStats BossCharacterStats;

    /// <summary>
    /// Split sets this to Split and ReuniteBoss sets it to United. Hits and trail spawning only act
    /// while United, and the reunite timer only runs while Split.
    /// </summary>
    private OozeBossState OozeBossState;
    /// <summary>
    /// This delegate is cached once in GetReferences and then passed every frame to
    /// ProcessPersistentEvents.
    /// </summary>
    private DorvinoBusSystem.FrameEventCallback HandleEntityKilledEvent_cb;
    private string UniqueName = string.Empty;
    private float splitTimelapse;
    private float reuniteTimelapse;
    private float currentDamage;
    private float trailTimelapse;
    private int currentSplit;
    /// <summary>
    /// This holds the position of the last trail drop. SpawnTrail measures GooDistance from it.
    /// </summary>
    private Vector2 initialPos;
    private List<BossPart> bodyPartList;
    private CombatMoves cm;
    private bool hasSwallowedHammer;
    /// <summary>
    /// Holds the single hammer currently inside the boss, or null. hasSwallowedHammer tracks it so
    /// that HideMissingParts can pick the belly skin.
    /// </summary>
    private DMG_FlyingHammer innerHammer;

    private void Start()
    {
        // The list stays null until Start runs. HasAvailableAttack returns false before then, but
        // the other part queries need the list to exist.
        bodyPartList = new List<BossPart>();
        bodyPartList.Add(new BossPart()
        {
            isAlive = true,
            BossPartType = BossPartType.BossPartTypeHead1,
        });
        bodyPartList.Add(new BossPart()
        {
            isAlive = true,
            BossPartType = BossPartType.BossPartTypeHead2,
        });
        bodyPartList.Add(new BossPart()
        {
            isAlive = true,
            BossPartType = BossPartType.BossPartTypeHead3,
        });
        bodyPartList.Add(new BossPart()
        {
            isAlive = true,
            BossPartType = BossPartType.BossPartTypeArm1,
        });
        bodyPartList.Add(new BossPart()
        {
            isAlive = true,
            BossPartType = BossPartType.BossPartTypeArm2,
        });
        bodyPartList.Add(new BossPart()
        {
            isAlive = true,
            BossPartType = BossPartType.BossPartTypeSpiky,
        });

        // Builds the skin with all six parts alive before the boss is first seen.
        HideMissingParts();
    }

    public override void GetReferences()
    {
        base.GetReferences();

        UniqueName = EntityId.ToString();
        cm = GetComponent<CombatMoves>();

        HandleEntityKilledEvent_cb = EntityKilledEvent;
        initialPos = transform.position;

        // This ensures that a boss starts out able to take damage. Split turns damage back off
        // while the boss is apart.
        BossCharacterStats.IgnoreDamage = false;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Each frame, EntityKilled events keyed by this entity's UniqueName are handed to
        // EntityKilledEvent before the reunite timer and trail run.
        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, UniqueName, HandleEntityKilledEvent_cb);
        CheckReuniteConditions();
        SpawnTrail();
    }

    #region Event Handling

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        base.OnSelfEvent(eventId, eventArgs);

        switch (eventId)
        {
            case DorvinoEvents.CombatMoveEnded: CombatMoveEndedHandler(eventArgs); break;
            case DorvinoEvents.AnimationEvent: AnimationEventHandler(eventArgs); break;
            case DorvinoEvents.Hit: HitEventHandler(eventArgs); break;
        }
    }

    private void EntityKilledEvent(DorvinoEventArgs eventArgs)
    {
        var args = eventArgs as EntityKilledEventArgs;

        if (args.Entity == null)
        {
            return;
        }

        // If the boss itself died, the only work left is to drop any swallowed hammer. Part
        // bookkeeping is skipped.
        if (args.Entity == entity)
        {
            ReleaseHammer();
            return;
        }

        // Every living part that points at the killed entity is marked dead, but ReuniteBoss is
        // called only once. Example: if two parts share the entity, both die and the boss reunites
        // once.
        bool killedSome = false;

        foreach (var bodyPart in bodyPartList)
        {
            if (bodyPart.isAlive && bodyPart.TargetEntity == args.Entity)
            {
                bodyPart.isAlive = false;
                killedSome = true;
            }
        }

        if (killedSome)
        {
            ReuniteBoss();
        }
    }

    #endregion

    #region Public API

    /// <summary>
    /// Counts every living part, heads and spikes included, so the result ranges from 0 to 6.
    /// </summary>
    public int NoOfAvailableLimbs()
    {
        int index = 0;

        foreach (var bodyPart in bodyPartList)
        {
            if (bodyPart.isAlive)
            {
                index++;
            }
        }

        return index;
    }

    /// <summary>
    /// Returns the first unclaimed living part in list order, so Head1 comes before Spiky. It
    /// returns null when every part is dead or already has a TargetEntity.
    /// </summary>
    public BossPart GetAvailableBossPart()
    {
        foreach (var bodyPart in bodyPartList)
        {
            if (bodyPart.isAlive && bodyPart.TargetEntity == null)
            {
                return bodyPart;
            }
        }

        return null;
    }

    #endregion

    #region Splitting

    /// <summary>
    /// The hammer is dropped before the split. The counters are then reset so that the damage total
    /// and the reunite timer both restart from zero for this split.
    /// </summary>
    private void Split()
    {
        ReleaseHammer();

        currentSplit++;
        splitTimelapse = 0;
        reuniteTimelapse = 0;
        currentDamage = 0;

        OozeBossState = OozeBossState.OozeBossStateSplit;
        BossCharacterStats.IgnoreDamage = true;

        // The hide step is deferred: AnimationEventHandler hides the boss when "split" completes,
        // so the animation stays visible until then.
        cm.ExecuteCombatMove("OozeBossSplit", "split");
    }

    /// <summary>
    /// Toggles collision, movement, AI and rendering together, so a hidden boss can neither be hit
    /// nor act.
    /// </summary>
    private void HideShowOozeBoss(bool show)
    {
        OozeBossCollider.enabled = show;
        MoveBehaviour.enabled = show;
        BehaviourTree.enabled = show;
        MeshRenderer.enabled = show;
    }

    private void HideMissingParts()
    {
        // The skin is rebuilt from scratch each call. A fresh empty skin gets the base skin
        // (chosen by whether a hammer is swallowed) and then one skin per living part.
        // SetToSetupPose makes the new attachments show.
        var skinName = !hasSwallowedHammer ? "default" : "hammer_inside_belly";
        SkeletonComponent.skeleton.skin = new Spine.Skin("current");
        SkeletonComponent.skeleton.SetSkinAdditiveNew(skinName);

        foreach (var bodyPart in bodyPartList)
        {
            if (!bodyPart.isAlive)
            {
                continue;
            }

            switch (bodyPart.BossPartType)
            {
                case BossPartType.BossPartTypeHead1: SkeletonComponent.skeleton.SetSkinAdditiveNew("head1"); break;
                case BossPartType.BossPartTypeHead2: SkeletonComponent.skeleton.SetSkinAdditiveNew("head2"); break;
                case BossPartType.BossPartTypeHead3: SkeletonComponent.skeleton.SetSkinAdditiveNew("head3"); break;
                // Each arm part adds two skins: Arm1 adds arm1 and arm4, and Arm2 adds arm2 and
                // arm3.
                case BossPartType.BossPartTypeArm1: SkeletonComponent.skeleton.SetSkinAdditiveNew("arm1");
                                                    SkeletonComponent.skeleton.SetSkinAdditiveNew("arm4"); break;
                case BossPartType.BossPartTypeArm2: SkeletonComponent.skeleton.SetSkinAdditiveNew("arm2");
                                                    SkeletonComponent.skeleton.SetSkinAdditiveNew("arm3"); break;
                case BossPartType.BossPartTypeSpiky: SkeletonComponent.skeleton.SetSkinAdditiveNew("spikes"); break;
            }
        }

        SkeletonComponent.skeleton.SetToSetupPose();
    }

    private void ApplyReunitedBuffs()
    {
        List<Buff> buffsToApply = null;

        // Buffs are only applied when currentSplit is 1 to 3. Any other value, including 0,
        // applies nothing.
        switch (currentSplit)
        {
            case 1: buffsToApply = Boss_Buffs_LVL_1; break;
            case 2: buffsToApply = Boss_Buffs_LVL_2; break;
            case 3: buffsToApply = Boss_Buffs_LVL_3; break;
        }

        if (buffsToApply != null)
        {
            foreach (var buff in buffsToApply)
            {
                BuffHolder.AddBuff(buff, null);
            }
        }
    }

    /// <summary>
    /// Example: after the second split this returns Part_Buffs_LVL_1. After the first split, or
    /// with no split, it returns null.
    /// </summary>
    public List<Buff> GetBodyPartsCurrentBuffs()
    {
        switch (currentSplit)
        {
            case 2: return Part_Buffs_LVL_1;
            case 3: return Part_Buffs_LVL_2;
        }

        return null;
    }

    private void SpawnTrail()
    {
        // Trails only spawn while the boss is alive and united.
        if (!entity.IsDead && OozeBossState == OozeBossState.OozeBossStateUnited)
        {
            if (Vector2.Distance(initialPos, transform.position) > GooDistance || trailTimelapse > GooTimer)
            {
                GooTrail.Spawn(transform.position);
                initialPos = transform.position;
                trailTimelapse = 0;
            }

            // Time is added after the check. This means a timer that was just reset starts from
            // this frame's elapsed game time.
            trailTimelapse += DorvinoTime.GetElapsedGameTime(entity);
        }
    }

    #endregion

    #region Reuniting

    private void CheckReuniteConditions()
    {
        if (OozeBossState != OozeBossState.OozeBossStateSplit)
        {
            return;
        }

        // The reunite timer only builds up while split, and Split resets it to zero.
        reuniteTimelapse += DorvinoTime.GetElapsedGameTime(entity);

        if (reuniteTimelapse >= ReuniteTimeLimit)
        {
            ReuniteBoss();
        }
    }

    private void ReuniteBoss()
    {
        OozeBossState = OozeBossState.OozeBossStateUnited;
        // OozeBossPartBehaviour instances process this event and play their recall move.
        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.OozeBossReunite, null);
        StartCoroutine(OozeBossReunite());
    }

    private IEnumerator OozeBossReunite()
    {
        // WaitForSeconds waits in Unity's scaled time, not DorvinoTime. Damage stays ignored until
        // after this wait.
        yield return new WaitForSeconds(0.4f);

        HideMissingParts();
        HideShowOozeBoss(true);
        BossCharacterStats.IgnoreDamage = false;

        var cm = GetComponent<CombatMoves>();
        cm.ExecuteCombatMove("OozeBossReunite", "rise");
    }

    #endregion

    #region Attacks

    /// <summary>
    /// Heads enable ranged attacks, arms enable melee and the spiky part enables AOE. Example: if
    /// both arms are dead, a melee query returns false while any head is alive for ranged.
    /// </summary>
    public bool HasAvailableAttack(OozeBossAttack OozeBossAttack)
    {
        if (bodyPartList == null)
            return false;

        bool hasAnyUnitedMelee = false;
        bool hasAnyUnitedArea = false;
        bool hasAnyUnitedRanged = false;

        foreach (var bodyPart in bodyPartList)
        {
            if (!bodyPart.isAlive)
            {
                continue;
            }

            switch (bodyPart.BossPartType)
            {
                case BossPartType.BossPartTypeHead1:
                case BossPartType.BossPartTypeHead2:
                case BossPartType.BossPartTypeHead3:
                    hasAnyUnitedRanged = true;
                    break;

                case BossPartType.BossPartTypeArm1:
                case BossPartType.BossPartTypeArm2:
                    hasAnyUnitedMelee = true;
                    break;

                case BossPartType.BossPartTypeSpiky:
                    hasAnyUnitedArea = true;
                    break;
            }
        }

        switch (OozeBossAttack)
        {
            case OozeBossAttack.OozeBossAttackMelee: return hasAnyUnitedMelee;
            case OozeBossAttack.OozeBossAttackAOE: return hasAnyUnitedArea;
            case OozeBossAttack.OozeBossAttackRanged: return hasAnyUnitedRanged;
        }

        return false;
    }

    #endregion

    #region Ranged Attack

    private void HandleRangedHammerHit(HitResultsEventArgs args)
    {
        // Only a damager with a DMG_FlyingHammer component is swallowed. Any hammer already held
        // is released first, so at most one is kept.
        var hammer = args.Damager.GetComponent<DMG_FlyingHammer>();

        if (hammer)
        {
            ReleaseHammer();
            innerHammer = hammer;
            hasSwallowedHammer = true;
            innerHammer.HitOozeBoss();
            PuffVFX.Spawn(innerHammer.transform.position);

            // The skin is rebuilt so that the belly skin shows the swallowed hammer.
            HideMissingParts();

            cm.ExecuteCombatMove("OozeBossSwallowHammer", "swallow_hammer");
        }
    }

    private void ReleaseHammer()
    {
        // Does nothing when no hammer is held. Otherwise the hammer is moved to the boss's
        // position before it is handed back, and the skin returns to the default base.
        if (innerHammer)
        {
            hasSwallowedHammer = false;

            innerHammer.transform.position = transform.position;
            innerHammer.ReleaseFromOozeBoss(entity);

            HideMissingParts();

            innerHammer = null;
        }
    }
    #endregion

    #region Events

    private void CombatMoveEndedHandler(DorvinoEventArgs eventArgs)
    {
        var args = eventArgs as CombatMoveEndedEventArgs;

        if (args.Name == "OozeBossSwallowHammer")
        {
        }
    }

    private void AnimationEventHandler(DorvinoEventArgs eventArgs)
    {
        var args = eventArgs as AnimationEventArgs;

        // The "split" animation completing hides the boss. The "rise" animation completing redraws
        // the parts and applies the reunite buffs.
        if (args.AnimationName == "split" && args.AnimationEvent == dorvino.code.game.Strings.AnimationEvents.Complete)
        {
            HideShowOozeBoss(false);
        }

        if (args.AnimationName == "rise" && args.AnimationEvent == dorvino.code.game.Strings.AnimationEvents.Complete)
        {
            HideMissingParts();
            ApplyReunitedBuffs();
        }
    }

    private void HitEventHandler(DorvinoEventArgs eventArgs)
    {
        // Hits only count while united. A primary non-melee hit may be swallowed; any other hit
        // releases a held hammer.
        if (OozeBossState == OozeBossState.OozeBossStateUnited)
        {
            var args = eventArgs as HitResultsEventArgs;

            if (args.WeaponType == WeaponType.Primary && !args.IsMelee)
            {
                HandleRangedHammerHit(args);
            }
            else
            {
                ReleaseHammer();
            }

            // Example: with a DamageLimit of 200, hits of 120 and then 90 bring the total to 210,
            // so the boss splits if currentSplit is below MaxNoOfSplits. Otherwise damage keeps
            // building up with no further split.
            currentDamage += args.DamageTaken;

            if (currentDamage >= DamageLimit && currentSplit < MaxNoOfSplits)
            {
                Split();
            }
        }
    }

    #endregion
}
