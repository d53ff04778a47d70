/*
 * Turns the giant hen from a quest NPC into a boss, or sends it walking away. The first hit that
 * has an attacker starts rage, which raises the attacker's aggressive reputation, angers the
 * guardian, starts combat and shows the boss bar. MoveOutOfTheWay drops a reward and hands a
 * destination to the GiantHen component. GiantHen calls ReachedTarget back on arrival, but only
 * while this component is still enabled.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

public class GiantHenNPC : DorvinoBehaviour
{
    public CombatEncounter CombatEncounter;
    public GameObject HenDestination;

    GiantHenGuardian Guardian;
    GiantHen giantHen;

    /// <summary>
    /// Makes rage one-shot; GetReferences sets it back to false whenever references are gathered.
    /// </summary>
    bool isInRage = false;

    public override void GetReferences()
    {
        base.GetReferences();
        isInRage = false;
        giantHen = GetComponent<GiantHen>();
    }

    

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        base.OnSelfEvent(eventId, eventArgs);
        switch (eventId)
        {
            case DorvinoEvents.Hit:
                HitResultsEventArgs hitResult = eventArgs as HitResultsEventArgs;
                // The GiantHen component receives the same Hit event and starts its own attack
                // mode if it was sitting.
                TryEnableChickenRage(hitResult.Attacker);
                break;
        }
    }

    void TryEnableChickenRage(Entity attacker)
    {
        if (isInRage || attacker == null)
        {
            return;
        }

        isInRage = true;

        Globals.Instance.GameActions.ChangeReputation(attacker, "aggressive", 1);

        Guardian = FindObjectOfType<GiantHenGuardian>();
        if (Guardian)
        {
            Guardian.GetMad();
        }

        // Disabling this component also stops GiantHen from calling ReachedTarget, because it
        // checks henNPC.enabled first.
        DisableNPC();

        GetComponent<PathfinderBehaviour>().enabled = true;

        if (CombatEncounter != null)
        {
            CombatEncounter.StartCombat();
        }
        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowBossHealthBar, new ShowBossHealthBarEventArgs() { CharStats = GetComponent<CharacterStats>() });
    }

    void DisableNPC()
    {
        enabled = false;
    }

    public void ReachedTarget()
    {
        if (Guardian)
        {
            Guardian.QuestComplete();
        }

        EnableCollider(true);
    }

    public void MoveOutOfTheWay()
    {
        // Found here, while the guardian who asked for this is still there, so ReachedTarget can
        // complete its quest.
        Guardian = FindObjectOfType<GiantHenGuardian>();
        GetComponent<PathfinderBehaviour>().enabled = true;

        // The egg drops only once per world: the first call sets the flag, and later calls drop a
        // gold bag instead.
        bool goldenEggDropped = DorvinoGame.CurrentGame.WorldFlags.HasFlag("golden_egg_dropped");
        if (!goldenEggDropped)
        {
            Globals.Instance.GameActions.SpawnItem("objective_golden_egg", transform.position, "drop");
            DorvinoGame.CurrentGame.WorldFlags.InitializeFlag("golden_egg_dropped", "true");
        }
        else
        {
            Globals.Instance.GameActions.SpawnItem("item_gold_bag", transform.position, "drop");
        }

        giantHen.RemoveRoadBlocker();
        giantHen.GoToLocation(HenDestination.transform.position);
        // The collider stays off while the hen walks, and ReachedTarget turns it back on.
        EnableCollider(false);
    }

    void EnableCollider(bool enabled)
    {
        Collider2D collider = GetComponent<Collider2D>();
        collider.enabled = enabled;
    }
}
