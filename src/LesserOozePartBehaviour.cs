/*
 * Handles one ooze fragment. Each update it first handles any pending OozeReunite event for this
 * fragment, then leaves a goo trail. initialPos and trailTimelapse hold the place and time of the
 * last blob, and the first reunite event runs a one-time disappear move.
 */
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using UnityEngine;

public class LesserOozePartBehaviour : DorvinoBehaviour
{
	[Header("Trail")]
	public GameObject GooTrail;

	private float trailTimelapse;

	private Vector2 initialPos;

	private DorvinoBusSystem.FrameEventCallback HandleReuniteEvent_cb;

	private bool isReuniting;

	public float GooTimer = 2f;

	public float GooDistance = 2f;

	private string UniqueName = "LesserOozePartBehaviour";

	public override void GetReferences()
	{
		base.GetReferences();
		// The entity id replaces the default name, so each fragment processes persistent events
		// under its own key.
		this.UniqueName = this.EntityId.ToString();
		this.HandleReuniteEvent_cb = new DorvinoBusSystem.FrameEventCallback(this.ReuniteEvent);
		this.initialPos = base.transform.position;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.OozeReunite, this.UniqueName, this.HandleReuniteEvent_cb);
		this.SpawnTrail();
	}

	private void SpawnTrail()
	{
		if (this.entity.IsDead)
		{
			return;
		}
		// A blob spawns once the fragment has moved more than GooDistance from the last blob or
		// GooTimer has passed. With both at 2, a fragment that stands still leaves one blob about
		// every 2 seconds.
		if (Vector2.Distance(this.initialPos, base.transform.position) > this.GooDistance || this.trailTimelapse > this.GooTimer)
		{
			this.GooTrail.Spawn(base.transform.position);
			this.initialPos = base.transform.position;
			this.trailTimelapse = 0f;
		}
		// The timer grows after the check, so a frame that spawns a blob starts the next interval
		// with that frame's elapsed time.
		this.trailTimelapse += DorvinoTime.GetElapsedGameTime(this.entity);
	}

	private void ReuniteEvent(DorvinoEventArgs eventArgs)
	{
		if (this.isReuniting)
		{
			return;
		}
		// isReuniting is never cleared, so later reunite events are ignored.
		this.isReuniting = true;
		CombatMoves combatMoves = base.GetComponent<CombatMoves>();
		combatMoves.ExecuteCombatMove("OozePartDissapear", "recall", default(LayerMask), null, true, false);
	}
}
