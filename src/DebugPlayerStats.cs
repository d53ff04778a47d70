using dorvino.code.game.utils;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.engine;
using TMPro;
using dorvino.code.game.gameplay;

/// <summary>
/// Shows player info - currently it's player stats, should probably also show something about player powers, and potentially the hammers
/// </summary>
public class DebugPlayerStats : MonoBehaviour
{
	public TextMeshProUGUI StatsTextToUpdate;
	public TextMeshProUGUI BuffsTextToUpdate;

	private const string UniqueName = "player_stats_debugger"; // name for event system to know this script
	private Canvas DebugCanvas;
	private PlayerReference player;
	private dorvino.code.game.buffs.BuffHolder bh;
	private CharacterStats stats;
    private dorvino.code.game.user_data.Inventory inventory;

	// Start is called before the first frame update
	void Start()
	{
		DebugCanvas = transform.GetComponent<Canvas>();
		DebugCanvas.enabled = false;
	}

	// Update is called once per frame
	void Update()
	{
		// References are fetched again on every toggle, closing included, because the player may
		// not exist when Start runs.
		if (Input.GetKeyUp(KeyCode.B))
		{
			// Init, need to this, because the player may not be spawned at app selection (if we transition from the world)
			player = Globals.Instance.CurentGameState.GetPlayer(0);
			// Throws if the player or its Entity is null at the moment of the key press. The null
			// checks in UpdateDebugInfo only help before the first press.
			bh = player.Entity.GetComponent<dorvino.code.game.buffs.BuffHolder>();
			stats = player.Entity.GetComponent<CharacterStats>();
            // The inventory comes from DorvinoGame and not from the player entity. It is not
            // null-checked later, before Worth is read.
            inventory = DorvinoGame.CurrentGame.Player.Inventory;

			ShowHideCanvas();
		}

		// Do the actual updating of debug text, only if we are active
		if (DebugCanvas.enabled)
			UpdateDebugInfo();
	}

	/// <summary>
	/// Shows or hides the debug canvas
	/// </summary>
	private void ShowHideCanvas()
	{
		DebugCanvas.enabled = !DebugCanvas.enabled;
	}

	/// <summary>
	/// Updates debug information
	/// </summary>
	private void UpdateDebugInfo()
	{
		// Avoid exceptions if we are still initializing
		if (Globals.Instance == null)
			return;

		// Avoid exceptions if we are still initializing
		if (player == null)
			return;

		// Avoid exceptions if we are still initializing
		if (bh == null)
			return;

		// Update buffs
		BuffsTextToUpdate.text = string.Empty;
		foreach (var buffRecord in bh.GetActiveBuffs())
		{
			BuffsTextToUpdate.text += buffRecord.buffObject.name + "\n";
		}

		// Update stats text
		StatsTextToUpdate.text = "**WEAPONS** \n";
        // Weapons are read from DorvinoGame each frame instead of the cached inventory, so a change
        // of equipment shows up straight away.
        var weapon = DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer;
        if (weapon == null)
        {
            StatsTextToUpdate.text += "No Hammer???? What's wrong with you??? :(\n";
        }
        else
        {
            StatsTextToUpdate.text += $"{weapon.DisplayName}: {weapon.Data.Durability}/{weapon.Data.StartingDurability}\n";
        }

        // The weapon variable is reused for the tool, so both must share one type that has
        // DisplayName and Data.
        weapon = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
        if (weapon == null)
        {
            StatsTextToUpdate.text += "Why you no have tool? :(\n";
        }
        else
        {
            StatsTextToUpdate.text += $"{weapon.DisplayName}: {weapon.Data.Durability}/{weapon.Data.StartingDurability}\n";
        }

		StatsTextToUpdate.text += "\n**STATS** \n";
		// stats is not null-checked. A player without CharacterStats throws here.
		StatsTextToUpdate.text += "Body " + stats.DebugBody + "\n";
		StatsTextToUpdate.text += "Mind " + stats.DebugMind + "\n";
		StatsTextToUpdate.text += "Fate " + stats.DebugFate + "\n";
		StatsTextToUpdate.text += "Max HP " + stats.DebugMaxHP + "\n";
		StatsTextToUpdate.text += "Max Stamina " + stats.DebugMaxStamina + "\n";
		StatsTextToUpdate.text += "Max Luck " + stats.DebugMaxLuck + "\n";
		StatsTextToUpdate.text += "Recovering Rate " + stats.DebugStaminaRecoveringRate + "\n";
		StatsTextToUpdate.text += "Damage " + stats.DebugBaseDamage + "\n";
		StatsTextToUpdate.text += "Speed " + stats.DebugSpeed + "\n";
		StatsTextToUpdate.text += "Resistance " + stats.DebugResistance + "\n";
		StatsTextToUpdate.text += "Weight " + stats.DebugWeight + "\n";
		StatsTextToUpdate.text += "AttackSpeed " + stats.DebugAttackSpeed + "\n";
		StatsTextToUpdate.text += "CriticalChance " + stats.DebugCriticalChance + "\n";
		StatsTextToUpdate.text += "BuyPriceMultiplier " + stats.DebugBuyPriceMultiplier + "\n";
		StatsTextToUpdate.text += "SellPriceMultiplier " + stats.DebugSellPriceMultiplier + "\n";
		StatsTextToUpdate.text += "Inventory Worth " + inventory.Worth + " kopeks\n";
	}
}
