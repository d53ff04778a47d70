/*
 * A well whose effect is rolled once per object, with even odds of being positive or negative.
 * Callers read HasPositiveEffect and call the matching effect method. Both effects scale with the
 * target's maximum willpower, and a negative well can show a fire effect.
 */
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using Spine.Unity;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
	internal class MagicWell : DorvinoBehaviour
	{
		public bool HasPositiveEffect
		{
			get
			{
				return this.hasPositiveEffect;
			}
		}

		public override void GetReferences()
		{
			base.GetReferences();
			// Range(0, 1) below 0.5 gives about even odds, rolled only when references are
			// gathered.
			this.hasPositiveEffect = (Random.Range(0f, 1f) < 0.5f);
		}

		public void Test()
		{
			if (!this.hasPositiveEffect)
			{
				// Only a negative well gets the fire effect.
				this.BurnItem();
			}
		}

		/// <summary>
		/// Neither effect method checks hasPositiveEffect, so the caller chooses between them.
		/// </summary>
		public void OnPositiveEffect(Entity zaldezo)
		{
			this.RecoverHealth(zaldezo, this.HealthGain);
			this.SpawnVFX(zaldezo, this.PositiveEffectVFX, null);
		}

		public void OnNegativeEffect(Entity zaldezo)
		{
			this.LoseHealth(zaldezo, this.HealthLost);
			this.SpawnVFX(zaldezo, this.NegativeEffectVFX, new Color?(Color.red));
		}

		private void LoseHealth(Entity zaldezo, float modifier)
		{
			CharacterStats zaldezoStats = zaldezo.GetComponent<CharacterStats>();
			// The damage is a share of maximum willpower, not of current willpower. At 200 max and
			// 0.5, the damage is 100 pure damage.
			float amount = zaldezoStats[Stat.MaxWillpower] * modifier;
			CombatRules.DealPureDamage(zaldezo, amount, default(Vector2), default(Vector2), false, false, false, "MagicWell");
		}

		private void RecoverHealth(Entity zaldezo, float modifier)
		{
			CharacterStats zaldezoStats = zaldezo.GetComponent<CharacterStats>();
			float healthRegenerated = zaldezoStats[Stat.MaxWillpower] * modifier;
			// Healing is posted as an event that regenerates the amount over 1 second, not applied
			// at once.
			zaldezo.PostSelfEvent(DorvinoEvents.EntityHealthRegeneration, new HealthRegenerationEventArgs
			{
				HealthRegenerated = healthRegenerated,
				Duration = 1f
			});
		}

		private void SpawnVFX(Entity entity, GameObject vfxPrefab, Color? tint = null)
		{
			GameObject vfx = GameObjectExtensions.SpawnAsVFX(vfxPrefab, entity.transform, true);
			if (tint != null)
			{
				vfx.GetComponent<SkeletonAnimation>().skeleton.SetColor(tint.Value);
			}
		}

		private void BurnItem()
		{
			GameObject fire = this.FireVFXPrefab.Spawn();
			fire.transform.localScale = new Vector3(0.03f, 0.03f, 1f);
			fire.transform.SetParent(base.transform.parent);
			// The local position is set after SetParent, so the offset is measured from the well's
			// parent.
			fire.transform.localPosition = new Vector3(0.05f, 0.2f, 0f);
		}

		public float HealthGain = 0.5f;

		public float HealthLost = 0.5f;

		public GameObject PositiveEffectVFX;

		public GameObject NegativeEffectVFX;

		public GameObject FireVFXPrefab;

		private bool hasPositiveEffect;
	}
}
