/*
 * Runs an ambush encounter. When the player first enters the trigger, a world flag is set and a
 * bad-luck effect starts a second later. At its peak, that effect gives every living enemy under
 * the "enemies" child the next buff from a shuffled list. During combat each EntityKilled event
 * starts another effect while enemies remain. Clearing the encounter resets the flag, awards XP
 * and resets bad luck.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.engine.UI;
using dorvino.code.game.buffs;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
	internal class LikhoAmbushManager : DorvinoBehaviour
	{
		public override void GetReferences()
		{
			base.GetReferences();
			this.OnEntityKilledOrKnockedOut_cb = new DorvinoBusSystem.FrameEventCallback(this.OnEntityKilledOrKnockedOut);
			this.CombatEncounter = base.GetComponent<CombatEncounter>();
			// The shuffle runs once, so the buff order is fixed for this encounter.
			this.ShuffleBuffList();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			// Kill events are handled only while combat is on.
			if (this.CombatEncounter.IsDuringCombat)
			{
				Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, this.uniqueName, this.OnEntityKilledOrKnockedOut_cb);
			}
		}

		private void OnTriggerEnter2D(Collider2D other)
		{
			// startAmbush makes the ambush start only once, for the first object tagged "Player".
			if (other.tag != "Player" || this.startAmbush)
			{
				return;
			}
			this.startAmbush = true;
			DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("zaldezo_is_during_ambush", "true");
			// Invoke finds the method by name, so renaming TriggerLikhoBuff would stop the delayed
			// call.
			base.Invoke("TriggerLikhoBuff", 1f);
		}

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);
			if (eventId != DorvinoEvents.CombatEncounterCleared)
			{
				return;
			}
			DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("zaldezo_is_during_ambush", "false");
			Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.AwardXP, new QuantityEventArgs
			{
				Amount = this.XPBonusOnWin
			});
			Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ResetBadLuck, null);
		}

		private void TriggerLikhoBuff()
		{
			// Only one effect runs at a time. Kills that arrive before the peak start no new
			// effect.
			if (this.isDuringLikhoCall)
			{
				return;
			}
			this.isDuringLikhoCall = true;
			VFXBadLuckLikho vfxbadLuckLikho = this.VFXBadLuck.Spawn(this.LikhoRoot.transform);
			vfxbadLuckLikho.SetCallback(null, new Entity.EntityEvent(this.BadLuckEventCallback));
		}

		public void BadLuckEventCallback(uint eventId, DorvinoEventArgs eventArgs)
		{
			if (eventId != DorvinoEvents.BadLuckVFXPeak)
			{
				return;
			}
			// The index is incremented after the reset, so with 4 buffs the order runs 0, 1, 2, 3,
			// then back to 0.
			if (this.currentBuffIndex < 0 || this.currentBuffIndex >= this.BuffList.Count - 1)
			{
				this.currentBuffIndex = -1;
			}
			this.currentBuffIndex++;
			// Only direct children of "enemies" are checked, with the same filter that
			// EnemiesStillAlive uses.
			foreach (Transform enemy in base.transform.Find("enemies"))
			{
				BuffHolder buffHolder = enemy.GetComponent<BuffHolder>();
				if (buffHolder != null && buffHolder.Entity.HasTag("enemy") && !buffHolder.Entity.IsDead)
				{
					this.LikhoMarker.Spawn(enemy);
					buffHolder.AddBuff(this.BuffList[this.currentBuffIndex], null, 0f);
				}
			}
			// The flag clears only at the peak, which lets the next kill start a new effect.
			this.isDuringLikhoCall = false;
		}

		private void OnEntityKilledOrKnockedOut(DorvinoEventArgs eventArgs)
		{
			if (this.CombatEncounter.IsDuringCombat && this.EnemiesStillAlive())
			{
				this.TriggerLikhoBuff();
			}
		}

		private void ShuffleBuffList()
		{
			// A Fisher-Yates shuffle. Each slot i swaps with a random slot from i to the end,
			// which may be i itself.
			for (int i = 0; i < this.BuffList.Count; i++)
			{
				Buff value = this.BuffList[i];
				int index = UnityEngine.Random.Range(i, this.BuffList.Count);
				this.BuffList[i] = this.BuffList[index];
				this.BuffList[index] = value;
			}
		}

		private bool EnemiesStillAlive()
		{
			foreach (Transform enemy in base.transform.Find("enemies"))
			{
				BuffHolder buffHolder = enemy.GetComponent<BuffHolder>();
				if (buffHolder != null && buffHolder.Entity.HasTag("enemy") && !buffHolder.Entity.IsDead)
				{
					return true;
				}
			}
			return false;
		}

		[Header("VFX")]
		public VFXBadLuckLikho VFXBadLuck;

		public GameObject LikhoMarker;

		public GameObject LikhoRoot;

		[Header("Enemy buffs")]
		public List<Buff> BuffList;

		private CombatEncounter CombatEncounter;

		private bool startAmbush;

		private bool isDuringLikhoCall;

		private int currentBuffIndex = -1;

		private DorvinoBusSystem.FrameEventCallback OnEntityKilledOrKnockedOut_cb;

		[Header("Reward")]
		public float XPBonusOnWin = 100f;

		private string uniqueName = "LikhoAmbushManager";
	}
}
