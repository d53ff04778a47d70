/*
 * Drives one piece of the split boss. It leaves a goo trail as it moves or as time passes. On the
 * first OozeBossReunite event it plays the "recall" move and stops trailing. Its look is set by
 * UpdateSkinForBodyPart, which callers invoke with the part it represents.
 */
using DG.Tweening;
using UnityEngine;
using dorvino.code.engine.systems;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using dorvino.libs.yagaspineextensions;

public class OozeBossPartBehaviour : DorvinoBehaviour
{
    public GameObject GooTrail;
    public float GooTimer = 2;
    public float GooDistance = 2;
    private DorvinoBusSystem.FrameEventCallback HandleReuniteEvent_cb;

    /// <summary>
    /// This initial value is replaced in GetReferences by the entity id, which keys the reunite
    /// event processing.
    /// </summary>
    private string UniqueName = "OozeBossBehaviour";
    private Spine.Unity.SkeletonAnimation skeleton;
    private bool isReuniting = false;
    private float trailTimelapse = 0;
    private Vector2 initialPos;

    public override void GetReferences()
    {
        base.GetReferences();

        UniqueName = EntityId.ToString();
        HandleReuniteEvent_cb = ReuniteEvent;
        skeleton = GetComponent<Spine.Unity.SkeletonAnimation>();
        initialPos = transform.position;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Processes the reunite event before the trail step. This way a piece that starts
        // reuniting this frame spawns no more trail.
        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.OozeBossReunite, UniqueName, HandleReuniteEvent_cb);
        SpawnTrail();
    }

    private void ReuniteEvent(DorvinoEventArgs eventArgs)
    {
        // Once this flag is set it is never cleared in this class. Later reunite events are
        // therefore ignored and trails stop for good.
        if (isReuniting)
        {
            return;
        }

        isReuniting = true;

        var cm = GetComponent<CombatMoves>();
        cm.ExecuteCombatMove("OozePartDissapear", "recall");
    }

    /// <summary>
    /// SetSkinAbsolute sets one skin for this piece, unlike the boss's additive stacking. Arm1 uses
    /// only "arm1" here, and Undefined shows "zero_features".
    /// </summary>
    public void UpdateSkinForBodyPart(BossPartType bodyPart)
    {
        switch (bodyPart)
        {
            case BossPartType.BossPartTypeHead1: skeleton.skeleton.SetSkinAbsolute("head1"); break;
            case BossPartType.BossPartTypeHead2: skeleton.skeleton.SetSkinAbsolute("head2"); break;
            case BossPartType.BossPartTypeHead3: skeleton.skeleton.SetSkinAbsolute("head3"); break;
            case BossPartType.BossPartTypeArm1: skeleton.skeleton.SetSkinAbsolute("arm1"); break;
            case BossPartType.BossPartTypeArm2: skeleton.skeleton.SetSkinAbsolute("arm2"); break;
            case BossPartType.BossPartTypeSpiky: skeleton.skeleton.SetSkinAbsolute("spikes"); break;
            case BossPartType.BossPartTypeUndefined: skeleton.skeleton.SetSkinAbsolute("zero_features"); break;
        }
    }

    private void SpawnTrail()
    {
        if (!entity.IsDead && !isReuniting)
        {
            // Uses the same rule as the boss trail: it spawns after more than GooDistance of
            // movement or more than GooTimer of game time since the last drop.
            if (Vector2.Distance(initialPos, transform.position) > GooDistance || trailTimelapse > GooTimer)
            {
                GooTrail.Spawn(transform.position);
                initialPos = transform.position;
                trailTimelapse = 0;
            }

            trailTimelapse += DorvinoTime.GetElapsedGameTime(entity);
        }
    }
}
