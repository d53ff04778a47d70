using UnityEngine;
using TMPro;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

/// <summary>
/// Shows various attack stats - currently only for Zaldezo
/// </summary>
public class DebugAttackStats : MonoBehaviour
{

	public TextMeshProUGUI AttackStatsText; // text element to write to
	public int MaxLines = 5;

	private const string UniqueName = "attacks_debugger"; // name for event system to know this script
	private Canvas DebugCanvas;
	private int currentLines; // lines currently in debug window

	private DorvinoBusSystem.FrameEventCallback UpdateAttackInfo_cb;
	private DorvinoBusSystem.FrameEventCallback UpdateAttackMissInfo_cb;
	private DorvinoBusSystem.FrameEventCallback UpdateGoldDamageInfo_cb;
	// Start is called before the first frame update
	void Start()
	{
		DebugCanvas = transform.GetComponent<Canvas>();
		DebugCanvas.enabled = false;

		UpdateAttackInfo_cb = UpdateAttackInfo;
		UpdateAttackMissInfo_cb = UpdateAttackMissInfo;
		UpdateGoldDamageInfo_cb = UpdateGoldDamageInfo;
	}

	void Update()
	{
		if (Input.GetKeyUp(KeyCode.V))
			ShowHideCanvas();

		// Add observers
		Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityDamaged, UniqueName, UpdateAttackInfo_cb);
		Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ZaldezoAttackMiss, UniqueName, UpdateAttackMissInfo_cb);
		Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ZaldezoGoldBonusDamage, UniqueName, UpdateGoldDamageInfo_cb);
	}

	/// <summary>
	/// Shows or hides the debug canvas
	/// </summary>
	private void ShowHideCanvas()
	{
		// Toggling either way resets the text to a single header line, so reopening starts with an
		// empty log.
		DebugCanvas.enabled = !DebugCanvas.enabled;
		// clear
		AttackStatsText.text = "DAMAGE\n";
		// The header counts as one line, so with MaxLines 5 there is room for four entries before
		// trimming starts.
		currentLines = 1;
	}

	/// <summary>
	/// Called when an attack misses
	/// </summary>
	/// <param name="args"></param>
	private void UpdateAttackMissInfo(DorvinoEventArgs args)
	{
		if (DebugCanvas.enabled)
		{
			// If text exceeds max lines, remove the first line
			if (currentLines >= MaxLines)
			{
				int index = AttackStatsText.text.IndexOf('\n');
				// When there is no newline, or nothing follows it, the text is kept and the new
				// line is still appended, so that one message can push past MaxLines.
				if (index > 0 && AttackStatsText.text.Length > index + 1)
				{
					AttackStatsText.text = AttackStatsText.text.Substring(index + 1);
				}
			}
			else
			{
				currentLines++;
			}

			AttackStatsText.text += "Zaldezo missed\n";
		}
	}

	/// <summary>
	/// Called when gold bonus damage applied
	/// </summary>
	/// <param name="args"></param>
	private void UpdateGoldDamageInfo(DorvinoEventArgs args)
	{
		if (DebugCanvas.enabled)
		{
			// The cast gives null for any other args type, and e.GoldDamage below would then
			// throw.
			var e = args as GoldBonusDamageEventArgs;

			// If text exceeds max lines, remove the first line
			if (currentLines >= MaxLines)
			{
				int index = AttackStatsText.text.IndexOf('\n');
				if (index > 0 && AttackStatsText.text.Length > index + 1)
				{
					AttackStatsText.text = AttackStatsText.text.Substring(index + 1);
				}
			}
			else
			{
				currentLines++;
			}

			AttackStatsText.text += $"Zaldezo gold dmg {e.GoldDamage}" + "\n";
		}
	}

	/// <summary>
	/// Updates debug info about an attack
	/// </summary>
	private void UpdateAttackInfo(DorvinoEventArgs args)
	{
		// We are showing the atat window only if debug is enabled
		if (DebugCanvas.enabled)
		{
			// Same as above: the cast is not checked, so a non-HitResultsEventArgs payload throws.
			var e = args as HitResultsEventArgs;

			// If text exceeds max lines, remove the first line
			if (currentLines >= MaxLines)
			{
				int index = AttackStatsText.text.IndexOf('\n');
				if (index > 0 && AttackStatsText.text.Length > index + 1)
				{
					AttackStatsText.text = AttackStatsText.text.Substring(index + 1);
				}
			}
			else
			{
				currentLines++;
			}


			string attacker = e.Attacker != null ? e.Attacker.EntityName : "???";
			string defender = e.Defender != null ? e.Defender.EntityName : "???";
			string verb = e.IsCritical ? "crits" : "hits";

			// A hit with no source weapon shows dur:0/0.
			float dur = e.SourceWeapon != null ? e.SourceWeapon.Durability : 0f;
			float startDur = e.SourceWeapon != null ? e.SourceWeapon.StartingDurability : 0f;
			// Append the new damage info at the end of the debug text:
			AttackStatsText.text += string.Format("{0} {1} {2} for {3:0.00} dmg. ({4}) dur:{5}/{6}\n", attacker, verb, defender, e.DamageGiven, e.DebugInfo, dur, startDur);
		}
	}
}
