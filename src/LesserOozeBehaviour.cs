/*
 * Runs an ooze boss that splits into lesser parts after taking enough damage and later either
 * reunites or dies. While united, hits add to a damage total; reaching DamageLimit resets the
 * split counters and plays "split", and once that animation completes the body is hidden. Lesser
 * parts register through LesserOozePartSpawned. After ReuniteTimeLimit seconds of game time, the
 * boss reappears at full willpower if none of the parts have died; otherwise it is force-killed. A
 * global EntityKilled event polled every update can also force the kill earlier. While united and
 * alive, the boss drops goo trail objects behind it.
 */
using NodeCanvas.BehaviourTrees;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

public class LesserOozeBehaviour : DorvinoBehaviour
{
    [Header("Rewards")]
    public LootDropConfig DropLoot;
    public TagList DropTagOptions;

    [Header("Trail")]
    public GameObject GooTrail;
    public float GooTimer = 2;
    public float GooDistance = 2;

    [Header("Components")]
    public Collider2D OozeBossCollider;
    public MoveBehaviour MoveBehaviour;
    public BehaviourTreeOwner BehaviourTree;
    public CharacterStats BossCharacterStats;
    public MeshRenderer MeshRenderer;

    [Header("Split Damage Limit")]
    public float DamageLimit = 200;

    [Header("Reunite Time Limit")]
    public float ReuniteTimeLimit = 200;


    /// <summary>
    /// Created in Start and filled by LesserOozePartSpawned; cleared only once a reunite has fully
    /// shown the boss again.
    /// </summary>
    private List<Entity> LesserPartsList;
    /// <summary>
    /// Starts at the enum's default value; HitEventHandler and SpawnTrail act only in the united
    /// state, and CheckReuniteConditions only in the split state.
    /// </summary>
    private OozeBossState OozeState;
    /// <summary>
    /// Damage taken since the last split while united; Split resets it to zero.
    /// </summary>
    private float currentDamage;
    private CombatMoves cm;

    private float reuniteTimelapse;
    private float trailTimelapse;
    private float splitTimelapse;
    private Vector2 initialPos;
    /// <summary>
    /// Sticky flag: each check ORs in every part's death, so once any part has died it stays true
    /// until the next Split.
    /// </summary>
    private bool partKilled;

    /// <summary>
    /// Stored once in GetReferences so the same delegate instance is handed to
    /// ProcessPersistentEvents every frame.
    /// </summary>
    private DorvinoBusSystem.FrameEventCallback HandleEntityKilledEvent_cb;

    private string UniqueName="LesserOozeBehaviour";


