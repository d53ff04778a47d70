/*
 * Refills a character's stamina after a pause, using a three-state machine: Wait, InProgress and
 * Stop. Each update, OnUpdate first moves Stop back to Wait when stamina is below full and
 * regeneration has not been disabled. HandleStaminaRegeneration then advances the state. Wait adds
 * up elapsed game time until DelayBeforeRegen is reached. InProgress adds StaminaRecoveryRate
 * times elapsed time until the ratio reaches 1. Stop holds the timer at zero. Stamina use,
 * damaging hits and Enable all restart the wait, and Disable parks the machine in Stop.
 */
using dorvino.code.engine;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.engine.systems;

public class PlayerStaminaController : DorvinoBehaviour
{
    /// <summary>
    /// Seconds of game time that must pass in Wait before refilling begins. At 0.5 and frames of
    /// about 0.0167 s, that is roughly 30 frames.
    /// </summary>
    public float DelayBeforeRegen = 0.5f;
    private bool shouldStartRegenerating = false;
    private bool hasStartedRegenerating = false;
    /// <summary>
    /// Game time spent in Wait so far. It is zeroed by stamina use, damaging hits and every update
    /// spent in Stop.
    /// </summary>
    private float timelapse = 0f;
    private RegenerationState regenerationState;
    /// <summary>
    /// Blocks the automatic Stop-to-Wait re-arm in OnUpdate. Only EnableStaminaRegeneration clears
    /// it, so after a Disable the machine stays in Stop.
    /// </summary>
    private bool regenerationDisabled = false;

    private CharacterStats stats;

    void Start ()
    {
        // OnUpdate reads stats every frame, so a CharacterStats must sit on the same object.
        stats = GetComponent<CharacterStats>();
        // Starting in Wait lets a character that begins below full refill after the delay.
        regenerationState = RegenerationState.RegenerationStateWait;
    }

    public override void OnUpdate ()
    {
		base.OnUpdate ();

        // Unless regeneration was disabled, Stop is re-armed as soon as stamina drops below full, so a
        // drain that skips StaminaUsed still leads to a refill, but only after the full delay.
        if (!regenerationDisabled && stats.StaminaRatio < 1f && regenerationState == RegenerationState.RegenerationStateStop)
        {
            EnableStaminaRegeneration();
        }

        HandleStaminaRegeneration();
    }

	protected override void OnSelfEvent (uint eventId, DorvinoEventArgs eventArgs)
	{
		base.OnSelfEvent (eventId, eventArgs);

		switch (eventId) {
		case DorvinoEvents.StaminaUsed:
			OnStaminaUsed (eventArgs);
			break;
		}
	}

	void OnHit (DorvinoEventArgs eventArgs)
	{
		HitResultsEventArgs hitResults = eventArgs as HitResultsEventArgs;

		if (hitResults.DamageTaken <= 0f)
			return;

		// Only a hit that dealt positive damage restarts the delay. A zero-damage hit leaves a
		// running refill alone.
		timelapse = 0f;
        regenerationState = RegenerationState.RegenerationStateWait;
    }

    void OnStaminaUsed (DorvinoEventArgs eventArgs)
	{
		// Each stamina use restarts the full delay, even in the middle of a refill, so steady use
		// keeps regeneration from starting.
		timelapse = 0f;
        regenerationState = RegenerationState.RegenerationStateWait;
    }

    public void EnableStaminaRegeneration ()
    {
        regenerationDisabled = false;
        // Re-enabling goes through Wait, so the refill resumes only after the full delay and never
        // instantly.
        regenerationState = RegenerationState.RegenerationStateWait;
    }

    public void DisableStaminaRegeneration ()
    {
        regenerationDisabled = true;
        // Stop together with the flag freezes regeneration; HandleStaminaRegeneration keeps
        // timelapse at 0 while in this state.
        regenerationState = RegenerationState.RegenerationStateStop;
    }

    void HandleStaminaRegeneration ()
    {
        switch (regenerationState)
        {
            case RegenerationState.RegenerationStateStop:
                timelapse = 0f;
                break;

            case RegenerationState.RegenerationStateInProgress:
                // The per-frame gain scales with elapsed game time. A rate of 10 with a 0.02 s
                // frame recovers 0.2 stamina.
                float recoveryStep = stats[Stat.StaminaRecoveryRate] * DorvinoTime.GetElapsedGameTime(entity);

                stats.RecoverStamina(recoveryStep);

                // Reaching full parks the machine in Stop. OnUpdate returns it to Wait only once
                // stamina drops below full again.
                if (stats.StaminaRatio >= 1f)
                {
                    regenerationState = RegenerationState.RegenerationStateStop;
                }

                break;

            case RegenerationState.RegenerationStateWait:
                timelapse += DorvinoTime.GetElapsedGameTime(entity);

                // Any time past the delay is not carried into InProgress; refilling starts on the
                // following update.
                if (timelapse >= DelayBeforeRegen)
                {
                    regenerationState = RegenerationState.RegenerationStateInProgress;
                }

                break;
        }
    }
}
