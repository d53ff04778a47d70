/*
 * Randomly destroys a decoration in Awake, before its first frame, using a trim rate from the
 * game-details settings chosen by the decoration's flags.
 */
using UnityEngine;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.utils
{
	public class DecorationTrimmer : MonoBehaviour
	{
		public bool IsGroundDecoration;
		public bool IsFoliageDecoration;
		public bool IsAnimationDecoration;

		[Range(0f, 0.5f), SerializeField]
		public float ChanceBonus;

		[Range(0f, 3f), SerializeField]
		public float ChanceMultiplier = 1f;

		private void Awake()
		{
			ExecuteTrim();
		}

		private void ExecuteTrim()
		{
			float trimRate = 0f;

			// Without meta data the platform defaults are used, so trimming still works.
			SettingsData.GameDetailsSettings gameDetailsSettings =
				DorvinoGame.MetaData == null ? SettingsData.GameDetailsSettings.PlatformDefault : DorvinoGame.MetaData.Settings.GameDetails;

			if (IsGroundDecoration)
			{
				trimRate = gameDetailsSettings.GroundDecorationsTrimRate;
			}

			if (IsFoliageDecoration)
			{
				trimRate = gameDetailsSettings.FoliageDecorationsTrimRate;
			}

			// Flags are checked in order and a later one overwrites the rate. A decoration marked
			// both foliage and animation uses the animation rate; with no flag set the rate stays
			// 0.
			if (IsAnimationDecoration)
			{
				trimRate = gameDetailsSettings.DecorationAnimationsTrimRate;
			}

			var trimRateEhanced = trimRate * ChanceMultiplier + ChanceBonus * (1f - trimRate);
			if(trimRateEhanced > 1f)
			{
				trimRateEhanced = 0.85f;
			}
			// The chance passed is trimRate * ChanceMultiplier + ChanceBonus, for example 0.4 *
			// 1.5 + 0.1 = 0.7.
			if (MathHelpers.Chance01(trimRate * ChanceMultiplier + ChanceBonus))
			{
				Destroy(gameObject);
			}
		}
	}
}