    void Start()
    {
        LesserPartsList = new List<Entity>();
    }
    public override void GetReferences()
    {
        base.GetReferences();
        // The instance ID serves as the listener key, so each ooze keeps its own key for the
        // polled EntityKilled event.
        UniqueName = GetInstanceID().ToString();

        cm = GetComponent<CombatMoves>();
        // Start of the first trail segment; SpawnTrail measures movement from here.
        initialPos = transform.position;

        HandleEntityKilledEvent_cb = EntityKilledEvent;
    }
    public override void OnUpdate()
    {
        base.OnUpdate();
        CheckReuniteConditions();
        SpawnTrail();

        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, UniqueName, HandleEntityKilledEvent_cb);
    }
    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        base.OnSelfEvent(eventId, eventArgs);
        switch (eventId)
        {
            case DorvinoEvents.AnimationEvent: AnimationEventHandler(eventArgs); break;
            case DorvinoEvents.Hit: HitEventHandler(eventArgs); break;
        }
    }
    private void AnimationEventHandler(DorvinoEventArgs eventArgs)
    {
        AnimationEventArgs animationArgs = eventArgs as AnimationEventArgs;
        if (animationArgs.AnimationName == "split" && animationArgs.AnimationEvent == "Complete")
        {
            HideShowOoze(false);
        }
    }
    private void HitEventHandler(DorvinoEventArgs eventArgs)
    {
        if (OozeState == OozeBossState.OozeBossStateUnited)
        {
            HitResultsEventArgs args = eventArgs as HitResultsEventArgs;
            // Example: with DamageLimit 200, hits of 120 then 90 reach 210 and trigger Split. Hits
            // while split are ignored, so damage on the hidden body does not add up.
            currentDamage += args.DamageTaken;

            if (currentDamage >= DamageLimit)
            {
                Split();
            }
        }
    }
    private void SpawnTrail()
    {
        if (!entity.IsDead && OozeState == OozeBossState.OozeBossStateUnited)
        {
            // A drop happens after moving more than GooDistance since the last drop or after
            // GooTimer of game time. With the defaults, that is 2 units of travel or 2 seconds
            // standing still.
            if (Vector2.Distance(initialPos, transform.position) > GooDistance || trailTimelapse > GooTimer)
            {
                GooTrail.Spawn(transform.position);
                // Resetting both the anchor and the timer starts the next segment measured from
                // this drop.
                initialPos = transform.position;
                trailTimelapse = 0;
            }
            trailTimelapse += DorvinoTime.GetElapsedGameTime(entity);
        }
    }
    private void CheckReuniteConditions()
    {
        // The counter only advances while split and alive, and it compares against
        // ReuniteTimeLimit with the default 200.
        if (OozeState == OozeBossState.OozeBossStateSplit && !entity.IsDead)
        {
            reuniteTimelapse += DorvinoTime.GetElapsedGameTime(entity);

            if (reuniteTimelapse >= ReuniteTimeLimit)
            {
                for (int i = 0; i < LesserPartsList.Count; i++)
                {
                    partKilled |= LesserPartsList[i].IsDead;
                }

                // All parts alive means the boss comes back; one dead part is enough to end the
                // boss instead.
                if (!partKilled)
                {
                    ReuniteOoze();
                }
                else
                {
                    BossCharacterStats.ForceKillEnemy();
                }
            }
        }
    }
    private void Split()
    {
        splitTimelapse = 0;
        reuniteTimelapse = 0;
        currentDamage = 0;
        partKilled = false;

        // Switching state first stops HitEventHandler from counting further damage during the
        // split.
        OozeState = OozeBossState.OozeBossStateSplit;

        // The "split" animation's Complete event later hides the body through
        // AnimationEventHandler.
        cm.ExecuteCombatMove("OozeSplit", "split");
    }
    private void ReuniteOoze()
    {
        // The state is united at once, but the body only shows again after the 0.4-second delay in
        // OzeBossReunite.
        OozeState = OozeBossState.OozeBossStateUnited;

        OozeReuniteEventArgs eventArg = new OozeReuniteEventArgs();
        eventArg.OozeEntity = entity;
        // Posted globally with this entity so listeners can react to this ooze's reunite.
        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.OozeReunite, eventArg);

        StartCoroutine(OozeBossReunite());
    }
    /// <summary>
    /// Toggles the collider, movement, tree and mesh together, so a hidden ooze can neither be hit
    /// nor move nor be seen.
    /// </summary>
    private void HideShowOoze(bool show)
    {
        OozeBossCollider.enabled = show;
        MoveBehaviour.enabled = show;
        BehaviourTree.enabled = show;
        MeshRenderer.enabled = show;
    }
    public void LesserOozePartSpawned(Entity lesserOozePart)
    {
        LesserPartsList.Add(lesserOozePart);
    }
    private IEnumerator OozeBossReunite()
    {
        // If the boss dies during the wait, the body stays hidden and the parts list is kept.
        yield return new WaitForSeconds(0.4f);
        if (!entity.IsDead)
        {
            HideShowOoze(true);

            CombatMoves moves = GetComponent<CombatMoves>();
            moves.ExecuteCombatMove("OozeReunite", "rise");

            // Heals by the full computed MaxWillpower, which restores the boss completely from any
            // level.
            BossCharacterStats.HealUp(BossCharacterStats.GetComputedStat(Stat.MaxWillpower));
            BossCharacterStats.IgnoreDamage = false;
            LesserPartsList.Clear();
        }
    }
    private void EntityKilledEvent(DorvinoEventArgs eventArgs)
    {
        EntityKilledEventArgs args = eventArgs as EntityKilledEventArgs;
        // Kills with no entity, or after the boss is already dead, are ignored.
        if (args.Entity == null || entity.IsDead)
        {
            return;
        }

        // Any kill event rechecks every registered part, so the boss dies as soon as one part is
        // dead, without waiting for the reunite timer.
        for (int i = 0; i < LesserPartsList.Count; i++)
        {
            partKilled |= LesserPartsList[i].IsDead;
        }

        if (partKilled)
        {
            BossCharacterStats.ForceKillEnemy();
        }
    }
}
